/*
 * Builds a tiled floor area from a polygon and turns it into Unity objects, with one active zone
 * held by the singleton TileMgr. CreateTileZone (or SetTileZone for an existing TileZone) must run
 * first: it stores the zone and computes the tile step vectors and a padded bounding box.
 * RebuildTileZoneStructure then lays a grid of template copies over that box, clips the copies
 * against the zone and any extra polygons, and computes their 2D UVs. RebuildTileZoneU3DObj comes
 * last and builds one GameObject per tile plus a side face under a new root. TileZone is the
 * shared state all these steps read and overwrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using MinoLix.Game;
using MinoLix.GPCWrapper;
using MinoLix.FloorTile;
using MinoLix.Core;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Every property here reads through m_TileZone, so using any of them before CreateTileZone or
    /// SetTileZone throws a NullReferenceException.
    /// </summary>
    public class TileMgr : TSingleton<TileMgr>
    {
        /// <summary>
        /// One tile's width, used as the column step in AutoLayoutTiles and as the x divisor when
        /// building UVs.
        /// </summary>
        public float XScale { get { return this.TileData.XScale; } }
        public float YScale { get { return this.TileData.YScale; } }
        public float Thickness{get { return this.TileData.SideData.Height; }}
        /// <summary>
        /// Rotation of the whole tile grid, taken from the zone's LayoutData. Both the step vectors
        /// and the template tile depend on it.
        /// </summary>
        public float TileRotationAngle{get { return this.LayoutData.RotationAngle; }}

        public Tile TileTemplate
        {
            get { return m_TileZone.TileTemplate; }
        }
        private TileData TileData
        {
            get { return m_TileZone.TileData; }
        }
        private LayoutData LayoutData
        {
            get { return m_TileZone.LayoutData; }
        }

        #region Tile Import
        /// <summary>
        /// Replaces the active zone with a new one; the previous zone is not cleared here. Returns
        /// null for a null list but still goes on for an empty one. The order of steps matters:
        /// LayoutData must be stored before CreateTileTemplate and CalculateCoorAxisValue, because
        /// both read TileRotationAngle through m_TileZone.
        /// </summary>
        public TileZone CreateTileZone(List<UnityEngine.Vector2> zoneVec, TileData tileData, LayoutData layoutData)
        {
            if (zoneVec == null)
                return null;
            // Winding is normalised to counter-clockwise before the y flip; the caller's list is reversed
            // in place, so the caller sees the new order.
            List<UnityEngine.Vector2> zeroIdxZone = new List<UnityEngine.Vector2>();
            if (!CGMath.IsPolygonInClockOrder(zoneVec))
                zoneVec.Reverse();
            for (int i = 0; i < zoneVec.Count; i++)
            {
                // Zone coordinates are kept with y negated, for example (2, 3) becomes (2, -3).
                // Clip polygons passed later are flipped the same way so that they share this
                // space.
                zeroIdxZone.Add(new UnityEngine.Vector2(zoneVec[i].x, -zoneVec[i].y));
            }
            m_TileZone = new TileZone();
            m_TileZone.TileData = tileData;
            m_TileZone.LayoutData = layoutData;
            m_TileZone.TileTemplate = CreateTileTemplate(tileData);
            m_TileZone.TileZoneVertices = zeroIdxZone;
            m_TileZone.ZonePolygon = new Polygon();
            m_TileZone.ZonePolygon.AddContour(new VertexList(zeroIdxZone.ToArray()), false);
            CalculateCoorAxisValue(TileRotationAngle, XScale, YScale, out m_xIvl, out m_yIvl);
            List<UnityEngine.Vector2> zoneBox = null;
            UnityEngine.Vector2 zoneSize;
            // A redundancy of 1 pads the box by one tile step on every side, so tiles that
            // straddle the outline are still laid and then clipped.
            CreateBoundBox(zeroIdxZone, out zoneBox, out zoneSize, 1, TileRotationAngle);
            m_TileZone.TileZoneBoundBox = zoneBox;
            m_TileZone.TileZoneSize = zoneSize;
            return m_TileZone;
        }
        /// <summary>
        /// Adopts a zone that was built earlier. It recomputes only the step vectors and the
        /// factory state; the template, the bounding box and the tiles are kept as stored.
        /// </summary>
        public void SetTileZone(TileZone tileZone)
        {
            m_TileZone = tileZone;
            CalculateCoorAxisValue(TileRotationAngle, XScale, YScale, out m_xIvl, out m_yIvl);
            RefreshData(TileData);
        }

        /// <summary>
        /// The order is fixed: layout replaces the whole Tiles list, then the tiles are clipped to
        /// the zone outline by intersection, then to each caller polygon with clipOpe, then to each
        /// polygon stored in LayoutData with its own operation. UVs come last because clipping
        /// changes tile shapes.
        /// </summary>
        public void RebuildTileZoneStructure(List<Vector2[]> clipPolys = null, GpcOperation clipOpe = GpcOperation.GPC_INT)
        {
            AutoLayoutTiles(m_TileZone.TileZoneSize);
            // The zone vertices are already y-flipped, so unlike the polygons below they are used
            // as they are.
            ClipTiles(m_TileZone.TileZoneVertices, GpcOperation.GPC_INT);
            if (clipPolys != null)
            {
                for (int i = 0; i < clipPolys.Count; i++)
                {
                    List<Vector2> clippolyVector = new List<Vector2>();
                    Vector2[] tempClip = clipPolys[i];
                    for (int j = 0; j < tempClip.Length; j++)
                    {
                        clippolyVector.Add(new UnityEngine.Vector2(tempClip[j].x, -tempClip[j].y));
                    }
                    ClipTiles(clippolyVector, clipOpe);
                }
            }
            // A null dictionary is skipped. Each entry pairs a polygon with the operation used to
            // clip by it.
            if(m_TileZone.LayoutData.DicClipPolygon != null)
            {
                foreach (var itemclipPoly in m_TileZone.LayoutData.DicClipPolygon)
                {
                    Polygon poly = itemclipPoly.Key;
                    GpcOperation value = itemclipPoly.Value;
                    if (poly.IsValid())
                    {
                        List<Vector2> clippolyVector = new List<Vector2>();
                        // Only the first contour of each stored polygon is used; invalid polygons
                        // are skipped above.
                        Vector2[] tempClip = poly.GetContour(0);
                        for (int j = 0; j < tempClip.Length; j++)
                        {
                            clippolyVector.Add(new UnityEngine.Vector2(tempClip[j].x, -tempClip[j].y));
                        }
                        ClipTiles(clippolyVector, value);
                    }
                }
            }
            ReCalculate2DUVs();
        }

        /// <summary>
        /// Needs RebuildTileZoneStructure to have run, since Tiles and Position are set there. 3D
        /// UVs are computed before any mesh is built so that both the template and the clipped
        /// tiles carry them.
        /// </summary>
        public void RebuildTileZoneU3DObj(LogicObject owner)
        {
            // The old root object is destroyed and a new one created, so a repeat call does not
            // stack objects.
            m_TileZone.RebuildU3DObject(owner);

            m_TileZone.U3DObject.transform.position = m_TileZone.Position;
            Recalculate3DUVs();
            List<Tile> tiles = m_TileZone.Tiles;

            // The template is built once; every tile that clipping left untouched clones its mesh
            // instead of building its own.
            GameObject tileTemplate = m_TileZone.TileTemplate.Build3D(m_TileZone.guid);

            if (tiles != null && tiles.Count != 0)
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    // IsDirty is set by ClipTiles when a tile's shape was cut, so such a tile
                    // needs its own geometry.
                    if (tiles[i].IsDirty)
                    {
                        tiles[i].Build3D(m_TileZone.guid).transform.SetParent(m_TileZone.U3DObject.transform);
                    }
                    else
                    {
                        tiles[i].Clone3D(tileTemplate).transform.SetParent(m_TileZone.U3DObject.transform);
                    }
                }
            }
            // CreateSideFace may raise SideData.Height to its minimum, and Thickness reads that
            // same field, so the height set below already includes the clamp.
            CreateSideFace();
            // The template object only serves as a source for clones, so it is hidden.
            m_TileZone.TileTemplate.U3DObject.SetActive(false);

            // The root was just recreated at Position, whose y is 0 after AutoLayoutTiles, so the
            // zone ends up exactly one thickness high.
            m_TileZone.SetTileZoneHeight(Thickness); 

            // 更新游戏场景贴图
            MainGameLoop.Get().UpdateMapTexture();
        }

        /// <summary>
        /// The point is in tile-normalised coordinates centred on 0, and anything outside [-0.5,
        /// 0.5] on either axis gives -1. A null type looks the point up in the template's composes.
        /// The two named styles match against the enum's name text and need tileData to be
        /// non-null. Any other type string returns 0.
        /// </summary>
        public int GetMatIdx(UnityEngine.Vector2 v2Point,TileData tileData = null, string type = null)
        {
            if (v2Point.x < -0.5 || v2Point.x > 0.5 || v2Point.y < -0.5 || v2Point.y > 0.5)
                return -1;
            int matIdx = 0;
            if (type == null)
            {
                if (TileTemplate.TileComposes == null)
                    return -1;
                matIdx = GetNormalComposeMatIdx(v2Point);
            }
            else if (type == PaveStyle.wujiaozhuan.ToString())
            {
                matIdx = GetTileWithoutCornerMatIdx(v2Point,tileData);
            }
            else if (type == PaveStyle.youjiaozhuan.ToString())
            {
                matIdx = GetTileAttachCornerMatIdx(v2Point,tileData);
            }
            return matIdx;
        }

        #endregion

        #region Tile Export

        /// <summary>
        /// Each tile's bounding box, not its exact shape, is first classified against the polygon.
        /// Only the cases where the box crosses the polygon or contains it go to the exact clip,
        /// and a tile whose clip comes back empty is deleted. With GPC_INT a tile is kept whole
        /// when inside and deleted when outside; with GPC_DIFF it is the other way round.
        /// </summary>
        public void ClipTiles(List<UnityEngine.Vector2> polygonVertices, GpcOperation clipOpe = GpcOperation.GPC_INT)
        {
            if (m_TileZone.Tiles == null || m_TileZone.Tiles.Count == 0)
            {
                return;
            }
            List<Tile> tiles = m_TileZone.Tiles;
            for (int i = 0; i < tiles.Count; i++)
            {
                // Because the box is coarser than the tile, a tile that only nears the polygon
                // edge still reaches ClipInPolygon. That call's result decides whether the tile
                // survives.
                List<UnityEngine.Vector2> tileBoundBox = tiles[i].GetBoundBox(m_TileZone.LayoutData.RotationAngle, 0.1f);
                int relationship = IsValidTile(tileBoundBox, polygonVertices);
                if (clipOpe == GpcOperation.GPC_INT)
                {
                    switch (relationship)
                    {
                        case 0:
                            // A tile wholly inside an intersect clip keeps its shape and its
                            // current dirty flag, so one reshaped by an earlier clip keeps it.
                            continue;
                        case -1:
                            tiles[i].DeleteMe();
                            // Decrementing i after the removal makes the loop revisit this index,
                            // which now holds the next tile.
                            tiles.RemoveAt(i--);
                            continue;
                        case 1:
                        case 2:
                            if (!tiles[i].ClipInPolygon(polygonVertices, clipOpe))
                            {
                                tiles[i].DeleteMe();
                                tiles.RemoveAt(i--);
                                continue;
                            }
                            break;
                    }
                }
                else if (clipOpe == GpcOperation.GPC_DIFF)
                {
                    switch (relationship)
                    {
                        // A tile clear of a cut-out polygon keeps both its shape and its dirty
                        // flag.
                        case -1:
                            continue;
                        case 0:
                            // A tile lying wholly inside a cut-out polygon is removed completely.
                            tiles[i].DeleteMe();
                            tiles.RemoveAt(i--);
                            continue;
                        case 1:
                        case 2:
                            if (!tiles[i].ClipInPolygon(polygonVertices, clipOpe))
                            {
                                tiles[i].DeleteMe();
                                tiles.RemoveAt(i--);
                                continue;
                            }
                            break;
                    }
                }
                // 走到这里时，说明切除不为空
                tiles[i].IsDirty = true;
            }
        }

        /// <summary>
        /// For every strip of each compose, vertices are moved back by the compose's L2WOffset,
        /// rotated about the tile centre by the grid angle, scaled down by tile size and projected
        /// onto the compose's texture axes. Example with a 0.6 x 0.3 tile, a zero UV base, axes
        /// (1,0) and (0,1) and a unit of 1: vertex (0.3, 0.15) gives (0.5, 0.5) and is stored as
        /// (0.5, -0.5). Tiles must not be null here.
        /// </summary>
        public void ReCalculate2DUVs()
        {
            List<Tile> tiles = m_TileZone.Tiles;

            float yScale = YScale;
            float xScale = XScale;
            // 防止缩放倍数为0
            if (xScale <= 0)
                xScale = 1;
            if (yScale <= 0)
                yScale = 1;
            for (int i = 0; i < tiles.Count; i++)
            {
                List<TileCompose> tileComposes = tiles[i].TileComposes;
                for (int j = 0; j < tileComposes.Count; j++)
                {
                    TileCompose tileCompose = tileComposes[j];

                    Tristrip drawPolygg = tileCompose.GetDrawData();
                    Vector2 uvBase = tileCompose.RawData.UVBase;
                    Vector2 uDir = tileCompose.RawData.UDir;
                    Vector2 vDir = tileCompose.RawData.VDir;
                    float uvUnit = tileCompose.RawData.UVUnit;

                    tileComposes[j].TwoDUVs = new Vector2[drawPolygg.NofStrips][];
                    for (int k = 0; k < drawPolygg.NofStrips; k++)
                    {
                        List<Vector2> tempUVs = new List<Vector2>();
                        List<Vector2> vertexList = new List<Vector2>();
                        vertexList.AddRange(drawPolygg.Strip[k].ToPoints());
                        vertexList = CGMath.Vector2Translate(vertexList, TileCompose.ToMiddleCordinate(-tileCompose.L2WOffset));
                        vertexList = CGMath.RotateVectors(vertexList, TileCompose.ToMiddleCordinate(tiles[i].V2Center), TileRotationAngle);
                        for (int n = 0; n < vertexList.Count; n++)
                        {
                            UnityEngine.Vector2 curVertex = vertexList[n];
                            UnityEngine.Vector2 vector = new UnityEngine.Vector2(curVertex.x / xScale, curVertex.y / yScale) - uvBase;
                            float uCoord = UnityEngine.Vector2.Dot(vector, uDir) / uvUnit;
                            float vCoord = UnityEngine.Vector2.Dot(vector, vDir) / uvUnit;
                            tempUVs.Add(new UnityEngine.Vector2(uCoord, vCoord));
                        }
                        // v is negated for the 2D data only; the 3D pass below keeps its sign.
                        for(int t=0;t<tempUVs.Count;t++)
                        {
                            tempUVs[t] = new Vector2(tempUVs[t].x, -tempUVs[t].y);
                        }
                        tileComposes[j].TwoDUVs[k] = tempUVs.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// The template is included because untouched tiles clone its mesh, so it must carry UVs
        /// too. A null Tiles list or template is skipped.
        /// </summary>
        public void Recalculate3DUVs()
        {
            List<Tile> tiles = new List<Tile>();
            if (m_TileZone.Tiles != null)
                tiles.AddRange(m_TileZone.Tiles);
            if (m_TileZone.TileTemplate != null)
                tiles.Add(m_TileZone.TileTemplate);
            for (int i = 0; i < tiles.Count; i++)
            {
                BuildTileMeshUVs(tiles[i]);
            }
        }

        /// <summary>
        /// Uses the compose's local polygon and joins all of its strips into one UV array. The
        /// vertices are rotated by the negated grid angle about the tile centre, the opposite sign
        /// to the 2D pass, and they are divided by XScale and YScale with no zero guard.
        /// </summary>
        private void BuildTileMeshUVs(Tile tile)
        {
            List<TileCompose> tileComposes = tile.TileComposes;

            if (tileComposes == null || tileComposes.Count == 0)
                return;

            for (int j = 0; j < tileComposes.Count; j++)
            {
                TileCompose tileCompose = tileComposes[j];

                List<UnityEngine.Vector2> tileUVs = new List<UnityEngine.Vector2>();
                Vector2 uvBase = tileCompose.RawData.UVBase;
                Vector2 uDir = tileCompose.RawData.UDir;
                Vector2 vDir = tileCompose.RawData.VDir;
                float uvUnit = tileCompose.RawData.UVUnit;

                Tristrip t=tileCompose.LocalPoly.ToTristrip();
                List<Vector2> tileVertices = new List<Vector2>();
                for (int k = 0; k < t.NofStrips; k++)
                {
                    Vector2[] temVertices = t.Strip[k].ToPoints();
                    tileVertices.AddRange(temVertices);
                }
                var tileList = CGMath.RotateVectors(tileVertices, tile.V2Center, -TileRotationAngle);

                for (int k = 0; k < tileList.Count; k++)
                {
                    Vector2 vertex = tileList[k];
                    Vector2 vector = new Vector2(vertex.x / XScale, vertex.y / YScale) - uvBase;
                    float uCoord = UnityEngine.Vector2.Dot(vector, uDir) / uvUnit;
                    float vCoord = UnityEngine.Vector2.Dot(vector, vDir) / uvUnit;
                    tileUVs.Add(new UnityEngine.Vector2(uCoord, vCoord));
                }

                tileCompose.UV = tileUVs.ToArray();
            }
        }
        #endregion

        #region Tile Zone Modify

        /// <summary>
        /// 添加侧面
        /// </summary>
        private void CreateSideFace()
        {
            // The clamp writes back into TileData, so the raised height persists and is what
            // Thickness reports afterwards.
            if(this.TileData.SideData.Height<0.003f)
            {
                this.TileData.SideData.Height = 0.003f;
            }
            GameObject sideFace = TileFactory.CreateSideFace(m_TileZone.TileZoneVertices, this.TileData.SideData.Height);
            MeshRenderer meshRender = sideFace.AddComponent<MeshRenderer>();
            // The collider shares the side face's render mesh, so the side can be hit-tested
            // without a second mesh.
            sideFace.AddComponent<MeshCollider>().sharedMesh = sideFace.GetComponent<MeshFilter>().sharedMesh;
            // The side material is chosen by SideData.MatIdx from the tile's material list; that
            // index must be in range.
            meshRender.material = this.TileData.MatData.MatInfos[this.TileData.SideData.MatIdx].Material.material;
            sideFace.transform.SetParent(m_TileZone.U3DObject.transform);
        }
        #endregion

        #region Private Method

        /// <summary>
        /// The factory must receive the data, rebuild the tile polygon and update, in that order,
        /// before GetTileObject returns a tile that matches it.
        /// </summary>
        private void RefreshData(TileData tileData)
        {
            m_tileFactory.SetTileData(tileData);
            m_tileFactory.RecalculateTilePolygon();
            m_tileFactory.Update();
        }

        /// <summary>
        /// 展示对象边界框与多边形之间关系
        /// </summary>
        /// <param name="tileBox"></param>
        /// <param name="vertices"></param>
        /// <returns>
        /// -1：不相交
        /// 0: 对象边界框在多边形内
        /// 1：相交
        /// 2：多边形在对象边界框内
        /// </returns>
        private int IsValidTile(List<UnityEngine.Vector2>tileBox, List<UnityEngine.Vector2> vertices)
        {
            // Edge crossing is tested first, so the two containment tests only see shapes that do
            // not cross. If none of the three tests match, the result stays -1.
            int IsValidTile=-1;
            if (CGMath.DetectPolygonIntersect(tileBox, vertices))
            {
                IsValidTile = 1;
            }
            else if (CGMath.IsPolygonInPolygonByScanline(tileBox, vertices))
            {
                IsValidTile = 0;
            }
            else if(CGMath.IsPolygonInPolygonByScanline(vertices, tileBox))
            {
                IsValidTile = 2;
            }
            return IsValidTile;
        }
        #region  自动布砖
        /// <summary>
        /// When a custom layout function is set, its list becomes Tiles and the method returns at
        /// once, so the grid, the alignment shift and the Position update are all skipped.
        /// Otherwise the counts round up: a 3.1 x 2.0 zone with 0.6 x 0.3 tiles gives 6 columns and
        /// 7 layers.
        /// </summary>
        private void AutoLayoutTiles(UnityEngine.Vector2 vZoneSize)
        {
            
            if (m_tileLayoutAction != null)
            {
                m_TileZone.Tiles = m_tileLayoutAction(vZoneSize);
                return;
            }
            int nColNum = (int)System.Math.Ceiling(vZoneSize.x / XScale);
            int nLayerNum = (int)System.Math.Ceiling(vZoneSize.y / YScale);
            m_TileZone.Tiles = new List<Tile>();
            // 布砖

            // 起始布砖点的纵坐标，横坐标始终为我们选取的区域包围盒起始位置
            UnityEngine.Vector2 layerInitPos;
            UnityEngine.Vector2 layoutStart = m_TileZone.StartPoint;
            // 布砖的位置示意
            UnityEngine.Vector2 layoutOffset = default(UnityEngine.Vector2);
            List<UnityEngine.Vector2> tileZoneBox = new List<UnityEngine.Vector2>();
            tileZoneBox.AddRange(m_TileZone.TileZoneBoundBox);
            // Corners 0 and 2 are the (min, min) and (max, max) corners from CreateBoundBox, taken
            // after it rotates them back.
            float fMinX = tileZoneBox[0].x;
            float fMinY = tileZoneBox[0].y;
            float fMaxX = tileZoneBox[2].x;
            float fMaxY = tileZoneBox[2].y;
            UnityEngine.Vector2 ULeft = tileZoneBox[0];
            UnityEngine.Vector2 URight = tileZoneBox[1];
            UnityEngine.Vector2 DRight = tileZoneBox[2];
            UnityEngine.Vector2 DLeft = tileZoneBox[3];
            UnityEngine.Vector2 LAverage = (ULeft + URight) / 2.0f;
            UnityEngine.Vector2 RAverage = (DRight + DLeft) / 2.0f;
            UnityEngine.Vector2 UAverage = (URight + DRight) / 2.0f;
            UnityEngine.Vector2 DAverage = (LAverage + RAverage) / 2.0f;
            UnityEngine.Vector2 MAverage = (ULeft + DLeft) / 2.0f;
            // Each alignment picks an anchor on the box (a corner, an edge midpoint or the centre)
            // and adds half-steps of the grid vectors. For example, Left uses the midpoint of
            // corners 0 and 1 plus half an x step. An unlisted alignment leaves the anchor at
            // zero.
            switch (LayoutData.Alignment)
            {
                case AreaAlignment.UpLeft:
                    layoutOffset = URight + (m_xIvl - m_yIvl) / 2.0f;
                    break;
                case AreaAlignment.Left:
                    layoutOffset = LAverage + (m_xIvl / 2);
                    break;
                case AreaAlignment.DownLeft:
                    layoutOffset = ULeft + (m_xIvl + m_yIvl) / 2.0f;
                    break;
                case AreaAlignment.Up:
                    layoutOffset = UAverage + ((-m_yIvl) / 2);
                    break;
                case AreaAlignment.Center:
                    layoutOffset = DAverage;
                    break;
                case AreaAlignment.Down:
                    layoutOffset = MAverage + (m_yIvl / 2);
                    break;
                case AreaAlignment.UpRight:
                    layoutOffset = (DRight + (-m_xIvl - m_yIvl) / 2.0f);
                    break;
                case AreaAlignment.Right:
                    layoutOffset = (RAverage + (-m_xIvl / 2));
                    break;
                case AreaAlignment.DownRight:
                    layoutOffset = (DLeft + (-m_xIvl + m_yIvl) / 2.0f);
                    break;
            }

            UnityEngine.Vector2 layoutPos = default(UnityEngine.Vector2);
            for (int i = 0; i < nLayerNum; i++)
            {
                layerInitPos = layoutStart + i * m_yIvl;
                for (int j = 0; j < nColNum; j++)
                {
                    // LayoutWay gives a per-cell shift measured in step vectors, which lets rows
                    // or columns be offset against a plain grid.
                    UnityEngine.Vector2 shift = m_TileZone.LayoutData.LayoutWay(i, j);
                    layoutPos = layerInitPos + shift.x * m_xIvl + shift.y * m_yIvl;

                    layoutPos += m_xIvl * j;

                    Tile tileInstance = TileTemplate.Copy();
                    tileInstance.SetPosition(layoutPos);
                    m_TileZone.Tiles.Add(tileInstance);
                }
            }
            // 让瓦片以（x,-y）为基准偏移，防止出现因瓦片过大导致的瓦片遗漏
            UnityEngine.Vector2 vPosOffset = GetTilesPosOffsetVec(m_TileZone.Tiles, layoutOffset);
            // All tiles move together by the anchor, less the value from GetTilesPosOffsetVec,
            // plus the layout's own Offset.
            m_TileZone.PostionAmend(layoutOffset-vPosOffset+LayoutData.Offset);

            // The 2D y of the box becomes the 3D z, and the zone sits at height 0 until
            // SetTileZoneHeight raises it.
            UnityEngine.Vector3 zonePos = new UnityEngine.Vector3((fMinX + fMaxX) / 2.0f , 0, (fMinY + fMaxY) / 2.0f );
            m_TileZone.Position = zonePos;
        }
        #endregion

        /// <summary>
        /// Runs RefreshData, so the factory's state is rebuilt for this tile data. The resulting
        /// tile is turned by the grid angle, which is why LayoutData must already be set on the
        /// zone.
        /// </summary>
        private Tile CreateTileTemplate(TileData tileData)
        {
            RefreshData(tileData);

            Tile tile = m_tileFactory.GetTileObject();

            tile.Rotate(LayoutData.RotationAngle);

            return tile;
        }

        /// <summary>
        /// 计算坐标轴单位向量。
        /// </summary>
        /// <param name="fRotation"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <param name="xIvl"></param>
        /// <param name="yIvl"></param>
        private void CalculateCoorAxisValue(float fRotation, float xAxis, float yAxis, out UnityEngine.Vector2 xIvl, out UnityEngine.Vector2 yIvl)
        {
            UnityEngine.Vector2 xAxisVec = new UnityEngine.Vector2(xAxis, 0.0f);
            UnityEngine.Vector2 yAxisVec = new UnityEngine.Vector2(0, yAxis);
            List<UnityEngine.Vector2> tileIvl = new List<UnityEngine.Vector2>
        {
            xAxisVec,
            yAxisVec
        };
            tileIvl = CGMath.TransferOfAxis(tileIvl, -fRotation);
            xIvl = tileIvl[0];
            yIvl = tileIvl[1];
        }

        /// <summary>
        /// 创建边界框。
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="box"></param>
        /// <param name="vSize"></param>
        /// <param name="nRedundancy"></param>
        /// <param name="fRotation"></param>
        private void CreateBoundBox(List<UnityEngine.Vector2> vertices, out List<UnityEngine.Vector2> box, out UnityEngine.Vector2 vSize, int nRedundancy, float fRotation)  //顺时针大包盒
        {
            // With an empty vertex list these sentinels stay in place, and the box comes out
            // inverted, with a size near -2e8 plus the padding.
            float minX = 1e8f;
            float minY = 1e8f;
            float maxX = -1e8f;
            float maxY = -1e8f;
            vertices = CGMath.TransferOfAxis(vertices, fRotation);
            for (int i = 0; i < vertices.Count; i++)
            {
                if (vertices[i].x < minX)
                    minX = vertices[i].x;
                if (vertices[i].x > maxX)
                    maxX = vertices[i].x;
                if (vertices[i].y < minY)
                    minY = vertices[i].y;
                if (vertices[i].y > maxY)
                    maxY = vertices[i].y;
            }
            UnityEngine.Vector2 layoutOffset = CGMath.TransferOfAxis(LayoutData.Offset, fRotation);
            float fOffsetX = layoutOffset.x / XScale;
            float fOffsetY = layoutOffset.y / YScale;
            int minOffsetX = UnityEngine.Mathf.FloorToInt(fOffsetX);
            int maxOffsetX = UnityEngine.Mathf.FloorToInt(fOffsetX);
            int minOffsetY = UnityEngine.Mathf.FloorToInt(fOffsetY);
            int maxOffsetY = UnityEngine.Mathf.FloorToInt(fOffsetY);

            minX -= (nRedundancy + minOffsetX) * XScale;
            minY -= (nRedundancy + minOffsetY) * YScale;
            maxX += (nRedundancy - maxOffsetX) * XScale;
            maxY += (nRedundancy - maxOffsetY) * YScale;


            vSize = default(UnityEngine.Vector2);
            box = new List<UnityEngine.Vector2>();
            box.Add(new UnityEngine.Vector2(minX, minY));
            box.Add(new UnityEngine.Vector2(minX, maxY));
            box.Add(new UnityEngine.Vector2(maxX, maxY));
            box.Add(new UnityEngine.Vector2(maxX, minY));
            box = CGMath.TransferOfAxis(box, -fRotation);
            vSize.x = maxX - minX;
            vSize.y = maxY - minY;
        }

        /// <summary>
        /// 计算瓦片上距离目标点最近的点与目标点的偏移向量，作用为修正布砖过程中瓦片位置为负导致遗漏对象。
        /// </summary>
        /// <param name="tiles"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private UnityEngine.Vector2 GetTilesPosOffsetVec(List<Tile> tiles, UnityEngine.Vector2 target)
        {
            List<UnityEngine.Vector2> positions = new List<UnityEngine.Vector2>();
            for (int i = 0; i < tiles.Count; i++)
            {
                positions.Add(tiles[i].V2Pos);
            }
            return CGMath.CalculateNearPoint(positions, target);
        }

        /// <summary>
        /// The normalised point is moved to [0, 1] and scaled to tile size; for example (0, 0) on a
        /// 0.6 x 0.3 tile becomes (0.3, 0.15). The first compose whose first non-hole contour
        /// contains the point, within 0.001, wins. If none matches, the result is -1.
        /// </summary>
        private int GetNormalComposeMatIdx(UnityEngine.Vector2 pos)
        {
            TileCompose tileCompose = null;
            pos += new UnityEngine.Vector2(0.5f, 0.5f);
            pos.x = pos.x * XScale;
            pos.y = pos.y * YScale;
            for (int i = 0; i < TileTemplate.TileComposes.Count; i++)
            {
                var poly = TileTemplate.TileComposes[i].LocalPoly;
                if (poly.NofNoHoleContour > 0)
                {
                    var points = poly.GetContourNotHole(0).ToList();
                    if (CGMath.IsPointInPolygon(pos, points, 0.001f))
                    {
                        tileCompose = TileTemplate.TileComposes[i];
                        break;
                    }
                }
            }
            if (tileCompose == null)
            {
                return -1;
            }
            else
                return tileCompose.MatIdx;
        }

        /// <summary>
        /// The bevel width in normalised units is YScale / XScale. A point in either the left strip
        /// or the top strip, an L-shaped region, gets material 0 and every other point gets -1.
        /// Example: with 0.1 / 0.5 = 0.2, the point (-0.4, 0) becomes (0.1, 0.5) and returns 0.
        /// </summary>
        private int GetTileWithoutCornerMatIdx(UnityEngine.Vector2 pos, TileData data)
        {
            pos = new UnityEngine.Vector2(pos.x + 0.5f, pos.y + 0.5f);
            float bevelLength = data.YScale / data.XScale;
            if (pos.x < bevelLength || (pos.y > 1.0f - bevelLength))
                return 0;
            return -1;
        }

        /// <summary>
        /// Same bevel width as above, but only the top-left square where both conditions hold gets
        /// material 0, and the rest gets 1. Example: with a width of 0.2, the point (-0.4, 0.4)
        /// becomes (0.1, 0.9) and returns 0.
        /// </summary>
        private int GetTileAttachCornerMatIdx(UnityEngine.Vector2 pos, TileData data)
        {
            pos = new UnityEngine.Vector2(pos.x + 0.5f, pos.y + 0.5f);
            float bevelLength = data.YScale / data.XScale;
            if (pos.x < bevelLength && (pos.y > 1.0f - bevelLength))
                return 0;
            return 1;
        }

        #endregion


        #region LocalParam
        // 瓦片数据结构（瓦片形状决定标准数据）
        private TileFactory m_tileFactory = new TileFactory();
        // 瓦片区域
        private TileZone m_TileZone;
        // 瓦片布砖坐标轴分量向量，这里指的是单块瓦片水平/垂直边的单位向量
        private UnityEngine.Vector2 m_xIvl = UnityEngine.Vector2.zero;
        private UnityEngine.Vector2 m_yIvl = UnityEngine.Vector2.zero;
        /// <summary>
        /// When set, AutoLayoutTiles passes it the zone size and takes the returned list as the
        /// tiles in place of its own grid.
        /// </summary>
        private System.Func<UnityEngine.Vector2, List<Tile>> m_tileLayoutAction = null;

        #endregion
    }

    /// <summary>
    /// Holds one zone's input data, its y-flipped outline, its padded bounding box, the laid tiles
    /// and the root GameObject. TileMgr reads and rewrites these between its build steps.
    /// </summary>
    public class TileZone
    {
        public TileData TileData { get; set; } = new TileData();
        public LayoutData LayoutData { get; set; } = new LayoutData();
        public UnityEngine.Vector3 Position { get; set; }
        public Tile TileTemplate { get; set; }
        public List<UnityEngine.Vector2> TileZoneVertices { get; set; }
        public List<Tile> Tiles { get; set; }
        /// <summary>
        /// Requires TileZoneBoundBox to be set and non-empty; it returns the box's first corner,
        /// from which layer 0 starts.
        /// </summary>
        public UnityEngine.Vector2 StartPoint
        {
            get
            {
                return TileZoneBoundBox[0];
            }
        }
        public Polygon ZonePolygon { get; set; }
        public UnityEngine.Vector2 TileZoneSize { get; set; }
        public List<UnityEngine.Vector2> TileZoneBoundBox { get; set; }
        public GameObject U3DObject { get; set; }

        /// <summary>
        /// Fresh for each instance and passed to Build3D for the template and for every rebuilt
        /// tile.
        /// </summary>
        public readonly string guid;
        public TileZone()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Adds fHeight to the current y instead of setting it, so calling this twice on the same
        /// root raises the zone twice.
        /// </summary>
        public void SetTileZoneHeight(float fHeight)
        {
            // 预防游戏中途修改瓦片厚度时，会导致瓦片沉入地面以下，因此这里需要再次重置高度
            if (U3DObject == null)
                return;
            
            UnityEngine.Vector3 pos = U3DObject.transform.position;
            U3DObject.transform.position = new UnityEngine.Vector3(pos.x, pos.y + fHeight, pos.z);
        }


        /// <summary>
        /// Sets Tiles to null but leaves the TileTemplate reference in place. ClipTiles and
        /// PostionAmend handle a null Tiles list, while ReCalculate2DUVs needs a list.
        /// </summary>
        public void ClearTiles()
        {
            if (TileTemplate != null)
                TileTemplate.DeleteMe();
            if (Tiles != null)
            {
                for (int i = 0; i < Tiles.Count; i++)
                {
                    Tiles[i].DeleteMe();
                }
            }
            if (U3DObject != null)
                UnityEngine.GameObject.DestroyImmediate(U3DObject);
            Tiles = null;
        }

        /// <summary>
        /// The old root is destroyed at once with DestroyImmediate, not at the end of the frame,
        /// before the replacement is made. The CustomMesh component records which logic object owns
        /// the zone.
        /// </summary>
        public GameObject RebuildU3DObject(LogicObject owner)
        {
            if (U3DObject != null)
                UnityEngine.GameObject.DestroyImmediate(U3DObject);
            U3DObject = new UnityEngine.GameObject();
            U3DObject.name = "TileZone";
            U3DObject.AddComponent<CustomMesh>();
            U3DObject.GetComponent<CustomMesh>().Owner = owner;
            return U3DObject;
        }

        public void CombineMeshAndMat()
        {
        }

        /// <summary>
        /// Each tile moves by the same vector; with no tiles this does nothing.
        /// </summary>
        public void PostionAmend(UnityEngine.Vector2 vector)
        {
            if (Tiles == null)
                return;
            for (int i = 0; i < Tiles.Count; i++)
            {
                Tiles[i].PostionAmend(vector);
            }
        }

        /// <summary>
        /// Applies to every MeshRenderer under the root, the side face included. When no root
        /// exists, nothing happens.
        /// </summary>
        public void CastShadow(bool bCast)
        {
            if (U3DObject != null)
            {
                MeshRenderer[] meshs = U3DObject.GetComponentsInChildren<MeshRenderer>();
                foreach (var item in meshs)
                {
                    item.shadowCastingMode = bCast ? ShadowCastingMode.On : ShadowCastingMode.Off;
                }
            }
        }
    }
}
