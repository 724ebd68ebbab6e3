/*
 * Shared values for the parsers: the error code that ParserComponent returns and AddInComponent
 * translates, fixed names and keys, and the plural categories.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PeldeZo
{
    internal static class Constants
    {
        /// <summary>
        /// File didn't pass structure check. AddIn didn't parse it.
        /// </summary>
        internal const uint FileCheckFailed = 0x80040136;

        internal const string ArbCommentProperty = "description";

        internal const string JsonRoot = "Json.Root";
        internal const string ArbDocument = "Arb.Document";
        internal const string ResjsonDocument = "Resjson.Document";

        internal const string Doc = "doc";

        internal const string Strings = "strings";

        internal const string TextValueNotAssigned = "";

        /// <summary>
        /// All six plural category names, in a fixed order.
        /// </summary>
        internal static readonly ReadOnlyCollection<string> AllPluralForms = new List<string>
        {
            "zero",
            "one",
            "two",
            "few",
            "many",
            "other"
        }.AsReadOnly();

        /// <summary>
        /// Maps digit keys to category names; CheckListForKey uses it to show "one" instead of "1"
        /// in its warning.
        /// </summary>
        internal static readonly Dictionary<string, string> AcceptedPluralForms = new Dictionary<string, string>
        {
            { "0", "zero"},
            { "1", "one"},
            { "2", "two"}
        };
    }
}
