/*
 * Holds one group resource record; InitDic clears the inherited m_Dic and fills it with every
 * property except Id.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class GroupResource : TableBase
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Guid { get; set; }

        public string GroupType { get; set; }

        public string GroupBrand { get; set; }

        public string GroupDescription { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            // Clearing first lets repeated calls refill the same dictionary, since Add throws on
            // an existing key.
            m_Dic.Clear();
            m_Dic.Add("Name", Name);
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("GroupType", GroupType);
            m_Dic.Add("GroupBrand", GroupBrand);
            m_Dic.Add("GroupDescription", GroupDescription);
            m_Dic.Add("UpdateTime", UpdateTime);
            m_Dic.Add("CreateTime", CreateTime);
            return m_Dic;
        }
    }
}
