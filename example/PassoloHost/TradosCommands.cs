// The DnTradosStudio commands: Passolo's part for the Trados Studio add-in. Each gives the add-in data folder
// (INIT_ADDINDATAPATH: it holds TradosStudioSettings.xml and TradosStudioServers.xml) to PAIFN_Initialize,
// calls one translation function, prints what came back, then PAIFN_Exit (Main prints the log lines).
using Pass.AddIn.Framework.Native;
using Pass.AddIn.Core;
using System;
using System.IO;

namespace PassoloHost
{
    internal static unsafe partial class Program
    {
        [Command("trados-store <datafolder> <source> <translation> [lang1 lang2]")]
        private static int TradosStore(string[] args)
        {
            // Too few arguments or the add-in not found or not initialized give 2.
            if (args.Length < 3 || SwitchTrados(args[0]) == null)
            {
                return 2;
            }
            int hr;
            fixed (char* src = args[1], trn = args[2])
            {
                // The language ids are cast to ushort, so values above 65535 wrap.
                hr = Module1.PAIFN_StoreTranslation(src, trn, (ushort)IntArg(args, 3, 1033), (ushort)IntArg(args, 4, 1031), 0);
            }
            Console.WriteLine("StoreTranslation \"{0}\" -> \"{1}\": {2}", args[1], args[2], hr);
            return ExitTrados(hr);
        }

        [Command("trados-fuzzy <datafolder> <text> [minmatch maxcount lang1 lang2]")]
        private static int TradosFuzzy(string[] args)
        {
            return TradosSearch(args, false, false);
        }

        [Command("trados-pretranslate <datafolder> <text> [minmatch maxcount lang1 lang2] (takes one translation)")]
        private static int TradosPretranslate(string[] args)
        {
            return TradosSearch(args, true, false);
        }

        [Command("trados-concordance <datafolder> <text> [minmatch maxcount lang1 lang2]")]
        private static int TradosConcordance(string[] args)
        {
            return TradosSearch(args, false, true);
        }

        private static int TradosSearch(string[] args, bool pretranslation, bool concordance)
        {
            if (args.Length < 2 || SwitchTrados(args[0]) == null)
            {
                return 2;
            }
            // Defaults are minmatch 70, maxcount 5 and 1033 -> 1031. A pre-translation gets
            // capacity 1 to take one translation, the others 0.
            CPAITranslations trans = new CPAITranslations { SourceLanguage = IntArg(args, 4, 1033), TargetLanguage = IntArg(args, 5, 1031), IsPretranslation = pretranslation, Capacity = pretranslation ? 1 : 0 };
            int hr;
            fixed (char* str = args[1])
            {
                IPAITranslations* ptr = (IPAITranslations*)(void*)trans.GetPtr();
                hr = concordance ? Module1.PAIFN_GetConcordances(str, IntArg(args, 2, 70), IntArg(args, 3, 5), ptr) : Module1.PAIFN_Translate(str, IntArg(args, 2, 70), IntArg(args, 3, 5), ptr);
            }
            Console.WriteLine("{0} \"{1}\" ({2} -> {3}): {4}, {5} match(es)", concordance ? "GetConcordances" : pretranslation ? "Translate (pre-translation)" : "Translate", args[1], trans.SourceLanguage, trans.TargetLanguage, hr, trans.Matches.Count);
            foreach (TranslationMatch match in trans.Matches)
            {
                Console.WriteLine("  " + match);
            }
            return ExitTrados(hr);
        }

        private static AddInEntry SwitchTrados(string dataFolder)
        {
            // Set before Switch, because Switch runs Start and PAIFN_Initialize, which get
            // AppTools with this folder.
            AppTools.SetProperty(ATProperties.INIT_ADDINDATAPATH, Path.GetFullPath(dataFolder));
            return Switch("DnTradosStudio");
        }

        /// <summary>
        /// PAIFN_Exit ends every Trados command; the function's result is returned unchanged.
        /// </summary>
        private static int ExitTrados(int hr)
        {
            Module1.PAIFN_Exit();
            return hr;
        }
    }
}
