/*
 * Extends the goods-category record with Hide, Sort and Official; InitDic lets the base clear and
 * fill m_Dic first, then appends these three keys.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class NewCupboardGoods : GoodsCategory
    {
        public string Hide { get; set; }

        public string Sort { get; set; }

        public int Official { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            base.InitDic();
            m_Dic.Add("Hide", Hide);
            m_Dic.Add("Sort", Sort);
            m_Dic.Add("Official", Official);
            return m_Dic;
        }
    }
}
