/*
 * Reads named fields from a LitJson object as a string, int or float. Each reader returns an empty
 * string or zero when the key is missing, the value has another JSON type, or any exception is
 * thrown during the lookup or parse.
 */
using UnityEngine;
using LitJson;

namespace MinoLix.DataMgr
{
    internal class JsonDataWrapper
    {
        public static string GetValue(JsonData data, string name)
        {
            string strValue = "";
            try
            {
                if (data.Inst_Object.ContainsKey(name))
                    strValue = data[name].ToString();
            }
            catch { }
            return strValue;
        }
        public static int GetInt(JsonData data, string name)
        {
            int nValue = 0;
            try
            {
                // Long-typed JSON values fail the IsInt check, so an integer too large for int
                // gives 0 here.
                if (data.Inst_Object.ContainsKey(name) && data[name].IsInt)
                    nValue = int.Parse(data[name].ToString());
            }
            catch { }
            return nValue;
        }
        public static float GetFloat(JsonData data, string name)
        {
            float fValue = 0;
            try
            {
                // Double and integer-typed values are read; other types yield 0 here.
                if (data.Inst_Object.ContainsKey(name) && (data[name].IsDouble || data[name].IsInt || data[name].IsLong))
                    fValue = float.Parse(data[name].ToString());
            }
            catch { }
            return fValue;
        }
    }
}
