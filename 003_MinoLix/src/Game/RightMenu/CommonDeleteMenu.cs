/*
 * Generic right-click menu with a single delete item. OnDelete checks the runtime type of the
 * selected object in userData and sends each type to its own manager singleton and delete action.
 * Vertex and room deletions sit between FloorBaseStructureChangeAction.Begin and End, so the floor
 * structure change is recorded around the deletion. Windows/doors, wall holes and rails share the
 * WinDoorOperation path. Pillars and flues have their own actions, and a multiple selection is
 * deleted as a group. A userData of any other type only clears the selection.
 */
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.OM;
using UnityEngine.Events;
using MinoLix.Core;
using MinoLix.RenderView;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game.WinDoor;
using MinoLix.HSAction;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 右键菜单的基础菜单，只包含有一个删除的菜单项
    /// </summary>
    class CommonDeleteMenu : RightMenuContent
    {
        public CommonDeleteMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="data"></param>
        private void OnDelete(RightMenuParamter data)
        {
            // The 2D selection is cleared first, before any type check, so it happens even when
            // userData matches no branch.
            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();

            if (data.userData is CppOperationVertex)
            {
                // Begin takes the current floor and must come before the vertex deletion, with End
                // after it.
                FloorBaseStructureChangeAction.Begin(TSingleton<House>.Instance().GetCurrentFloor());
                TSingleton<OpVertexManager>.Instance().DeleteVertex(data.userData as CppOperationVertex);
                FloorBaseStructureChangeAction.End(false);
            }
            else if (data.userData is WinDoorBase)
            {
                var _win = data.userData as WinDoorBase;
                // The drag item is removed and its edit view hidden before the delete action is
                // recorded for the same object.
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(_win);
                Draggable2DItemDeleteAction.DoAction(_win);
            }
            else if (data.userData is WallHole)
            {
                var _win = data.userData as WallHole;
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(_win);
                Draggable2DItemDeleteAction.DoAction(_win);
            }
            else if (data.userData is Rail)
            {
                var _win = data.userData as Rail;
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(_win);
                Draggable2DItemDeleteAction.DoAction(_win);
            }
            else if (data.userData is Pillar)
            {
                var _win = data.userData as Pillar;
                // The pillar is removed through PillarOperation before PillarDeleteAction records
                // it.
                TSingleton<PillarOperation>.Instance().DeletePillar(_win);
                PillarDeleteAction.DoAction(_win);
            }
            else if (data.userData is Flue)
            {
                FlueDeleteAction.DoAction((Flue)data.userData);
            }
            else if (data.userData is Room)
            {
                Room room = (Room)data.userData;
                // A room uses its owning floor rather than the current floor, and what is deleted
                // is the ring the room is tied to, not the Room object itself.
                FloorBaseStructureChangeAction.Begin(room.GetOwner<Floor>());
                TSingleton<OpVertexManager>.Instance().DeleteRing(room.ReleatedRing);
                FloorBaseStructureChangeAction.End(false);
            }
            else if (data.userData is MultipleSelectedOperationObj)
            {
                // The selected object is not passed on; the multiple-selection operation deletes
                // whatever it currently holds.
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().DeleteMultipleObj();
            }
        }
    }
}
