/*
 * Turns a stair drag into an undoable move. The static Begin opens a 2D action, and this action's
 * OnInstantiate keeps the stair's 2D position. The static End closes the action with Draw2DView's
 * UpdateUndoRedo, and OnEnd keeps the final position. Call Begin before moving and End after.
 * Execute reports a change only when the stair left its start point, and Undo and Redo apply
 * positions through SetvPos.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game.Stair;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 楼梯移动命令action
	/// </summary>
	class StairMoveAction : ActionBase
	{
		private Vector2 m_StartPos = Vector2.zero;
		private Vector2 m_EndPos = Vector2.zero;

		private StairBase m_Stair = null;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Stair = obj as StairBase;
			if (null != m_Stair)
			{
				m_StartPos = m_Stair.Get2DPos();
			}
		}

		public override void OnEnd()
		{
			if (null != m_Stair)
			{
				m_EndPos = m_Stair.Get2DPos();
			}
		}

		public override bool Execute()
		{
			return null != m_Stair && !CGMath.IsZeroVector2(m_Stair.Get2DPos() - m_StartPos);
		}

		public override void Undo()
		{
			if (null != m_Stair)
			{
				m_Stair.SetvPos(m_StartPos);
			}
		}

		public override void Redo()
		{
			if (null != m_Stair)
			{
				m_Stair.SetvPos(m_EndPos);
			}
		}

		public static void Begin(StairBase stair)
		{
			ActionManager.Get(ActionType.AMT_2D).Begin<StairMoveAction>(stair);
		}

		public static void End()
		{
			ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
		}
	}
}
