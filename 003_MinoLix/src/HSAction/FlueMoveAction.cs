/*
 * Records a flue's 2D position when the move begins and when it ends, so the move can be undone
 * and redone just by setting that position again. Callers call Begin before dragging and End after
 * it. Execute tells whether the flue moved at all, and Undo and Redo do nothing when no flue was
 * given.
 */
using UnityEngine;
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    class FlueMoveAction : ActionBase
    {
        Game.Flue m_Flue;
        /// <summary>
        /// Both positions stay zero when the object given is not a flue.
        /// </summary>
        Vector2 m_StartPos = Vector2.zero;
        Vector2 m_EndPos = Vector2.zero;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Game.Flue;
            if (m_Flue != null)
            {
                m_StartPos = m_Flue.Get2DPos();
            }
        }

        public override void OnEnd()
        {
            if(m_Flue != null)
            {
                m_EndPos = m_Flue.Get2DPos();
            }
        }

        public override bool Execute()
        {
            // A move only counts when the offset from the start exceeds the 0.0001 tolerance.
            // Example: a start of (1, 1) and a current position of (1, 1.00005) count as no move,
            // so Execute returns false.
            return m_Flue != null && !CGMath.IsZeroVector2(m_Flue.Get2DPos() - m_StartPos, 0.0001f);
        }

        public override void Undo()
        {
            if (m_Flue != null)
            {
                m_Flue.SetvPos(m_StartPos);
            }
        }

        public override void Redo()
        {
            if(m_Flue != null)
            {
                m_Flue.SetvPos(m_EndPos);
            }
        }

        public static void Begin(Game.Flue flue)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FlueMoveAction>(flue);
        }

        /// <summary>
        /// Closes the move on the AMT_2D manager; OnEnd records the end position as part of this
        /// call.
        /// </summary>
        public static void End()
        {
            ActionManager.Get(ActionType.AMT_2D).End(Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
