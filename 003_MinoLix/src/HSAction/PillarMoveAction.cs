/*
 * Turns a pillar drag into an undoable move. The static Begin opens a 2D action, and this action's
 * OnInstantiate keeps the pillar's 2D position. The static End closes the action with Draw2DView's
 * UpdateUndoRedo, and OnEnd keeps the final position. Call Begin before the pillar moves and End
 * after it. Execute reports a change only when the position left the start point.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.HSAction;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 柱体移动命令action
	/// </summary>
	class PillarMoveAction : ActionBase
	{
		private Vector2 m_StartPos = Vector2.zero;
		private Vector2 m_EndPos = Vector2.zero;

		private Pillar m_Pillar = null;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Pillar = obj as Pillar;
			if (null != m_Pillar)
			{
				m_StartPos = m_Pillar.Get2DPos();
			}
		}

		public override void OnEnd()
		{
			if (null != m_Pillar)
			{
				m_EndPos = m_Pillar.Get2DPos();
			}
		}

		public override bool Execute()
		{
			return null != m_Pillar && !CGMath.IsZeroVector2(m_Pillar.Get2DPos() - m_StartPos);
		}

		public override void Undo()
		{
			if (null != m_Pillar)
			{
				m_Pillar.SetPos(m_StartPos);
			}
		}

		public override void Redo()
		{
			if (null != m_Pillar)
			{
				m_Pillar.SetPos(m_EndPos);
			}
		}

		public static void Begin(Pillar pillar)
		{
			ActionManager.Get(ActionType.AMT_2D).Begin<PillarMoveAction>(pillar);
		}

		public static void End()
		{
			ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
		}
	}
}
