/*
 * Serves as the base for per-brush face callbacks and provides planar UV projection from brush
 * data. A subclass overrides the bottom, side and top hooks to fill in flags, UVs and material
 * slots. The defaults return false and leave every ref argument as it is.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    public class PolyFlagsSetter : IPolyFlagsSetter
    {
        protected BrushData m_BrushData;

        public void SetBrushData(BrushData data)
        {
            m_BrushData = data;
            // The data is stored before the hook fires, so an override can read m_BrushData to
            // cache its owner.
            OnSetBrushData();
        }

        protected virtual void OnSetBrushData() { }

        public virtual bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs,  ref byte uvMode, ref int smoothingMask, 
            ref int materialId, ref uint polyFlags, ref string materialName) { return false; }

        public virtual bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, 
            ref int materialId, ref uint polyFlags, ref string materialName) { return false; }

        public virtual bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs,  ref byte uvMode, ref int smoothingMask, 
            ref int materialId, ref uint polyFlags, ref string materialName) { return false; }

        // 适用于wg vertex(u,v 坐标系与 unity 的不一样)
        protected void AutoFillUvsByBrushData(Vector2[] uvs, List<Vector3> arrPoints)
        {
            // The caller's array is filled in place only when at least as many UVs come back.
            // Otherwise it is left unchanged and a warning is logged.
            var result = CaculateUVsByClockwisdePoints(arrPoints, 
                m_BrushData.m_vBase, m_BrushData.m_vV, m_BrushData.m_bUseUV, m_BrushData.m_uvQua, m_BrushData.m_uvScale);
            
            if (result != null && result.Length >= uvs.Length)
            {
                for (int i = 0; i < uvs.Length; ++i) uvs[i] = result[i];
            }
            else
                Debug.LogWarning("Invalid result uvs calculating: may be error occurs.");
        }

        // For wg Board style(u,v 坐标系与 unity 的不一样), 
        // the positive direction of Y axis in uv is in the opposite direction of model, so need to modify 
        protected Vector2[] CaculateUVsByClockwisdePoints(List<Vector3> arrPoints,
            Vector3 uvBase, Vector3 v = default(Vector3), bool bUseUV = false, Quaternion quaternion = default(Quaternion), Vector2 uvScale = default(Vector2))
        {
            // Fewer than three points, or a polygon with no normal, gives null.
            if (arrPoints.Count < 3) return null;

            Vector3 normal = Vector3.zero;
            if (!CGMath.PolygonNormal(arrPoints, ref normal)) return null;

            Vector3 vecV = Vector3.zero;
            Vector3 vecU = Vector3.zero;
            var uBase = uvBase;

            // Without explicit UVs, V runs along the edge from point 1 to point 2 and point 1
            // becomes the origin, ignoring uvBase. U is normal cross V. Example: point 1 at the
            // origin, point 2 at (0,1,0) and normal (0,0,1) give U = (-1,0,0), so (2,3,0) maps to
            // (-2,3).
            if (bUseUV)
                vecV = v;
            else
            {
                vecV = (arrPoints[2] - arrPoints[1]).normalized;
                uBase = arrPoints[1];
            }

            vecU = Vector3.Cross(normal, vecV);

            Vector2[] uvs = new Vector2[arrPoints.Count];

            for (int index = 0; index < uvs.Length; ++index)
            {
                Vector2 uvTmp = Vector2.zero;
                // Length times the dot product with the unit offset equals the plain projection.
                // The origin point itself maps to (0,0).
                float fLen = Vector3.Distance(arrPoints[index], uBase);
                Vector3 vec = (arrPoints[index] - uBase).normalized;
                uvTmp.x = fLen * Vector3.Dot(vec, vecU);
                uvTmp.y = fLen * Vector3.Dot(vec, vecV);

                uvTmp = quaternion * uvTmp;

                // A default uvScale of (0,0) means no scaling rather than collapsing every UV to
                // zero.
                if (!uvScale.Equals(default(Vector2)))
                {
                    uvTmp.x *= uvScale.x;
                    uvTmp.y *= uvScale.y;
                }

                uvs[index] = uvTmp;
            }
            return uvs;
        }
    }
}
