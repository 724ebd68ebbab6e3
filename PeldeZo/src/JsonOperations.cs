/*
 * Thin Json.NET wrappers that read JSON text into string-keyed dictionaries and write dictionaries
 * back as indented JSON. Parse lets any deserialization error propagate, while TryParse reports
 * false with a null dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PeldeZo
{
    internal static class JsonOperations
    {
        public static void Parse(this string str, out Dictionary<string, string> jsonObject)
        {
            jsonObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
        }

        public static void Parse(this string str, out Dictionary<string, object> jsonObject)
        {
            jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(str);
        }

        public static bool TryParse(this string str, out Dictionary<string, string> jsonObject)
        {
            try
            {
                // Any exception, not only a JSON syntax error, ends in false.
                jsonObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
                return true;
            }
            catch (System.Exception)
            {
                jsonObject = null;
                return false;
            }

        }

        public static string GetSerializedString(this Dictionary<string, string> dict)
        {
            return JsonConvert.SerializeObject(dict, Formatting.Indented);
        }

        public static string GetSerializedString(this Dictionary<string, object> dict)
        {
            return JsonConvert.SerializeObject(dict, Formatting.Indented);
        }
    }
}
