/*
 * Holds a brand record; InitDic clears the inherited m_Dic and refills it with BrandId and
 * BrandName, leaving Id out.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class Brand : TableBase
    {
        public int Id { get; set; }

        public string BrandId { get; set; }

        public string BrandName { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            m_Dic.Clear();
            m_Dic.Add("BrandId", BrandId);
            m_Dic.Add("BrandName", BrandName);
            return m_Dic;
        }
    }
}
