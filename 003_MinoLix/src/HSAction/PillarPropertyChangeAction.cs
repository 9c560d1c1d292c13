/*
 * Records a pillar's scale change for undo. OnInstantiate keeps the scale before the edit and
 * OnEnd keeps it after the edit, and Undo and Redo apply the matching Vector3 through SetScale.
 * Execute reports a change only when the live scale minus the start scale is not a zero vector by
 * CGMath.IsZeroVector.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 柱体属性变化命令action
	/// </summary>
	class PillarPropertyChangeAction : ActionBase
	{
		private Vector3 m_StartScale = Vector3.zero;
		private Vector3 m_EndScale = Vector3.zero;

		private Pillar m_Pillar = null;
		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Pillar = obj as Pillar;
			if (null != m_Pillar)
			{
				m_StartScale = m_Pillar.GetScale();
			}
		}

		public override void OnEnd()
		{
			if (null != m_Pillar)
			{
				m_EndScale = m_Pillar.GetScale();
			}
		}

		public override bool Execute()
		{
			return null != m_Pillar && !CGMath.IsZeroVector(m_Pillar.GetScale() - m_StartScale);
		}

		public override void Undo()
		{
			if (null != m_Pillar)
			{
				m_Pillar.SetScale(m_StartScale);
			}
		}

		public override void Redo()
		{
			if (null != m_Pillar)
			{
				m_Pillar.SetScale(m_EndScale);
			}
		}
	}
}
