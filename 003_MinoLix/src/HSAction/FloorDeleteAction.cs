/*
 * Deletes a floor as an undoable step. If the floor being deleted is the current one, the current
 * floor first moves one step toward the base floor. The deleted floor's index is recorded so that
 * Undo can recover it, put it back at the same place and make it current again if it was current.
 * Redo deletes it again and repeats any switch.
 */
using System;
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    public class FloorDeleteAction : ActionBase
    {
        private bool m_bIsDeleteCurrentFloor;
        /// <summary>
        /// Stays -1 until Execute reads the deleted floor's index.
        /// </summary>
        private int m_nDeleteFloorIdx = -1;
        private Game.HouseManager.Floor m_DeleteFloor;
        private Game.HouseManager.Floor m_SwitchToFloor;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_DeleteFloor = obj as Game.HouseManager.Floor;
        }

        public override bool Execute()
        {
            if (m_DeleteFloor != null)
            {
                Game.HouseManager.Floor currentFloor = Core.TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
                var floors = Core.TSingleton<Game.HouseManager.House>.Instance().GetFloors();
                m_bIsDeleteCurrentFloor = m_DeleteFloor == currentFloor;
                if (m_bIsDeleteCurrentFloor)
                {
                    // The switch goes one step toward the base floor. Example: with the base at
                    // index 1, a current floor at index 0 switches to index 1 and one at index 3
                    // switches to index 2; when the base floor itself is current, m_SwitchToFloor
                    // stays null.
                    int currentIdx = floors.IndexOf(currentFloor);
                    int baseFloorIdx = Core.TSingleton<Game.HouseManager.House>.Instance().GetBaseFloorIndex();
                    if (currentIdx < baseFloorIdx)
                    {
                        m_SwitchToFloor = floors[currentIdx + 1];
                    }
                    else if (currentIdx > baseFloorIdx)
                    {
                        m_SwitchToFloor = floors[currentIdx - 1];
                    }
                }

                // The current floor is changed before the delete, so the floor being deleted is no
                // longer current when DeleteFloor runs.
                if (m_SwitchToFloor != null)
                {
                    Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_SwitchToFloor);
                }

                // The index is read before the floor is removed, and Undo inserts the floor at
                // this index.
                m_nDeleteFloorIdx = floors.IndexOf(m_DeleteFloor);
                Core.TSingleton<Game.HouseManager.House>.Instance().DeleteFloor(m_DeleteFloor);   
                return true;
            }
            return false;
        }

        public override void Undo()
        {
            // The deleted floor object is recovered and reused, not rebuilt.
            m_DeleteFloor.Recover();
            Core.TSingleton<Game.HouseManager.House>.Instance().InsertFloor(m_nDeleteFloorIdx, m_DeleteFloor);
            if (m_bIsDeleteCurrentFloor)
            {
                Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_DeleteFloor);
            }
            Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().OnFloorChanged();
        }

        public override void Redo()
        {
            Core.TSingleton<Game.HouseManager.House>.Instance().DeleteFloor(m_DeleteFloor);
            if (m_SwitchToFloor != null)
            {
                Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_SwitchToFloor);
            }
            Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().OnFloorChanged();
        }

        public static void DoAction(Game.HouseManager.Floor floor)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FloorDeleteAction>(floor);
            ActionManager.Get(ActionType.AMT_2D).End(Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
