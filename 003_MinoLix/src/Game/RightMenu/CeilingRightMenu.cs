/*
 * Builds the ceiling right-click menu with a create and a delete decorative-line item. On each
 * Show, it makes exactly one of them visible, depending on whether the Room passed as userData
 * already has a ceiling line. The handlers read the Room from userData again and call into it.
 * Only the delete path also marks the House singleton dirty.
 */
using UnityEngine.Events;
using MinoLix.Core;
using MinoLix.RenderView;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.RightMenu 
{
    /// <summary>
    /// 吊顶的右键菜单
    /// </summary>
    public class CeilingRightMenu:RightMenuContent 
    { 
        /// <summary>
        /// Both items are kept so Show can switch their item objects on and off each time the menu
        /// opens.
        /// </summary>
        private RightMenuItem m_MenuItemCreateLine;
        private RightMenuItem m_MenuItemDeleteLine;

        public CeilingRightMenu()
        {
            m_MenuItemCreateLine = AddItem(null, "创建装饰线", OnCreate);
            m_MenuItemDeleteLine = AddItem(null, "删除装饰线", OnDelete);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);

            // Exactly one item stays active: delete when the room already has a ceiling line,
            // create otherwise.
            var _item = value.userData as Room;
            if (_item.IsExistCeilingLine())
            {
                m_MenuItemCreateLine.GetItemObj().SetActive(false);
                m_MenuItemDeleteLine.GetItemObj().SetActive(true);
            }
            else
            {
                m_MenuItemCreateLine.GetItemObj().SetActive(true);
                m_MenuItemDeleteLine.GetItemObj().SetActive(false);
            }
        }
        private void OnCreate(RightMenuParamter data)
        {
            var _item = data.userData as Room;
            // The existence check repeats the one in Show, so a create request on a room that
            // already has a line does nothing.
            if (_item != null&& !_item.IsExistCeilingLine())
            {
                _item.CreateCeilingLine();
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            var _item = data.userData as Room;
            if (_item != null)
            {
                _item.DeleteCeilingLine();
                // Only deletion marks the house dirty here; creation leaves that to
                // Room.CreateCeilingLine.
                TSingleton<House>.Instance().MarkDirty();
            }
        }
    }
}
