/*
 * Builds the geometry of one rectangular tile from its TileData and turns 2D outlines into Unity
 * meshes. SetTileData stores the data and starts empty compose and gap lists.
 * RecalculateTilePolygon must run before Update, because gap clipping uses the rectangle it
 * builds. Update appends compose polygons (scaled sub-compose vertices) and gap polygons (widened
 * lines clipped to the rectangle), so a second Update without SetTileData adds every piece again.
 * GetTileObject hands those same lists to a Tile, and the static helpers map 2D points (x, y) to
 * the XZ plane with y = 0.
 */
using System.Collections.Generic;
using MinoLix.GPCWrapper;
using UnityEngine;
using System.Linq;

namespace MinoLix.TileSpace
{
    public class TileFactory
    {
        #region Member
        /// <summary>
        /// Set only through the TileData property; the ComposeData, GapData, SideData, XScale and
        /// YScale properties read through it and throw if it is still null.
        /// </summary>
        TileData m_tileData = null;
        private static float m_fGapElevate = 0.0001f;	//Avoid Z-Fighting
        List<TileCompose> m_Composes = new List<TileCompose>();
        List<TileGap> m_Gaps = new List<TileGap>();
        /// <summary>
        /// Tile rectangle from (0,0) to (XScale, YScale); stays null until RecalculateTilePolygon
        /// is called.
        /// </summary>
        Polygon m_TilePolygon = null;
        /// <summary>
        /// When false, ScaleVertices divides both scales by the larger one, so scaled compose
        /// vertices stay within 0..1 on both axes.
        /// </summary>
        bool m_enableCoordOverOne = true;
        #endregion

        #region Property
        public TileData TileData
        {
            get { return m_tileData; }
            private set { m_tileData = value; }
        }

        public ComposeData ComposeData
        {
            get { return TileData.ComposeData; }
        }

        public GapData GapData
        {
            get { return TileData.GapData; }
        }

        public SideData SideData
        {
            get { return TileData.SideData; }
        }

        public float XScale
        {
            get { return TileData.XScale; }
        }

        public float YScale
        {
            get { return TileData.YScale; }
        }

        public Vector2 TileCenter
        {
            // Midpoint of the tile rectangle, e.g. XScale 2 and YScale 1 give (1, 0.5).
            get { return new Vector2(XScale/2, YScale/2); }
        }

        #endregion

        //======================================================
        //Public
        //======================================================
        public void EnableCoordOverOne(bool bEnable)
        {
            m_enableCoordOverOne = bEnable;
        }

        public void SetTileData(TileData tileData)
        {
            TileData = tileData;
            // New lists rather than Clear, so a Tile returned earlier by GetTileObject keeps the
            // pieces it already holds.
            m_Composes = new List<TileCompose>();
            m_Gaps = new List<TileGap>();
        }

        public void RecalculateTilePolygon()
        {
            var vertexs = new List<Vector2>();
            vertexs.Add(Vector2.zero);
            vertexs.Add(new Vector2(0f, YScale));
            vertexs.Add(new Vector2(XScale, YScale));
            vertexs.Add(new Vector2(XScale, 0));
            m_TilePolygon = new Polygon();
            // Corners go (0,0), (0,Y), (X,Y), (X,0); this contour is the clip operand in
            // CalculateGapsPoly.
            m_TilePolygon.AddContour(new VertexList(vertexs.ToArray()), false);
        }

        public Tile GetTileObject()
        {
            var tileObj = new Tile();
            tileObj.V2Center = TileCenter;
            // The Tile gets the factory's own list references, so a later Update also adds to this
            // Tile's lists until SetTileData swaps them.
            tileObj.TileComposes = m_Composes;
            tileObj.TileGaps = m_Gaps;
            tileObj.MatData = TileData.MatData;
            if (TileData.GapData != null)
                tileObj.GapColor = TileData.GapData.Color;
            return tileObj;
        }

        public void Update()
        {
            CalculateComposesPoly();
            CalculateGapsPoly();
        }

        #region Static

        /// <summary>
        /// 使用poly來建立Mesh
        /// </summary>
        public static Mesh BuildComposedMesh(Polygon poly, Vector2[] uv)
        {
            List<Vector3> meshVertices;
            int[] triIdxs;
            Mesh mesh = new Mesh();
            Get3DMeshVertices(poly, out meshVertices, out triIdxs);
            Vector4[] tangents = new Vector4[meshVertices.Count];
            // The same tangent, +X with handedness -1, is given to every vertex.
            Vector4 tangent = new Vector4(1f, 0f, 0f, -1f);
            for (int i = 0, cnt = tangents.Length; i < cnt; i++) {
                tangents[i] = tangent;
            }

            mesh.SetVertices(meshVertices);
            mesh.triangles = triIdxs;
            // Unity expects one UV per vertex, and here the vertex count is the sum of all strip
            // point counts produced by Get3DMeshVertices.
            mesh.uv = uv;
            mesh.tangents = tangents;
            mesh.RecalculateNormals();

            return mesh;
        }

        public static Mesh BuildGapMesh(List<Vector2> vertices)
        {
            int [] triIdxs;
            Mesh mesh = new Mesh();
            List<Vector3> meshVertices = new List<Vector3>();
            CGMath.SplitPolygonToTris(vertices,out triIdxs);

            Vector3[] tmpNormals = new Vector3[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                // Each vertex sits at height m_fGapElevate instead of 0, with the 2D y becoming
                // world Z.
                meshVertices.Add(new Vector3(vertices[i].x, m_fGapElevate, vertices[i].y));
                tmpNormals[i] = new Vector3(vertices[i].x, 1, vertices[i].y);
            }

            Vector4[] tangents = new Vector4[meshVertices.Count];
            Vector4 tangent = new Vector4(1f, 0f, 0f, -1f);
            for (int i = 0, cnt = tangents.Length; i < cnt; i++) {
                tangents[i] = tangent;
            }
            
            Vector2 [] uvs = new Vector2[meshVertices.Count];
            // UVs are the raw 2D positions, so gap texture coordinates follow tile-space units.
            uvs = CalculateUV(vertices);

            mesh.SetVertices(meshVertices);
            mesh.triangles = triIdxs;
            mesh.tangents = tangents;
            mesh.uv = uvs;
            mesh.RecalculateNormals();

            return mesh;
        }

        public static void Get3DMeshVertices(List<Vector2> topFaceVertices, out List<Vector3> meshVertices, out int[] triangles)
        {
            meshVertices = new List<Vector3>();
            triangles = null;
            // Fewer than three points cannot form a face; the caller then gets an empty vertex
            // list and null triangles.
            if (topFaceVertices == null || topFaceVertices.Count < 3)
                return;
            List<int> tri = new List<int>();
            var cnt = topFaceVertices.Count;
            int[] textList;
            CGMath.SplitPolygonToTris(topFaceVertices, out textList);
            tri.AddRange(textList);

            for (int i = 0; i < topFaceVertices.Count; i++)
                meshVertices.Add(new Vector3(topFaceVertices[i].x, 0, topFaceVertices[i].y));
            triangles = tri.ToArray();
        }

        public static void Get3DMeshVertices(Polygon poly, out List<Vector3> meshVertices, out int[] triIdxs)
        {
            meshVertices = new List<Vector3>();
            triIdxs = null;
            if (poly == null || poly.NofContours == 0)
                return;
            // GPC splits the polygon into triangle strips; each strip of n points yields n-2
            // triangles that share vertices.
            var ts = poly.ToTristrip();
            var vecs = new List<Vector3>();
            var tris = new List<int>();      
            int barycenterIdx = 0;
            for (int sIdx = 0; sIdx < ts.NofStrips; ++sIdx)
            {
                var points = ts.Strip[sIdx].ToPoints();
                //轉換為 3D 頂點
                for (int i = 0; i < points.Length; ++i)
                    vecs.Add(new Vector3(points[i].x, 0, points[i].y));
                //轉換為 Triangle List for Unity
                var extPtsCnt = points.Length - 2;
                for (int i = 0; i < extPtsCnt; ++i)
                {
                    var idx = barycenterIdx + i;
                    // Winding alternates so every triangle in a strip faces the same way; for a
                    // 4-point strip at offset 0 this gives (2,1,0) then (1,2,3).
                    if (i % 2 != 0) {
                        tris.Add(idx);
                        tris.Add(idx + 1);
                        tris.Add(idx + 2);
                    }
                    else {
                        tris.Add(idx + 2);
                        tris.Add(idx + 1);
                        tris.Add(idx);
                    }
                }
                // Moves the base index past all points of this strip (2 + extPtsCnt equals
                // points.Length), so the next strip's indices point at its own vertices.
                barycenterIdx += 2 + extPtsCnt;
            }

            triIdxs = tris.ToArray();
            meshVertices = vecs;
        }

        public static GameObject CreateSideFace(List<Vector2> polygonVertices, float height)
        {
            List<Vector3> meshVertices = null;
            int[] triangles = null;
            var mesh = new Mesh();
            var tile = new GameObject();
            tile.name = "SideFace";
            var mFilter = tile.AddComponent<MeshFilter>();
            mFilter.name = tile.name;

            Vector2 [] uvs;
            CreateSideFaceMesh(polygonVertices, height, out meshVertices, out triangles, out uvs);

            Vector4[] tangents = new Vector4[meshVertices.Count];
            Vector4 tangent = new Vector4(1f, 0f, 0f, -1f);
            for (int i = 0, cnt = tangents.Length; i < cnt; i++) {
                tangents[i] = tangent;
            }

            mesh.SetVertices(meshVertices);
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.tangents = tangents;
            mesh.RecalculateNormals();
            // A fresh GUID gives every generated side mesh a distinct name.
            mesh.name = System.Guid.NewGuid().ToString();
            mFilter.mesh = mesh;
            return tile;
        }

        public static Vector2 [] CalculateUV(List<Vector2> vertices)
        {
            Vector2 [] uvs = new Vector2[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                // The UV is copied straight from the 2D position, with no normalization.
                uvs[i] = new Vector2(vertices[i].x, vertices[i].y);
            }
            return uvs;
        }
        #endregion

        #region PrivateFunction
        //======================================================
        //Private
        //======================================================
        static void CreateSideFaceMesh(List<Vector2> polygonVertices, float fThickness, out List<Vector3> meshVertices, out int[] triangle, out Vector2[] uvs)
        {
            List<int> tList = new List<int>();
            int hSize = polygonVertices.Count;
            //產生indices:
            meshVertices = new List<Vector3>();
            List<Vector3> points = new List<Vector3>();
            for (int i = 0; i < hSize; ++i)
            {
                int a = i;
                // Wraps around so the last edge joins the final vertex back to the first; with
                // hSize 3 and i = 2: a=2, b=0, c=5, d=3.
                int b = (i + 1) % hSize;
                int c = i + hSize;
                int d = b + hSize;
                // Triangles (a,c,d) and (a,d,b) cover the quad between top edge a-b and bottom
                // edge c-d.
                tList.AddRange(new int[]{a, c, d, a, d, b});
            }

            for (int j = 0; j < polygonVertices.Count; j++)
                points.Add(new Vector3(polygonVertices[j].x, 0, polygonVertices[j].y));
            for (int j = 0; j < polygonVertices.Count; j++)
            {
                Vector3 p = points[j];
                points.Add(new Vector3(p.x, p.y - fThickness, p.z));
            }

            triangle = new int[tList.Count];
            uvs = new Vector2 [tList.Count];
            // Each index gets its own copy of the vertex, so no vertices are shared. Every quad
            // then gets its own UV square and flat normals, and the mesh has 6 * hSize vertices.
            for (int i = 0; i < tList.Count; i++)
            {
                meshVertices.Add(points[tList[i]]);
                triangle[i] = i;
                // tList holds exactly six entries per edge, so i+5 always stays in range. UVs
                // follow the order a, c, d, a, d, b, with top corners at v = 1 and bottom corners
                // at v = 0.
                if (i % 6 == 0) 
                {
                    uvs[i] = new Vector2(1f, 1f);
                    uvs[i+1] = new Vector2(1f, 0f);
                    uvs[i+2] = new Vector2(0f, 0f);
                    uvs[i+3] = new Vector2(1f, 1f);
                    uvs[i+4] = new Vector2(0f, 0f);
                    uvs[i+5] = new Vector2(0f, 1f);
                }
            }
        }

        void CalculateGapsPoly()
        {
            TileGap newGap = null;
            // No gaps are built when GapData is missing or its width falls below the 0.0009
            // threshold.
            if (GapData == null || GapData.Width - 0f < 0.0009f)
                return;
            for (int i = 0; i < GapData.SubDatas.Count; i++)
            {
                newGap = new TileGap();
                var subGap = GapData.SubDatas[i];
                List<Vector2> innerVertices = null;
                // Start and end are given as fractions of the tile and scaled to tile units, e.g.
                // (0.5, 0) with XScale 2 becomes (1, 0).
                var start = new Vector2(subGap.Start.x*XScale, subGap.Start.y*YScale);
                var end = new Vector2(subGap.End.x*XScale, subGap.End.y*YScale);
                GetGapExtentionPoint(start, end, GapData.Width, out innerVertices);
                Polygon polyLine = new Polygon();
                polyLine.AddContour(new VertexList(innerVertices.ToArray()), false);
                // Intersection with the tile rectangle trims the part of the widened line that
                // lies outside the tile.
                polyLine = polyLine.Clip(GpcOperation.GPC_INT, m_TilePolygon);

                if (polyLine != null && polyLine.Contour != null && polyLine.IsValid())
                {
                    innerVertices.Clear();
                    // Only the first contour of the clipped result is kept for the gap outline.
                    innerVertices.AddRange(polyLine.GetContour(0));
                    newGap.LocalVertexs.AddRange(innerVertices);
                    m_Gaps.Add(newGap);
                }
            }
        }

        void CalculateComposesPoly()
        {
            if (ComposeData == null)
                return;
            TileCompose newCompose = null;
            for (int i = 0; i < ComposeData.SubDatas.Count; i++)
            {
                newCompose = new TileCompose();
                ComposeData.SubComposeData subCompse = ComposeData.SubDatas[i];
                // Sub-entries with null or fewer than three vertices are skipped, so MatIdx values
                // in m_Composes need not match the positions in SubDatas.
                if (subCompse.Vertices != null && subCompse.Vertices.Length >= 3)
                {
                    // Compose vertices are stored as fractions of the tile, and ScaleVertices
                    // turns them into tile units.
                    var points = subCompse.Vertices.ToList();
                    points = ScaleVertices(points, XScale, YScale);
                    Polygon poly = new Polygon();
                    poly.AddContour(new VertexList(points.ToArray()), false);
                    newCompose.LocalPoly = poly;
                    newCompose.MatIdx = subCompse.MatIdx;
                    newCompose.RawData = subCompse;
                    m_Composes.Add(newCompose);
                }
            }
        }

        void GetGapExtentionPoint(float fLength, float fWidth, out List<Vector2> gapVertices)
        {
            gapVertices = new List<Vector2>();
            // Builds an axis-aligned strip from x = 0 to fLength, extending fWidth/2 above and
            // below the X axis, listed top-left, top-right, bottom-right, bottom-left.
            float fExt = fWidth / 2f;
            Vector2 topLeft = new Vector2(0, fExt);
            Vector2 btmLeft = new Vector2(0, -fExt);
            Vector2 btmRight = new Vector2(fLength, -fExt);
            Vector2 topRight = new Vector2(fLength, fExt);
            gapVertices.AddRange(new Vector2[]{topLeft, topRight, btmRight, btmLeft});
        }


        List<Vector2> ScaleVertices(List<Vector2> vertices, float xScale, float yScale)
        {
            List<Vector2> rlt = new List<Vector2>();
            // A non-positive scale falls back to 1, so that axis is left unscaled.
            if (xScale <= 0)
                xScale = 1f;   
            if (yScale <= 0)
                yScale = 1f;   

            Vector2 tmpVec;          

            if (!m_enableCoordOverOne) {
                // Normalizes by the larger scale; for XScale 4 and YScale 2 the factors become 1
                // and 0.5, mapping (0.5, 0.5) to (0.5, 0.25) instead of (2, 1).
                float max = (xScale > yScale) ? xScale : yScale;
                xScale = xScale / max;
                yScale = yScale / max;
            }

            for (int i = 0; i < vertices.Count; i++)
            {
                tmpVec = new Vector2(vertices[i].x * xScale, vertices[i].y * yScale);
                rlt.Add(tmpVec);
            }
            return rlt;
        }

        void GetGapExtentionPoint(Vector2 start, Vector2 end, float width, out List<Vector2> gapVertices)
        {
            gapVertices = new List<Vector2>();
            // CGMath.LineExtension widens the start-end segment by width into an outline; 0.0001
            // is passed through as its last argument.
            gapVertices.AddRange(CGMath.LineExtension(new []{start, end}, width, 0.0001f));
        }
        #endregion
    }
}
