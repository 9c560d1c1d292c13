/*
 * Makes a wall thickness edit undoable. It records the wall's Thickness when the action starts and
 * when it ends, then resizes the wall back to either value through OpVertexManager.ExtentWall,
 * using the 2D view's OnFinishFloorDraw as the callback.
 */
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    public class WallThicknessChangeAction : ActionBase
    {
        private MinoLix.Game.HouseManager.Wall m_Wall;

        private float m_StartWallThickness;

        private float m_EndWallThickness;

        public override void OnInstantiate(object obj, params object[] args)

        {
            m_Wall = obj as MinoLix.Game.HouseManager.Wall;
            if (m_Wall != null)
            {
                m_StartWallThickness = m_Wall.Thickness;
            }
        }

        public override void OnEnd()
        {
            if (m_Wall != null)
            {
                m_EndWallThickness = m_Wall.Thickness;
            }
        }

        public override bool Execute()
        {
            // The action is kept only if the thickness differs from the start value by more than
            // the 0.0001 tolerance given to IsZeroFloat. For example, a change from 0.24 to
            // 0.24005 counts as no change, so Execute returns false.
            return m_Wall != null && !MinoLix.CGMath.IsZeroFloat(m_Wall.Thickness - m_StartWallThickness, 0.0001f);
        }

        public override void Undo()
        {
            if (m_Wall != null)
            {
                MinoLix.Core.TSingleton<MinoLix.OM.OpVertexManager>.Instance().ExtentWall(m_Wall, m_StartWallThickness, MinoLix.Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().OnFinishFloorDraw);
            }
        }

        public override void Redo()
        {
            if (m_Wall != null)
            {
                MinoLix.Core.TSingleton<MinoLix.OM.OpVertexManager>.Instance().ExtentWall(m_Wall, m_EndWallThickness, MinoLix.Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().OnFinishFloorDraw);
            }
        }
    }
}
