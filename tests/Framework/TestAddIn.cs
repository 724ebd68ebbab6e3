using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace Tests.Framework
{
    // The tests' own add-in (found in the test assembly) for the jobs no add-in here serves. Its components answer
    // from their input and hand results back on the host's objects or log.
    public class TestAddIn : AddIn
    {
        /// <summary>
        /// Only the name and ident are filled in, and the call always reports 0.
        /// </summary>
        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            init.Name = "Test add-in";
            init.Ident = "Tests";
            return 0;
        }

        public override int Exit() => 0;

        /// <summary>
        /// The code is written in hexadecimal, so 255 reads "error FF".
        /// </summary>
        public override int GetErrorText(long err, ref string text)
        {
            text = "error " + err.ToString("X");
            return 0;
        }

        /// <summary>
        /// Setup never returns: it always throws, so its caller gets an exception rather than a
        /// code.
        /// </summary>
        public override int Setup() => throw new InvalidOperationException("setup failed");

        /// <summary>
        /// The file holds only the reason number, so a file written for reason 3 reads "reason 3".
        /// </summary>
        public override int ExportSettings(string path, enmExpSettingsReasons reason)
        {
            File.WriteAllText(path, "reason " + (int)reason);
            return 0;
        }

        /// <summary>
        /// Round trip with ExportSettings: 0 only when the file was written for the same reason, 1
        /// for any other content.
        /// </summary>
        public override int ImportSettings(string path, enmExpSettingsReasons reason) => File.ReadAllText(path) == "reason " + (int)reason ? 0 : 1;

        /// <summary>
        /// Only id "big" with bLarge set gives a non-zero handle. Its value needs more than 32
        /// bits, so it survives only where the pointer keeps full width.
        /// </summary>
        public override IntPtr GetIconHandle(string id, bool bLarge) => id == "big" && bLarge ? new IntPtr(0x123456789) : IntPtr.Zero;

        /// <summary>
        /// For "add" the result is lPar plus strPar: ("add", 2, "3") gives 5. A non-numeric strPar
        /// makes int.Parse throw, and any other command gives -1.
        /// </summary>
        public override int OnMacroMessage(string command, int lPar, string strPar) => command == "add" ? lPar + int.Parse(strPar) : -1;

        /// <summary>
        /// Only cookie 7 gives 0.
        /// </summary>
        public override int AbortFunction(int cookie) => cookie == 7 ? 0 : 1;
    }

    /// <summary>
    /// Reads a text file as one resource with one token per line.
    /// </summary>
    public class TestParser : Parser
    {
        public override long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
        {
            // The resource is named after the file name without its folder. It is made before the
            // loop, so an empty file still gets a resource with no tokens.
            CPAIResource resource = customFile.HandleResource("Lines", Path.GetFileName(filename));
            foreach (string line in File.ReadAllLines(filename))
            {
                // Token 0 is filled and handed over once for each line.
                resource.GetToken(0, true).SetProperty(enmTokenProperties.Text, line);
                resource.HandleToken();
            }
            return 0;
        }

        public override int GetCustomParserData(ref CPAICustomParserData parserData)
        {
            // The extension is given without a leading dot.
            parserData.FileExt = "txt";
            return 0;
        }

        /// <summary>
        /// The out values are written for every index, but only rules 0 and 1 report 0. Index 1
        /// gives "&lt;SrcDir&gt;/1/&lt;SrcTitle&gt;.txt".
        /// </summary>
        public override int GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
        {
            name = desc = "Rule " + index;
            path = "<SrcDir>/" + index + "/<SrcTitle>.txt";
            return index < 2 ? 0 : 1;
        }

        public override int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
        {
            // The target is projectpath\langid\file name. Project "C:\p", langid 1031 and source
            // "x\a.txt" give "C:\p\1031\a.txt".
            result = Path.Combine(projectpath, langid.ToString(), Path.GetFileName(srcpath));
            return 0;
        }

        public override int EditCustomRscOptions(CPAIResource[] resources)
        {
            // An empty array logs an empty string.
            ApplicationTools.WriteLog(string.Join(",", resources.Select(r => r.Name)), ATLogType.atInfo);
            return 0;
        }
    }

    public class TestCustomProperties : CustomProperties
    {
        public override int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            // Prompt i is name i followed by "?". A null name gives "?".
            for (int i = 0; i < names.Length; i++)
            {
                propdefs.SetPrompt(i, names[i] + "?");
            }
            return 0;
        }
    }

    public class TestResourceDisplays : ResourceDisplays
    {
        /// <summary>
        /// Always adds exactly one display, with ID 1. GetStandardResourceInfo answers only that ID
        /// and returns null for any other.
        /// </summary>
        public override uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            displays.Add(new CPAIResourceDisplay { Name = resource.Name, Ident = "Text", ID = 1 });
            return 0;
        }

        public override IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resource, int displayId) => displayId == 1 ? new Info { Resource = resource } : null;

        private class Info : IPAINetStandardResourceInfo
        {
            public CPAIResource Resource;
            /// <summary>
            /// new hides object.GetType: through the interface this gives 1, through object it
            /// gives the runtime type.
            /// </summary>
            public new int GetType() => 1;
            public int Destroy() => 0;

            public int GetData(ref string filePath, ref bool temporary)
            {
                // temporary is not written, so it keeps whatever the caller passed in.
                filePath = (string)Resource.GetStringList().GetFileOptions().GetProperty(CustFileProperty.SrcFile);
                return 0;
            }

            public int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
            {
                // col is never written. line comes from the custom "Line" property and len from
                // the length of the source text.
                line = (int)token.GetProperty("Line", PropSelectionType.gpTokens);
                len = ((string)token.GetProperty(enmTokenProperties.Text, PropSelectionType.Source)).Length;
                return 0;
            }
        }
    }

    public class TestExportImport : ExportImport
    {
        /// <summary>
        /// Each call gets a new writer. Open truncates, Write appends and Close adds "end" without
        /// a newline, so the calls must come in that order.
        /// </summary>
        public override IPAINetExportWriter GetExportWriter() => new Writer();

        public override int GetExpImpData(CExpImpData data)
        {
            data["Extension"] = "txt";
            return 0;
        }

        public override int Import(string filename, CPAIImport import)
        {
            import["Lines"] = File.ReadAllLines(filename).Length;
            return 0;
        }

        private class Writer : IPAINetExportWriter
        {
            public void Open(string filename) => File.WriteAllText(filename, "");
            /// <summary>
            /// Writes one key=value line per translation, in the order the collection yields them.
            /// </summary>
            public void Write(string filename, CPAIStringList stringList, CPAIExportOptions options) => File.AppendAllLines(filename, stringList.Translations.Select(t => t.Key + "=" + t.Value));
            public void Close(string filename) => File.AppendAllText(filename, "end");
        }
    }

    public class TestGUI : CustomGUI
    {
        public override IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor resEdit, CPAIResource resource) => new Editor();

        public override IPAINetCustomControls CreateCustomControls(CPAIResourceEditor resEdit, CPAIResource resource, Form form)
        {
            // The text box goes onto the host's form. The returned controls object keeps no
            // reference to it.
            form.Controls.Add(new TextBox { Text = resource.Name });
            return new Controls();
        }

        private class Editor : IPAINetCustomEditor
        {
            private Size _size = new Size(120, 80);
            public int GetInfoData(ref CPAICEInfo info) => 0;
            public Size GetSize() => _size;
            public unsafe int Paint(void* dc) => 0;
            public void OnWindowMessage(int msg, IntPtr lParam, IntPtr wParam, ref bool cancel) { }
            public int OnSelChange(CPAITokenSelection selection, ref bool redrawRequired) => 0;
            /// <summary>
            /// Stores the new size and returns its width.
            /// </summary>
            public int OnSize(Size size) => (_size = size).Width;
            public int UpdateCtrl(int inx, UpdateCtrlFlags flags) => 0;
            public int OnTextInput(CPAITokenSelection selection, string text) => 0;
            public int OnFilterToken(int inx, ref bool display) => 0;
            public void FlushData() { }
            public void OnClose() { }
        }

        private class Controls : IPAINetCustomControls
        {
            public int GetEditFlags(int inx, ref enmCtrlEditFlags flags) => 0;
            public int UpdateCtrl(int inx, UpdateCtrlFlags flags) => 0;
            public int GetInfoData(ref CPAICCInfo info) => 0;
            public int OnSelChange(CPAITokenSelection selection, ref bool redrawRequired) => 0;
            public int UpdateVisibility() => 0;
            public void OnWindowMessage(int msg, IntPtr lParam, IntPtr wParam, ref bool cancel) { }
            public int IsRightToLeft(int inx, ref bool rightToLeft) => 0;
            public int OnTextInput(CPAITokenSelection selection, string text) => 0;
            public int OnFilterToken(int inx, ref bool display) => 0;
            public void FlushData() { }
            public void OnClose() { }

            public int MapDialogRect(ref Rectangle rect, bool dluToPixels) => 0;

            public int GetCtrlRect(int inx, ref Rectangle rect, enmCtrlRectQueryType type)
            {
                // Every index and query type gets the same rectangle: left 10, top 20, 200 wide,
                // 100 high.
                rect = new Rectangle(10, 20, 200, 100);
                return 0;
            }
        }
    }

    public class TestTagging : Tagging
    {
        public override string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags) => "<" + str + ">";

        /// <summary>
        /// Trim strips every leading and trailing '&lt;' and '&gt;', not just one pair.
        /// "&lt;&lt;a&gt;&gt;" comes back as "a", so only text that doesn't start or end with those
        /// characters survives a round trip.
        /// </summary>
        public override string UntagString(string taggedStr, enmTagReasons reason, enmTagMode tagmode, int flags) => taggedStr.Trim('<', '>');
    }

    public class TestCustomResource : CustomResource
    {
        public override uint GetCommonTag(int index, ref string name, ref string tagLeft, ref string tagRight, int reason, int flags)
        {
            // Only index 0 exists. A positive index returns 1 and leaves the ref values untouched,
            // while a negative one also gets the bold tag.
            if (index > 0)
            {
                return 1;
            }
            name = "bold";
            tagLeft = "<b>";
            tagRight = "</b>";
            return 0;
        }
    }

    public class TestTools : Tools
    {
        public override uint GetToolInfo(int index, ref CPAIToolInfo toolInfo)
        {
            toolInfo["Name"] = "Tool " + index;
            return 0;
        }

        public override uint GetTaggingData(int tagFormat, ref CPAITagging tagging)
        {
            tagging["Format"] = tagFormat;
            // The format number is returned as the result, so only format 0 reports 0.
            return (uint)tagFormat;
        }

        /// <summary>
        /// Only "txt" has targets, and the comparison is case-sensitive.
        /// </summary>
        public override bool ToolGetExportTargetData(string format, CPAIExportTargetData data) => format == "txt";

        public override uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            files.ForEach(f => f.ExportInfo = format + ":" + f.Path);
            return 0;
        }

        public override int ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool silent)
        {
            // ExportID goes up by one whether or not silent is set. Only the return value depends
            // on silent.
            files.ForEach(f => f.ExportID++);
            return silent ? 0 : 1;
        }

        public override uint ExecuteTool(int index, CPAIApplicationTools apptools)
        {
            apptools.WriteLog("tool " + index, ATLogType.atInfo);
            return 0;
        }
    }

    public class TestExternalTools : ExternalTools
    {
        public override IPAINetExtProject ToolOpenExtProject(string openId) => new ExtProject();

        private class ExtProject : IPAINetExtProject
        {
            public int Connect(CPAIProject project) => 0;
            public int GetInfo(CPAIExtProject info) => 0;
            /// <summary>
            /// A check-out returns the cookie, and a call without check-out returns -1.
            /// </summary>
            public int OpenFiles(string fileId, bool checkOut, string targetFolder, int cookie) => checkOut ? cookie : -1;
            public int Close() => 0;
            public int StoreFiles(string fileId, bool checkIn, string folder, int cookie) => 0;
            public int CheckInFile(string fileId) => 0;
        }
    }

    public class TestTokenCheck : TokenCheck
    {
        public override uint BeginCheckTokens(CPAIResource resource, CPAITokenCheck checker) => 0;

        /// <summary>
        /// A target text with two blanks in a row is flagged with 1. A null text throws.
        /// </summary>
        public override uint CheckToken(CPAIToken token, CPAIResource resource, CPAITokenCheck checker) => ((string)token.GetProperty(enmTokenProperties.Text, PropSelectionType.Target)).Contains("  ") ? 1u : 0u;

        public override uint EndCheckTokens(CPAIResource resource, CPAITokenCheck checker) => 0;

        public override uint GetCustomCheckOption(int check, ref string text)
        {
            // Only check 0 exists.
            text = check == 0 ? "Double blanks" : string.Empty;
            return check == 0 ? 0u : 1u;
        }
    }

    public class TestTranslations : Translations
    {
        private readonly Dictionary<string, string> _terms = new Dictionary<string, string>();
        private bool _active = true;

        /// <summary>
        /// Adds every stored term whose key matches. The result is 0 when trans holds any match
        /// afterwards, including matches added before this call.
        /// </summary>
        private uint Add(CPAITranslations trans, Func<string, bool> match, int rate)
        {
            // _active is read inside the filter, so a deactivated connection finds nothing.
            // StoreTranslation still records terms while inactive.
            foreach (KeyValuePair<string, string> term in _terms.Where(t => _active && match(t.Key)))
            {
                trans.AddTranslation(term.Value, term.Key, rate, "test");
            }
            return trans.Matches.Count > 0 ? 0u : 1u;
        }

        /// <summary>
        /// Translate needs an exact match and uses rate 100. GetTerminology finds keys contained in
        /// str and uses the cookie as the rate. GetConcordances finds keys that contain str and
        /// uses rate 50.
        /// </summary>
        public override uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans) => Add(trans, k => k == str, 100);
        /// <summary>
        /// Ignores the languages and _active.
        /// </summary>
        public override uint LookupTerminology(string str, int lang1, int lang2) => _terms.ContainsKey(str) ? 0u : 1u;
        /// <summary>
        /// Terminology and translations share one dictionary, so a later store for the same source
        /// replaces the earlier one.
        /// </summary>
        public override uint StoreTerminology(string src, string trn, int lang1, int lang2) => StoreTranslation(src, trn, lang1, lang2, 0);
        public override bool GetTransConnection(int inx, CPAITransConnection connection) => inx == 0;
        public override void ActivateTransConnection(string id, TranslationType type, bool activate) => _active = activate;
        /// <summary>
        /// Casting the cookie to int truncates any value outside the int range.
        /// </summary>
        public override uint GetTerminology(string str, CPAITranslations trans, long cookie) => Add(trans, k => str.Contains(k), (int)cookie);
        public override uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans) => Add(trans, k => k.Contains(str), 50);

        public override uint StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, int cat)
        {
            _terms[srcstr] = trnstr;
            return 0;
        }
    }

    public class TestSpelling : Spelling
    {
        public override uint GetSpellCheckData(int langid, CPAISpellCheckData spellcheckdata)
        {
            spellcheckdata["Language"] = langid;
            return 0;
        }

        public override IPAINetSpellCheck GetSpellChecker() => new SpellCheck();

        private class SpellCheck : IPAINetSpellCheck
        {
            private readonly HashSet<string> _words = new HashSet<string>();
            public int SetLanguage(int langId, uint codePage) => 0;

            public int SetCustomDictionaries(string[] paths)
            {
                // Words from all the files are merged, and repeated calls only add words.
                _words.UnionWith(paths.SelectMany(File.ReadAllLines));
                return 0;
            }

            /// <summary>
            /// Exact, case-sensitive lookup; 0 means the word is known.
            /// </summary>
            public int CheckSpelling(string word, uint flags, CPAISpellCheckResult result) => _words.Contains(word) ? 0 : 1;
            public int CheckWithDialog(string text, CPAISpellCheckResult result) => 1;
        }
    }

    public class TestSegmentation : Segmentation
    {
        public override IPAINetSegmenter GetSegmenter(int langid) => new Segmenter();

        private class Segmenter : IPAINetSegmenter
        {
            public int MakeSegments(CPAIToken token, enmParsingTypes action, CPAITokenSegments segments)
            {
                // Splits at a period followed by a space, and the separator is dropped: "A. B."
                // gives "A" and "B.".
                segments["Segments"] = ((string)token.GetProperty(enmTokenProperties.Text, PropSelectionType.Source)).Split(new[] { ". " }, StringSplitOptions.None);
                return 0;
            }
        }
    }

    public class TestEvents : Events
    {
        public override uint OnProjectEvent(PassoloEvent nEvent, CPAIProject project)
        {
            // Each event overwrites the number stored by the one before.
            project.SetProperty("Event", (int)nEvent);
            return 0;
        }

        public override uint OnTokenEvent(PassoloEvent nEvent, CPAIProject project, CPAIToken token)
        {
            token.SetProperty("Event", (int)nEvent);
            return 0;
        }
    }

    public class TestGlossaryTranslation : GlossaryTranslation
    {
        public override IPAINetGlossaryTranslator GetGlossaryTranslator() => new Translator();

        private class Translator : IPAINetGlossaryTranslator
        {
            private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();
            public int Initialize() => 0;
            public int Destroy() => 0;
            /// <summary>
            /// Returns 1 for a time stamp before the year 2000, otherwise 0.
            /// </summary>
            public int GetIndexState(DateTime timeStamp, CPAIGlossary glossary, CPAIProject project) => timeStamp.Year < 2000 ? 1 : 0;
            public int CreateGlossaryIndex(CPAIGlossary glossary, CPAIProject project) => 0;
            public int CreateProjectIndex(string csvPath, CPAIProject project) => 0;
            public int CloseGlossary(CPAIGlossary glossary, CPAIProject project) => 0;
            /// <summary>
            /// The glossary is ignored: both lookups use the same entries.
            /// </summary>
            public int TranslateFromGlossary(CPAIGlossary glossary, CPAIProject project, string text, int minMatch, CPAITranslations translations) => TranslateFromProject(project, text, minMatch, translations);
            /// <summary>
            /// Only exact text matches. A hit returns AddTranslation's result and a miss returns 1.
            /// </summary>
            public int TranslateFromProject(CPAIProject project, string text, int minMatch, CPAITranslations translations) => _entries.ContainsKey(text) ? translations.AddTranslation(_entries[text], text, 100, "glossary") : 1;
            public int OnAddGlossary(CPAIGlossary glossary, CPAIProject project) => 0;
            public int OnRemoveGlossary(CPAIGlossary glossary, CPAIProject project) => 0;
            public int OnManageGlossaries() => 0;

            public int StoreTranslation(CPAIGlossary glossary, CPAIProject project, string source, string translation, int sourceLanguage, int targetLanguage, int category)
            {
                _entries[source] = translation;
                return 0;
            }
        }
    }
}
