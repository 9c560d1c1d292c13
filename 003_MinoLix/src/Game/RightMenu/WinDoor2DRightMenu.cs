/*
 * Context menu with delete and copy for items placed in the 2D plan: windows and doors, wall
 * holes, rails, pillars and flues. Each handler tests userData against these types in order and
 * runs only the first matching branch; for other data, only the steps before the tests run. Delete
 * clears the 2D selection and then, for most types, removes the item through its operation before
 * calling the matching delete action's DoAction. Copy hides the window-door edit box and turns off
 * capture in the 2D view before starting a copy.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.Draw2D;
    using MinoLix.Game.HouseManager;
    using MinoLix.Game.WinDoor;
    using MinoLix.HSAction;
    using MinoLix.UIMgr;
    
    internal class Windoor2DRightMenu : RightMenuContent
    {
        public Windoor2DRightMenu()
        {
            AddItem(null, "删除", OnDelete, null);
            AddItem(null, "复制", OnCopy, null);

        }

        private void OnDelete(RightMenuParamter data)
        {
            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
            if (data.userData is WinDoorBase)
            {
                WinDoorBase windoor = data.userData as WinDoorBase;
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(windoor);
                Draggable2DItemDeleteAction.DoAction(windoor);
            }
            else if (data.userData is WallHole)
            {
                WallHole wallHole = data.userData as WallHole;
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(wallHole);
                Draggable2DItemDeleteAction.DoAction(wallHole);
            }
            else if (data.userData is Rail)
            {
                Rail rail = data.userData as Rail;
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(rail);
                Draggable2DItemDeleteAction.DoAction(rail);
            }
            else if (data.userData is Pillar)
            {
                Pillar pillar = data.userData as Pillar;
                TSingleton<PillarOperation>.Instance().DeletePillar(pillar);
                PillarDeleteAction.DoAction(pillar);
            }
            else if (data.userData is Flue)
            {
                // Flues are removed through FlueDeleteAction.DoAction alone, with no separate
                // operation call.
                FlueDeleteAction.DoAction(data.userData as Flue);
            }
        }

        private void OnCopy(RightMenuParamter data)
        {
            Core.TSingleton<MinoLix.Tool.UIHelper>.Instance().ShowWinDoorEditBox(false);
            TSingleton<UIController>.Instance().GetView<Draw2DView>().EnableCapture(false);
            if (data.userData is WinDoorBase)
            {
                WinDoorBase windoor = data.userData as WinDoorBase;
                TSingleton<WinDoorOperation>.Instance().BeginCopyWindoor(windoor);
            }
            else if (data.userData is WallHole)
            {
                WallHole wallHole = data.userData as WallHole;
                // The hole's drag info gets its convex flag set before the copy starts on the
                // floor that owns the hole's wall.
                Drag2DInfo info = wallHole?.GetDragInfo();
                info.m_bConvex = wallHole.IsConvex();
                MinoLix.Game.HouseManager.Floor floor = wallHole.GetOwner<Wall>().GetOwner<MinoLix.Game.HouseManager.Floor>();
                TSingleton<WinDoorOperation>.Instance().BeginCopyDraggableItem(info, floor);
            }
            else if (data.userData is Rail)
            {
                Rail rail = data.userData as Rail;
                Drag2DInfo info = rail?.GetDragInfo();
                MinoLix.Game.HouseManager.Floor floor = rail.GetOwner<Wall>().GetOwner<MinoLix.Game.HouseManager.Floor>();
                // Rails store their upper wall height in the drag info instead.
                info.m_upWallHeight = rail.GetUpWallHeight();
                TSingleton<WinDoorOperation>.Instance().BeginCopyDraggableItem(info, floor);
            }
            else if (data.userData is Pillar)
            {
                Pillar pillar = data.userData as Pillar;
                // Pillars and flues start their copy from the 2D mouse position in the menu
                // parameter rather than from drag info.
                TSingleton<PillarOperation>.Instance().BeginCopy(data.mousePos2D, pillar);
            }
            else if (data.userData is Flue)
            {
                Flue flue = data.userData as Flue;
                Core.TSingleton<FlueOperation>.Instance().BeginCopy(data.mousePos2D, flue);
            }
        }
    }
}
