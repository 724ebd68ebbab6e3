/*
 * Connects the host's parser interface to the format-specific FileParser objects. ParseFile picks
 * one by file extension and initializes it with the file, action and custom file. It then either
 * answers a count request directly or runs the parser's ParseFile. A FileCheckFailedException from
 * that parse becomes Constants.FileCheckFailed, which AddInComponent.GetErrorText maps to a
 * message. The class also advertises the handled extensions, lists three target path rules and
 * opens the source options dialog.
 */
using PeldeZo.Parsers;
using PeldeZo.Setup.SourceFileOptions;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System;
using System.IO;
using System.Windows.Forms;
using PeldeZo.Resources;

namespace PeldeZo.Components
{
    public class ParserComponent : Parser
    {
        public override int GetCustomParserData(ref CPAICustomParserData parserData)
        {
            // Extensions are separated by semicolons and written without dots.
            parserData.FileExt = "json;resjson;arb";
            parserData.FileDesc = Strings.strFileTypeDescription;
            parserData.Flags = (int)ParserFlags.plfTEXTEXT;

            return 0;
        }

        public override long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
        {
            // Path.GetExtension keeps the leading dot, so the factory receives values such as
            // ".json".
            var extention = Path.GetExtension(filename);
            var fileParser = ParserFactory.Get(extention);

            // With no parser for the extension, a count request gets its own code and every other
            // action returns 0 without reading the file.
            if (fileParser == null)
            {
                if (action == enmParsingTypes.ptCOUNT) // count tokens
                    return 0x800400AC;

                return 0;
            }

            // Initialization comes before the switch, so the parser is set up even for count
            // requests, which then return without parsing.
            fileParser.InitializeParser(filename, action, customFile);

            switch (action)
            {
                case enmParsingTypes.ptCOUNT:
                    return 0x800400AA;
                case enmParsingTypes.ptTOKENIZE:
                    return Tokenize(fileParser);
                default:
                    return Parse(fileParser);
            }
        }

        /// <summary>
        /// Tokenize database
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        private static long Tokenize(FileParser parser)
        {
            return Parse(parser);
        }

        private static long Parse(FileParser parser)
        {
            try
            {
                parser.ParseFile();
            }
            catch (FileCheckFailedException)
            {
                // Only the file-check failure is turned into a code; any other exception leaves
                // this method.
                return Constants.FileCheckFailed;
            }

            return 0;
        }

        public override int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
        {
            return -1;
        }

        public override int GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
        {
            // Indexes 0 to 2 give the JSON, RESJSON and ARB patterns; any other index returns -1
            // with the ref arguments unchanged.
            switch (index)
            {
                case 0:
                    path = "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.json";
                    name = ParserStrings.JsonName;
                    desc = ParserStrings.JsonDesc;
                    break;
                case 1:
                    path = "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.resjson";
                    name = ParserStrings.ResjsonName;
                    desc = ParserStrings.ResjsonDesc;
                    break;
                case 2:
                    path = "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.arb";
                    name = ParserStrings.ArbName;
                    desc = ParserStrings.ArbDesc;
                    break;
                default:
                    return -1;
            }
            return 0;
        }
        public override int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select)
        {
            // Only a select value of 1 opens the dialog. The first options entry is copied into
            // SourceOptions and written back only when the dialog ends with OK.
            if (select == 1)
            {
                var customFileOptions = new SourceOptions();
                customFileOptions.FromFileOptions(fileOptions[0]);
                using (var sourceFileOptions = new SourceFileOptionsForm(customFileOptions))
                {
                    if (sourceFileOptions.ShowDialog() == DialogResult.OK)
                    {
                        customFileOptions.ToFileOptions(fileOptions[0]);
                    }
                }
            }
            return 0;
        }
    }
}
