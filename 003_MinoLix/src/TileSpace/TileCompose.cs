/*
 * Holds one polygon piece of a tile with two linked copies of its shape: local coordinates, used
 * for meshes and rotation, and world coordinates, used for clipping and drawing. Setting either
 * polygon rebuilds the other using world equals local plus L2WOffset. Setting the offset alone
 * rebuilds nothing, so SetOffset is the call that moves the piece. Build3D turns the local shape
 * and UV into a mesh object, and GetDrawData triangulates the world shape with y flipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.GPCWrapper;

namespace MinoLix.TileSpace
{
    public class TileCompose
    {
        public GameObject U3DObject
        {
            get;
            set;
        }

        private MeshFilter m_filter;
        private MeshRenderer m_render;
        private Tristrip m_InnerTristrip;
        private Polygon m_localPoly;
        private Polygon m_worldPoly;

        /// <summary>
        /// 局部坐标
        /// </summary>
        public Polygon LocalPoly
        {
            // Never returns null; an empty polygon is created on demand.
            get
            {
                if(null == m_localPoly)
                {
                    m_localPoly = new Polygon();
                }
                return m_localPoly;
            }
            // Assigning rebuilds the world polygon contour by contour, adding L2WOffset and
            // keeping the hole flags, and null clears both. Example: offset (4,2) turns local
            // vertex (1,1) into world (5,3).
            set
            {
                m_localPoly = value;
                if (null == m_localPoly)
                {
                    m_worldPoly = null;
                    return;
                }
                List<Vector2> polyVectorBuilder = new List<Vector2>();
                Polygon worldPolyBuilder = new Polygon();
                for (int i = m_localPoly.NofContours, j = 0; j < i; j++)
                {
                    polyVectorBuilder = m_localPoly.GetContour(j).ToList();
                    polyVectorBuilder = CGMath.Vector2Translate(polyVectorBuilder, L2WOffset);
                    worldPolyBuilder.AddContour(new VertexList(polyVectorBuilder.ToArray()), m_localPoly.ContourIsHole[j]);
                }
                m_worldPoly = worldPolyBuilder;
            }
        }
        /// <summary>
        /// 世界坐标
        /// </summary>
        public Polygon WorldPoly
        {
            get
            {
                // When no world polygon exists, falls back to a copy of the local polygon without
                // the offset.
                if (null == m_worldPoly)
                {
                    m_worldPoly = LocalPoly.Copy();
                }
                return m_worldPoly;
            }
            set
            {
                // Mirrors the LocalPoly setter: local is rebuilt by subtracting L2WOffset, and
                // null clears both.
                m_worldPoly = value;
                if (null == m_worldPoly)
                {
                    m_localPoly = null;
                    return;
                }
                List<Vector2> polyVectorBuilder = new List<Vector2>();
                Polygon localPolyBuilder = new Polygon();
                for (int i = m_worldPoly.NofContours, j = 0; j < i; j++)
                {
                    polyVectorBuilder = m_worldPoly.GetContour(j).ToList();
                    polyVectorBuilder = CGMath.Vector2Translate(polyVectorBuilder, -L2WOffset);
                    localPolyBuilder.AddContour(new VertexList(polyVectorBuilder.ToArray()), m_worldPoly.ContourIsHole[j]);
                }
                m_localPoly = localPolyBuilder;
            }
        }

        /// <summary>
        /// The default is zero, so world and local match until an offset is set.
        /// </summary>
        private Vector2 m_L2WOffset = Vector2.zero;
        public Vector2 L2WOffset
        {
            get
            {
                return m_L2WOffset;
            }
            // Rebuilds neither polygon; SetOffset is what moves the world shape.
            set
            {
                m_L2WOffset = value;
            }
        }

        private int m_matIdx;
        private Material m_mat;
        private Vector2[][] m_TwoDUV;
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

        public Vector2[][] TwoDUVs
        {
            get { return m_TwoDUV; }
            set { m_TwoDUV = value; }
        }

        public MeshRenderer Render
        {
            get { return m_render; }
            set { m_render = value; }
        }

        public MeshFilter Filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        /// <summary>
        /// UV坐标，与局部坐标的顶点一一对应
        /// </summary>
        public Vector2[] UV
        {
            // Build3D passes this to TileFactory.BuildComposedMesh alongside LocalPoly.
            get
            {
                return m_UV;
            }
            set
            {
                m_UV = value;
            }
        }

        public ComposeData.SubComposeData RawData
        {
            get;
            set;
        }

        public void DeleteMe()
        {
            if (U3DObject != null)
            {
                GameObject.DestroyImmediate(U3DObject);
            }
            U3DObject = null;
        }

        /// <summary>
        /// Material, index, offset and raw data are shared. The local polygon is deep-copied after
        /// the offset is set, so the copy's world polygon uses the copied offset. UV, TwoDUVs and
        /// the Unity object are not copied.
        /// </summary>
        public TileCompose Copy()
        {
            TileCompose tileCompose = new TileCompose();
            tileCompose.Mat = this.Mat;
            tileCompose.MatIdx = this.MatIdx;
            tileCompose.L2WOffset = this.L2WOffset;
            tileCompose.RawData = this.RawData;
            if (this.LocalPoly != null)
            {
                tileCompose.LocalPoly = this.LocalPoly.Copy();
            }
            
            return tileCompose;
        }

        /// <summary>
        /// The mesh comes from local coordinates, so placement comes from the parent object. The
        /// object sits at the origin, casts no shadow, and its collider shares the render mesh.
        /// Without Mat, the loading material is used.
        /// </summary>
        public GameObject Build3D(string MeshName)
        {
            Mesh mesh = TileFactory.BuildComposedMesh(this.LocalPoly, UV);

            mesh.name = MeshName;
            this.U3DObject = new GameObject();
            this.U3DObject.name = "TileCompose";
            this.Filter = this.U3DObject.AddComponent<MeshFilter>();
            this.Render = this.U3DObject.AddComponent<MeshRenderer>();
            MeshCollider lineMeshCollider = U3DObject.AddComponent<MeshCollider>();

            this.Filter.name = "TileCompose";
            this.Render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            U3DObject.transform.position = Vector3.zero;
            if (this.Mat != null)
            {
                this.Render.material = this.Mat;
            }
            else
            {
                this.Render.material = Game.EmMaterial.LOADING_MATERIAL;
            }
            this.Filter.mesh = mesh;
            lineMeshCollider.sharedMesh = mesh;
            return this.U3DObject;
        }

        /// <summary>
        /// Sets the offset and rebuilds world as local plus offset. The WorldPoly setter then
        /// recomputes local by subtracting that same offset, which leaves the local shape
        /// unchanged.
        /// </summary>
        public void SetOffset(Vector2 direcVector)
        {
            this.L2WOffset = direcVector;
            if(this.LocalPoly!=null)
            {
                Polygon newWorldPoly = new Polygon();
                for(int i =0; i < this.LocalPoly.NofContours;i ++)
                {
                    Vector2[] vertexs = this.LocalPoly.GetContour(i);
                    for (int j = 0; j < vertexs.Length; j++)
                    {
                        vertexs[j] = vertexs[j] + this.L2WOffset; 
                    }
                    newWorldPoly.AddContour(new VertexList(vertexs), this.LocalPoly.ContourIsHole[i]);
                }
                WorldPoly = newWorldPoly;
            }
        }

        /// <summary>
        /// Flips y, the same flip that GetDrawData applies.
        /// </summary>
        public static Vector2 ToMiddleCordinate(Vector2 vIn)
        {
            return new Vector2(vIn.x, -vIn.y);
        }

        /// <summary>
        /// Maps plane (x, y) to Unity (x, 0, y), the mapping Tile uses for positions.
        /// </summary>
        public static Vector3 ToWorldCordinate(Vector2 vIn)
        {
            return new Vector3(vIn.x, 0, vIn.y);
        }

        /// <summary>
        /// Rebuilt on every call, because WorldPoly never returns null. Contours are y-flipped with
        /// their hole flags kept, then triangulated by ToTristrip, giving an empty Tristrip if that
        /// yields null.
        /// </summary>
        public Tristrip GetDrawData()
        {
            if (WorldPoly != null)
            {
                Polygon upsideP = new Polygon();
                for (int i = WorldPoly.NofContours, j = 0; j < i; j++)
                {
                    Vector2[] origVs = WorldPoly.GetContour(j);
                    for (int k = 0; k < origVs.Length; k++)
                    {
                        origVs[k] = new Vector2(origVs[k].x, -origVs[k].y);
                    }
                    upsideP.AddContour(new VertexList(origVs), WorldPoly.ContourIsHole[j]);
                }
                m_InnerTristrip = upsideP?.ToTristrip() ?? new Tristrip();
            }
            return m_InnerTristrip;
        }

        /// <summary>
        /// Rotates the local contours about center and keeps the hole flags; assigning LocalPoly
        /// then rebuilds world with the current offset. Does nothing when there is no local polygon
        /// or no contours.
        /// </summary>
        public void Rotate(float angle, Vector2 center)
        {
            if (m_localPoly == null)
                return;
            int nCount = LocalPoly.NofContours;
            if (nCount == 0)
                return;
            Polygon rotatedPoly = new Polygon();
            for (int i = 0; i < nCount; i++)
            {
                List<Vector2> vertexs = new List<Vector2>();
                vertexs.AddRange(LocalPoly.GetContour(i));
                vertexs = CGMath.RotateVectors(vertexs, center, angle);
                rotatedPoly.AddContour(new VertexList(vertexs.ToArray()), LocalPoly.ContourIsHole[i]);
            }
            LocalPoly = rotatedPoly;
        }
    }
}
