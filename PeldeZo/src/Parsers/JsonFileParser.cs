/*
 * Reads a JSON source file, strips its comments, parses the rest into a Newtonsoft DOM, then walks
 * the DOM and collects every string value together with the object and array path that leads to
 * it. IsFileStructureOk does the loading and must succeed before ParseFile can use _jdom and
 * _comments. ParseFile sorts the collected strings by path into resources and creates one token
 * per string with its key, value, preceding comment and source position. In generate mode it
 * writes each translation back into the DOM and saves the whole DOM to the target file. Numbers,
 * booleans and nulls are never collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldeZo.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;

namespace PeldeZo.Parsers
{
    internal class JsonFileParser : FileParser
    {
        /// <summary>
        /// DOM produced by IsFileStructureOk; in generate mode ParseFile replaces its string tokens
        /// in place before serializing it.
        /// </summary>
        private JObject _jdom;
        /// <summary>
        /// Resource that new tokens are added to; ChangeResourcePath swaps it whenever the path
        /// group changes.
        /// </summary>
        private CPAIResource _resource;
        /// <summary>
        /// Strings gathered by HandleJObject/HandleJToken, rebuilt on every ParseFile call.
        /// </summary>
        private List<JsonParserString> _jpsList;
        /// <summary>
        /// Comments removed by the Uncommenter; null until IsFileStructureOk has run.
        /// </summary>
        private List<Comment> _comments;

        /// <summary>
        /// Replaces the current resource with the one for the given path under the JSON root and
        /// sets its icon properties again on every switch.
        /// </summary>
        private void ChangeResourcePath(string path)
        {
            _resource = CustomFile.HandleResource(Constants.JsonRoot, path, RESTypes.TokenL2, 0);
            _resource.SetProperty(enmResourceProperties.IconIdx, 1);
            _resource.SetProperty(enmResourceProperties.IconStr, "JSON Parser:JsonIcon");
        }

        /// <summary>
        /// Visits string properties first, then arrays, then nested objects, so each object's own
        /// strings are collected before its children; properties of any other token type are
        /// skipped.
        /// </summary>
        private void HandleJObject(JObject jObject, string parentPath)
        {
            IEnumerable<JProperty> properties = jObject.Properties();
            IEnumerable<JProperty> stringList = properties.Where(prop => (prop.Value.Type == JTokenType.String));
            IEnumerable<JProperty> jArrayList = properties.Where(prop => (prop.Value.Type == JTokenType.Array));
            IEnumerable<JProperty> jObjectList = properties.Where(prop => (prop.Value.Type == JTokenType.Object));

            if (stringList.Any())
                foreach (JProperty prop in stringList)
                    HandleJToken(prop.Value, parentPath, prop.Name);

            foreach (JProperty prop in jArrayList)
                HandleJToken(prop.Value, parentPath, prop.Name);

            foreach (JProperty prop in jObjectList)
                HandleJToken(prop.Value, parentPath, prop.Name);
        }

        /// <summary>
        /// Example: for {"a":{"b":"x","c":["y","z"]}}, "b" is stored with path "a", while array "c"
        /// gives currentPath "a\c" and its elements are stored with path "a\c" and names "c.1" and
        /// "c.2".
        /// </summary>
        private void HandleJToken(JToken jToken, string parentPath, string tokenName)
        {
            string currentPath = ((parentPath == string.Empty) ? (tokenName) : (parentPath + "\\" + tokenName));
            switch (jToken.Type)
            {
                case JTokenType.String:
                {
                    var jps = new JsonParserString(parentPath, tokenName, jToken);
                    _jpsList.Add(jps);
                    break;
                }
                case JTokenType.Object:
                {
                    var jObject = (JObject)jToken;
                    HandleJObject(jObject, currentPath);
                    break;
                }
                case JTokenType.Array:
                {
                    var jArray = (JArray)jToken;
                    for (int jndx = 0; jndx < jArray.Count(); ++jndx)
                        HandleJToken(jArray[jndx], currentPath, tokenName + "." + (jndx + 1));
                    break;
                }
            }
        }

        private bool IsGeneratingTarget
        {
            get { return (Action == enmParsingTypes.ParsingActionGenerate); }
        }

        /// <summary>
        /// Peeks at the first four bytes only to warn; the file is read afterwards regardless of
        /// the result.
        /// </summary>
        private void CheckSourceFileEncoding()
        {
            using (FileStream fs = new FileStream(SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (!fs.CanSeek)
                    Tools.WriteWarningLog(string.Format(Strings.wrnEncodingUnknown, SourceFile));

                var enc = new byte[4];
                fs.Read(enc, 0, 4);
                // Logs a warning only when the header matches none of the four fixed leading byte
                // patterns.
                if ((enc[0] != 0xef) || (enc[1] != 0xbb) || (enc[2] != 0xbf))
                    if ((enc[0] != 0xff) || (enc[1] != 0xfe))
                        if ((enc[0] != 0xfe) || (enc[1] != 0xff))
                            if ((enc[0] != 0x00) || (enc[1] != 0x00) || (enc[2] != 0xfe) || (enc[3] != 0xff))
                                Tools.WriteWarningLog(string.Format(Strings.wrnEncodingASCII, SourceFile));
            }
        }

        /// <summary>
        /// Loads, uncomments and parses the source file as a side effect, so ParseFile depends on
        /// it to fill _jdom and _comments; every failure returns false.
        /// </summary>
        internal override bool IsFileStructureOk
        {
            get
            {
                CheckSourceFileEncoding();
                string jsonText = File.ReadAllText(SourceFile);

                // Comments are taken out before parsing because the JSON parser is given only the
                // processed text; they are kept for matching to tokens later.
                var uncommenter = new Uncommenter(UncommentType.Replace);
                jsonText = uncommenter.Process(jsonText, false);
                _comments = uncommenter.Comments;

                // String must not be empty nor contain whitespaces only.
                if (string.IsNullOrWhiteSpace(jsonText))
                {
                    // In structure-check mode, failures are reported only through the return
                    // value, without log entries; the same rule applies below.
                    if (Action != enmParsingTypes.ParsingActionCheckStruct)
                        Tools.WriteErrorLog(string.Format(Strings.errOnlyWhitespaceChars, SourceFile));
                    return false;
                }

                // Do the actual parsing: Check lexical and semantical correctness and build the DOM (Document Object Model).
                try
                {
                    // JObject.Parse also fails when the top-level value is not an object, for
                    // example an array.
                    _jdom = JObject.Parse(jsonText);
                }
                catch (JsonReaderException jre)
                {
                    if (Action != enmParsingTypes.ParsingActionCheckStruct)
                    {
                        Tools.WriteErrorLog(string.Format(Strings.errInvalidJson, SourceFile));
                        Tools.WriteMessageLog(string.Format(Strings.msgDetails, jre.Message));
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    if (Action != enmParsingTypes.ParsingActionCheckStruct)
                    {
                        Tools.WriteErrorLog(string.Format(Strings.errCannotParse, SourceFile));
                        Tools.WriteMessageLog(string.Format(Strings.msgDetails, ex.Message));
                    }
                    return false;
                }

                // Check if there's anything to parse
                if (_jdom.Count == 0)
                {
                    if (Action != enmParsingTypes.ParsingActionCheckStruct)
                        Tools.WriteWarningLog(string.Format(Strings.errNoJsonStrings, SourceFile));
                    // An empty root such as {} counts as a failed check, even though it is valid
                    // JSON.
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// In generate mode the target file is written from the modified DOM, so it holds none of
        /// the stripped comments.
        /// </summary>
        internal override void ParseFile()
        {
            if (Action == enmParsingTypes.ParsingActionCheckStruct)
            {
                // Structure-check mode only registers the document resource and parses nothing.
                CustomFile.HandleResource(Constants.JsonRoot, Constants.Doc, RESTypes.TokenL2, 0);
                return;
            }

            // Strings at the root level have an empty path, so they go to this default resource.
            if (_resource == null)
                ChangeResourcePath(Constants.Strings);

            // This call performs the actual loading; without it _jdom would be stale or null.
            if (!IsFileStructureOk)
                throw new FileCheckFailedException();

            _jpsList = new List<JsonParserString>();
            HandleJObject(_jdom, string.Empty);

            string lastPath = string.Empty;
            // OrderBy is a stable sort, so strings with the same path keep their collection order
            // while resources are switched once per distinct path.
            foreach (JsonParserString jps in _jpsList.OrderBy(jps => jps.Path))
            {
                // Changes the resource as soon as the path changes.
                if ((jps.Path != string.Empty) && (jps.Path != lastPath))
                {
                    // For example, path "a\c" leads to the resource "a\c\strings".
                    ChangeResourcePath(jps.Path + "\\strings");
                    lastPath = jps.Path;
                }

                // In generate mode each string's JToken is then replaced by the token's
                // translation.
                CPAIToken token = _resource.GetToken(0, true);
                token.SetProperty(enmTokenProperties.TokenKey, jps.Name);
                token.SetProperty(enmTokenProperties.TokenCurrRef, jps.Value);

                // Associate parsed token with the comment on the line above it
                if ((_comments != null) && (_comments.Any()))
                {
                    // Locator.Line is already zero-based and is -1 when there is no line info, so
                    // strings without a position look for a comment ending on line -2.
                    Comment comment = _comments.FirstOrDefault(c => c.LineEnd == (jps.Locator.Line - 1));
                    if ((comment != null) && (!string.IsNullOrWhiteSpace(comment.Value)))
                        token.SetProperty(enmTokenProperties.TokenComment, comment.Value);
                }

                token.VolatileHighlightInfo(jps.Locator);
                _resource.HandleToken();

                // Generation job
                if (IsGeneratingTarget)
                    jps.JTok.Replace(token.GetProperty(enmTokenProperties.TokenCurrRef, PropSelectionType.Translation) as string);
            }

            // Only generate mode goes on to write a file.
            if (!IsGeneratingTarget)
                return;

            var jsonString = JsonConvert.SerializeObject(_jdom, Formatting.Indented);

            // The JSON is written to a temporary file first and then moved onto the target.
            var path = Path.GetTempFileName();
            File.AppendAllText(path, jsonString);

            string targetfile = CustomFile.GetTargetFile();

            // File.Move throws if the destination exists, hence the delete.
            if (File.Exists(targetfile))
                File.Delete(targetfile);
            File.Move(path, targetfile);
        }

        /// <summary>
        /// Holds one collected string: its group path, its display name, its text, the live JToken
        /// used for write-back, and its source position.
        /// </summary>
        private class JsonParserString
        {
            internal JToken JTok { get; private set; }
            internal PrimitiveLocator Locator { get; private set; }
            internal string Path { get; private set; }
            internal string Name { get; private set; }
            internal string Value { get; private set; }

            internal JsonParserString(string path, string name, JToken jtok)
            {
                Path = path;
                Name = name;
                Value = jtok.Value<string>();
                JTok = jtok;
                var li = (IJsonLineInfo)jtok;
                // JToken implements IJsonLineInfo; without line info the locator gets -1 for line
                // and column.
                Locator = (li.HasLineInfo() ? new PrimitiveLocator(Name, Value, li.LineNumber, li.LinePosition) : new PrimitiveLocator(Name, Value));
            }
        }

        /// <summary>
        /// After the base setup, the custom file is asked to use the default target path rule.
        /// </summary>
        public override void InitializeParser(string sourcefile, enmParsingTypes action, CPAICustomFile customFile)
        {
            base.InitializeParser(sourcefile, action, customFile);
            CustomFile.SuggestTargetPathRule(enmPathRule.TargetDefault);
        }
    }
}
