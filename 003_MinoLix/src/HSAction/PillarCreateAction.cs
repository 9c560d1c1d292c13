/*
 * Makes creating a pillar undoable. DoAction opens a 2D action around an already created pillar
 * and closes it at once, passing Draw2DView's UpdateUndoRedo to End. Undo deletes the pillar
 * through PillarOperation. Redo recovers it and, when GetOwner finds a Floor, adds it back with
 * AddPillar.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.HSAction;
using MinoLix.UIMgr;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 柱体创建命令action
	/// </summary>
	class PillarCreateAction : ActionBase
	{
		private Pillar m_Pillar = null;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Pillar = obj as Pillar;
		}

		public override bool Execute()
		{
			return null != m_Pillar;
		}

		public override void Undo()
		{
			TSingleton<PillarOperation>.Instance().DeletePillar(m_Pillar);
		}

		public override void Redo()
		{
			m_Pillar.Recover();
			var floor = m_Pillar.GetOwner<Game.HouseManager.Floor>();
			if (null != floor)
			{
				floor.AddPillar(m_Pillar);
			}
		}

		public static void DoAction(Pillar pillar)
		{
			ActionManager.Get(ActionType.AMT_2D).Begin<PillarCreateAction>(pillar);
			ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
		}
	}
}
