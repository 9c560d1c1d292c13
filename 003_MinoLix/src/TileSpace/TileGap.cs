/*
 * Holds one gap strip of a tile as a single contour kept twice, local and world, with world equal
 * to local plus the offset. Setting the local vertices, the offset or the world vertices rebuilds
 * the other list, so each path keeps the two in step. Build3D meshes the local list, and
 * GetDrawData triangulates the world list once and caches it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using MinoLix.GPCWrapper;

namespace MinoLix.TileSpace
{
    public class TileGap
    {
        GameObject m_gap_obj = null;
        private MeshFilter m_filter;
        private MeshRenderer m_render;
        private Tristrip m_InnerTristrip;

        public GameObject U3DObject
        {
            get
            { return m_gap_obj; }
            set
            { m_gap_obj = value; }
        }

        private List<Vector2> m_WorldVertexs = new List<Vector2>(); //世界坐标
        private List<Vector2> m_LocalVertexs = new List<Vector2>(); //局部坐标
        /// <summary>
        /// Starts at (1,1), unlike the zero offset of TileCompose, until SetL2WOffset or Copy sets
        /// it.
        /// </summary>
        private Vector2 m_L2WOffset = Vector2.one;

        public List<Vector2> LocalVertexs
        {
            get
            {
                return m_LocalVertexs;
            }
            set
            {
                m_LocalVertexs = value;
                m_WorldVertexs = CGMath.Vector2Translate(m_LocalVertexs, m_L2WOffset);
            }
        }

        /// <summary>
        /// Returns a copy, so callers may edit it without changing the gap.
        /// </summary>
        public List<Vector2> WorldVertexs
        {
            get
            {
                List<Vector2> ret = new List<Vector2>();
                ret.AddRange(m_WorldVertexs);
                return ret;
            }
        }

        private int m_matIdx;
        private Material m_mat;
        private Vector2[] m_UV;

        public int MatIdx
        {
            get { return m_matIdx; }
            set { m_matIdx = value; }
        }

        public Material Mat
        {
            get { return m_mat; }
            set { m_mat = value; }
        }

        public Vector2[] UV
        {
            get
            {
                return m_UV;
            }
            set
            {
                m_UV = value;
            }
        }

        public MeshFilter Filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        public MeshRenderer Render
        {
            get { return m_render; }
            set { m_render = value; }
        }

        /// <summary>
        /// Besides destroying the object, this nulls both vertex lists, so later calls that read
        /// them get null.
        /// </summary>
        public void DeleteMe()
        {
            if (U3DObject != null)
            {
                GameObject.DestroyImmediate(U3DObject);
            }
            m_WorldVertexs = null;
            m_LocalVertexs = null;
            U3DObject = null;
        }

        public TileGap Copy()
        {
            TileGap tileGap = new TileGap();
            // The offset is set before LocalVertexs, so the world vertices of the copy are built
            // from the copied offset.
            tileGap.m_L2WOffset = this.m_L2WOffset;
            if (this.LocalVertexs != null)
            {
                tileGap.LocalVertexs = new List<Vector2>(this.LocalVertexs);
            }
            // The UV array and the material are shared references with the source.
            tileGap.UV = this.UV;
            tileGap.Mat = this.Mat;
            tileGap.MatIdx = this.MatIdx;
            return tileGap;
        }

        /// <summary>
        /// The mesh is built before the empty check, so with no local vertices the object is
        /// returned without a mesh. Unlike TileCompose, no fallback material is set when Mat is
        /// null.
        /// </summary>
        public GameObject Build3D(string meshName)
        {
            Mesh mesh = TileFactory.BuildGapMesh(this.LocalVertexs);
            mesh.name = meshName;
            U3DObject = new GameObject();
            U3DObject.name = "TileGap";
            Filter = U3DObject.AddComponent<MeshFilter>();
            Render = U3DObject.AddComponent<MeshRenderer>();
            MeshCollider lineMeshCollider = U3DObject.AddComponent<MeshCollider>();

            Filter.name = "TileGap";
            Render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            U3DObject.transform.position = Vector3.zero;
            if (this.Mat != null)
            {
                Render.material = Mat;
            }
            if(LocalVertexs == null || LocalVertexs.Count == 0)
            {
                return U3DObject;
            }
            Filter.mesh = mesh;
            lineMeshCollider.sharedMesh = mesh;
            return U3DObject;
        }

        public void SetL2WOffset(Vector2 direcVector)
        {
            m_L2WOffset = direcVector;
            // Rebuilds world from local, so the shape moves while local stays fixed.
            m_WorldVertexs = CGMath.Vector2Translate(m_LocalVertexs, m_L2WOffset);
        }

        /// <summary>
        /// Stores the world vertices and derives local by subtracting the offset. Example: offset
        /// (4,2) and world (5,3) give local (1,1). Null or empty input only clears the local list
        /// and leaves world as it was.
        /// </summary>
        public void UpdateW2LVertexs(List<Vector2> worldVertexs)
        {
            if(worldVertexs == null || worldVertexs.Count == 0)
            {
                m_LocalVertexs.Clear();
                return;
            }
            m_WorldVertexs.Clear();
            m_WorldVertexs.AddRange(worldVertexs);
            m_LocalVertexs = CGMath.Vector2Translate(worldVertexs, -m_L2WOffset);
        }

        /// <summary>
        /// Built from y-flipped world vertices on the first call and cached, so later vertex
        /// changes do not rebuild it.
        /// </summary>
        public Tristrip GetDrawData()
        {
            if (m_InnerTristrip == null && this.WorldVertexs != null)
            {
                Polygon upsideP = new Polygon();
                Vector2[] origVs = new Vector2[this.WorldVertexs.Count];
                for (int k = 0; k < this.WorldVertexs.Count; k++)
                {
                    origVs[k] = new Vector2(this.WorldVertexs[k].x, -this.WorldVertexs[k].y);
                }
                upsideP.AddContour(new VertexList(origVs), false);
                m_InnerTristrip = upsideP?.ToTristrip() ?? new Tristrip();
            }
            return m_InnerTristrip;
        }

        /// <summary>
        /// Rotates the local vertices about center, and the setter then rebuilds world with the
        /// current offset.
        /// </summary>
        public void Rotate(float angle, Vector2 center)
        {
            this.LocalVertexs = CGMath.RotateVectors(this.LocalVertexs, center, angle);
        }
    }
}
