using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pass.AddIn.Framework.Native;
using Xunit;
using Pass.AddIn.Core;

namespace Tests.PeldeZo
{
    /// <summary>
    /// Does Passolo's part for the PeldeZo add-in: finds it through the framework and calls its PAIFN_* functions.
    /// </summary>
    internal static unsafe class PeldeZoHost
    {
        internal static readonly CPAIApplicationTools AppTools = new CPAIApplicationTools();
        internal static readonly CPAIInit Init = new CPAIInit();
        internal static readonly CPAIProject Project = new CPAIProject();
        /// <summary>
        /// uint.MaxValue means PeldeZo has not been found yet, so the next Switch runs the setup.
        /// </summary>
        private static uint _index = uint.MaxValue;

        /// <summary>
        /// Switches the framework to PeldeZo, finding and initializing it the first time.
        /// </summary>
        internal static void Switch()
        {
            if (_index == uint.MaxValue)
            {
                AppTools.SetProperty(ATProperties.INIT_ADDINSPATH, Path.GetDirectoryName(typeof(PeldeZoHost).Assembly.Location));
                AppTools.Languages.AddRange(new[] { 1033, 1031, 1049, 1041, 1025 });
                AppTools.ActiveProject = Project;
                // The add-ins path is set above, before this first Initialize, which is given no
                // init data or add-in.
                Module1.PAIFN_SwitchAddIn(uint.MaxValue);
                Module1.PAIFN_Initialize(null, (IPAIApplicationTools*)(void*)AppTools.GetPtr(), null);
                var info = new PAISTRUCT_ADDININFO();
                // EnumAddIns returns 0 while there is an add-in at n, so the loop stops at the
                // first nonzero result.
                for (var n = 0; Module1.PAIFN_EnumAddIns(n, &info) == 0; n++)
                {
                    // The add-in's file name is a zero-terminated UTF-16 string 4 bytes into the
                    // struct, after its int index. If several names match, the last one wins.
                    if (new string((char*)((byte*)&info + 4)).EndsWith("PeldeZo.dll"))
                    {
                        _index = (uint)*(int*)&info;
                    }
                }
                // If no name matched, _index is still uint.MaxValue here, so the next call runs
                // this setup again.
                Module1.PAIFN_SwitchAddIn(_index);
                Module1.PAIFN_Initialize((PAISTRUCT_INIT*)(void*)Init.GetPtr(), (IPAIApplicationTools*)(void*)AppTools.GetPtr(), (IPAIAddIn*)(void*)new CPAIAddIn().GetPtr());
            }
            Module1.PAIFN_SwitchAddIn(_index);
            // Cleared on every switch, so Log() gives only the messages of the calls made since.
            AppTools.Log.Clear();
        }

        /// <summary>
        /// A custom file of the project for a source file written with that text.
        /// </summary>
        internal static CPAICustomFile NewFile(string extension, string text, int source = 1033, int target = 1031)
        {
            // Each file gets its own folder ("pz" plus 32 hex digits), so tests never share source
            // or target files.
            var path = Path.Combine(Path.GetTempPath(), "pz" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, "src" + extension), text);
            return new CPAICustomFile
            {
                SourcePath = Path.Combine(path, "src" + extension),
                TargetPath = Path.Combine(path, "trg" + extension),
                SourceLanguage = source,
                TargetLanguage = target,
                Project = Project
            };
        }

        internal static int ParseFile(CPAICustomFile file, enmParsingTypes action)
        {
            Switch();
            // Pins the string so the add-in gets a stable pointer to its characters for the length
            // of the call.
            fixed (char* name = file.SourcePath)
            {
                return Module1.PAIFN_ParseFile(name, (int)action, (IPAICustomFile*)(void*)file.GetPtr());
            }
        }

        /// <summary>
        /// Generates the file's target and gives its text.
        /// </summary>
        internal static string Generate(CPAICustomFile file)
        {
            Assert.Equal(0, ParseFile(file, enmParsingTypes.Generate));
            // Line endings are normalized so expected texts can use "\n" alone.
            return File.ReadAllText(file.TargetPath).Replace("\r\n", "\n");
        }
    

        /// <summary>
        /// The tokens of all resources as "name=text #comment @line:column+length" (only the parts set).
        /// </summary>
        internal static string[] Tokens(CPAICustomFile file)
        {
            // Name and Text are read without a check, so every token must have both, e.g. "k=...
            // @1:8+10".
            return file.Resources.SelectMany(r => r.Tokens).Select(t =>
                t.Properties[enmTokenProperties.Name] + "=" + t.Properties[enmTokenProperties.Text]
                + (t.Properties.ContainsKey(enmTokenProperties.Description) ? " #" + t.Properties[enmTokenProperties.Description] : string.Empty)
                + (t.CustomProperties.ContainsKey("Line") ? " @" + t.CustomProperties["Line"] + ":" + t.CustomProperties["Column"] + "+" + t.CustomProperties["Length"] : string.Empty)).ToArray();
        }

        internal static string[] Log()
        {
            return AppTools.Log.Select(l => l.ToString()).ToArray();
        }

        /// <summary>
        /// Once the next dialog shows, sets its one option and presses OK, as a user would.
        /// </summary>
        internal static void AnswerDialog(bool option)
        {
            // Declared before it is assigned so the handler can unsubscribe itself.
            EventHandler onIdle = null;
            onIdle = (sender, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Namespace.StartsWith("PeldeZo"));
                if (form == null)
                {
                    // No PeldeZo dialog yet; tries again at the next idle.
                    return;
                }
                // Unsubscribes before clicking, so only one dialog is answered.
                Application.Idle -= onIdle;
                // Single throws unless the dialog has exactly one check box.
                form.Controls.OfType<CheckBox>().Single().Checked = option;
                ((Button)form.AcceptButton).PerformClick();
            };
            Application.Idle += onIdle;
        }
    }
}
