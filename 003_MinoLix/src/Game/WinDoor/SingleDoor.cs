/*
 * Single-leaf door that starts rotatable about the X axis and re-chooses that axis whenever its
 * scale changes, depending on whether the door is mirrored; quick rotate chooses its routine from
 * the type recorded in the drag info.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using UnityEngine;

namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// 普通门
    /// </summary>
    [Selection(SelectMask.WinDoor)]
    public class SingleDoor : WinDoorBase
    {
        public SingleDoor()
        {
            m_bRotatable = true;
            m_eRotState = RotateAroundState.State_X;
        }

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

        /// <summary>
        /// 对改变缩放的门旋转方式进行调整，当x和z不同时为负时围绕Z轴旋转，否则围绕X轴旋转
        /// </summary>
        protected override void OnScaleChanged()
        {
            // The base handling runs before the axis is chosen, and the axis is then read from the
            // spawn info's current scale.
            base.OnScaleChanged();
            Vector3 scale = m_SpawnInfo.GetScale();
            bool isXScaleMinus = scale.x < 0;
            bool isZScaleMinus = scale.z < 0;
            // Exactly one negative axis flips handedness: scale (-1,1,1) gives State_Z, while
            // (-1,1,-1) or (1,1,1) gives State_X.
            if (isXScaleMinus ^ isZScaleMinus)
            {
                m_eRotState = RotateAroundState.State_Z;
            }
            else
            {
                m_eRotState = RotateAroundState.State_X;
            }
        }
    }
}
