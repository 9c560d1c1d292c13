/*
 * Fills in flags, smoothing groups, UV mode, UVs and material slots for each face of a wall brush
 * as the face is generated. Top and bottom faces get fixed values and are marked ENTITY only when
 * they face straight up. Side faces go through a straight-wall or a circular-curve mapping. Both
 * find the room that owns the face and register or refresh a wall FaceInfo, so side material ids
 * start at BASE_SIDE_MATERIAL_ID. The curve mapping carries a running U offset in m_CacheDist from
 * one side face to the next and resets it when nIndex is 1, so curved side faces must arrive in
 * order.
 */
using System.Linq;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.CPPOPERATIONLAYER;

namespace MinoLix.Game.selroRex
{
    public class PFWallSetter : PolyFlagsSetter
    {
        Wall m_wall;

        protected override void OnSetBrushData()
        {
            // Becomes null when the owner is not a Wall, and the side callback uses it without
            // checking, so this setter expects wall brushes only.
            m_wall = m_BrushData.m_objOwner as Wall;
        }

        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, 
            ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;

            // The face counts as facing up when normal.y is within 0.001 of 1.
            var flag = CGMath.IsZeroFloat(normal.y - 1.0f, 0.001f) ? PolygonFlags.ENTITY : PolygonFlags.VISIBILITY_SEPARATOR;
            polyFlags = (uint)flag;
            materialId = 0;
            return true;
        }

        /// <summary>
        /// Running U distance along a curved wall, added to by each side face.
        /// </summary>
        float m_CacheDist = 0;

        /// <summary>
        /// Slots 0 and 1 belong to the bottom and top, so side faces are numbered from 2 upward.
        /// </summary>
        const int BASE_SIDE_MATERIAL_ID = 2;

        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, 
            ref int materialId, ref uint polyFlags, ref string materialName)
        {
            if (!m_wall.IsCircleCurve())
                return DoNormalWallMapping(m_wall.Segment, nIndex, normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId, ref polyFlags, ref materialName);

            return DoCurveWallMapping(m_wall.Segment as CppCircleCurve, nIndex, normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId, ref polyFlags, ref materialName);
        }

        /// <summary>
        /// Looks up the FaceInfo by normal. A new face gets its slot from AddFace's return value
        /// plus 2. An existing face gets its owner reset to room, its points refreshed, its
        /// material name from its material's hash code, and its list index plus 2 as its slot.
        /// </summary>
        private void UpdateFaceInfo(Room room, Vector3 keyNormal, uint polyFlags, ref string materialName, ref int materialId)
        {
            // 根据法线朝向做key, 如没有，就加material
            FaceInfo finfo = m_wall.GetFaceInfo(keyNormal);
            if (finfo == null)
            {
                materialId = m_wall.AddFace(keyNormal, room) + BASE_SIDE_MATERIAL_ID;
                return;
            }

            materialName = finfo.m_Material.GetHashCode().ToString();
            finfo.m_Owner = room;

            m_wall.UpdateFacePoints(finfo);

            materialId = m_wall.Faces.IndexOf(finfo) + BASE_SIDE_MATERIAL_ID;
        }

        bool DoNormalWallMapping(CppSegment seg, int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask,
            ref int materialId, ref uint polyFlags, ref string materialName)
        {
            AutoFillUvsByBrushData(uvs, points.ToList());

            // Each side gets its own smoothing group, offset by 2 so it never joins the bottom (0)
            // or top (1).
            smoothingMask = nIndex + BASE_SIDE_MATERIAL_ID;
            uvMode = 1;

            // A null room means nothing owns this side, and the face is flagged as a door-hole
            // face.
            Room room = m_wall.GetOwner<Floor>().GetWallFaceOwner(m_wall, normal);
            // 若为是一面为空，写一半，
            polyFlags = room == null ? (uint)PolygonFlags.GP_DOOR_HOLE_FACE : (uint)PolygonFlags.INVISIBILITY_SEPARATOR;

            // Just for map
            UpdateFaceInfo(room, normal, polyFlags, ref materialName, ref materialId);
            return true;
        }

        bool DoCurveWallMapping(CppCircleCurve curve, int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask,
            ref int materialId, ref uint polyFlags, ref string materialName)
        {
            // Only quads are handled; any other shape reports failure and is left unmapped.
            if (points.Length != 4) return false;

            uvMode = 1;

            // 存储： 内侧、二旋转点、外侧
            int firstPoind = 0, nextPoint = 3, anotherCorner = 1, anotherPoint = 2;

            // 根据朝向确认内部方向
            for (int i = 0; i < points.Length; i++)
            {
                // The loop looks for a horizontal edge whose cross product with up points along
                // the face normal. That edge's start becomes firstPoind, its end nextPoint, the
                // previous vertex anotherCorner and the opposite vertex anotherPoint. If no edge
                // qualifies, the defaults 0, 3, 1, 2 stay.
                int second = ((i + 1) % points.Length);
                var dir = points[second] - points[i];
                if (CGMath.IsZeroFloat(Vector3.Dot(dir, Vector3.up), 0.0001f) && Vector3.Dot(Vector3.Cross(dir, Vector3.up), normal) > 0.0001f)
                {
                    dir.Normalize();
                    dir = dir * -1.0f;
                    firstPoind = i;
                    nextPoint = (firstPoind + 1) % 4;
                    anotherCorner = (firstPoind + points.Length - 1) % 4;
                    anotherPoint = (firstPoind + 2) % 4;
                    break;
                }
            }

            // U runs along the base edge and V up the side edge. Example: a 2-long, 3-high first
            // face maps to (0,0), (0,3), (2,0), (2,3). A following 1.5-long face then spans U from
            // 2 to 3.5.
            if (nIndex == 1)
            {
                m_CacheDist = 0.0f;
                uvs[firstPoind] = new Vector2(0.0f, 0.0f);
                uvs[anotherCorner] = new Vector2(0.0f, Vector3.Distance(points[anotherCorner], points[firstPoind]));
                uvs[nextPoint] = new Vector2(Vector3.Distance(points[firstPoind], points[nextPoint]), 0.0f);
                uvs[anotherPoint] = new Vector2(uvs[nextPoint].x, uvs[anotherCorner].y);
            }
            else
            {
                uvs[firstPoind] = new Vector2(m_CacheDist, 0.0f);
                uvs[anotherCorner] = new Vector2(m_CacheDist, Vector3.Distance(points[anotherCorner], points[firstPoind]));
                uvs[nextPoint] = new Vector2(Vector3.Distance(points[firstPoind], points[nextPoint]) + m_CacheDist, 0.0f);
                uvs[anotherPoint] = new Vector2(uvs[nextPoint].x, uvs[anotherCorner].y);
            }
            m_CacheDist += Vector3.Distance(points[firstPoind], points[nextPoint]);

            //Flip uv.x
            for (int i = 0; i < uvs.Length; i++)
            {
                // After the flip, the first face in the example spans U from 1 down to -1.
                uvs[i].x = 1.0f - uvs[i].x;
            }

            Vector2 p1 = CGMath.Vector3ToVector2(points[firstPoind]);
            Vector2 p2 = CGMath.Vector3ToVector2(points[nextPoint]);

            var inormal = normal;

            // 根据点判断朝向，外：表面为04面， 表面在方法外面当作进出口; 
            CppOperationLayer opLayer = (m_wall.GetOwner<Floor>()).OpLayer;
            Vector2 center = opLayer.GetCircleCurveCenterPoint(curve);
            float radius = curve.GetRadius();
            // Passes only when the base edge's midpoint lies half a wall thickness from the arc,
            // within 0.01, meaning the face is the inner or outer curved surface. Example: radius
            // 5 and thickness 0.2 accept distances of 4.9 or 5.1. Other faces are ends and take
            // the hole branch.
            if (CGMath.IsZeroFloat(Mathf.Abs(Vector2.Distance((p1 + p2) * 0.5f, center) - radius) - (m_wall.Thickness * 0.5f), 0.01f))
            {
                Vector2 nor = CGMath.Vector3ToVector2(normal);
                Vector2 towardOut = (CGMath.Vector3ToVector2(points[firstPoind] + points[nextPoint]) * 0.5f) - center;
                // v1,v2判断面是否相对
                Vector2 v1, v2;
                opLayer.GetCurveEndPoints(curve, out v1, out v2);

                //逆时针
                if (opLayer.IsNegativeCurveSide(curve, v1, v2))
                {
                    // On this side, a face pointing outward is the reversed face. It becomes a
                    // door-hole face when the curve has exactly one related ring, is keyed by the
                    // negated wall normal and uses smoothing group 3. The facing surface uses
                    // group 2 with the wall normal.
                    if (Vector2.Dot(nor, towardOut) > 0.0001f)
                    {
                        polyFlags = (uint)((curve.GetReleatedRingsCount() == 1) ? PolygonFlags.GP_DOOR_HOLE_FACE : PolygonFlags.INVISIBILITY_SEPARATOR);
                        inormal = CGMath.Vector2ToVector3(-m_wall.GetNormal());
                        smoothingMask = 3; // 反面朝向被覆盖
                    }
                    else
                    {
                        polyFlags = (uint)PolygonFlags.INVISIBILITY_SEPARATOR;
                        inormal = CGMath.Vector2ToVector3(m_wall.GetNormal());
                        smoothingMask = 2;
                    }
                }
                // 顺时针
                else
                {
                    if (Vector2.Dot(nor, towardOut) < -0.0001f)
                    {
                        polyFlags = (uint)((curve.GetReleatedRingsCount() == 1) ? PolygonFlags.GP_DOOR_HOLE_FACE : PolygonFlags.INVISIBILITY_SEPARATOR);
                        inormal = CGMath.Vector2ToVector3(-m_wall.GetNormal());
                        smoothingMask = 3; // 反面朝向被覆盖
                    }
                    else
                    {
                        polyFlags = (uint)PolygonFlags.INVISIBILITY_SEPARATOR;
                        inormal = CGMath.Vector2ToVector3(m_wall.GetNormal());
                        smoothingMask = 2;
                    }
                }
            }
            else //孔洞
            {
                // End faces get their own smoothing group from nIndex + 4, which keeps them apart
                // from groups 2 and 3.
                polyFlags = (uint)PolygonFlags.VISIBILITY_WALL_SIDE;
                smoothingMask = nIndex + 4; // 换材质
            }

            // Just for map
            Room room = m_wall.GetOwner<Floor>().GetWallFaceOwner(m_wall, inormal);
            UpdateFaceInfo(room, inormal, polyFlags, ref materialName, ref materialId);
            return true;
        }

        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, 
            ref int materialId, ref uint polyFlags, ref string materialName)
        {
            // The top always uses smoothing group 1 and material slot 1.
            smoothingMask = 1;
            // for map
            uvMode = 0;

            var flag = CGMath.IsZeroFloat(normal.y - 1.0f, 0.001f) ? PolygonFlags.ENTITY : PolygonFlags.VISIBILITY_SEPARATOR;
            polyFlags = (uint)flag;
            materialId = 1;
            return true;
        }
    }
}
