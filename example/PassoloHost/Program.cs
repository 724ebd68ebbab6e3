// Does Passolo's part for the add-in framework (Pass.AddIn.Framework): its application tools go to PAIFN_Initialize,
// PAIFN_EnumAddIns lists the add-ins of the folder where the build puts the add-in DLLs (or of the folder given),
// each is switched to, loaded and initialized, then the command's PAIFN_* function is called and what came back
// is printed. A command is a method of Program marked [Command("name args...")]; the add-ins' commands are
// in their own files of this partial class.
using Pass.AddIn.Framework.Native;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PassoloHost
{
    /// <summary>
    /// Marks a command; the usage gives its name first, then its arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class CommandAttribute : Attribute
    {
        public CommandAttribute(string usage)
        {
            Usage = usage;
        }

        public string Usage { get; }
    }

    /// <summary>
    /// One add-in found by PAIFN_EnumAddIns and the data its Initialize gave.
    /// </summary>
    internal class AddInEntry
    {
        public int Index { get; set; }
        public string Path { get; set; }
        public CPAIInit Init { get; set; }
        public CPAIAddIn AddIn { get; set; }
    }

    internal static unsafe partial class Program
    {
        /// <summary>
        /// Passolo's application tools: languages, user, add-in folders; its log lines are printed by PrintLog.
        /// </summary>
        internal static readonly CPAIApplicationTools AppTools = new CPAIApplicationTools();

        /// <summary>
        /// The add-ins that Start found.
        /// </summary>
        internal static readonly List<AddInEntry> AddIns = new List<AddInEntry>();

        private static int _logged;

        /// <summary>
        /// Commands are found by the first word of their usage. With no command or an unknown one,
        /// every usage is printed and 2 is returned.
        /// </summary>
        private static int Main(string[] args)
        {
            List<MethodInfo> commands = new List<MethodInfo>();
            foreach (MethodInfo method in typeof(Program).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                CommandAttribute command = method.GetCustomAttribute<CommandAttribute>();
                if (command == null)
                {
                    continue;
                }
                if (args.Length > 0 && command.Usage.Split(' ')[0] == args[0])
                {
                    // The command gets the arguments after its name.
                    string[] rest = new string[args.Length - 1];
                    Array.Copy(args, 1, rest, 0, rest.Length);
                    // Exceptions thrown by the command come wrapped in a
                    // TargetInvocationException.
                    int result = (int)method.Invoke(null, new object[] { rest });
                    PrintLog();
                    return result;
                }
                commands.Add(method);
            }
            Console.WriteLine("usage: PassoloHost <command>, the commands:");
            commands.ForEach(m => Console.WriteLine("  " + m.GetCustomAttribute<CommandAttribute>().Usage));
            return 2;
        }

        /// <summary>
        /// Gives the application tools to the framework's PAIFN_Initialize and lists the add-ins of the folder
        /// (null: this program's folder) with PAIFN_EnumAddIns.
        /// </summary>
        internal static int Start(string folder)
        {
            // A null folder means the folder of this program's assembly, made absolute.
            AppTools.SetProperty(ATProperties.INIT_ADDINSPATH, Path.GetFullPath(folder ?? Path.GetDirectoryName(typeof(Program).Assembly.Location)));
            AppTools.SetProperty(ATProperties.INIT_USERNAME, Environment.UserName);
            // Languages a command added before Start are kept; the defaults go in only where the
            // list is empty.
            if (AppTools.Languages.Count == 0)
            {
                AppTools.Languages.AddRange(new[] { 1033, 1031, 1036 });
            }
            // Cleared so a repeated Start does not list add-ins twice.
            AddIns.Clear();
            Module1.PAIFN_SwitchAddIn(uint.MaxValue);
            int hr = Module1.PAIFN_Initialize(null, (IPAIApplicationTools*)AppTools.GetPtr(), null);
            // 604 bytes for PAISTRUCT_ADDININFO: an int index at offset 0, then a null-terminated
            // UTF-16 path at offset 4, room for (604 - 4) / 2 = 300 chars.
            IntPtr info = Marshal.AllocHGlobal(604);
            // Enumerates from index 0 until the call returns non-zero.
            for (int i = 0; Module1.PAIFN_EnumAddIns(i, (PAISTRUCT_ADDININFO*)info) == 0; i++)
            {
                AddIns.Add(new AddInEntry { Index = Marshal.ReadInt32(info), Path = new string((char*)(info + 4)) });
            }
            Marshal.FreeHGlobal(info);
            return hr;
        }

        /// <summary>
        /// Switches to the add-in, loads and initializes it as Passolo does; gives the PAIFN_Initialize result.
        /// </summary>
        internal static int Switch(AddInEntry addIn)
        {
            // New objects on each switch, so nothing from an earlier Initialize remains.
            addIn.Init = new CPAIInit();
            addIn.AddIn = new CPAIAddIn();
            // The version data is not read; the buffer only receives it and is freed after the
            // load.
            IntPtr version = Marshal.AllocHGlobal(52);
            Module1.PAIFN_SwitchAddIn((uint)addIn.Index);
            Module1.PAIFN_LoadAddIn((PAISTRUCT_INTERFACE_VERSION*)version);
            Marshal.FreeHGlobal(version);
            int hr = Module1.PAIFN_Initialize((PAISTRUCT_INIT*)addIn.Init.GetPtr(), (IPAIApplicationTools*)AppTools.GetPtr(), (IPAIAddIn*)addIn.AddIn.GetPtr());
            return hr;
        }

        /// <summary>
        /// Starts, then switches to the add-in whose DLL has that name (e.g. "PeldeZo"); null where none has or its Initialize fails.
        /// </summary>
        internal static AddInEntry Switch(string name)
        {
            // Start runs on every named switch. The match is on the file name without extension,
            // ignoring case, and takes the first one.
            Start(null);
            AddInEntry addIn = AddIns.Find(a => string.Equals(Path.GetFileNameWithoutExtension(a.Path), name, StringComparison.OrdinalIgnoreCase));
            if (addIn == null)
            {
                Console.WriteLine("add-in not found: " + name);
                return null;
            }
            if (Switch(addIn) != 0)
            {
                Console.WriteLine("add-in not initialized: " + name);
                return null;
            }
            return addIn;
        }

        /// <summary>
        /// Prints the log lines written since the last call.
        /// </summary>
        internal static void PrintLog()
        {
            // _logged is the index of the first line not yet printed, so each line is printed
            // once.
            for (; _logged < AppTools.Log.Count; _logged++)
            {
                Console.WriteLine("log " + AppTools.Log[_logged]);
            }
        }

        [Command("list [folder]")]
        private static int List(string[] args)
        {
            Start(args.Length > 0 ? args[0] : null);
            Console.WriteLine("{0} add-in(s) in {1}", AddIns.Count, AppTools.GetProperty(ATProperties.INIT_ADDINSPATH));
            foreach (AddInEntry addIn in AddIns)
            {
                // Each add-in is initialized in turn so its Init holds the name, ident and info
                // text printed.
                int hr = Switch(addIn);
                Console.WriteLine("{0}: {1} (Initialize = {2}): {3} [{4}] {5}", addIn.Index, Path.GetFileName(addIn.Path), hr, addIn.Init.Name, addIn.Init.Ident, addIn.Init.InfoText);
            }
            return 0;
        }
    }
}
