using System.Collections.Generic;
using Newtonsoft.Json;

namespace PeldeZo
{
    internal static class JsonOperations
    {
        public static void Parse(this string str, out Dictionary<string, string> jsonObject)
        {
            var parsedJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
            jsonObject = parsedJson;
        }

        public static void Parse(this string str, out Dictionary<string, object> jsonObject)
        {
            var parsedJson = JsonConvert.DeserializeObject<Dictionary<string, object>>(str);
            jsonObject = parsedJson;
        }

        public static bool TryParse(this string str, out Dictionary<string, string> jsonObject)
        {
            try
            {
                var parsedJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
                jsonObject = parsedJson;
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
