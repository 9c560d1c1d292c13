/*
 * Flags the faces of the opening a window or door cuts through a wall. The bottom, side and top
 * callbacks share one classification that looks only at the face normal. A face pointing straight
 * down gets the door-bottom flag, slot 0 and the hole-bottom material; any other face gets the
 * side flag, slot 1 and the hole material. Only the smoothing groups differ by callback: 0 for the
 * bottom, 1 for the top and nIndex + 2 for sides.
 */
using UnityEngine;
using MinoLix.Game.WinDoor;

namespace MinoLix.Game.selroRex
{
    public class PFWinDoorHoleSetter : PolyFlagsSetter
    {
        WinDoorBase m_WinDoor;

        protected override void OnSetBrushData()
        {
            m_WinDoor = m_BrushData.m_objOwner as WinDoorBase;
        }

        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask,
         ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;

            OnSetPolygonFlag(normal, ref materialId, ref polyFlags, ref materialName);
            return true;
        }

        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask,
            ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            OnSetPolygonFlag(normal, ref materialId, ref polyFlags, ref materialName);
            return true;
        }

        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask,
         ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;

            OnSetPolygonFlag(normal, ref materialId, ref polyFlags, ref materialName);
            return true;
        }

        void OnSetPolygonFlag(Vector3 vNormal, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            // Bottom
            if (CGMath.IsZeroFloat(vNormal.y + 1.0f, 0.001f))
            {
                polyFlags = (uint)PolygonFlags.GP_DOOR_BOTTM_FACE;
                materialName = m_WinDoor.GetWallHoleBottomMatHashCode();
                materialId = 0;
            }
            else
            {
                polyFlags = (uint)PolygonFlags.GP_DOOR_SIDE_FACE;
                materialName = m_WinDoor.GetWallHoleMatHashCode();
                materialId = 1;
            }
        }
    }
}
