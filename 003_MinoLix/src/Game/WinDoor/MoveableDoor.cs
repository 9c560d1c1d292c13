/*
 * Sliding door that cannot be rotated freely; quick rotation picks the single-door or double-door
 * routine from the drag type held in its spawn info.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.Utility;
using MinoLix.DataMgr;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix;

namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// 平移的门
    /// </summary>
    [Selection(SelectMask.WinDoor)]
    public class MoveableDoor : WinDoorBase
    {
        public MoveableDoor() : base()
        {
            m_bRotatable = false;
        }

        /// <summary>
        /// The spawn info's user data must be a Drag2DInfo. Drag types other than the two door
        /// types are ignored.
        /// </summary>
        public override void QuickRotate()
        {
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
