/*
 * Makes deleting a stair undoable, the reverse of the create action. DoAction opens a 2D action
 * around the StairBase and closes it at once, passing Draw2DView's UpdateUndoRedo to End. Undo
 * recovers the stair and re-adds it to its owning Floor when one is found. Redo deletes it again
 * through StairOperation.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.Stair;
using MinoLix.UIMgr;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 楼梯删除命令action
	/// </summary>
	class StairDeleteAction : ActionBase
	{
		private StairBase m_StairBase = null;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_StairBase = obj as StairBase;
		}

		public override bool Execute()
		{
			return null != m_StairBase;
		}

		public override void Undo()
		{
			m_StairBase.Recover();
			var floor = m_StairBase.GetOwner<Game.HouseManager.Floor>();
			if (null != floor)
			{
				floor.AddStairBase(m_StairBase);
			}
		}

		public override void Redo()
		{
			TSingleton<StairOperation>.Instance().DeleteStairBase(m_StairBase);
		}

		public static void DoAction(StairBase stairBase)
		{
			ActionManager.Get(ActionType.AMT_2D).Begin<StairDeleteAction>(stairBase);
			ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
		}
	}
}
