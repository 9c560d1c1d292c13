/*
 * Context menu for a 2D wall offering break, curve, straighten and delete. Show displays only
 * whichever of the curve and straight items applies: the straight item for a circle-curve wall,
 * the curve item otherwise. Delete and both shape changes are wrapped in
 * FloorBaseStructureChangeAction.Begin and End on the wall's floor. Break, curve and straighten
 * close the menu through RightMenuImplement when they finish.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.Draw2D;
    using MinoLix.Game.HouseManager;
    using MinoLix.HSAction;
    using MinoLix.OM;
    using MinoLix.UIMgr;
    using UnityEngine;
    
    internal class WallRightMenu : RightMenuContent
    {
        public WallRightMenu()
        {
            AddItem(null, "打断", OnBreak, null);
            m_CurverItem = AddItem(null, "弧度", OnCurver, null);
            m_NormalItem = AddItem(null, "直墙", OnNormal, null);
            AddItem(null, "删除", OnDelete, null);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            Wall wall = value.userData as Wall;
            if (wall != null)
            {
                bool isCurve = wall.IsCircleCurve();
                m_NormalItem.GetItemObj().SetActive(isCurve);
                m_CurverItem.GetItemObj().SetActive(!isCurve);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            Wall userData = data.userData as Wall;
            // Delete needs both a wall and its segment. The 2D view's selection is cleared even
            // when either is missing.
            if (userData != null && (userData.Segment != null))
            {
                FloorBaseStructureChangeAction.Begin(userData.GetOwner<MinoLix.Game.HouseManager.Floor>());
                TSingleton<OpVertexManager>.Instance().DeleteSegment(userData.Segment);
                FloorBaseStructureChangeAction.End(false);
            }
            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
        }

        private void OnBreak(RightMenuParamter data)
        {
            Wall userData = data.userData as Wall;
            if (userData != null)
            {
                // The break point is the 2D mouse position stored in the menu parameter.
                Vector2 mousePos2D = data.mousePos2D;
                TSingleton<OpVertexManager>.Instance().BreakSegment(userData.Segment, mousePos2D);
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
            }
            Core.TSingleton<RightMenuImplement>.Instance().HideMenu();
        }

        private void OnCurver(RightMenuParamter data)
        {
            Wall userData = data.userData as Wall;
            if (userData != null)
            {
                FloorBaseStructureChangeAction.Begin(userData.GetOwner<MinoLix.Game.HouseManager.Floor>());
                // The shape change runs inside End's argument, after Begin has taken the floor.
                // End receives the negated result: a successful TurnWallToCurve gives End(false),
                // the same value delete passes.
                FloorBaseStructureChangeAction.End(!TSingleton<OpVertexManager>.Instance().TurnWallToCurve(userData));
                Core.TSingleton<UIController>.Instance().GetView<WallEditView>().ResetData();
            }
            Core.TSingleton<RightMenuImplement>.Instance().HideMenu();
        }

        private void OnNormal(RightMenuParamter data)
        {
            Wall userData = data.userData as Wall;
            if (userData != null)
            {
                FloorBaseStructureChangeAction.Begin(userData.GetOwner<MinoLix.Game.HouseManager.Floor>());
                FloorBaseStructureChangeAction.End(!TSingleton<OpVertexManager>.Instance().TurnWallToLine(userData));
                Core.TSingleton<UIController>.Instance().GetView<WallEditView>().ResetData();
            }
            Core.TSingleton<RightMenuImplement>.Instance().HideMenu();

        }
        private RightMenuItem m_CurverItem;
        private RightMenuItem m_NormalItem;
    }
}
