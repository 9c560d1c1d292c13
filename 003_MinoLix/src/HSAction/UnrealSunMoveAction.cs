/*
 * Records a sun object's move for undo. OnInstantiate stores the start position and OnEnd stores
 * the end position. Execute moves nothing; it only reports whether the sun has moved beyond a
 * small tolerance. Undo and Redo set the stored position, then call SetSun with the current AngleX
 * and the center of the current floor's bounds.
 */
using MinoLix.Core;
using MinoLix.Game;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class UnrealSunMoveAction : ActionBase
    {
        UnrealSun m_objMoving             = null;
        Vector3 m_vInitPos                = Vector3.zero;
        Vector3 m_vEndPos                 = Vector3.zero;

        public override void OnInstantiate (object obj, params object[] args)
        {
            m_objMoving = obj as UnrealSun;

            if ( m_objMoving != null )
            {
                m_vInitPos = m_objMoving.Postion;
            }
        }

        public override void OnEnd ()
        {
            if (m_objMoving != null)
            {
                m_vEndPos = m_objMoving.Postion;
            }
        }
        public override bool Execute ()
        {
            // Compares the live position with the start using a tolerance of 0.0001, so a sun
            // moved back to its start yields false.
            if (m_objMoving != null && !CGMath.IsZeroVector(m_objMoving.Postion - m_vInitPos, 0.0001f))
            {
                return true;
            }

            return false;
        }

        public override void Undo ()
        {
            if (m_objMoving != null)
            {
                m_objMoving.Postion = m_vInitPos;
                Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
                // SetSun runs after the position is set, reusing AngleX and aiming at the floor's
                // bound center converted to 3D.
                m_objMoving.SetSun ( m_objMoving.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center));
            }
        }

        public override void Redo ()
        {
            if (m_objMoving != null)
            {
                m_objMoving.Postion = m_vEndPos;
                Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
                m_objMoving.SetSun(m_objMoving.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center));
            }
        }
    }
}
