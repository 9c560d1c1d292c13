/*
 * Holds one blueprint record; InitDic refills the inherited m_Dic with its column values keyed by
 * property name and returns it.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class BluePrintInfo : TableBase
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Guid { get; set; }

        public string HxGuid { get; set; }

        public string ImgPath { get; set; }

        public string ImgUrl { get; set; }

        public int IsDelete { get; set; }

        public int UpdateTime { get; set; }

        public bool IsExists { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            // Clearing first lets the same dictionary be refilled on every call. Id and IsExists
            // are never added, and Dictionary.Add throws on a repeated key, so each name must
            // appear once.
            m_Dic.Clear();
            m_Dic.Add("Title", Title);
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("HxGuid", HxGuid);
            m_Dic.Add("ImgPath", ImgPath);
            m_Dic.Add("ImgUrl", ImgUrl);
            m_Dic.Add("IsDelete", IsDelete);
            m_Dic.Add("UpdateTime", UpdateTime);
            return m_Dic;
        }
    }
}
