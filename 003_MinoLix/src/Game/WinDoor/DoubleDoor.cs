/*
 * Double-opening door that can be rotated, starting about the Z axis; a quick rotate chooses its
 * routine from the type recorded in the spawn's drag info rather than from this class.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using UnityEngine;

namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// 双开门。
    /// </summary>
    [Selection(SelectMask.WinDoor)]
    public class DoubleDoor : WinDoorBase
    {
        public DoubleDoor()
        {
            m_bRotatable = true;
            m_eRotState = RotateAroundState.State_Z;
        }

        public override void QuickRotate()
        {
            // Any drag type other than the two door types leaves the door unchanged.
            switch ((m_SpawnInfo.GetUserData() as Drag2DInfo).m_eType)
            {
                case DragType.SingleDoor:
                    QuickRotateforSingleDoor();
                    break;
                case DragType.DoubleDoor:
                    QuickRotateForDoubleDoor();
                    break;
            }
        }
    }
}
