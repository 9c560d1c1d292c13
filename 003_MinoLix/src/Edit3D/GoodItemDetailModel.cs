/*
 * Holds two string-keyed maps, good detail models and good tip models; the properties return the
 * live dictionaries themselves, so callers fill and read them directly.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    internal class GoodItemDetailModel : UIModel
    {
        private Dictionary<string, GoodDetailModel> m_dicGoodItemDetails = new Dictionary<string, GoodDetailModel>();
        
        private Dictionary<string, GoodTipModel> m_dicGoodItemTips = new Dictionary<string, GoodTipModel>();

        public Dictionary<string, GoodDetailModel> DicGoodsItemDetails { get { return m_dicGoodItemDetails; } }
        public Dictionary<string, GoodTipModel> DicGoodsItemTips { get { return m_dicGoodItemTips; } }
    }
}
