/*
 * Stores the furniture chosen for the goods context menu and its goods info record. Goods info is
 * read and written under m_objSync, but the selected furniture is not locked.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.DatabaseTableObj;

namespace MinoLix.GoodsContextMenu
{
    public class GoodsContextMenuModel : UIModel
    {
        private Furniture m_SelectedFur;

        public Furniture Selected
        {
            get
            {
                return m_SelectedFur;
            }
            set
            {
                m_SelectedFur = value;
            }
        }
        private object m_objSync = new object();

        private DatabaseTableObj.GoodsInfo m_GoodsInfo;

        public GoodsInfo GetGoodsInfo()
        {
            // Both the getter and SetGoodsInfo take the same lock object, so a read never overlaps
            // a write.
            lock (m_objSync)
            {
                return m_GoodsInfo;
            }
        }

        public void SetGoodsInfo(GoodsInfo info)
        {
            lock (m_objSync)
            {
                m_GoodsInfo = info;
            }
        }

        public void ClearSelected()
        {
            m_SelectedFur = null;
        }
    }
}
