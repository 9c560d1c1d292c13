/*
 * Makes creating a stair undoable. DoAction opens a 2D action around the new StairBase and closes
 * it at once, passing Draw2DView's UpdateUndoRedo to End. Undo deletes the stair through
 * StairOperation. Redo recovers it and, when GetOwner finds a Floor, adds it back with
 * AddStairBase.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.Stair;
using MinoLix.UIMgr;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 楼梯创建命令action
	/// </summary>
	class StairCreateAction : ActionBase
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
			TSingleton<StairOperation>.Instance().DeleteStairBase(m_StairBase);
		}

		public override void Redo()
		{
			m_StairBase.Recover();
			var floor = m_StairBase.GetOwner<Game.HouseManager.Floor>();
			if(null != floor)
			{
				floor.AddStairBase(m_StairBase);
			}
		}

		public static void DoAction(StairBase stairBase)
		{
			ActionManager.Get(ActionType.AMT_2D).Begin<StairCreateAction>(stairBase);
			ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
		}
	}
}
