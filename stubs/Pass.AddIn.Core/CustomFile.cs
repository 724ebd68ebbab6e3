// Stands in for Passolo's add-in interface (Pass.AddIn.Core): the project, the string list with its file options,
// the custom file that a parser add-in fills, and its resources and tokens, all held in memory by the host.
using System.Collections.Generic;

namespace Pass.AddIn.Core
{
    /// <summary>
    /// A Passolo project; keeps the data add-ins store in it by name (e.g. "PeldeZo.DiscardComments").
    /// </summary>
    public class CPAIProject : CPAIWrapperBase
    {
        public Dictionary<string, object> Settings => Obj<Dictionary<string, object>>();

        public object GetProperty(string name)
        {
            object value;
            return Settings.TryGetValue(name, out value) ? value : null;
        }

        public void SetProperty(string name, object value)
        {
            Settings[name] = value;
        }
    }

    /// <summary>
    /// The options of a source file: the standard ones by CustFileProperty, the add-in's own ones by name.
    /// </summary>
    public class CPAIFileOptions : CPAIWrapperBase
    {
        public Dictionary<string, object> Properties => Obj<Dictionary<string, object>>();

        public object GetProperty(CustFileProperty prop)
        {
            return GetProperty("#" + prop);
        }

        public void SetProperty(CustFileProperty prop, object value)
        {
            SetProperty("#" + prop, value);
        }

        public object GetProperty(string name)
        {
            object value;
            return Properties.TryGetValue(name, out value) ? value : null;
        }

        public void SetProperty(string name, object value)
        {
            Properties[name] = value;
        }
    }

    /// <summary>
    /// The string list of one source file and target language: its file options, resources and translations
    /// (token key or source text -> translation).
    /// </summary>
    public class CPAIStringList : CPAIWrapperBase
    {
        public CPAIFileOptions FileOptions { get => Obj<CPAIFileOptions>(); set => Set(value); }
        public List<CPAIResource> Resources => Obj<List<CPAIResource>>();
        public Dictionary<string, string> Translations => Obj<Dictionary<string, string>>();

        public CPAIFileOptions GetFileOptions()
        {
            return FileOptions;
        }
    }

    public class CPAIResource : CPAIWrapperBase
    {
        public string Type { get => Get<string>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public CPAIStringList StringList { get => Obj<CPAIStringList>(); set => Set(value); }
        public Dictionary<enmResourceProperties, object> Properties => Obj<Dictionary<enmResourceProperties, object>>();
        public Dictionary<string, object> CustomProperties => Obj<Dictionary<string, object>>();

        /// <summary>
        /// The tokens handed to the host by HandleToken, in order.
        /// </summary>
        public List<CPAIToken> Tokens => Obj<List<CPAIToken>>();

        private CPAIToken Current { get => Get<CPAIToken>(); set => Set(value); }

        public CPAIStringList GetStringList()
        {
            return StringList;
        }

        public void SetProperty(enmResourceProperties prop, object value)
        {
            Properties[prop] = value;
        }

        public void SetProperty(string name, object value)
        {
            CustomProperties[name] = value;
        }

        /// <summary>
        /// With create, starts a new token of this resource (handed over by HandleToken); else the token at inx.
        /// </summary>
        public CPAIToken GetToken(int inx, bool create)
        {
            if (create)
            {
                Current = new CPAIToken { Resource = this };
                return Current;
            }
            return inx >= 0 && inx < Tokens.Count ? Tokens[inx] : null;
        }

        public int HandleToken()
        {
            if (Current == null)
            {
                return 1;
            }
            Tokens.Add(Current);
            Current = null;
            return 0;
        }
    }

    public class CPAIToken : CPAIWrapperBase
    {
        public CPAIResource Resource { get => Get<CPAIResource>(); set => Set(value); }
        public Dictionary<enmTokenProperties, object> Properties => Obj<Dictionary<enmTokenProperties, object>>();
        public Dictionary<string, object> CustomProperties => Obj<Dictionary<string, object>>();

        /// <summary>
        /// The token's translation where the host gives it directly; else it comes from the string list.
        /// </summary>
        public string Translation { get => Get<string>(); set => Set(value); }

        public void SetProperty(enmTokenProperties prop, object value)
        {
            Properties[prop] = value;
        }

        public void SetProperty(string name, object value)
        {
            CustomProperties[name] = value;
        }

        public void DefineProperty(string name, object value, PropertyFlags flags)
        {
            CustomProperties[name] = value;
        }

        /// <summary>
        /// The property's value; the text of the target side is the translation, or the source text where none is given.
        /// </summary>
        public object GetProperty(enmTokenProperties prop, PropSelectionType sel)
        {
            object value;
            Properties.TryGetValue(prop, out value);
            if (prop != enmTokenProperties.Text || sel != PropSelectionType.Target)
            {
                return value;
            }
            return GetTranslation() ?? value;
        }

        public object GetProperty(string name, PropSelectionType sel)
        {
            object value;
            return CustomProperties.TryGetValue(name, out value) ? value : null;
        }

        private string GetTranslation()
        {
            if (Translation != null || Resource == null)
            {
                return Translation;
            }
            Dictionary<string, string> translations = Resource.StringList.Translations;
            object key;
            object text;
            string result;
            if (Properties.TryGetValue(enmTokenProperties.Name, out key) && key is string && translations.TryGetValue((string)key, out result))
            {
                return result;
            }
            if (Properties.TryGetValue(enmTokenProperties.Text, out text) && text is string && translations.TryGetValue((string)text, out result))
            {
                return result;
            }
            return null;
        }
    }

    /// <summary>
    /// The file a parser add-in reads and generates: source path and languages (in the file options), target path,
    /// translations (in the string list); HandleResource records the resources the parser finds.
    /// </summary>
    public class CPAICustomFile : CPAIWrapperBase
    {
        public CPAIStringList StringList { get => Obj<CPAIStringList>(); set => Set(value); }
        public CPAIProject Project { get => Obj<CPAIProject>(); set => Set(value); }
        public string TargetPath { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// The target path rule the parser suggested (an enmPathRule or enmPathBuilderReset).
        /// </summary>
        public object TargetPathRule { get => Get<object>(); set => Set(value); }

        public CPAIFileOptions FileOptions => StringList.FileOptions;
        public List<CPAIResource> Resources => StringList.Resources;
        public Dictionary<string, string> Translations => StringList.Translations;

        public string SourcePath
        {
            get => (string)FileOptions.GetProperty(CustFileProperty.SrcFile);
            set => FileOptions.SetProperty(CustFileProperty.SrcFile, value);
        }

        public int SourceLanguage
        {
            get => (int)(FileOptions.GetProperty(CustFileProperty.SourceLanguage) ?? 0);
            set => FileOptions.SetProperty(CustFileProperty.SourceLanguage, value);
        }

        public int TargetLanguage
        {
            get => (int)(FileOptions.GetProperty(CustFileProperty.TargetLanguage) ?? 0);
            set => FileOptions.SetProperty(CustFileProperty.TargetLanguage, value);
        }

        public CPAIResource HandleResource(string type, string name)
        {
            return HandleResource(type, name, RESTypes.TokenL2, 0);
        }

        /// <summary>
        /// The resource of that type and name, recorded on first use.
        /// </summary>
        public CPAIResource HandleResource(string type, string name, RESTypes resType, int flags)
        {
            CPAIResource resource = Resources.Find(r => r.Type == type && r.Name == name);
            if (resource == null)
            {
                resource = new CPAIResource { Type = type, Name = name, StringList = StringList };
                Resources.Add(resource);
            }
            return resource;
        }

        public string GetTargetFile()
        {
            return TargetPath;
        }

        public CPAIProject GetProject()
        {
            return Project;
        }

        public void SuggestTargetPathRule(enmPathRule rule)
        {
            TargetPathRule = rule;
        }

        public void SuggestTargetPathRule(enmPathBuilderReset rule)
        {
            TargetPathRule = rule;
        }

        public object GetProperty(CustFileProperty prop, PropSelectionType sel)
        {
            return FileOptions.GetProperty(prop);
        }

        public object GetProperty(string name, PropSelectionType sel)
        {
            return FileOptions.GetProperty(name);
        }
    }
}
