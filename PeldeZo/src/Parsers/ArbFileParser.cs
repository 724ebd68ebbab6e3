using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Pass.AddIn.Core;

using PeldeZo.Components;
using PeldeZo.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PeldeZo.Parsers
{
    /// <summary>
    /// FileParser subclass that handles files with .arb extension
    /// </summary>
    internal class ArbFileParser : FileParser
    {
        /// <summary>
        /// Contains data about an 'ARB file'
        /// </summary>
        private class ArbRegisterCall
        {
            /// <summary>
            /// Prefix text that comes before '{'
            /// </summary>
            internal string Prefix { get; private set; }

            /// <summary>
            /// Suffix text that comes after last '}'
            /// </summary>
            internal string Suffix { get; private set; }

            /// <summary>
            /// JSON object - The content between the first'{' and last '}'
            /// </summary>
            internal string JsonObj { get; private set; }

            /// <summary>
            /// True if the JSON object was cut out of its surrounding prefix and suffix text
            /// </summary>
            internal bool HasPrefixAndSuffix { get; private set; }

            /// <summary>
            /// Splits the content at the first '{' and the last '}'. For x({"a":"b"}) indexStart is
            /// 2 and indexEnd is 10, so Prefix is "x(", JsonObj is {"a":"b"} and Suffix is ")".
            /// </summary>
            internal ArbRegisterCall(string arbContent)
            {
                int indexStart = arbContent.IndexOf('{');
                int indexEnd = arbContent.LastIndexOf('}');
                // Computed before validation, but only used once both indices are known to be
                // valid.
                int jsonObjLength = indexEnd - indexStart + 1;
                string prefix = indexStart >= 0 ? arbContent.Substring(0, indexStart) : string.Empty;
                string suffix = indexEnd >= 0 ? arbContent.Substring(indexEnd + 1) : string.Empty;

                // With no braces, or with the last '}' before the first '{', the whole content is
                // kept as JsonObj and Prefix and Suffix stay null. The JSON parse then decides
                // whether the file is usable.
                if (indexStart < 0 ||
                    indexEnd < 0 ||
                    indexStart >= indexEnd)
                {
                    HasPrefixAndSuffix = false;
                    JsonObj = arbContent;
                    Prefix = null;
                    Suffix = null;
                    return;
                }

                HasPrefixAndSuffix = true;
                JsonObj = arbContent.Substring(indexStart, jsonObjLength);
                Prefix = prefix;
                Suffix = suffix;
            }
        }

        /// <summary>
        /// None covers numbers, arrays, and objects under keys without '@'. PopulateDictionaries
        /// ignores them.
        /// </summary>
        private enum ArbPairType
        {
            Normal,
            JObject,
            Readonly,
            None
        }
        private ArbRegisterCall _arbRegisterCall;
        /// <summary>
        /// Static, so every parser instance sees the languages most recently set by ParseFile.
        /// </summary>
        private static int _sourceLanguage;
        private static int _targetLanguage;
        private Dictionary<string, object> _dict;
        private Dictionary<string, string> _stringsDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _commentsDictionary = new Dictionary<string, string>();
        private bool IsGeneratingTarget
        {
            get { return Action == enmParsingTypes.Generate; }
        }

        /// <summary>
        /// Parsed content of file without Comments
        /// </summary>
        private JObject _jdom;
        private string _originalText;
        /// <summary>
        /// Read once per parser and cached. ForceUnicodeEscape runs before caching, so every later
        /// position lookup against this text sees the escaped form.
        /// </summary>
        private string OriginalText
        {
            get
            {
                if (_originalText != null)
                {
                    return _originalText;
                }

                _originalText = File.ReadAllText(SourceFile);
                Extensions.ForceUnicodeEscape(ref _originalText);

                return _originalText;
            }
        }

        /// <summary>
        /// Inserts additional fields that could be defined inside any ARB string
        /// field/value pair, if client provided those.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        private static void FillCustomProperties(CPAIWrapperBase resource,
                                                 IDictionary<string, object> dict,
                                                 string key)
        {
            // key = "@" + resourceIdentifier
            if (dict.ContainsKey(key) == false)
            {
                return;
            }

            // This bit of code assumes that an @keyword can contain
            // either a string or any other valid JObject
            var resAttribsObj = dict[key] as JObject;

            // A missing @ entry, or one that holds a string or any other non-object value, adds
            // nothing.
            if (resAttribsObj == null)
            {
                // Proceed only if the expected type was found
                return;
            }

            // Only string and object attributes are copied. Numbers, booleans and arrays are
            // skipped.
            foreach (JProperty resAttribProp in resAttribsObj.Properties())
            {
                // Check first for standard (string) attributes
                if (resAttribProp.Value.Type == JTokenType.String)
                {
                    SetProperty(resource, resAttribProp.Name, resAttribProp.Value.Value<string>());
                }

                // Structured attributes are stored as flattened text
                if (resAttribProp.Value.Type == JTokenType.Object)
                {
                    // Example: {"type":"text"} serializes indented as {, "type": "text", } on
                    // three lines. Stripping the braces and quotes and trimming leaves type: text.
                    var serObject = JsonConvert.SerializeObject(resAttribProp.Value, Formatting.Indented);
                    if (serObject[0] == '{' &&
                        serObject[serObject.Length - 1] == '}')
                    {
                        serObject = serObject.Substring(1, serObject.Length - 2);
                    }

                    // Every double quote is removed, including any inside attribute values.
                    serObject = serObject.Replace("\"", string.Empty).Trim();

                    SetProperty(resource, resAttribProp.Name, serObject);
                }
            }
        }

        /// <summary>
        /// Tokens also copy the comment attribute into Description, matched case-insensitively.
        /// Resources get only the raw property, and other wrapper types get nothing.
        /// </summary>
        private static void SetProperty(CPAIWrapperBase resource,
                                        string name,
                                        string value)
        {
            var token = resource as CPAIToken;
            if (token != null)
            {
                token.SetProperty(name, value);
                if (name.Equals(Constants.ArbCommentProperty,
                                StringComparison.InvariantCultureIgnoreCase))
                {
                    token.SetProperty(enmTokenProperties.Description, value);
                }
            }
            else
            {
                var res = resource as CPAIResource;
                if (res != null)
                {
                    res.SetProperty(name, value);
                }
            }
        }

        private static ArbPairType GetPairType(KeyValuePair<string, object> pair)
        {
            if (pair.Key.StartsWith("@@") && pair.Value is string)
            {
                return ArbPairType.Readonly;
            }
            
            if (pair.Key.StartsWith("@") && pair.Value is JObject)
            {
                return ArbPairType.JObject;
            }

            if (pair.Value is string)
            {
                return ArbPairType.Normal;
            }

            return ArbPairType.None;
        }
        /// <summary>
        /// Uses Add on instance dictionaries, so it must run once per parser instance. A second
        /// call throws on the keys already present.
        /// </summary>
        private void PopulateDictionaries()
        {
            ArbPairType pairType;

            foreach (var pair in _dict)
            {
                pairType = GetPairType(pair);

                switch (pairType)
                {
                    case ArbPairType.Readonly:
                        // Readonly values are added without normalizing apostrophes.
                        _stringsDictionary.Add(pair.Key, pair.Value as string);
                        break;

                    case ArbPairType.JObject:
                        // An '@' object can contain additional information
                        // (such as a description) for the current 'key'.
                        var resAttribsObj = pair.Value
                                                as IEnumerable<KeyValuePair
                                                      <string, JToken>>;
                        // JObject enumerates as string/JToken pairs. The first non-empty comment
                        // wins, and empty comments keep the search going.
                        foreach (var keyValPair in resAttribsObj)
                        {
                            if (keyValPair.Key.Equals(Constants.ArbCommentProperty,
                                                       StringComparison.CurrentCultureIgnoreCase))
                            {
                                var token = keyValPair.Value;
                                var tValue = token.Value<string>();
                                if (string.IsNullOrEmpty(tValue) == false)
                                {
                                    // We use pair.Key since it contains
                                    // the prefix '@'
                                    _commentsDictionary
                                        .AddValueOrUpdateExisting(pair.Key.TrimStart('@'),
                                                                  tValue);
                                    break;
                                }
                            }
                        }

                        break;

                    case ArbPairType.Normal:
                        var strValue = pair.Value as string;
                        // Apostrophes are normalized only for normal strings. "@@" values go in
                        // unchanged.
                        strValue = strValue.NormalizeApostrophes();
                        _stringsDictionary.Add(pair.Key, strValue);
                        break;
                }
            }
        }

        private void HandleSimpleResource(CPAIResource res,
                                          PrimitiveLocator pl)
        {
            pl.SetLineInfo(_jdom);
            // A negative column with a valid line is the case handed to AlterForMultiLine, which
            // works on OriginalText.
            if (pl.Column < 0 && pl.Line >= 0)
            {
                // Properly handles multi-lined ARB files
                pl.AlterForMultiLine(OriginalText);
            }

            var resToken = res.GetToken(0, true);
            resToken.SetProperty(enmTokenProperties.Name, pl.Key);
            resToken.SetProperty(enmTokenProperties.Text, pl.TextValue);

            // "@@" values are translatable too, so they get the template and curly-pair flags.
            if (pl.Key.StartsWith("@@"))
            {
                // @@ keywords are translatable too, so signal the hub
                // that it must escape curly braces.
                resToken.SetProperty(enmTokenProperties.TemplateNumber, 1);
                resToken.SetProperty(enmTokenProperties.DP_CanContainCurlyPairs, 1);
            }

            if (_commentsDictionary.ContainsKey(pl.Key))
            {
                resToken.SetProperty(enmTokenProperties.Description,
                                     _commentsDictionary[pl.Key]);
            }

            // Keys starting with '@', including "@@", get no custom attributes and no highlight
            // info.
            if (pl.Key.StartsWith("@") == false)
            {
                FillCustomProperties(resToken, _dict, "@" + pl.Key);
                resToken.VolatileHighlightInfo(pl);
            }

            // Called only after every property of the token is set.
            res.HandleToken();

            // Only target generation continues from here
            if (IsGeneratingTarget == false)
            {
                return;
            }

            // Update _dict so that it can be reserialized.
            if (_dict.ContainsKey(pl.Key) == false ||
                _dict[pl.Key] is string == false)
            {
                // Metadata and other stuff should be retained as is.
                return;
            }

            // Only string values reach this point, so metadata objects are never rewritten.
            var locales = AddInComponent.AllLanguageLocales;

            // @@locale is a special case: the value is replaced
            // with the target locale
            if (pl.Key == "@@locale" &&
                locales.ContainsKey(_targetLanguage))
            {
                var locale = locales[_targetLanguage];

                // Examples: "en-us" becomes "en_US", "fr" becomes "fr", and "zh-Hant-TW" has three
                // parts and becomes "zh-hant-tw".
                if (locale.Contains("-"))
                {
                    var split = locale.Split('-');
                    if (split.Length == 2)
                    {
                        locale = split[0].ToLower() + "_" + split[1].ToUpper();
                    }
                    else
                    {
                        locale = locale.ToLower();
                    }
                }
                else
                {
                    locale = locale.ToLower();
                }

                _dict[pl.Key] = locale;
            }
            else
            {
                // Every other string takes the token's target text. GetTargetFileText later
                // injects it into the output.
                var value = resToken.GetProperty(enmTokenProperties.Text,
                                                 PropSelectionType.Target)
                                        as string;
                _dict[pl.Key] = value;
            }
        }

        private void HandlePluralResource(CPAIResource res,
                                          PrimitiveLocator pl,
                                          Dictionary<string, string> pluralsDictionary)
        {
            pl.SetLineInfo(_jdom);
            if (pl.Column < 0 && pl.Line >= 0)
            {
                // Properly handles multi-lined ARB files
                pl.AlterForMultiLine(OriginalText);
            }

            // If we're parsing an invalid file, still try to correct
            // the ones that can be easily recognized (such as numeric
            // resources), alse take into account that some resource
            // formats such as .properties have multiple ways of writing
            // a logically same number expression
            foreach (var pair in Constants.AcceptedPluralForms)
            {
                // Alternate spellings of plural keys are renamed to the standard names before any
                // lookup below.
                pluralsDictionary.ReplaceAcceptedKeyWithStandard(pair.Key, pair.Value);
            }

            // Basic rule is if the target language doesn't support a particular
            // plural form, it's completely ignored in generation.
            var srcPluralForms = _sourceLanguage.GetPluralisationFormsList();
            pluralsDictionary.CheckListForKey(srcPluralForms, pl.Key);

            // Loaded lazily, and only when generating a target.
            List<string> tPluralForms = null;
            var cleanDictionary = new Dictionary<string, string>();
            // Outside target generation, every form in AllPluralForms produces a token, with empty
            // text where the source lacks it. When generating, forms the target language does not
            // support are skipped.
            foreach (var pluralForm in Constants.AllPluralForms)
            {
                var pfText = "";

                if (IsGeneratingTarget)
                {
                    if (tPluralForms == null)
                    {
                        tPluralForms = _targetLanguage.GetPluralisationFormsList();
                    }

                    // We must take only plural forms supported by the target!
                    if (tPluralForms.Contains(pluralForm) == false)
                    {
                        continue;
                    }
                }

                // Simple rule: if the source specified a resource
                // for current pluralform iteration, use it
                if (srcPluralForms.Contains(pluralForm) &&
                    pluralsDictionary.ContainsKey(pluralForm))
                {
                    // Source text is used only if the source language supports the form and the
                    // file defines it.
                    pfText = pluralsDictionary[pluralForm];
                }

                var resPToken = res.GetToken(0, true);
                resPToken.SetProperty(enmTokenProperties.Name,
                                      pl.Key + "." + pluralForm);
                resPToken.SetProperty(enmTokenProperties.Text, pfText);

                // Map the correct plural form on per-file basis
                var currentJObj = JObject.Parse(pl.TextValue);
                var tempPlfToken = currentJObj.SelectToken(pluralForm);

                var actualPluralForm = pluralForm;

                // The file may spell the form with an accepted alias. The first alias that maps to
                // it is used, so the locator matches the key as written.
                if (tempPlfToken == null)
                {
                    // This particular file is missing this pluralform!
                    // Attempt to find it, using our plural map.

                    var pfMap = Constants.AcceptedPluralForms;
                    foreach (var result in pfMap.Where(kvp => kvp.Value == pluralForm))
                    {
                        // Shortcut
                        actualPluralForm = result.Key;
                        break;
                    }
                }

                var plToken = new PrimitiveLocator(actualPluralForm, pfText);
                // Column is shifted one place to the right for the nested locator.
                plToken.SetLineInfo(currentJObj, pl.Line, pl.Column + 1);

                if (_dict.ContainsKey("@" + pl.Key))
                {
                    FillCustomProperties(resPToken, _dict, "@" + pl.Key);
                }

                resPToken.VolatileHighlightInfo(plToken);
                res.HandleToken();

                if (IsGeneratingTarget == false)
                {
                    // Do not bother with rest of the method
                    continue;
                }

                // Prepare _dict for reserialization
                var text = (string)resPToken.GetProperty(enmTokenProperties.Text,
                                                         PropSelectionType.Target);
                if (tPluralForms != null && tPluralForms.Contains(pluralForm))
                {
                    // *Only* add translations that were accepted.
                    // Otherwise Newtonsoft.Json will pad the ARBs with
                    // unsupported plural forms!
                    cleanDictionary.Add(pluralForm, text);
                }
            }

            // Runs in every mode. Outside target generation nothing is added, so the serialized
            // map is empty.
            _dict[pl.Key] = cleanDictionary.GetCustomSerializedString();
        }

        internal override bool IsFileStructureOk
        {
            // This getter has side effects: it rebuilds _arbRegisterCall, _dict and _jdom on every
            // read, and ParseFile reads it again to initialize them.
            get
            {
                // The IsFileStructureOk is usually called first when the file
                // is being loaded. As such, we initialize essential data here.

                // Remove the 'Register' call to avoid upsetting the JSON parser
                _arbRegisterCall = new ArbRegisterCall(OriginalText);

                if (string.IsNullOrWhiteSpace(_arbRegisterCall.JsonObj))
                {
                    // File contains only whitespace.
                    if (Action != enmParsingTypes.RunFileCheck)
                    {
                        var msg = string.Format(Strings.errOnlyWhitespaceChars, SourceFile);
                        Tools.WriteErrorLog(msg);
                    }

                    return false;
                }

                // _jdom is parsed from this comment-replaced text, so the line info SetLineInfo
                // reads refers to it, not to the raw file.
                var jsonStr = new Uncommenter(UncommentType.Replace).Process(_arbRegisterCall.JsonObj,
                                                                             false);

                try
                {
                    JsonOperations.Parse(jsonStr, out _dict);
                    _jdom = JObject.Parse(jsonStr);
                }
                catch (JsonReaderException e)
                {
                    // This happens whenever there is a syntax error
                    // in the ARB file.
                    if (Action != enmParsingTypes.RunFileCheck)
                    {
                        var msg = string.Format(Strings.errInvalidArb, SourceFile);
                        Tools.WriteErrorLog(msg);
                        Tools.WriteMessageLog(string.Format(Strings.msgDetails, e.Message));
                    }

                    return false;
                }
                catch (Exception e)
                {
                    // Some other parsing error.
                    if (Action != enmParsingTypes.RunFileCheck)
                    {
                        var msg = string.Format(Strings.errCannotParse, SourceFile);
                        Tools.WriteErrorLog(msg);
                        Tools.WriteMessageLog(string.Format(Strings.msgDetails, e.Message));
                    }
                    
                    return false;
                }

                // An empty object such as {} parses fine but yields no strings.
                if (_dict.Count == 0)
                {
                    // No strings found. Skip the file with a warning.
                    if (Action != enmParsingTypes.RunFileCheck)
                    {
                        var msg = string.Format(Strings.errNoArbStrings, SourceFile);
                        Tools.WriteWarningLog(msg);
                    }
                    
                    return false;
                }

                return true;
            }
        }

        internal override void ParseFile()
        {
            CPAIResource resource;

            if (Action == enmParsingTypes.RunFileCheck)
            {
                // In this case, the plugin must be
                // careful not to touch the existing structure,
                // but simply create a dummy resource.
                CustomFile.HandleResource(Constants.ArbDocument, Constants.Doc);
                return;
            }

            resource = CustomFile.HandleResource(Constants.ArbDocument, Constants.Doc);
            resource.SetProperty(enmResourceProperties.TypeIcon, @"JSON Parser:ArbIcon");

            // The languages must be stored before the handlers below read the static fields.
            _sourceLanguage = (int)CustomFile.GetProperty(CustFileProperty.SourceLanguage,
                                                          PropSelectionType.Source);
            _targetLanguage = (int)CustomFile.GetProperty(CustFileProperty.TargetLanguage,
                                                          PropSelectionType.Target);

            if (IsFileStructureOk == false)
            {
                // This initializes fields used by rest of the parsing logic.
                throw new FileCheckFailedException();
            }

            // Comments must be collected before the handlers run, because HandleSimpleResource
            // looks them up.
            PopulateDictionaries();

            foreach (var pair in _stringsDictionary)
            {
                var text = pair.Value ?? string.Empty;

                var normSrc = text.NormalizeApostrophes();
                var pl = new PrimitiveLocator(pair.Key, pair.Value);

                Dictionary<string, string> pluralsDictionary;

                // A value that is itself a JSON object of strings, such as {"one":"1
                // item","other":"{n} items"}, is a plural resource. Plain text fails to parse and
                // is treated as a simple string.
                if (!JsonOperations.TryParse(normSrc, out pluralsDictionary))
                {
                    // Some simple string, must be handled by the simple
                    // handler.
                    HandleSimpleResource(resource, pl);
                }
                else
                {
                    // This string contains plural forms, must be handled
                    // by complex handler.
                    HandlePluralResource(resource,
                                         pl,
                                         pluralsDictionary);
                }
            }

            // Only target generation continues from here
            if (IsGeneratingTarget == false)
            {
                return;
            }

            string result;

            // The property is checked for null before the int cast. Any non-zero value drops
            // metadata.
            if (CustomFile.GetProperty("DoNotWriteMetadataToTarget",
                                       PropSelectionType.Source) != null &&
                (int)CustomFile.GetProperty("DoNotWriteMetadataToTarget",
                                            PropSelectionType.Source) != 0)
            {
                // Remove all metadata nodes we haven't localized
                var notPresent = _dict.Keys.Where(key => _stringsDictionary.Keys.Contains(key) == false).ToList();
                // Removes "@" objects and non-string values. "@@" strings stay because they are in
                // _stringsDictionary. The result is reserialized, so the original layout and
                // comments are lost.
                foreach (var key in notPresent)
                {
                    _dict.Remove(key);
                }

                result = _dict.GetSerializedString();

                Tools.WriteMessageLog(Strings.msgMetadataDiscardedArb);
            }
            else
            {
                // Keep the structure of the original file
                // and inject the translations into it.
                result = GetTargetFileText();

                if (ProjectSettings.IsDiscardComments)
                {
                    // Remove the comments from the result.
                    var commentParser = new Uncommenter(UncommentType.Remove);
                    result = commentParser.Process(result, true);
                }
            }

            // All good. Write the result to target.
            var tempFile = Path.GetTempFileName();
            File.AppendAllText(tempFile, result);

            var targetFile = CustomFile.GetTargetFile();

            if (File.Exists(targetFile))
            {
                File.Delete(targetFile);
            }

            File.Move(tempFile, targetFile);
        }

        #region Helpers
        /// <summary>
        /// Builds the target text by injecting the translated values
        /// into the original text at their original positions.
        /// </summary>
        private string GetTargetFileText()
        {
            var commentRemover = new Uncommenter(UncommentType.Replace);
            string arbWithCommentsReplaced = commentRemover.Process(_arbRegisterCall.JsonObj,
                                                          false); // This must be left as is due to indentation.

            // Prefix and suffix become blanks of the same shape. For example, "x(" becomes two
            // spaces. Newlines are kept because \S does not match them, so line numbers of the
            // JSON body match the file.
            if (_arbRegisterCall.HasPrefixAndSuffix)
            {
                // Add the prefix and suffix back at the right place.
                var prefix = _arbRegisterCall.Prefix;
                var suffix = _arbRegisterCall.Suffix;

                // Blanks keep the lines and columns of the original text.
                AddWhiteSpaceText(Regex.Replace(prefix, @"\S", " "), ref arbWithCommentsReplaced, false);
                AddWhiteSpaceText(Regex.Replace(suffix, @"\S", " "), ref arbWithCommentsReplaced);
            }

            // Inject translated strings in the same spots as they were in
            // the original file.

            Func<string, bool> checkForStrings = text => _dict[text] is string;

            // The original text keeps the original formatting.
            var origText = OriginalText;

            // Includes plural keys, whose values HandlePluralResource has already rewritten as
            // strings.
            var translatableKeys = _dict.Keys.Where(checkForStrings);
            foreach (var key in translatableKeys)
            {
                // Parsed again on every pass because the text is rebuilt after each injection.
                // Positions must reflect the earlier replacements.
                var target = JObject.Parse(arbWithCommentsReplaced)
                                                      .SelectToken(key);
                if (target == null)
                {
                    // This resource key was not found; skip it.
                    continue;
                }

                // endAt is taken as the index of the value's closing quote. startAt steps back by
                // the escaped length: with endAt 10 and the value Hi (length 2), startAt is 8.
                var lineInfo = target as IJsonLineInfo;
                if (lineInfo.HasLineInfo())
                {
                    var injectedLineNumber = lineInfo.LineNumber;
                    var escaped = target.Value<string>().Escape();
                    var length = escaped.Length;
                    var endAt = lineInfo.LinePosition - 1;
                    var startAt = Math.Max(endAt - length, 0);

                    // We have to inject inside arbWithCommentsReplaced (computed new text)
                    // and inside origText (formatted original text)
                    var sbTranslated = new System.Text.StringBuilder();
                    var sbOrig = new System.Text.StringBuilder();

                    // Both texts are read in lockstep, so they must have the same number of lines.
                    // The loop stops at the end of the shorter one.
                    var translated = new StringReader(arbWithCommentsReplaced);
                    var orig = new StringReader(origText);

                    var currentLine = 0;
                    string lineTranslated;
                    string lineOriginal;

                    // Iterator that injects valid JSON value to greater-level string
                    while ((lineTranslated = translated.ReadLine()) != null &&
                           (lineOriginal = orig.ReadLine()) != null)
                    {
                        currentLine++;

                        if (currentLine == injectedLineNumber)
                        {
                            // The code in front of the value must not be touched,
                            // because it contains formatting such as tabs and
                            // unrelated strings.
                            var startOfText = lineTranslated.LastIndexOf('"',
                                                                          startAt);

                            if (startOfText >= 0 &&
                                startAt - 1 > startOfText)
                            {
                                startOfText++;
                            }
                            else
                            {
                                // The JSON parser didn't report a correct position, fallback
                                startOfText = startAt;
                            }
                            
                            InjectStringInLine(ref lineTranslated,
                                               (_dict[key] as string).Escape(),
                                               endAt ,
                                               startOfText);

                            // The same columns are applied to the original text, so both lines
                            // must line up column for column.
                            startOfText = lineOriginal.LastIndexOf('"',
                                                                   startAt);

                            if (startOfText >= 0 &&
                                startAt - 1 > startOfText)
                            {
                                startOfText++;
                            }
                            else
                            {
                                startOfText = startAt;
                            }

                            InjectStringInLine(ref lineOriginal,
                                               (_dict[key] as string).Escape(),
                                               endAt,
                                               startOfText);
                        }

                        // AppendLine ends every line, including the last, with
                        // Environment.NewLine.
                        sbTranslated.AppendLine(lineTranslated);
                        sbOrig.AppendLine(lineOriginal);
                    }

                    // Reassign constructed values.
                    arbWithCommentsReplaced = sbTranslated.ToString();
                    origText = sbOrig.ToString();
                }
            }

            // The original text with the injections is returned. The comment-replaced text only
            // serves to locate the values.
            return origText;
        }

        /// <summary>
        /// Only non-empty, all-whitespace text is added. Any text containing other characters is
        /// ignored.
        /// </summary>
        private static void AddWhiteSpaceText(string whiteSpaceText,
                                              ref string text,
                                              bool isAppend = true)
        {
            if (string.IsNullOrEmpty(whiteSpaceText) ||
                string.IsNullOrWhiteSpace(whiteSpaceText) == false)
            {
                return;
            }

            if (isAppend)
            {
                text += whiteSpaceText;
            }
            else
            {
                text = whiteSpaceText + text;
            }
        }

        /// <summary>
        /// Replaces the span [startAt, endAt). Example: in "k": "Hi" with startAt 6 and endAt 8,
        /// the value Hola gives "k": "Hola". startAt must be above 0 and below endAt, or the line
        /// stays as it is.
        /// </summary>
        private static void InjectStringInLine(ref string line,
                                               string subString,
                                               int endAt,
                                               int startAt)
        {
            if (string.IsNullOrEmpty(line) ||
                subString == null ||
                startAt <= 0 ||
                startAt >= endAt)
            {
                return;
            }

            // Two carriage returns in a row become one.
            if (subString.Contains("\r\r"))
            {
                // Collapse doubled carriage returns
                subString = subString.Replace("\r\r", "\r");
            }

            line = line.Substring(0, startAt) +
                   subString +
                   line.Substring(endAt);
        }
        #endregion
        public override void InitializeParser(string sourcefile,
                                              enmParsingTypes action,
                                              CPAICustomFile customFile)
        {
            base.InitializeParser(sourcefile, action, customFile);
            // Target paths differ from the source only in their file extension.
            CustomFile.SuggestTargetPathRule(enmPathBuilderReset.OnlyFileExtension);
        }
    }
}
