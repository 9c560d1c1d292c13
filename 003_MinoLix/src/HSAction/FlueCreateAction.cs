/*
 * Makes creating a flue undoable. The flue already exists when DoAction is called, so Execute only
 * checks that one was given. Undo deletes it through the FlueOperation singleton, and Redo
 * recovers it and adds it back to its owning floor, skipping the add when GetOwner returns no
 * floor.
 */
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    class FlueCreateAction : ActionBase
    {
        Game.Flue m_Flue;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Game.Flue;
        }

        public override bool Execute()
        {
            return m_Flue != null;
        }

        public override void Undo()
        {
             Core.TSingleton<Game.FlueOperation>.Instance().DeleteFlue(m_Flue);
        }

        public override void Redo()
        {
            m_Flue.Recover();
            // The owner is read from the flue itself, so Redo needs no stored floor.
            Game.HouseManager.Floor floor = m_Flue.GetOwner<Game.HouseManager.Floor>();
            if( floor != null )
            {
                floor.AddFlue(m_Flue);
            }
        }

        public static void DoAction(Game.Flue flue)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FlueCreateAction>(flue);
            ActionManager.Get(ActionType.AMT_2D).End(Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
