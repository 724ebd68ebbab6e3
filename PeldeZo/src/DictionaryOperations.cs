/*
 * Extension methods on string-keyed dictionaries. They provide a single-quoted text form,
 * insert-or-overwrite, renaming a digit plural key to its category name, and warnings about keys
 * missing from an allowed list.
 */
using System.Collections.Generic;
using System.Text;
using PeldeZo.Resources;

namespace PeldeZo
{
    internal static class DictionaryOperations
    {      
        public static string GetCustomSerializedString(this Dictionary<string, string> dictionary)
        {
            var sb = new StringBuilder();
            sb.Append("{");
            foreach (var vals in dictionary)
            {
                // Keys and values go in as they are, so a:1, b:2 becomes {'a': '1','b': '2'} once
                // the trailing comma is cut. A dictionary with no entries gives {}.
                sb.AppendFormat("'{0}': '{1}',", vals.Key, vals.Value);
            }
            // remove last comma
            if (dictionary.Count > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            sb.Append("}");

            return sb.ToString();
        }

        public static void AddValueOrUpdateExisting<T>(this Dictionary<string, T> dictionary, string key, T value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

        public static void ReplaceAcceptedKeyWithStandard(this Dictionary<string, string> pluralsDictionary, string acceptedKey, string standardKey)
        {
            // Nothing happens when the accepted key is absent or the standard key already exists;
            // in the latter case both entries stay. Otherwise "1" becomes "one", for example, and
            // an info line is logged.
            if (!pluralsDictionary.ContainsKey(acceptedKey))
                return;
            if (pluralsDictionary.ContainsKey(standardKey))
                return;

            var value = pluralsDictionary[acceptedKey];

            pluralsDictionary.Remove(acceptedKey);

            pluralsDictionary.Add(standardKey, value);

            Tools.WriteMessageLog(string.Format(Strings.msgAcceptedKeyReplaced, acceptedKey, standardKey));
        }

        public static void CheckListForKey(this Dictionary<string, string> dict, List<string> list, string keyAt)
        {
            foreach (var item in dict)
            {
                // The dictionary is not changed; eval only swaps a digit key for its category name
                // in the warning text.
                var eval = item.Key;
                if (!list.Contains(eval))
                {
                    if (Constants.AcceptedPluralForms.ContainsKey(eval))
                    {
                        eval = Constants.AcceptedPluralForms[eval];
                    }
                    var msg = string.Format(Strings.msgPluralFormNotSupported, eval, keyAt);
                    Tools.WriteWarningLog(msg);
                }
            }
        }
    }
}
