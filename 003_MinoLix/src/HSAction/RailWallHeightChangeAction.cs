/*
 * Records a change to a rail's upper wall height. OnInstantiate reads GetUpWallHeight before the
 * edit and OnEnd reads it after. Undo and Redo write the start or end value back through
 * SetUpWallHeight. Both heights stay 0 until their snapshot runs.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 楼梯和柱体的栏杆墙体高度变化命令
	/// </summary>
	class RailWallHeightChangeAction : ActionBase
	{
		private Rail m_Rail = null;
		
		private float m_StartWallHeight = 0;
		private float m_EndWallHeight = 0;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Rail = obj as Rail;
			if (null != m_Rail)
			{ 
				m_StartWallHeight = m_Rail.GetUpWallHeight();
			}
		}

		public override void OnEnd()
		{
			if (null != m_Rail)
			{
				m_EndWallHeight = m_Rail.GetUpWallHeight();
			}
		}
		
		public override void Undo()
		{
			if (null != m_Rail)
			{
				m_Rail.SetUpWallHeight(m_StartWallHeight);
			}
		}

		public override void Redo()
		{
			if (null != m_Rail)
			{
				m_Rail.SetUpWallHeight(m_EndWallHeight);
			}
		}
	}
}
