/*
 * Stores string values by string key and returns the value for a key, or an empty string when the
 * key is absent; InitData does nothing and reports success.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace MinoLix.DataMgr
{
    public class DataMgr
    { 
        public bool InitData()
        {
            return true;
        }
        public string GetData(string key)
        {
            if (m_dataList.ContainsKey(key))
            {
                return m_dataList[key];
            }
            return "";
        }
    
        private Dictionary<string, string> m_dataList = new Dictionary<string, string>();
    }
}
