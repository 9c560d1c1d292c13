/*
 * Makes a wall length edit undoable. It records the wall's length when the action starts and when
 * it ends, then stretches the wall back to either value through OpVertexManager.StretchWall, using
 * the 2D view's OnFinishFloorDraw as the callback.
 */
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    public class WallLengthChangeAction : ActionBase
    {
        private MinoLix.Game.HouseManager.Wall m_Wall;

        private float m_StartWallLength;

        private float m_EndWallLength;

        public override void OnInstantiate(object obj, params object[] args)

        {
            m_Wall = obj as MinoLix.Game.HouseManager.Wall;
            if (m_Wall != null)
            {
                m_StartWallLength = m_Wall.GetLength();
            }
        }

        public override void OnEnd()
        {
            if (m_Wall != null)
            {
                m_EndWallLength = m_Wall.GetLength();
            }
        }

        public override bool Execute()
        {
            // The action is kept only if the length differs from the start value by more than the
            // 0.0001 tolerance given to IsZeroFloat. For example, a change from 3.0 to 3.00005
            // counts as no change, so Execute returns false.
            return m_Wall != null && !MinoLix.CGMath.IsZeroFloat(m_Wall.GetLength() - m_StartWallLength, 0.0001f);
        }

        public override void Undo()
        {
            if (m_Wall != null)
            {
                MinoLix.Core.TSingleton<MinoLix.OM.OpVertexManager>.Instance().StretchWall(m_Wall, m_StartWallLength, MinoLix.Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().OnFinishFloorDraw);

            }
        }

        public override void Redo()
        {
            if (m_Wall != null)
            {
                MinoLix.Core.TSingleton<MinoLix.OM.OpVertexManager>.Instance().StretchWall(m_Wall, m_EndWallLength, MinoLix.Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().OnFinishFloorDraw);
            }
        }
    }
}
