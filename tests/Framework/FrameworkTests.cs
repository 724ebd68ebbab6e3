using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Pass.AddIn.Framework.Native;
using Pass.AddIn.Core;
using Pass.Internal;
using Xunit;

namespace Tests.Framework
{
    // The framework through Module1's PAIFN_* functions as Passolo calls them: the host's objects are handles
    // (GCHandle), the structs Module1 reads and writes are real memory. The add-ins come from the test
    // assembly's folder (PeldeZo, only switched to: its own tests initialize it, and the tests' own add-in in
    // Tests.dll) and a user folder (a copy of Tests.dll).
    public unsafe class FrameworkTests
    {
        /// <summary>
        /// These are shared by all tests. Index maps each add-in's file name to its enumeration
        /// index and is built once in the static constructor.
        /// </summary>
        static readonly CPAIApplicationTools AppTools = new CPAIApplicationTools();
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "fw-" + Guid.NewGuid().ToString("N"));
        static readonly Dictionary<string, int> Index = new Dictionary<string, int>();

        static FrameworkTests()
        {
            Directory.CreateDirectory(Dir);
            // This copy of the test assembly in the user folder is listed as UserAddIn.dll.
            File.Copy(typeof(FrameworkTests).Assembly.Location, Path.Combine(Dir, "UserAddIn.dll"));
            AppTools.SetProperty(ATProperties.INIT_ADDINSPATH, Path.GetDirectoryName(typeof(FrameworkTests).Assembly.Location));
            AppTools.SetProperty(ATProperties.INIT_ADDINSUSERPATH, Dir);
            foreach (string path in EnumAddIns())
            {
                // The right side is read before the entry is added, so the first path gets 0, the
                // second 1, and so on. This relies on the file names being distinct, which
                // FindsLoadsInitializesAndExitsAddIns checks.
                Index[Path.GetFileName(path)] = Index.Count;
            }
        }

        /// <summary>
        /// This casts the unmanaged pointer of a host-side wrapper to the struct or interface type
        /// Module1 expects.
        /// </summary>
        static T* P<T>(CPAIWrapperBase w) where T : unmanaged => (T*)(void*)w.GetPtr();

        /// <summary>
        /// The string is copied to unmanaged memory as NUL-terminated UTF-16, so the pointer needs
        /// no pinning.
        /// </summary>
        static char* S(string s) => (char*)Marshal.StringToHGlobalUni(s);

        static string Temp(string name, string content)
        {
            File.WriteAllText(Path.Combine(Dir, name), content);
            return Path.Combine(Dir, name);
        }

        // The collector: initialized with the application tools, lists the add-ins of both folders.
        static List<string> EnumAddIns()
        {
            // uint.MaxValue selects the collector. It is initialized with the application tools
            // alone.
            Module1.PAIFN_SwitchAddIn(uint.MaxValue);
            Assert.Equal(0, Module1.PAIFN_Initialize(null, P<IPAIApplicationTools>(AppTools), null));
            List<string> paths = new List<string>();
            // As read here, each entry holds its index as an Int32 at byte 0 and the
            // NUL-terminated path from byte 4.
            IntPtr info = Marshal.AllocHGlobal(604);
            while (Module1.PAIFN_EnumAddIns(paths.Count, (PAISTRUCT_ADDININFO*)info) == 0)
            {
                // Each entry reports the index it was asked for.
                Assert.Equal(paths.Count, Marshal.ReadInt32(info));
                paths.Add(new string((char*)(info + 4)));
            }
            return paths;
        }

        static CPAIInit Use(string addIn)
        {
            CPAIInit init = new CPAIInit();
            Module1.PAIFN_SwitchAddIn((uint)Index[addIn]);
            Assert.Equal(0, Module1.PAIFN_Initialize(P<PAISTRUCT_INIT>(init), P<IPAIApplicationTools>(AppTools), P<IPAIAddIn>(new CPAIAddIn())));
            return init;
        }

        /// <summary>
        /// 1033 and 1031 are the same LCIDs as 0x0409 and 0x0407 in the DnTradosStudio tests.
        /// </summary>
        static CPAITranslations Trans() => new CPAITranslations { SourceLanguage = 1033, TargetLanguage = 1031 };

        /// <summary>
        /// The trailing NUL is copied too, so s.Length + 1 chars are written.
        /// </summary>
        static void Put(IntPtr p, string s) => Marshal.Copy((s + "\0").ToCharArray(), 0, p, s.Length + 1);

        [Fact]
        public void FindsLoadsInitializesAndExitsAddIns()
        {
            List<string> names = EnumAddIns().Select(Path.GetFileName).ToList();
            // A second enumeration gives the same names in the same order as the one that built
            // Index.
            Assert.Equal(Index.Keys, names);
            Assert.Contains("UserAddIn.dll", names);
            Assert.Contains("PeldeZo.dll", names);
            // The framework's own assembly is not listed as an add-in.
            Assert.DoesNotContain("Pass.AddIn.Framework.dll", names);
            Assert.Equal("Test add-in", Use("UserAddIn.dll").Name);
            IntPtr version = Marshal.AllocHGlobal(52);
            Assert.Equal(0, Module1.PAIFN_LoadAddIn((PAISTRUCT_INTERFACE_VERSION*)version));
            Assert.Equal(112, Marshal.ReadInt32(version));
            Assert.Equal(110, Marshal.ReadInt32(version, 36));
            Assert.Equal(0, Module1.PAIFN_Exit());
        }

        [Theory]
        [InlineData("Tests.dll", "PAIFN_TagString", 0)]
        [InlineData("Tests.dll", "PAIFN_ToolGetTaggingData", 0)]
        [InlineData("Tests.dll", "PAIFN_ToolOptimizeLayout", 1)]
        [InlineData("PeldeZo.dll", "PAIFN_Translate", 1)]
        public void DisregardFunction_SaysWhatTheAddInLacks(string addIn, string function, int disregard)
        {
            // DisregardFunction needs only the switch, not initialization. 0 means the add-in
            // implements the function, 1 that it lacks it.
            Module1.PAIFN_SwitchAddIn((uint)Index[addIn]);
            int result = -1;
            Assert.Equal(0, Module1.PAIFN_DisregardFunction(S(function), &result));
            Assert.Equal(disregard, result);
        }

        [Fact]
        public void FunctionTheAddInLacks_IsNotHandled()
        {
            Use("Tests.dll");
            // A function the add-in lacks returns 1. PeldeZo below is only switched to, not
            // initialized.
            Assert.Equal(1, Module1.PAIFN_ToolOptimizeLayout(0, P<IPAIResource>(new CPAIResource()), P<PAISTRUCT_OPTIMIZELAYOUT>(new CPAIOptimizeLayout())));
            Module1.PAIFN_SwitchAddIn((uint)Index["PeldeZo.dll"]);
            Assert.Equal(1, Module1.PAIFN_Translate(S("x"), 0, 1, P<IPAITranslations>(Trans())));
        }

        [Fact]
        public void AddInThatThrows_IsLoggedAndGivesTheErrorCode()
        {
            Use("Tests.dll");
            // The test add-in's Setup throws "setup failed". The caller gets this code, and the
            // exception is logged as an error naming component and method.
            Assert.Equal(-2147221400, Module1.PAIFN_Setup());
            Assert.Equal(ATLogType.LOG_ERROR, AppTools.Log.Last().Type);
            Assert.Equal("Unhandled Exception in Add-In. Component='Tests.Framework.TestAddIn' Method='Setup' Message='setup failed'", AppTools.Log.Last().Text);
        }

        [Fact]
        public void IndexPastTheLastAddIn_IsNotHandled()
        {
            // Past the last add-in, enumeration, initialization and Setup all return 1, and every
            // function counts as disregarded.
            Assert.Equal(1, Module1.PAIFN_EnumAddIns(Index.Count + 100, (PAISTRUCT_ADDININFO*)Marshal.AllocHGlobal(604)));
            Module1.PAIFN_SwitchAddIn((uint)(Index.Count + 100));
            Assert.Equal(1, Module1.PAIFN_Initialize(P<PAISTRUCT_INIT>(new CPAIInit()), P<IPAIApplicationTools>(AppTools), null));
            Assert.Equal(1, Module1.PAIFN_Setup());
            int result = 0;
            Module1.PAIFN_DisregardFunction(S("PAIFN_Setup"), &result);
            Assert.Equal(1, result);
        }

        [Fact]
        public void AddInCalls()
        {
            Use("Tests.dll");
            char* text = stackalloc char[64];
            Assert.Equal(0, Module1.PAIFN_GetErrorText(0x2A, text, 64));
            Assert.Equal("error 2A", new string(text));
            // The buffer size includes the NUL. A size of 5 leaves room for "erro" only.
            Module1.PAIFN_GetErrorText(0x2A, text, 5);
            Assert.Equal("erro", new string(text));
            string settings = Path.Combine(Dir, "settings.txt");
            Assert.Equal(0, Module1.PAIFN_ExportSettings(S(settings), 3));
            Assert.Equal(0, Module1.PAIFN_ImportSettings(S(settings), 3));
            // The icon is preset to -1, so the next asserts show it is overwritten. With 0 the
            // call returns 1 and clears it.
            IntPtr icon = new IntPtr(-1);
            Assert.Equal(0, Module1.PAIFN_GetIconHandle(S("big"), 1, (HICON__**)&icon));
            Assert.Equal(0x123456789, icon.ToInt64());
            Assert.Equal(1, Module1.PAIFN_GetIconHandle(S("big"), 0, (HICON__**)&icon));
            Assert.Equal(IntPtr.Zero, icon);
            int result = 0;
            // The test add-in answers "add" with 2 and "40" by setting the result to 42.
            Assert.Equal(0, Module1.PAIFN_OnMacroMessage(S("add"), 2, S("40"), &result));
            Assert.Equal(42, result);
            Assert.Equal(0, Module1.PAIFN_AbortFunction(7));
        }

        [Fact]
        public void ParserCalls()
        {
            Use("Tests.dll");
            CPAICustomParserData data = new CPAICustomParserData();
            Assert.Equal(0, Module1.PAIFN_GetCustomParserData(P<PAISTRUCT_CUSTOMPARSERDATA>(data)));
            Assert.Equal("txt", data.FileExt);
            char* name = null, desc = null, path = null, target = null;
            Assert.Equal(0, Module1.PAIFN_GetTargetPathRule(1, &name, &desc, &path));
            Assert.Equal("Rule 1|<SrcDir>/1/<SrcTitle>.txt", new string(name) + "|" + new string(path));
            // There is no rule 2, so the call returns 1.
            Assert.Equal(1, Module1.PAIFN_GetTargetPathRule(2, &name, &desc, &path));
            Assert.Equal(0, Module1.PAIFN_QueryTargetPath(S(""), S("/p"), S("/src/a.txt"), 1031, &target));
            // The target path is built from the project folder, the language and the source file
            // name.
            Assert.Equal("/p/1031/a.txt", new string(target));
            // This is room for one VARIANT that holds the array of property names.
            IntPtr names = Marshal.AllocHGlobal(24);
            Marshal.GetNativeVariantForObject(new object[] { "Line", "Key" }, names);
            CPAIPropertyDefinitions defs = new CPAIPropertyDefinitions();
            Assert.Equal(0, Module1.PAIFN_GetPropertyDefinitions((tagVARIANT*)names, P<IPAIPropertyDefinitions>(defs)));
            // Definitions follow the order of the names, so index 1 is "Key".
            Assert.Equal("Key?", defs.Definitions[1].Prompt);
            CPAIResource resource = new CPAIResource { Name = "R" };
            CPAIResourceDisplay display = new CPAIResourceDisplay();
            Assert.Equal(0, Module1.PAIFN_GetResourceDisplays(P<IPAIResource>(resource), 0, P<PAISTRUCT_RESOURCEDISPLAY>(display)));
            Assert.Equal("R Text 1", display.Name + " " + display.Ident + " " + display.ID);
            // Display 0 is the only one, so index 1 returns 1.
            Assert.Equal(1, Module1.PAIFN_GetResourceDisplays(P<IPAIResource>(resource), 1, P<PAISTRUCT_RESOURCEDISPLAY>(display)));
            char* source = S(Temp("a.txt", "Hello\nWorld"));
            CPAICustomFile file = new CPAICustomFile();
            Assert.Equal(0, Module1.PAIFN_ParseFile(source, (int)enmParsingTypes.ptTOKENIZE, P<IPAICustomFile>(file)));
            // Tokenizing splits the file into one token per line.
            Assert.Equal(new object[] { "Hello", "World" }, file.Resources.Single().Tokens.Select(t => t.Properties[enmTokenProperties.Text]));
            IntPtr* rscs = stackalloc IntPtr[] { new CPAIResource { Name = "A" }.GetPtr(), new CPAIResource { Name = "B" }.GetPtr() };
            // The add-in logs the names of the resources it was given, joined by commas.
            Assert.Equal(0, Module1.PAIFN_EditCustomRscOptions((IPAIResource**)rscs, 2));
            Assert.Equal("A,B", AppTools.Log.Last().Text);
        }

        [Fact]
        public void ExportWriterAndImport()
        {
            Use("Tests.dll");
            IntPtr writer;
            Assert.Equal(0, Module1.PAIFN_GetExportWriter((IPAIExportWriter**)&writer));
            CPAIStringList list = new CPAIStringList();
            list.Translations["Open"] = "Öffnen";
            char* file = S(Path.Combine(Dir, "export.txt"));
            Module1.ExportWriter_Open((CInternalExportWriter*)writer, file);
            Module1.ExportWriter_Write((CInternalExportWriter*)writer, file, P<IPAIStringList>(list), P<IPAIExportOptions>(new CPAIExportOptions()));
            Module1.ExportWriter_Close((CInternalExportWriter*)writer, file);
            // The path is read back from the unmanaged string passed to the writer.
            Assert.Equal("Open=Öffnen" + Environment.NewLine + "end", File.ReadAllText(new string(file)));
            CExpImpData data = new CExpImpData();
            Assert.Equal(0, Module1.PAIFN_GetExpImpData(P<PAISTRUCT_EXPIMPDATA>(data)));
            Assert.Equal("txt", data["Extension"]);
            CPAIImport import = new CPAIImport();
            Assert.Equal(0, Module1.PAIFN_Import(file, P<IPAIImport>(import)));
            Assert.Equal(2, import["Lines"]);
        }

        [Fact]
        public void CustomEditorAndCustomControls()
        {
            Use("Tests.dll");
            CPAIResource resource = new CPAIResource { Name = "Dialog" };
            IntPtr editor, controls;
            Assert.Equal(0, Module1.PAIFN_CreateCustomEditor(P<IPAIResourceEditor>(new CPAIResourceEditor()), P<IPAIResource>(resource), (IPAICustomEditor**)&editor));
            tagSIZE size = new tagSIZE { cx = 300, cy = 200 };
            Assert.Equal(300, Module1.CustomEditor_OnSize((CInternalCustomEditor*)editor, &size));
            size = default;
            // size was reset to default, so the 200 read next comes from the editor.
            Module1.CustomEditor_GetSize((CInternalCustomEditor*)editor, &size);
            Assert.Equal(200, size.cy);

            Assert.Equal(0, Module1.PAIFN_CreateCustomControls(P<IPAIResourceEditor>(new CPAIResourceEditor()), P<IPAIResource>(resource), (IPAICustomControls**)&controls));
            CInternalCustomControls* c = (CInternalCustomControls*)controls;
            Assert.Equal("Dialog", GlobalGUIInfo.customEditor_Form.Controls[0].Text);
            tagRECT rect = new tagRECT();
            Assert.Equal(0, Module1.CustomControls_GetCtrlRect(c, 0, &rect, 0, 0));
            Assert.Equal(new Size(200, 100), GlobalGUIInfo.customEditor_Form.ClientSize);
            // Control 0 spans at least 200 pixels, starting no further right than 10.
            Assert.True(rect.right - rect.left >= 200 && rect.left <= 10);
            Module1.CustomControls_GetCtrlRect(c, 1, &rect, 0, 2);
            // With these arguments the left edge is 10 plus the client position and the resource
            // editor offset.
            Assert.Equal(10 + GlobalGUIInfo.pt_client_pos.X + GlobalGUIInfo.pt_resedit_offset.X, rect.left);
        }

        [Fact]
        public void Tagging()
        {
            Use("Tests.dll");
            char* tagged = null, untagged = null, name = null, left = null, right = null;
            Assert.Equal(0, Module1.PAIFN_TagString(S("abc"), &tagged, 0, 0, 0));
            Assert.Equal(0, Module1.PAIFN_UntagString(tagged, &untagged, 0, 0, 0));
            Assert.Equal("<abc>|abc", new string(tagged) + "|" + new string(untagged));
            Assert.Equal(0, Module1.PAIFN_GetCommonTag(0, &name, &left, &right, 0, 0));
            Assert.Equal("bold <b> </b>", new string(name) + " " + new string(left) + " " + new string(right));
            Assert.Equal(1, Module1.PAIFN_GetCommonTag(1, &name, &left, &right, 0, 0));
        }

        [Fact]
        public void Tools()
        {
            Use("Tests.dll");
            CPAIToolInfo info = new CPAIToolInfo();
            Assert.Equal(0, Module1.PAIFN_GetToolInfo(2, P<PAISTRUCT_TOOLINFO>(info)));
            Assert.Equal("Tool 2", info["Name"]);
            CPAITagging tagging = new CPAITagging();
            Assert.Equal(5, Module1.PAIFN_ToolGetTaggingData(5, P<PAISTRUCT_TAGGING>(tagging)));
            Assert.Equal(5, tagging["Format"]);
            Assert.Equal(0, Module1.PAIFN_ToolGetExportTargetData(S("txt"), P<PAISTRUCT_EXPORTTARGET_DATA>(new CPAIExportTargetData())));
            // As laid out here, each entry is 2572 bytes: an Int32 at 0, a path from 4, the
            // language as Int16 at 524, an Int32 at 528, and strings from 532 and 572.
            IntPtr files = Marshal.AllocHGlobal(2 * 2572);
            for (int i = 0; i < 2; i++)
            {
                Marshal.WriteInt32(files, i * 2572, 0);
                Put(files + i * 2572 + 4, "/out/a" + i + ".txt");
                Marshal.WriteInt16(files, i * 2572 + 524, 1031);
                Marshal.WriteInt32(files, i * 2572 + 528, i);
                Put(files + i * 2572 + 532, "");
                Put(files + i * 2572 + 572, "");
            }
            IPAIProject* project = P<IPAIProject>(new CPAIProject());
            Assert.Equal(0, Module1.PAIFN_ToolHandleExport(S("txt"), project, (PAISTRUCT_EXPORTTARGET_FILE*)files, 2));
            // The export handler writes "txt:" and the path into the string at 572 of the second
            // entry.
            Assert.Equal("txt:/out/a1.txt", new string((char*)(files + 2572 + 572)));
            Assert.Equal(0, Module1.PAIFN_ToolSynchronizeBundle(project, (PAISTRUCT_EXPORTTARGET_FILE*)files, 2, 1));
            // Synchronizing raises the second entry's Int32 at 528 from 1 to 2 and keeps its
            // language.
            Assert.Equal(2, Marshal.ReadInt32(files, 2572 + 528));
            Assert.Equal(1031, Marshal.ReadInt16(files, 2572 + 524));
            Assert.Equal(0, Module1.PAIFN_ExecuteTool(3, P<IPAIApplicationTools>(AppTools)));
            Assert.Equal("tool 3", AppTools.Log.Last().Text);
            IntPtr ext;
            Assert.Equal(0, Module1.PAIFN_ToolOpenExtProject(S("id"), (IPAIExtProject**)&ext));
            // The call returns 9, the last argument passed.
            Assert.Equal(9, Module1.ExtProject_OpenFiles((CInternalExtProject*)ext, S("a.po"), 1, S(Dir), 9));
        }

        [Fact]
        public void TokenChecks()
        {
            Use("Tests.dll");
            IPAIResource* resource = P<IPAIResource>(new CPAIResource());
            IPAITokenCheck* checker = P<IPAITokenCheck>(new CPAITokenCheck());
            Assert.Equal(0, Module1.PAIFN_BeginCheckTokens(resource, checker));
            Assert.Equal(0, Module1.PAIFN_CheckToken(P<IPAIToken>(new CPAIToken { Translation = "ok" }), resource, checker));
            // The double blank makes this token fail the check with 1.
            Assert.Equal(1, Module1.PAIFN_CheckToken(P<IPAIToken>(new CPAIToken { Translation = "not  ok" }), resource, checker));
            Assert.Equal(0, Module1.PAIFN_EndCheckTokens(resource, checker));
            char* text = null;
            Assert.Equal(0, Module1.PAIFN_GetCustomCheckOption(0, &text));
            Assert.Equal("Double blanks", new string(text));
        }

        [Fact]
        public void Translations()
        {
            Use("Tests.dll");
            Assert.Equal(0, Module1.PAIFN_StoreTerminology(S("file"), S("Datei"), 1033, 1031));
            Assert.Equal(0, Module1.PAIFN_StoreTranslation(S("Open the file"), S("Datei öffnen"), 1033, 1031, 0));
            Assert.Equal(0, Module1.PAIFN_LookupTerminology(S("file"), 1033, 1031));
            Assert.Equal(1, Module1.PAIFN_LookupTerminology(S("disk"), 1033, 1031));
            Assert.Equal(0, Module1.PAIFN_GetTransConnection(0, P<PAISTRUCT_TRANSCONNECTION>(new CPAITransConnection())));
            CPAITranslations[] t = { Trans(), Trans(), Trans() };
            Assert.Equal(0, Module1.PAIFN_Translate(S("Open the file"), 70, 5, P<IPAITranslations>(t[0])));
            Assert.Equal(0, Module1.PAIFN_GetTerminology(S("the file"), P<IPAITranslations>(t[1]), 80));
            Assert.Equal(0, Module1.PAIFN_GetConcordances(S("the"), 50, 5, P<IPAITranslations>(t[2])));
            Assert.Equal("100% Open the file -> Datei öffnen (test)|80% file -> Datei (test)|50% Open the file -> Datei öffnen (test)", string.Join("|", t.Select(x => x.Matches.Single())));
            Assert.Equal(0, Module1.PAIFN_ActivateTransConnection(S("test"), 0, 0));
            // After ActivateTransConnection with these arguments, the add-in no longer handles
            // Translate.
            Assert.Equal(1, Module1.PAIFN_Translate(S("Open the file"), 70, 5, P<IPAITranslations>(Trans())));
        }

        [Fact]
        public void Spelling()
        {
            Use("Tests.dll");
            CPAISpellCheckData data = new CPAISpellCheckData();
            Assert.Equal(0, Module1.PAIFN_GetSpellCheckData(1031, P<PAISTRUCT_SPELLCHECKDATA>(data)));
            Assert.Equal(1031, data["Language"]);
            IntPtr checker;
            Assert.Equal(0, Module1.PAIFN_GetSpellChecker((IPAISpellCheck**)&checker));
            CInternalSpellCheck* spell = (CInternalSpellCheck*)checker;
            char** paths = stackalloc char*[] { S(Temp("one.dic", "Passolo")), S(Temp("two.dic", "Lokalisierung")) };
            Assert.Equal(0, Module1.SpellCheck_SetCustomDictionaries(spell, 2, paths));
            IPAISpellCheckResult* result = P<IPAISpellCheckResult>(new CPAISpellCheckResult());
            Assert.Equal(0, Module1.SpellCheck_CheckSpelling(spell, S("Lokalisierung"), 0, result));
            Assert.Equal(1, Module1.SpellCheck_CheckSpelling(spell, S("Pasolo"), 0, result));
            Assert.Equal(1, Module1.SpellCheck_CheckSpelling(spell, S("Passolo"), 0, null));
        }

        [Fact]
        public void Segmentation()
        {
            Use("Tests.dll");
            IntPtr segmenter;
            Assert.Equal(0, Module1.PAIFN_GetSegmenter(1033, (IPAISegmenter**)&segmenter));
            CPAIToken token = new CPAIToken();
            token.SetProperty(enmTokenProperties.Text, "One. Two. Three");
            CPAITokenSegments segments = new CPAITokenSegments();
            Assert.Equal(0, Module1.Segmenter_MakeSegments((CInternalSegmenter*)segmenter, P<IPAIToken>(token), 1, P<IPAITokenSegments>(segments)));
            // The text is split at ". ", so no segment keeps its period.
            Assert.Equal(new[] { "One", "Two", "Three" }, (string[])segments["Segments"]);
        }

        [Fact]
        public void StandardResourceInfo()
        {
            Use("Tests.dll");
            CPAIResource resource = new CPAIResource();
            resource.GetStringList().GetFileOptions().SetProperty(CustFileProperty.SrcFile, Path.Combine(Dir, "b.txt"));
            IntPtr info = IntPtr.Zero;
            // Index 2 is not served. The call returns 1 and sets the pointer to zero.
            Assert.Equal(1, Module1.PAIFN_GetStandardResourceInfo(P<IPAIResource>(resource), 2, (IPAIStandardResourceInfo**)&info));
            Assert.Equal(IntPtr.Zero, info);
            Assert.Equal(0, Module1.PAIFN_GetStandardResourceInfo(P<IPAIResource>(resource), 1, (IPAIStandardResourceInfo**)&info));
            CInternalStandardResourceInfo* si = (CInternalStandardResourceInfo*)info;
            // The presets differ from the expected values, so each output is shown to be written.
            int type = -1, temporary = 1, line = 0, col = -1, len = 0;
            Assert.Equal(0, Module1.StandardResourceInfo_GetType(si, &type));
            char* path = stackalloc char[256];
            Assert.Equal(0, Module1.StandardResourceInfo_GetData(si, path, &temporary));
            Assert.Equal(Path.Combine(Dir, "b.txt") + " 1 0", new string(path) + " " + type + " " + temporary);
            CPAIToken token = new CPAIToken();
            token.SetProperty("Line", 3);
            token.SetProperty(enmTokenProperties.Text, "abc");
            Assert.Equal(0, Module1.StandardResourceInfo_GetTokenTextPosition(si, P<IPAIToken>(token), &line, &col, &len));
            // The line comes from the "Line" property, and the length is that of "abc".
            Assert.Equal(new[] { 3, -1, 3 }, new[] { line, col, len });
        }

        [Fact]
        public void Events()
        {
            Use("Tests.dll");
            CPAIProject project = new CPAIProject();
            CPAIToken token = new CPAIToken();
            Assert.Equal(0, Module1.PAIFN_OnProjectEvent(5, P<IPAIProject>(project)));
            Assert.Equal(0, Module1.PAIFN_OnTokenEvent(6, P<IPAIProject>(project), P<IPAIToken>(token)));
            // The add-in stores each event code on the project or token it was given.
            Assert.Equal(new object[] { 5, 6 }, new[] { project.GetProperty("Event"), token.GetProperty("Event", PropSelectionType.gpTokens) });
        }

        [Fact]
        public void GlossaryTranslator()
        {
            Use("Tests.dll");
            IntPtr translator;
            Assert.Equal(0, Module1.PAIFN_GetGlossaryTranslator((IPAIGlossaryTranslator**)&translator));
            CInternalGlossaryTranslator* t = (CInternalGlossaryTranslator*)translator;
            PAISTRUCT_GLOSSARY* glossary = P<PAISTRUCT_GLOSSARY>(new CPAIGlossary());
            IPAIProject* project = P<IPAIProject>(new CPAIProject());
            Assert.Equal(0, Module1.GlossaryTranslator_Initialize(t));
            long time = new DateTime(1990, 1, 1).ToFileTimeUtc();
            Assert.Equal(1, Module1.GlossaryTranslator_GetIndexState(t, (_FILETIME*)&time, glossary, project));
            Assert.Equal(0, Module1.GlossaryTranslator_StoreTranslation(t, glossary, project, S("Save"), S("Speichern"), 1033, 1031, 0));
            CPAITranslations trans = Trans();
            Assert.Equal(0, Module1.GlossaryTranslator_TranslateFromGlossary(t, glossary, project, S("Save"), 100, P<IPAITranslations>(trans)));
            Assert.Equal("Speichern", trans.Matches.Single().Translation);
        }
    }
}
