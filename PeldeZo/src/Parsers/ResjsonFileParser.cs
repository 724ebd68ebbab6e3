using System;
using System.IO;
using System.Linq;
using PeldeZo.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;

namespace PeldeZo.Parsers
{
    /// <summary>
    /// FileParser subclass that handles files with .resjson extension:
    /// a JSON object of strings whose "_key.comment" entries describe "key".
    /// </summary>
    internal class ResjsonFileParser : FileParser
    {
        /// <summary>
        /// Top-level keys starting with "_" are metadata and never become tokens. "_Title.comment"
        /// holds the description of "Title".
        /// </summary>
        private const string MetadataPrefix = "_";
        private const string CommentSuffix = ".comment";

        private JObject _jdom;
        private string _originalText;

        private bool IsGeneratingTarget
        {
            get { return Action == enmParsingTypes.Generate; }
        }

        internal override bool IsFileStructureOk
        {
            get
            {
                // The raw text is kept for AlterForMultiLine. Unlike the JSON parser, no encoding
                // check is done here.
                _originalText = File.ReadAllText(SourceFile);
                var jsonText = new Uncommenter(UncommentType.Replace).Process(_originalText, false);

                if (string.IsNullOrWhiteSpace(jsonText))
                {
                    if (Action != enmParsingTypes.RunFileCheck)
                        Tools.WriteErrorLog(string.Format(Strings.errOnlyWhitespaceChars, SourceFile));
                    return false;
                }

                try
                {
                    _jdom = JObject.Parse(jsonText);
                }
                catch (JsonReaderException e)
                {
                    if (Action != enmParsingTypes.RunFileCheck)
                    {
                        Tools.WriteErrorLog(string.Format(Strings.errInvalidResjson, SourceFile));
                        Tools.WriteMessageLog(string.Format(Strings.msgDetails, e.Message));
                    }
                    return false;
                }
                catch (Exception e)
                {
                    if (Action != enmParsingTypes.RunFileCheck)
                    {
                        Tools.WriteErrorLog(string.Format(Strings.errCannotParse, SourceFile));
                        Tools.WriteMessageLog(string.Format(Strings.msgDetails, e.Message));
                    }
                    return false;
                }

                // The check needs at least one non-metadata string. An object holding only "_"
                // keys fails.
                if (!_jdom.Properties().Any(IsResjsonString))
                {
                    if (Action != enmParsingTypes.RunFileCheck)
                        Tools.WriteWarningLog(string.Format(Strings.errNoResjsonStrings, SourceFile));
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Only top-level properties are checked. Nested objects and arrays are never walked.
        /// </summary>
        private static bool IsResjsonString(JProperty prop)
        {
            return prop.Value.Type == JTokenType.String && !prop.Name.StartsWith(MetadataPrefix);
        }

        internal override void ParseFile()
        {
            // The resource is registered before the check-mode return, so check mode still creates
            // it.
            var resource = CustomFile.HandleResource(Constants.ResjsonDocument, Constants.Doc);
            if (Action == enmParsingTypes.RunFileCheck)
                return;

            resource.SetProperty(enmResourceProperties.TypeIcon, "JSON Parser:JsonIcon");

            if (!IsFileStructureOk)
                throw new FileCheckFailedException();

            // ToList takes a snapshot, because generation assigns prop.Value while the loop runs.
            foreach (var prop in _jdom.Properties().Where(IsResjsonString).ToList())
            {
                // The value's path keeps keys with dots whole ("['Button.Text']").
                var pl = new PrimitiveLocator(prop.Value.Path, prop.Value.Value<string>());
                pl.SetLineInfo(_jdom);
                // A value with a known line but a negative column is corrected against the raw
                // text.
                if (pl.Column < 0 && pl.Line >= 0)
                    pl.AlterForMultiLine(_originalText);

                var token = resource.GetToken(0, true);
                token.SetProperty(enmTokenProperties.Name, prop.Name);
                token.SetProperty(enmTokenProperties.Text, pl.TextValue);

                var comment = _jdom.Property(MetadataPrefix + prop.Name + CommentSuffix);
                // Only a string-valued "_name.comment" becomes the description. Any other type is
                // ignored.
                if (comment != null && comment.Value.Type == JTokenType.String)
                    token.SetProperty(enmTokenProperties.Description, comment.Value.Value<string>());

                token.VolatileHighlightInfo(pl);
                resource.HandleToken();

                if (IsGeneratingTarget)
                    prop.Value = token.GetProperty(enmTokenProperties.Text, PropSelectionType.Target) as string;
            }

            if (!IsGeneratingTarget)
                return;

            // This is the per-file option that SourceOptions stores as 1 or 0. Any non-zero value
            // drops the metadata.
            var discardMetadata = CustomFile.GetProperty("DoNotWriteMetadataToTarget", PropSelectionType.Source);
            if (discardMetadata != null && (int)discardMetadata != 0)
            {
                // This drops every "_" key, the comments included. ToList is required because
                // items are removed while enumerating.
                foreach (var meta in _jdom.Properties().Where(p => p.Name.StartsWith(MetadataPrefix)).ToList())
                    meta.Remove();

                Tools.WriteMessageLog(Strings.msgMetadataDiscardedResjson);
            }

            // Same temp-then-move step as the JSON parser. An existing target is replaced.
            var tempFile = Path.GetTempFileName();
            File.AppendAllText(tempFile, JsonConvert.SerializeObject(_jdom, Formatting.Indented));

            var targetFile = CustomFile.GetTargetFile();
            if (File.Exists(targetFile))
                File.Delete(targetFile);
            File.Move(tempFile, targetFile);
        }

        public override void InitializeParser(string sourcefile, enmParsingTypes action, CPAICustomFile customFile)
        {
            base.InitializeParser(sourcefile, action, customFile);
            CustomFile.SuggestTargetPathRule(enmPathRule.TargetDefault);
        }
    }
}
