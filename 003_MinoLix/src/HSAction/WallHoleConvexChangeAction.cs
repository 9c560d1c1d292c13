/*
 * Records a wall hole's convex setting as an undoable toggle. OnInstantiate keeps IsConvex before
 * the edit and OnEnd keeps it after the edit. Execute reports a change only when the live value
 * differs from the start value, and Undo and Redo apply the kept value through SetConvex.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 墙洞内外凸命令
	/// </summary>
	class WallHoleConvexChangeAction : ActionBase
	{
		private WallHole m_WallHole = null;
		private bool m_StartIsConvex = false;
		private bool m_EndIsConvex = false;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_WallHole = obj as WallHole;
			if (null != m_WallHole)
			{
				m_StartIsConvex = m_WallHole.IsConvex();
			}
		}

		public override void OnEnd()
		{
			if (null != m_WallHole)
			{
				m_EndIsConvex = m_WallHole.IsConvex();
			}
		}

		public override bool Execute()
		{
			return null != m_WallHole && !(m_StartIsConvex == m_WallHole.IsConvex());
		}

		public override void Undo()
		{
			if (null != m_WallHole)
			{
				m_WallHole.SetConvex(m_StartIsConvex);
			}
		}

		public override void Redo()
		{
			if (null != m_WallHole)
			{
				m_WallHole.SetConvex(m_EndIsConvex);
			}
		}
	}
}
