/*
 * Plain window that cannot be rotated freely. On placement its game object turns to look at the
 * point one unit against the drag normal from its current position.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.Utility;
using MinoLix.DataMgr;
using MinoLix.Draw2D;
using MinoLix.UIMgr;
using MinoLix;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;

namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// 窗
    /// </summary>
    [Selection(SelectMask.WinDoor)]
    public class NormalWindow : WinDoorBase
    {
        public NormalWindow()
            : base()
        {
            m_bRotatable = false;
        }

        protected override void InitRotation()
        {
            Vector3 lookAt = CGMath.Vector2ToVector3(-GetDragInfo().m_DragItemNormal, 0) + m_GameObject.transform.position;
            m_GameObject.transform.LookAt(lookAt);
        }
    }
}
