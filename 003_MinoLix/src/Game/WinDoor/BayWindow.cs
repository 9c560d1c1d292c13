/*
 * Corner window placed against a wall from drag data. It turns to look along the negative drag
 * normal and stores that rotation in its spawn info. It is then offset along the normal by the
 * difference between half the wall thickness and half its scaled depth. Quick rotation mirrors it
 * through the wall depth instead of turning it.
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
    /// 转角窗
    /// </summary>
    [Selection(SelectMask.WinDoor)]
    public class BayWindow : WinDoorBase
    {
        public BayWindow()
            : base()
        {
            m_bRotatable = false;
            m_eRotState = RotateAroundState.State_Z;
        }

        /// <summary>
        /// Negating the z scale mirrors the window across the wall; the sign also enters the offset
        /// computed in InitPosition.
        /// </summary>
        public override void QuickRotate()
        {
            Vector3 scale = m_SpawnInfo.GetScale();
            scale.z *= -1;
            SetScale(scale);
        }

        protected override void InitRotation()
        {
            Vector3 lookAt = CGMath.Vector2ToVector3(-GetDragInfo().m_DragItemNormal, 0) + m_GameObject.transform.position;
            m_GameObject.transform.LookAt(lookAt);
            m_SpawnInfo.SetRotation(m_GameObject.transform.rotation);
        }

        protected override void InitPosition()
        {
            Floor floor = GetOwner<Wall>().GetOwner<Floor>();

            Drag2DInfo dragInfo = GetDragInfo();
            Vector3 position = Vector3.zero;
            if (dragInfo != null)
            {
                float fThickness = GetOwner<Wall>().Thickness;
                float fUnitwidth = m_SpawnInfo.GetSize().z;
                float fScale = m_SpawnInfo.GetScale().z;
                // For thickness 0.24, depth 0.6 and scale 1 the offset factor is 0.12 - 0.3 =
                // -0.18, which moves the window 0.18 along the normal. With scale -1 it is 0.42,
                // moving the other way.
                Vector2 offset = GetDragInfo().m_DragItemNormal * (fThickness * 0.5f - fUnitwidth * fScale * 0.5f);
                position = CGMath.Vector2ToVector3(dragInfo.GetvPos() - offset, floor.GetStartHeight() + dragInfo.GetBaseHeight());
            }
            else
            {
                position = m_GameObject.transform.position;
                // This branch runs only when dragInfo is null, so there is no base height to read
                // and the window keeps its current height.
            }

            // Translate with a null relativeTo moves in world space, so adding the difference
            // places the object exactly at position.
            m_GameObject.transform.Translate(position - m_GameObject.transform.position, null);
        }
    }
}
