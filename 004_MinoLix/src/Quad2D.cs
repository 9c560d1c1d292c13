/*
 * Holds a four-cornered 2D shape built from a centre point plus up, down, left and right offsets,
 * with one UV per corner. The constructor and UpdateVertices place corners in one order
 * (bottom-left, top-left, top-right, bottom-right), so index-matched UVs stay paired with them.
 * GetRenderData hands out list copies, optionally passing each vertex through a caller's
 * transform.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix {
    public class Quad2D {
        public Vector2[] m_Vertices = new Vector2[4];
        public Vector2[] m_UVs = new Vector2[4];

        public delegate Vector2 DelTransform(Vector2 vPos);

        public Quad2D(
            Vector2 vPos,
            Vector2 vUp,
            Vector2 vDown,
            Vector2 vLeft,
            Vector2 vRight
            ) {
            // With vPos (5,5), vDown (0,-1) and vLeft (-1,0), corner 0 lands at (4,4).
            m_Vertices[0] = vPos + vDown + vLeft;
            m_Vertices[1] = vPos + vUp + vLeft;
            m_Vertices[2] = vPos + vUp + vRight;
            m_Vertices[3] = vPos + vDown + vRight;
            m_UVs[0] = Vector2.zero;
            m_UVs[1] = Vector2.up;
            m_UVs[2] = Vector2.one;
            m_UVs[3] = Vector2.right;
        }

        public void UpdateVertices(
            Vector2 vPos,
            Vector2 vUp,
            Vector2 vDown,
            Vector2 vLeft,
            Vector2 vRight
            ) {
            m_Vertices[0] = vPos + vDown + vLeft;
            m_Vertices[1] = vPos + vUp + vLeft;
            m_Vertices[2] = vPos + vUp + vRight;
            m_Vertices[3] = vPos + vDown + vRight;
        }

        /// <summary>
        /// Needs at least four entries; any beyond index 3 are ignored.
        /// </summary>
        public void SetUVs(List<Vector2> UVs) {
            m_UVs[0] = UVs[0];
            m_UVs[1] = UVs[1];
            m_UVs[2] = UVs[2];
            m_UVs[3] = UVs[3];
        }

        public List<Vector2> GetVertices() {
            return m_Vertices.ToList();
        }

        public void GetRenderData(
            out List<Vector2> arrVertex,
            out List<Vector2> arrUV,
            DelTransform cbTransform
            ) {
            // Copies are returned, so the transform below leaves stored vertices unchanged; UVs
            // are never transformed.
            arrVertex = m_Vertices.ToList();
            arrUV = m_UVs.ToList();
            if (cbTransform != null) {
                for (int a = 0; a < arrVertex.Count; a++) {
                    arrVertex[a] = cbTransform(
                        arrVertex[a]
                    );
                }
            }
        }
    }
}
