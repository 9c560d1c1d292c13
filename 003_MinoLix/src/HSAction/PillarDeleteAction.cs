/*
 * Makes deleting a pillar undoable, the reverse of the create action. DoAction opens a 2D action
 * around the pillar and closes it at once, passing Draw2DView's UpdateUndoRedo to End. Undo
 * recovers the pillar and re-adds it to its owning Floor when one is found. Redo deletes it again
 * through PillarOperation.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.UIMgr;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 柱体删除命令action
	/// </summary>
	class PillarDeleteAction : ActionBase
	{
		private Game.Pillar m_Pillar = null;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Pillar = obj as Game.Pillar;
		}

		public override bool Execute()
		{
			return null != m_Pillar;
		}

		public override void Undo()
		{
			m_Pillar.Recover();
			var floor = m_Pillar.GetOwner<Game.HouseManager.Floor>();
			if (null != floor)
			{
				floor.AddPillar(m_Pillar);
			}
		}

		public override void Redo()
		{
			TSingleton<PillarOperation>.Instance().DeletePillar(m_Pillar);
		}

		public static void DoAction(Game.Pillar pillar)
		{
			ActionManager.Get(ActionType.AMT_2D).Begin<PillarDeleteAction>(pillar);
			ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
		}
	}
}
