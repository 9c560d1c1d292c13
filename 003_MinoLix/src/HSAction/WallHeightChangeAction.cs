/*
 * Records a wall's height together with its main and special flags as one undoable edit.
 * OnInstantiate keeps all three before the edit and OnEnd keeps them after it. Undo and Redo write
 * the start or end set back in a fixed order: the main flag, then the special flag, then the
 * height through SetHeight.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 墙体高度变化命令action
	/// </summary>
	public class WallHeightChangeAction : ActionBase
	{
		private Wall m_Wall = null;
		private float m_StartWallHeight = 0;
		private float m_EndWallHeight = 0;

		private bool m_bStartMainWall = false;
		private bool m_EndMainWall = false;

		private bool m_bStartSpecialWall = false;
		private bool m_bEndSpecialWall = false;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Wall = obj as Wall;
			if (null != m_Wall)
			{
				m_StartWallHeight = m_Wall.Height;
				m_bStartMainWall = m_Wall.IsMain;
				m_bStartSpecialWall = m_Wall.IsSpecial;
			}
		}

		public override void OnEnd()
		{
			if (null != m_Wall)
			{
				m_EndWallHeight = m_Wall.Height;
				m_EndMainWall = m_Wall.IsMain;
				m_bEndSpecialWall = m_Wall.IsSpecial;
			}
		}
		
		public override void Undo()
		{
			if(null != m_Wall) 
			{
				m_Wall.SetMainWall(m_bStartMainWall);
				m_Wall.SetSpecialWall(m_bStartSpecialWall);
				m_Wall.SetHeight(m_StartWallHeight);
			}
		}

		public override void Redo()
		{
			if(null != m_Wall) 
			{
				m_Wall.SetMainWall(m_EndMainWall);
				m_Wall.SetSpecialWall(m_bEndSpecialWall);
				m_Wall.SetHeight(m_EndWallHeight);
			}
		}
	}
}
