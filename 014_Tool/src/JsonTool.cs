/*
 * Wraps Newtonsoft.Json. Serialization leaves out null-valued members. Deserialization either
 * targets a given type or yields a string-keyed dictionary of the top-level members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Tool
{
    public class JsonTool
    {
        public static string Serialize(object obj)
        {
            // A null object gives null instead of the JSON text "null".
            if (obj == null)
                return null;
            var sets = new JsonSerializerSettings();
            sets.NullValueHandling = NullValueHandling.Ignore;
            string result = JsonConvert.SerializeObject(obj, sets);
            return result;
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static Dictionary<string, object> Deserialize(string json)
        {
            // Nested objects and arrays stay as Json.NET token objects inside the dictionary's
            // values.
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }
    }
}
