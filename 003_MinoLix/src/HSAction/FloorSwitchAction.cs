/*
 * Makes a change of current storey undoable. The target floor arrives through DoAction and
 * OnInstantiate, and Execute saves the floor it replaces. Undo and Redo then set the current floor
 * back or forward, and each tells the global 2D view that the floor changed.
 */
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    /// <summary>
    /// Changes which storey is current; the storeys themselves are not modified.
    /// </summary>
    public class FloorSwitchAction : ActionBase
    {
        /// <summary>
        /// Stays null until Execute succeeds, so Undo relies on a successful Execute having run
        /// first.
        /// </summary>
        private Game.HouseManager.Floor m_LastFloor;
        private Game.HouseManager.Floor m_DestFloor;
        public override void OnInstantiate(object obj, params object[] args)
        {
            // Anything that is not a Floor becomes null here, which makes Execute return false.
            m_DestFloor = obj as Game.HouseManager.Floor;
        }

        public override bool Execute()
        {
            if (m_DestFloor == null)
            {
                return false;
            }
            // Taken in Execute, not at Begin, so it is the floor current at the moment of the
            // switch.
            m_LastFloor = Core.TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            // Unlike Undo and Redo, Execute does not notify the global view itself.
            Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_DestFloor);
            return true;
        }

        public override void Undo()
        {
            Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_LastFloor);
            Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().OnFloorChanged();
        }

        public override void Redo()
        {
            Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_DestFloor);
            Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().OnFloorChanged();
        }

        public static void DoAction(Game.HouseManager.Floor floor)
        {
            // Begin and End run back to back, so the switch is recorded as a single history step.
            ActionManager.Get(ActionType.AMT_2D).Begin<FloorSwitchAction>(floor);
            ActionManager.Get(ActionType.AMT_2D).End(Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
