/*
 * Adds a floor by copying the current floor, including its windows and doors, then makes the copy
 * the current floor. The flag given to DoAction picks where it goes: true appends it after the
 * last floor, and false inserts it at index 0. Undo deletes the copy and makes the old current
 * floor current again; Redo recovers that same copy object and inserts it once more.
 */
using MinoLix.HSAction;
namespace MinoLix.HSAction
{
    public class FloorCreatAction : ActionBase
    {

        private bool m_bIsAddUp;
        private Game.HouseManager.Floor m_lastFloor;
        private Game.HouseManager.Floor m_newFloor;

        public override void OnInstantiate(object obj, params object[] args)
        {
            // The object argument is unboxed straight to bool, so DoAction must pass a bool.
            m_bIsAddUp = (bool)obj;
        }

        public override bool Execute()
        {
            m_lastFloor = Core.TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            m_newFloor = Core.TSingleton<Game.HouseManager.House>.Instance().CopyFloor(m_lastFloor);
            // If copying fails, nothing is inserted and the action reports failure.
            if (m_newFloor == null)
            {
                return false;
            }

            // copy windoor
            Core.TSingleton<Game.WinDoor.WinDoorOperation>.Instance().CopyFloorWinDoorToNewFloor(m_lastFloor, m_newFloor);
            if (m_bIsAddUp)
            {
                // The count is used as the insert index so the copy lands after the last floor.
                // Example: with 3 floors it is inserted at index 3, after the floor at index 2.
                int floorCount = Core.TSingleton<Game.HouseManager.House>.Instance().GetFloorCount();
                Core.TSingleton<Game.HouseManager.House>.Instance().InsertFloor(floorCount, m_newFloor);
            }
            else
            {
                Core.TSingleton<Game.HouseManager.House>.Instance().InsertFloor(0, m_newFloor);
            }

            Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_newFloor);
            return true;
        }

        public override void Undo()
        {
            Core.TSingleton<Game.HouseManager.House>.Instance().DeleteFloor(m_newFloor);
            Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_lastFloor);
            Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().OnFloorChanged();
        }

        public override void Redo()
        {
            // Redo reuses the floor made by Execute instead of copying again; it is recovered and
            // then inserted at an index worked out again from the current floor count.
            m_newFloor.Recover();

            if (m_bIsAddUp)
            {
                int floorCount = Core.TSingleton<Game.HouseManager.House>.Instance().GetFloorCount();
                Core.TSingleton<Game.HouseManager.House>.Instance().InsertFloor(floorCount, m_newFloor);
            }
            else
            {
                Core.TSingleton<Game.HouseManager.House>.Instance().InsertFloor(0, m_newFloor);
            }

            Core.TSingleton<Game.HouseManager.House>.Instance().SetCurrentFloor(m_newFloor);
            Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().OnFloorChanged();
        }

        public static void DoAction(bool isAddUp)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FloorCreatAction>(isAddUp);
            // Begin and End are called back to back, so the whole creation is recorded as one
            // step.
            ActionManager.Get(ActionType.AMT_2D).End(Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }

    }
}
