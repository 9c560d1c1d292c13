using System.Collections.Generic;
using LitJson;

namespace MinoLix
{
    /// <summary>
    /// LitJson's older builds let callers reach an object's members as Inst_Object; the package
    /// keeps them private, so this gives them again, read-only, in the object's order.
    /// </summary>
    public static class JsonDataExtension
    {
        extension(JsonData data)
        {
            public IDictionary<string, JsonData> Inst_Object
            {
                get
                {
                    Dictionary<string, JsonData> members = new Dictionary<string, JsonData>();
                    if (data != null && data.IsObject)
                    {
                        foreach (string key in data.Keys)
                        {
                            members[key] = data[key];
                        }
                    }
                    return members;
                }
            }
        }
    }
}
