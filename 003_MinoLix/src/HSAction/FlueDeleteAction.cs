/*
 * Deletes a flue as an undoable step. Unlike the create action, the deletion happens inside
 * Execute, through the FlueOperation singleton, and Execute returns whether a flue was given. Undo
 * recovers the same flue and adds it back to its owning floor if GetOwner returns one, and Redo
 * deletes it again.
 */
using UnityEngine;
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    class FlueDeleteAction : ActionBase
    {
        Game.Flue m_Flue;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Game.Flue;
        }

        public override bool Execute()
        {
            Core.TSingleton<Game.FlueOperation>.Instance().DeleteFlue(m_Flue);
            return m_Flue != null;
        }

        public override void Undo()
        {
            // The flue is recovered before it is re-added, as in the create action's Redo.
            m_Flue.Recover();
            Game.HouseManager.Floor floor = m_Flue.GetOwner<Game.HouseManager.Floor>();
            if (floor != null)
            {
                floor.AddFlue(m_Flue);
            }
        }

        public override void Redo()
        {
            Core.TSingleton<Game.FlueOperation>.Instance().DeleteFlue(m_Flue);
        }

       public static void DoAction(Game.Flue flue)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FlueDeleteAction>(flue);
            ActionManager.Get(ActionType.AMT_2D).End(Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
