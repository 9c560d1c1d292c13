/*
 * Records a flue's size and angle as one undoable edit. OnInstantiate snapshots both values before
 * the change, OnEnd snapshots them after it, and Undo and Redo write the matching snapshot back
 * through SetSize and SetAngle. Execute compares the live values with the start snapshot, so a
 * size or angle edit that ends where it began counts as no change.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 烟道属性变化命令action
	/// </summary>
	public class FluePropertyChangeAction : ActionBase
	{
		private Vector2 m_StartSize = Vector2.zero;
		private Vector2 m_EndSize = Vector2.zero;

		private Flue m_Flue = null;
		private float m_fStartAngle = 0;
		private float m_fEndAngle = 0;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Flue = obj as Flue;
			if (null != m_Flue)
			{
				m_StartSize = m_Flue.GetSize();
				m_fStartAngle = m_Flue.GetAngle();
			}
		}

		public override void OnEnd()
		{
			if (null != m_Flue)
			{
				m_EndSize = m_Flue.GetSize();
				m_fEndAngle = m_Flue.GetAngle();
			}
		}

		public override bool Execute()
		{
			if (null != m_Flue)
			{
				Vector2 vSizeDis = m_Flue.GetSize() - m_StartSize;
				var angleDis = m_Flue.GetAngle() - m_fStartAngle;
				return !CGMath.IsZeroVector2(vSizeDis) || !CGMath.IsZeroFloat(angleDis);
			}
			return false;
		}
		
		public override void Undo()
		{
			if (null != m_Flue)
			{
				m_Flue.SetSize(m_StartSize);
				m_Flue.SetAngle(m_fStartAngle);
			}
		}

		public override void Redo()
		{
			if (null != m_Flue)
			{
				m_Flue.SetSize(m_EndSize);
				m_Flue.SetAngle(m_fEndAngle);
			}
		}
	}
}
