/*
 * Holds one group item record; InitDic clears the inherited m_Dic and fills it with every property
 * except Id.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class GroupItem : TableBase
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Guid { get; set; }

        public string ImgUrl { get; set; }

        public string LocalPath { get; set; }

        public string GroupDescription { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            // Clearing first lets the dictionary be refilled on each call without Add throwing on
            // an existing key.
            m_Dic.Clear();
            m_Dic.Add("Name", Name);
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("ImgUrl", ImgUrl);
            m_Dic.Add("LocalPath", LocalPath);
            m_Dic.Add("GroupDescription", GroupDescription);
            return m_Dic;
        }
    }
}
