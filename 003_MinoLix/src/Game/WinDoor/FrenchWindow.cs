/*
 * Floor-length window that cannot be rotated freely. On placement it turns to look along the
 * negative drag normal of its wall; unlike the bay window, it does not write this rotation back to
 * its spawn info.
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
    /// 落地窗
    /// </summary>
    [Selection(SelectMask.WinDoor)]
    public class FrenchWindow : WinDoorBase
    {
        public FrenchWindow() : base()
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
