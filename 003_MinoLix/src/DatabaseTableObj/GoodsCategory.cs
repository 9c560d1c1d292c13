/*
 * Holds one goods-category record; InitDic clears the inherited m_Dic and fills it with every
 * property except Id.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class GoodsCategory : TableBase
    {
        public int Id { get; set; }

        public string ServerId { get; set; }

        public string GoodsCategoryId { get; set; }

        public string ParentId { get; set; }

        public int IsEnd { get; set; }

        public string CategoryName { get; set; }

        public int Level { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            // NewCupboardGoods calls this method first and then adds its own keys, so this Clear
            // must run before those additions or stale entries would make their Add calls throw.
            m_Dic.Clear();
            m_Dic.Add("ServerId", ServerId);
            m_Dic.Add("GoodsCategoryId", GoodsCategoryId);
            m_Dic.Add("ParentId", ParentId);
            m_Dic.Add("IsEnd", IsEnd);
            m_Dic.Add("CategoryName", CategoryName);
            m_Dic.Add("Level", Level);
            m_Dic.Add("UpdateTime", UpdateTime);
            m_Dic.Add("CreateTime", CreateTime);
            return m_Dic;
        }
    }
}
