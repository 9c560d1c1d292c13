/*
 * Right-click menu for a floor slab hole area with one delete item. Deletion is refused with an OK
 * message box when the hole belongs to a stair. Otherwise, FloorHoleAreaDeleteAction records the
 * deletion and the hole-area operation's edit is ended.
 */
using UnityEngine.Events;
using MinoLix.Core;
using MinoLix.RenderView;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.MessageBox;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.HSAction;
using MinoLix.Tool;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 楼板板洞区域的右键菜单，包含一个删除的菜单项
    /// </summary>
    class FloorHoleAreaRightMenu : RightMenuContent
    {
        public FloorHoleAreaRightMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="data"></param>
        private void OnDelete(RightMenuParamter data)
        {
            if (data.userData is FloorHoleArea)
            {
                FloorHoleArea _data = data.userData as FloorHoleArea;
                // A StairBase owner marks a stair hole. The message box says it cannot be deleted,
                // and the return skips the delete action.
                if (_data.GetOwner<StairBase>() != null)
                {
                    TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "该区域为楼梯洞,不允许删除！", MessageBoxStyle.MB_OK, null, true);
                    return;
                }
                FloorHoleAreaDeleteAction.DoAction(_data);
                // The edit is ended only after the delete action has run.
                TSingleton<Game.FloorHoleOpe.FloorHoleAreaOperation>.Instance().EndEdit();
            }
        }
    }
}
