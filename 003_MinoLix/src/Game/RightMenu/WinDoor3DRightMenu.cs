/*
 * Context menu for a window or door in the 3D view, with material reset, replacement search and
 * resource info. Each handler casts userData to WinDoorBase. Material reset runs the same 3D reset
 * action used for furniture. Info opens the goods web view's resource panel by Guid, or logs a
 * message if the resource or its Guid is missing. The replacement item maps the drag type to a map
 * id and passes it to the goods web view.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.Game.WinDoor;
    using MinoLix.HSAction;
    using MinoLix.Tool;
    using MinoLix.UIMgr;
    using MinoLix.WebPage;
    using UnityEngine;

    internal class WinDoor3DRightMenu : RightMenuContent
    {
        public WinDoor3DRightMenu()
        {
            AddItem(null, "清空材质", OnResetMaterial, null);
            AddItem(null, "替换(查找同类物品)", OnSelectWindoor, null);
            AddItem(null, "资源信息", OnShowInfo, null);
        }

        private void OnResetMaterial(RightMenuParamter data)
        {
            WinDoorBase userData = data.userData as WinDoorBase;
            if (userData != null)
            {
                HSAction.ActionManager actionManager = HSAction.ActionManager.Get(ActionType.AMT_3D);
                actionManager.Begin<HSAction.Spawn3DMatResetAction>(userData);
                actionManager.End((TSingleton<UIController>.Instance().StateMainView as MinoLix.Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnShowInfo(RightMenuParamter data)
        {
            WinDoorBase spawn = data.userData as WinDoorBase;
            if (spawn == null)
            {
                TSingleton<UIHelper>.Instance().LogMessage("选中物体为空！", HUD.MessageColor.Black);
            }
            else
            {
                // The resource is read directly from the window or door rather than from spawn
                // info user data.
                DatabaseTableObj.Resource resource = spawn.Resource;
                if (resource == null || string.IsNullOrEmpty(resource.Guid))
                {
                    TSingleton<UIHelper>.Instance().LogMessage("选中物体无法查询到资源属性！", HUD.MessageColor.Black);
                }
                else
                {
                    MinoLix.UIMgr.UIController instance = TSingleton<UIMgr.UIController>.Instance();
                    instance.GetView<GoodsWebView>().ShowResourceInfoPanel(resource.Guid);
                }
            }
        }

        private void OnSelectWindoor(RightMenuParamter data)
        {
            WinDoorBase userData = data.userData as WinDoorBase;
            if (userData != null)
            {
                // The drag type from the item's drag info selects the map id. A type with no case
                // yields 0, and then nothing is sent to the view.
                int id = GetMapId(userData.GetDragInfo().m_eType);
                if(id != 0)
                {
                    // The id is sent as its decimal string; for example, a single door sends
                    // 110400.
                    TSingleton<UIMgr.UIController>.Instance().GetView<GoodsWebView>().SetMapId(id.ToString());
                }
               
            }
        }

       /// <summary>
       /// Six drag types each map to a fixed id; every other type keeps the initial 0.
       /// </summary>
       private int GetMapId(DragType type)
        {
            int id = 0;
            switch (type)
            {
                case DragType.SingleDoor:
                    id = 110400;
                    break;
                case DragType.DoubleDoor:
                    id = 110500;
                    break;
                case DragType.MoveableDoor:
                    id = 110600;
                    break;
                case DragType.NormalWindow:
                    id = 110700;
                    break;
                case DragType.FrenchWindow:
                    id = 110800;
                    break;
                case DragType.BayWindow:
                    id = 110900;
                    break;
            }

            return id;
        }
    }
}
