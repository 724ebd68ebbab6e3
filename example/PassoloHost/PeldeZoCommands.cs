// The PeldeZo add-in's commands: Passolo's part for parsing, generating and checking JSON, RESJSON and ARB files,
// the add-in's setup and file options dialogs, the source view of a token and the parser data, each through
// the framework's PAIFN_* functions. Languages are Passolo language ids (1033 en-US, 1031 de-DE, 1049 ru-RU...).
using Pass.AddIn.Framework.Native;
using Pass.AddIn.Core;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace PassoloHost
{
    internal static unsafe partial class Program
    {
        /// <summary>
        /// The project the PeldeZo commands work in: it keeps the add-in's project settings.
        /// </summary>
        private static readonly CPAIProject PeldeZoProject = new CPAIProject();

        /// <summary>
        /// Switches to PeldeZo and gives the project's custom file for the source file and languages.
        /// </summary>
        private static CPAICustomFile PeldeZoFile(string path, int source, int target)
        {
            // Distinct then Except adds only ids not yet in the list, so calling this again adds
            // nothing. For source 1033 and target 1031 only the fixed set goes in.
            AppTools.Languages.AddRange(new[] { 1033, 1031, 1036, 1049, 1041, 1025, source, target }.Distinct().Except(AppTools.Languages).ToList());
            // Set before Switch, so the add-in is loaded and initialized with this project active.
            AppTools.ActiveProject = PeldeZoProject;
            if (Switch("PeldeZo") == null)
            {
                return null;
            }
            // Made absolute, so neither the parser's path nor the target path below depends on the
            // current folder.
            path = Path.GetFullPath(path);
            string culture = CultureInfo.GetCultureInfo(target).Name;
            return new CPAICustomFile
            {
                SourcePath = path,
                SourceLanguage = source,
                TargetLanguage = target,
                TargetPath = Path.Combine(Path.GetDirectoryName(path), culture, Path.GetFileName(path)),
                Project = PeldeZoProject
            };
        }

        /// <summary>
        /// The fixed block pins the path and gives a null-terminated char pointer that is valid
        /// only inside the block. The HRESULT is printed in hex, then any log lines the parse
        /// wrote.
        /// </summary>
        private static int PeldeZoParse(CPAICustomFile file, enmParsingTypes action)
        {
            int hr;
            fixed (char* name = file.SourcePath)
            {
                hr = Module1.PAIFN_ParseFile(name, (int)action, (IPAICustomFile*)file.GetPtr());
            }
            Console.WriteLine("ParseFile({0}) = 0x{1:X8}", action, hr);
            PrintLog();
            return hr;
        }

        /// <summary>
        /// Formats a dictionary as " key=value" pairs. Strings are quoted and their line breaks
        /// shown as \n, so each resource or token stays on one output line. An empty dictionary
        /// gives an empty string.
        /// </summary>
        private static string PeldeZoProps(IDictionary props)
        {
            string text = string.Empty;
            foreach (DictionaryEntry p in props)
            {
                text += " " + p.Key + "=" + (p.Value is string ? "\"" + ((string)p.Value).Replace("\n", "\\n") + "\"" : p.Value);
            }
            return text;
        }

        private static void PeldeZoPrint(CPAICustomFile file)
        {
            Console.WriteLine("suggested target path rule: " + file.TargetPathRule);
            foreach (CPAIResource res in file.Resources)
            {
                Console.WriteLine("resource {0} \"{1}\"{2}", res.Type, res.Name, PeldeZoProps(res.Properties) + PeldeZoProps(res.CustomProperties));
                foreach (CPAIToken tok in res.Tokens)
                {
                    Console.WriteLine("  token" + PeldeZoProps(tok.Properties) + PeldeZoProps(tok.CustomProperties));
                }
            }
        }

        /// <summary>
        /// The argument at index as an int, or value where it is missing or is an option starting
        /// with "--". A non-numeric argument makes int.Parse throw. For "pz-generate a.json t.txt
        /// --no-metadata", index 2 is the option, so the target stays 1031.
        /// </summary>
        private static int IntArg(string[] args, int index, int value)
        {
            return args.Length > index && !args[index].StartsWith("--") ? int.Parse(args[index]) : value;
        }

        [Command("pz-parse file [sourceLang]")]
        private static int PeldeZoParse(string[] args)
        {
            CPAICustomFile file = PeldeZoFile(args[0], IntArg(args, 1, 1033), 1031);
            if (file == null)
            {
                return 2;
            }
            int hr = PeldeZoParse(file, enmParsingTypes.ptTOKENIZE);
            PeldeZoPrint(file);
            return hr;
        }

        [Command("pz-generate file translations [targetLang [sourceLang]] [--no-metadata] [--discard-comments]")]
        private static int PeldeZoGenerate(string[] args)
        {
            // The target language is argument 2 and the source language argument 3, as the usage
            // gives them.
            CPAICustomFile file = PeldeZoFile(args[0], IntArg(args, 3, 1033), IntArg(args, 2, 1031));
            if (file == null)
            {
                return 2;
            }
            // Lines without "=" are skipped. The key ends at the first "=", so a translation may
            // hold "=" but a key cannot. Where a key is repeated, the last line wins.
            foreach (string line in File.ReadAllLines(args[1]).Where(l => l.Contains("=")))
            {
                // key or source text=translation, \n for a line break
                file.Translations[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1).Replace("\\n", "\n");
            }
            // Both options are written on every run, 0 where the flag is missing, so neither keeps
            // a value set before.
            file.FileOptions.SetProperty("DoNotWriteMetadataToTarget", args.Contains("--no-metadata") ? 1 : 0);
            PeldeZoProject.SetProperty("PeldeZo.DiscardComments", args.Contains("--discard-comments") ? 1 : 0);
            // The culture folder from PeldeZoFile may not exist yet. CreateDirectory does nothing
            // where it does.
            Directory.CreateDirectory(Path.GetDirectoryName(file.TargetPath));
            int hr = PeldeZoParse(file, enmParsingTypes.Generate);
            PeldeZoPrint(file);
            // Printed only where the generate step wrote the file.
            if (File.Exists(file.TargetPath))
            {
                Console.WriteLine("target file {0}:", file.TargetPath);
                Console.WriteLine(File.ReadAllText(file.TargetPath));
            }
            return hr;
        }

        [Command("pz-check file")]
        private static int PeldeZoCheck(string[] args)
        {
            CPAICustomFile file = PeldeZoFile(args[0], 1033, 1031);
            if (file == null)
            {
                return 2;
            }
            // The check's result is not returned. The tokenize result below decides the exit code
            // and the error text.
            PeldeZoParse(file, enmParsingTypes.RunFileCheck);
            PeldeZoPrint(file);
            // A new custom file, so this parse starts without the resources the check recorded.
            int hr = PeldeZoParse(PeldeZoFile(args[0], 1033, 1031), enmParsingTypes.ptTOKENIZE);
            if (hr != 0)
            {
                // new string(char*) reads up to the first null, so the text must end inside these
                // 256 chars.
                char* text = stackalloc char[256];
                Module1.PAIFN_GetErrorText(hr, text, 256);
                Console.WriteLine("GetErrorText(0x{0:X8}): {1}", hr, new string(text));
            }
            return hr;
        }

        [Command("pz-setup")]
        private static int PeldeZoSetup(string[] args)
        {
            // Called only to switch to PeldeZo with this project active. The file it gives is not
            // used.
            PeldeZoFile(".", 1033, 1031);
            // Printed before and after Setup to show whether the dialog changed the project
            // setting.
            Console.WriteLine("project setting PeldeZo.DiscardComments = {0}", PeldeZoProject.GetProperty("PeldeZo.DiscardComments") ?? "(unset)");
            int hr = Module1.PAIFN_Setup();
            Console.WriteLine("Setup = {0}; PeldeZo.DiscardComments = {1}", hr, PeldeZoProject.GetProperty("PeldeZo.DiscardComments") ?? "(unset)");
            return hr;
        }

        [Command("pz-options file")]
        private static int PeldeZoOptions(string[] args)
        {
            CPAIFileOptions options = PeldeZoFile(args[0], 1033, 1031)?.FileOptions;
            if (options == null)
            {
                return 2;
            }
            // &handle serves as a one-element array of options pointers.
            IntPtr handle = options.GetPtr();
            int hr = Module1.PAIFN_EditCustomFileOptions((IPAIFileOptions**)&handle, 1, 1);
            Console.WriteLine("EditCustomFileOptions = {0}; file options:{1}", hr, PeldeZoProps(options.Properties));
            return hr;
        }

        [Command("pz-view file tokenName")]
        private static int PeldeZoView(string[] args)
        {
            CPAICustomFile file = PeldeZoFile(args[0], 1033, 1031);
            if (file == null)
            {
                return 2;
            }
            PeldeZoParse(file, enmParsingTypes.ptTOKENIZE);
            // The first resource holding a token of that name. Names are compared with ==, so the
            // match is case-sensitive.
            CPAIResource res = file.Resources.Find(r => r.Tokens.Exists(t => (string)t.Properties[enmTokenProperties.Name] == args[1]));
            if (res == null)
            {
                Console.WriteLine("no token " + args[1]);
                return 1;
            }
            // Never null here, since res was found by the same test.
            CPAIToken tok = res.Tokens.Find(t => (string)t.Properties[enmTokenProperties.Name] == args[1]);
            Console.WriteLine("token" + PeldeZoProps(tok.Properties) + PeldeZoProps(tok.CustomProperties));

            // the definitions of the token's own properties
            CPAIPropertyDefinitions defs = new CPAIPropertyDefinitions();
            // 24 bytes hold one VARIANT on 64-bit. The object array of the token's custom property
            // names is written into it as a VARIANT array.
            IntPtr names = Marshal.AllocHGlobal(24);
            Marshal.GetNativeVariantForObject(tok.CustomProperties.Keys.ToArray<object>(), names);
            int hr = Module1.PAIFN_GetPropertyDefinitions((tagVARIANT*)names, (IPAIPropertyDefinitions*)defs.GetPtr());
            Marshal.FreeHGlobal(names);
            Console.WriteLine("GetPropertyDefinitions = {0}: {1}", hr, string.Join(", ", defs.Definitions.Select(d => d.Value.Prompt + " " + d.Value.Type + " flags " + d.Value.Flags)));

            CPAIResourceDisplay display = new CPAIResourceDisplay();
            // Display 0 is the resource's first one. Its ID selects the standard resource info
            // below.
            hr = Module1.PAIFN_GetResourceDisplays((IPAIResource*)res.GetPtr(), 0, (PAISTRUCT_RESOURCEDISPLAY*)display.GetPtr());
            Console.WriteLine("GetResourceDisplays(0) = {0}: {1} [{2}] id {3} {4} {5}", hr, display.Name, display.Ident, display.ID, display.Type, display.Flags);

            IntPtr info = IntPtr.Zero;
            hr = Module1.PAIFN_GetStandardResourceInfo((IPAIResource*)res.GetPtr(), (uint)display.ID, (IPAIStandardResourceInfo**)&info);
            if (hr != 0)
            {
                Console.WriteLine("GetStandardResourceInfo = {0}", hr);
                return hr;
            }
            // GetData writes the path of the file the source view shows. A non-zero temporary
            // means that file is deleted after it is read.
            char* path = stackalloc char[256];
            int temporary = 0;
            hr = Module1.StandardResourceInfo_GetData((CInternalStandardResourceInfo*)info, path, &temporary);
            Console.WriteLine("GetData = {0}: {1} (temporary {2})", hr, new string(path), temporary);
            int line = 0, col = 0, len = 0;
            hr = Module1.StandardResourceInfo_GetTokenTextPosition((CInternalStandardResourceInfo*)info, (IPAIToken*)tok.GetPtr(), &line, &col, &len);
            Console.WriteLine("GetTokenTextPosition = {0}: line {1} column {2} length {3}", hr, line, col, len);
            string text = File.ReadAllText(new string(path));
            if (temporary != 0)
            {
                File.Delete(new string(path));
            }
            int start = text.Split('\n').Take(line).Sum(l => l.Length + 1) + col;
            // A position past the text prints "(outside)" instead of making Substring throw.
            Console.WriteLine("source view text there: [{0}]", start >= 0 && start + len <= text.Length ? text.Substring(start, len) : "(outside)");
            return hr;
        }

        [Command("pz-parserdata")]
        private static int PeldeZoParserData(string[] args)
        {
            PeldeZoFile(".", 1033, 1031);
            CPAICustomParserData data = new CPAICustomParserData();
            int hr = Module1.PAIFN_GetCustomParserData((PAISTRUCT_CUSTOMPARSERDATA*)data.GetPtr());
            Console.WriteLine("GetCustomParserData = {0}: {1} \"{2}\" flags {3}", hr, data.FileExt, data.FileDesc, data.Flags);
            // Rules are asked for by index from 0 until a call fails. The failing call is printed
            // too.
            for (int i = 0; ; i++)
            {
                char* name = null, desc = null, rule = null;
                hr = Module1.PAIFN_GetTargetPathRule(i, &name, &desc, &rule);
                Console.WriteLine("GetTargetPathRule({0}) = {1}{2}", i, hr, hr == 0 ? ": " + new string(name) + ": " + new string(rule) + " (" + new string(desc) + ")" : string.Empty);
                // Freed on every round, also after a failure. FreeBSTR does nothing for a null
                // pointer.
                Marshal.FreeBSTR((IntPtr)name);
                Marshal.FreeBSTR((IntPtr)desc);
                Marshal.FreeBSTR((IntPtr)rule);
                if (hr != 0)
                {
                    break;
                }
            }
            char* result = null;
            fixed (char* par = string.Empty, project = "/tmp/p.lpu", src = "/tmp/a.json")
            {
                hr = Module1.PAIFN_QueryTargetPath(par, project, src, 1031, &result);
            }
            // A null result is shown as Passolo's own rule applying.
            Console.WriteLine("QueryTargetPath = {0}: {1}", hr, result == null ? "(Passolo's own rule)" : new string(result));
            Marshal.FreeBSTR((IntPtr)result);
            foreach (string id in new[] { "JsonIcon", "ArbIcon", "None" })
            {
                IntPtr icon = IntPtr.Zero;
                fixed (char* p = id)
                {
                    hr = Module1.PAIFN_GetIconHandle(p, 1, (HICON__**)&icon);
                }
                Console.WriteLine("GetIconHandle({0}) = {1}: {2}", id, hr, icon == IntPtr.Zero ? "no icon" : "icon handle");
            }
            // Always 0; the calls' results are only printed.
            return 0;
        }
    }
}
