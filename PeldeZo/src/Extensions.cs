/*
 * String and token helpers for the JSON parsers. Escape and the two ForceUnicode methods rewrite
 * backslash sequences. NormalizeApostrophes turns single-quoted JSON text into double-quoted text
 * while keeping apostrophes inside values. GetPluralisationFormsList reads a language's plural
 * categories from two embedded XML files. SetLineInfo and AlterForMultiLine locate a value in the
 * source text from Json.NET line information, and VolatileHighlightInfo stores that position on a
 * token as Line, Column and Length properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PeldeZo.Parsers;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using IJsonLineInfo = Newtonsoft.Json.IJsonLineInfo;

namespace PeldeZo
{
    internal static class Extensions
    {
        /// <summary>
        /// These are the characters Escape prefixes with a backslash. SetLineInfo also looks for
        /// them to decide whether a value needs an escaping correction.
        /// </summary>
        private static readonly Dictionary<char, string> EscapeCharsReplace = new Dictionary<char, string>
        {
            { '"', "\\\"" },
            { '\\', "\\\\" },
            { '\b', "\\b" },
            { '\n', "\\n" },
            { '\r', "\\r" },
            { '\f', "\\f" },
            { '\t', "\\t" }
        };

        internal static int ForceUnicodeEscape(ref string input)
        {
            var numMatches = Regex.Matches(input, @"(\\u)\d+").Count;

            if (numMatches == 0)
            {
                return 0;
            }

            var pattern = @"(?<u_code>\\u\d+)";
            var replacement = @"\${u_code}";
            input = Regex.Replace(input, pattern, replacement);
            return numMatches;
        }

        internal static int ForceUnicodeUnEscape(ref string input)
        {
            // Reverses ForceUnicodeEscape: a doubled backslash before u and digits loses one
            // backslash, and the number of such sequences is returned.
            var numMatches = Regex.Matches(input, @"(\\\\u)\d+").Count;

            if (numMatches == 0)
            {
                return 0;
            }

            var pattern = @"\\(?<slash_code>\\u\d+)";
            var replacement = @"${slash_code}";
            input = Regex.Replace(input, pattern, replacement);
            return numMatches;
        }

        private static string ReplaceAt(this string input, IEnumerable<int> indexList, char newChar)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            var chars = input.ToCharArray();
            foreach (var index in indexList)
            {
                if (index >= input.Length)
                {
                    throw new IndexOutOfRangeException("index");
                }
                chars[index] = newChar;
            }

            return new string(chars);
        }

        private static int GetOccurenceOfChar(this string str, char ch, int n)
        {
            // Returns the index of the n-th occurrence, counted from 1. An n of 0 or less, or
            // fewer than n occurrences, gives -1.
            var count = 0;

            for (var i = 0; i < str.Length; i++)
            {
                if (str[i] != ch)
                    continue;

                count++;

                if (count == n)
                    return i;
            }

            return -1;
        }

        private static Stream GetEmbeddedResourceStream(string resourceName)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }

        internal static string Escape(this string input)
        {
            var inputCharArray = input.ToCharArray();

            var sb = new StringBuilder();

            foreach (var ch in inputCharArray)
            {
                if (EscapeCharsReplace.ContainsKey(ch))
                {
                    sb.Append(EscapeCharsReplace[ch]);
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        internal static string NormalizeApostrophes(this string text)
        {
            // Each quote is judged by the segments on its two sides after the text is split at
            // quotes. It stays an apostrophe only when neither neighbour, trimmed, is a comma,
            // colon or brace; every other quote becomes a double quote. For {'a':'it's'} the
            // segments are {, a, :, it, s, }, and only the quote between it and s has two plain
            // neighbours, giving {"a":"it's"}.
            var occurrencesToStay = new List<int>();

            var skip = false;
            var splittedText = text.Split('\'');
            var quotationMarks = 0;
            foreach (var segment in splittedText)
            {
                var prevSkip = skip;
                switch (segment.Trim())
                {
                    case ",":
                    case ":":
                    case "{":
                    case "}":
                        skip = true;
                        break;
                    default:
                        skip = false;
                        break;
                }

                // For segment k this finds the k-th quote, the one just before the segment. The
                // first segment asks for occurrence 0, gets -1 and is skipped.
                var quIndex = GetOccurenceOfChar(text, '\'', quotationMarks++);

                if (quIndex >= 0)
                {
                    if (!skip && !prevSkip)
                    {
                        occurrencesToStay.Add(quIndex);
                    }
                }
            }

            return ReplaceAt(text.Replace('\'', '"'), occurrencesToStay, '\'');
        }

        internal static List<string> GetPluralisationFormsList(this int langId)
        {
            var forms = new List<string>();

            var languageId = langId.ToString();

            string languageIso = null;
            XDocument doc;
            // Both XML files are loaded from embedded resources on every call. The first is
            // matched by LangId to get the ISO code, the second by code to get the categories.
            using (var stream = GetEmbeddedResourceStream("PeldeZo.XML.languages.xml"))
            {
                doc = XDocument.Load(stream);
            }

            var languagesNode = doc.Element("Languages");

            if (languagesNode != null)
            {
                var language = languagesNode.Elements("Language").FirstOrDefault(x => ((string)x.Attribute("LangId")) == languageId);
                if (language != null)
                {
                    var isoAttrib = language.Attribute("ISO");
                    if (isoAttrib != null)
                    {
                        languageIso = isoAttrib.Value;
                    }
                }
            }

            // An unknown id, a missing ISO code or an absent node returns a list with no entries
            // rather than null.
            if (languageIso != null)
            {
                XDocument pluralsDoc;
                using (var stream = GetEmbeddedResourceStream("PeldeZo.XML.plurals.xml"))
                {
                    pluralsDoc = XDocument.Load(stream);
                }

                var pluralsLanguagesNode = pluralsDoc.Element("Languages");

                if (pluralsLanguagesNode != null)
                {
                    var language = pluralsLanguagesNode.Elements("Language").FirstOrDefault(x => ((string)x.Attribute("code")) == languageIso);
                    if (language != null)
                    {
                        var pluralsNode = language.Element("pluralForms");
                        if (pluralsNode != null)
                        {
                            var pluralForms = pluralsNode.Elements("PluralForm");
                            foreach (var form in pluralForms)
                            {
                                var att = form.Attribute("cathegory");
                                if (att != null)
                                {
                                    forms.Add(att.Value);
                                }
                            }
                        }
                    }
                }
            }

            return forms;
        }

        internal static void SetLineInfo(this PrimitiveLocator pl, JObject jdom, int offsetLine = 0, int offsetColumn = 0)
        {
            if (jdom == null)
                return;

            var prop = jdom.SelectToken(pl.Key);
            if (prop == null)
                return;

            IJsonLineInfo li = prop;
            if (!li.HasLineInfo())
                return;

            // Json.NET line numbers start at 1, so Line becomes zero-based before the offset is
            // added. Column is the reported position moved back by Length plus one.
            pl.Line = offsetLine + li.LineNumber - 1;
            pl.Column = offsetColumn + li.LinePosition - (pl.Length + 1);

            var plVal = pl.TextValue;
            // Values without any escapable character keep the column as computed and leave
            // EscapingOffset untouched.
            if (plVal.IndexOfAny(EscapeCharsReplace.Keys.ToArray()) == -1)
                return;

            var uncheckedText = Escape(plVal);

            // diffInLength is how many characters escaping adds. A value of a, newline, b has 3
            // characters and escapes to 4, so Column moves back by 1.
            var diffInLength = uncheckedText.Length - plVal.Length;

            // plVal is a local variable, so the rewrite does not reach pl.TextValue. Only the
            // count of backslash-u-digit sequences is used; it is taken off EscapingOffset but not
            // off Column.
            var numberOfForceEscapeChars = ForceUnicodeEscape(ref plVal);

            pl.EscapingOffset = diffInLength - numberOfForceEscapeChars;
            pl.Column -= diffInLength;
        }

        internal static void AlterForMultiLine(this PrimitiveLocator pl, string originalText)
        {
            var linesForMultilineValue = pl.TextValue.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Length;

            var lineWithValueStart = originalText.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[pl.Line + 1 - linesForMultilineValue];

            pl.Line -= linesForMultilineValue - 1;
            // Column is set just past the last double quote on that first line, or to 0 if the
            // line has none.
            pl.Column = lineWithValueStart.LastIndexOf('\"') + 1;

            pl.TextValue = pl.TextValue.Replace(Environment.NewLine, "\n");
        }

        internal static void VolatileHighlightInfo(this CPAIToken tok, PrimitiveLocator pl)
        {
            // Tokens whose value equals TextValueNotAssigned get no position properties, so
            // TextDisplayInfo reads -1 for them.
            if (pl.TextValue == Constants.TextValueNotAssigned)
            {
                return;
            }

            //Set as property
            tok.SetProperty("Length", pl.Length);
            // Each value is both set and defined as volatile, under the names that TextDisplayInfo
            // reads and CustomPropertiesComponent hides.
            tok.DefineProperty("Length", pl.Length, PropertyFlags.pfVOLATILE);

            tok.SetProperty("Line", pl.Line);
            tok.DefineProperty("Line", pl.Line, PropertyFlags.pfVOLATILE);

            tok.SetProperty("Column", pl.Column);
            tok.DefineProperty("Column", pl.Column, PropertyFlags.pfVOLATILE);
        }
    }
}
