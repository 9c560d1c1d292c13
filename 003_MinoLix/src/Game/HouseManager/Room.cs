/*
 * Models one room of a floor plan as a region tied to a ring of the owning floor's operation
 * layer, and keeps everything that hangs off that region. Init and UpdateRegion copy the ring's
 * polygon into FloorPolygon, FloorPolygonCut can subtract wall shapes from it, and OnCaculatedPoly
 * must then run to derive Bound, DrawData, the label point and the floor area that later lighting,
 * brush and description calls read. Drop ceilings live in a separate per-room operation layer
 * whose closed rings CreateDropCeiling turns into DropCeiling objects. Tiles, wall face groups,
 * skirting lines and a ceiling line are owned through lists and torn down in ForceDestroy. XML
 * serialization writes one Room element and reads it back in dependency order: ring first, then
 * the parts that rely on it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.CPPOPERATIONLAYER;
using System.Linq;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.GPCWrapper;
using MinoLix.Game;
using MinoLix.Game.selroRex;
using MinoLix.Tool;
using MinoLix.OM;
using MinoLix.HUD;
using MinoLix.DropCeilings;
using MinoLix.DescribeMgr;
using MinoLix.UIMgr;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.WinDoor;
using MinoLix.FloorTile;
using PritaDex;
using MinoLix.TileSpace;
using MinoLix.WallFace;
using alteNex.selroRex;
using Polygon = MinoLix.GPCWrapper.Polygon;

namespace MinoLix.Game.HouseManager
{
    public class Room : CPPOPERATIONLAYER.ReleatedRingArea, IAreaDescribable
    {
        #region Type's Define
        /// <summary>
        /// Own operation layer for drop ceiling rings and curvers. GetDropCeilsLayer creates it
        /// lazily, and ClearDropCeils and SerializeInDropCeilingOperation replace it. All three use
        /// extent 0.001 and point tolerance 0.03, so keep those values in step. DeleteDropCeil,
        /// DeleteSegmentOfRing and GetCurverFromDropCeil use the field directly, not the lazy
        /// getter.
        /// </summary>
        protected OperationLayer mDropCeilLayer = null;
        /// <summary>
        /// The room-wide floor tile. Partial tiles are kept in mSubTiles, and GetAllTile and
        /// GetAllArea put this one first.
        /// </summary>
        protected TileArea mMainTile = null;
        /// <summary>
        /// Set true by a successful CreateCeilingLine or by loading IsCreate = 1. DeleteCeilingLine
        /// resets it only when a CeilingLine object exists. SerializeOutCeilingLine persists only
        /// this flag, not the line itself.
        /// </summary>
        private bool mCreateCeilingLine;
        protected CeilingLine mCeilingLine;
        #endregion

        /// <summary>
        /// Replaced wholesale by UpdateRegion from the bound ring and by FloorPolygonCut. Derived
        /// members (Bound, DrawData, mPosition, FloorAcreage) stay stale until OnCaculatedPoly runs
        /// again.
        /// </summary>
        public Polygon FloorPolygon { get; private set; }
        /// <summary>
        /// Starts as an empty polygon. OnCaculatedPoly only orders it, and CreateCeilingBrushDatas
        /// builds the ceiling brushes from it.
        /// </summary>
        public Polygon CeilingPoly { get; set; } = new Polygon();
        /// <summary>
        /// Triangle strip built from the ordered FloorPolygon in OnCaculatedPoly. It is not rebuilt
        /// when FloorPolygon changes.
        /// </summary>
        public Tristrip DrawData { get; private set; }
        /// <summary>
        /// Axis-aligned box of the first non-hole contour, taken in OnCaculatedPoly. AutoLights
        /// places its area light at its center, and CalculateRoomPosition falls back to it.
        /// </summary>
        public Rect Bound { get; private set; }
        public EmMaterial FloorMaterial { get; set; }
        public EmMaterial CeilingMaterial { get; set; } = DefaultProperty.CEILING_MATERIAL;
        /// <summary>
        /// Sum of outer contour areas minus hole areas, computed in CalculateAcreage.
        /// GetAreaAcreage formats it with two decimals.
        /// </summary>
        public float FloorAcreage { get; private set; }

        public Vector2 UvBase
        {
            // Bound.min, so it holds the default rect's corner until OnCaculatedPoly has run.
            get { return Bound.min; }
        }

        /// <summary>
        /// Room type label. It is written to the "type" node and restored from it, while the base
        /// name m_strName goes to "Name". Assigning through RoomName also sends RoomNameChanged.
        /// </summary>
        protected string mRoomName = "未命名";

        /// <summary>
        /// Makes AutoLights a one-shot: it runs while this is true, or when called with bReset, and
        /// clears it at the end.
        /// </summary>
        protected bool mAutoLight = true;
        protected List<DropCeiling> mDropCeils = new List<DropCeiling>();
        protected List<TileArea> mSubTiles = new List<TileArea>();
        /// <summary>
        /// Point arrays collected by AutoRoomAreaLight and AnalysisRect, each one light region. It
        /// grows until ClearLightAreas is called.
        /// </summary>
        public List<Vector2[]> mLightsRectArea = new List<Vector2[]>();
        /// <summary>
        /// Label point from CalculateRoomPosition, returned by GetMeterPos for the area
        /// description.
        /// </summary>
        private Vector2 mPosition = Vector2.zero;
        //房间墙面
        protected List<WallFaceAreaGroup> mWallFaceAreaGroup = new List<WallFaceAreaGroup>();
        protected List<SkirtingLine> mSkirtingLines = new List<SkirtingLine>();
        /// <summary>
        /// SetCeilingLineDatas appends to this list, and only DeleteCeilingLine empties it.
        /// </summary>
        protected List<CeilingLineData> mCeilingLineDatas = new List<CeilingLineData>();
        /// <summary>
        /// Persisted as "True"/"False" under Skirtingline/Exist, and parsed back with bool.Parse.
        /// </summary>
        public bool AllowCreateSkirtingLine { get; set; } = true;

        /// <summary>
        /// The house-wide floor material id decides the start material: an empty or null id gives
        /// DefaultProperty.FLOOR_MATERIAL, anything else is resolved from resources. The ceiling
        /// keeps its property initializer default.
        /// </summary>
        public Room(Floor owner)
        {
            m_Owner = owner;
            string mat = House.Instance().FloorMaterial;
            FloorMaterial = string.IsNullOrEmpty(mat) ? DefaultProperty.FLOOR_MATERIAL : DefaultProperty.GetDefaultMaterialFromResource(mat);
        }

        /// <summary>
        /// Binds the ring through the base class, then copies its polygon. Callers still need
        /// OnCaculatedPoly before using Bound, DrawData or the area.
        /// </summary>
        public override void Init(CppRing ring)
        {
            base.Init(ring);
            UpdateRegion();
        }

        public void UpdateRegion()
        {
            FloorPolygon = ReleatedRing.GetPolygon();
        }

        /// <summary>
        /// Lazy accessor that callers outside this class and CreateDropCeiling rely on, so the
        /// layer exists before any drop ceiling ring is drawn.
        /// </summary>
        public OperationLayer GetDropCeilsLayer()
        {
            if (mDropCeilLayer == null)
            {
                mDropCeilLayer = new OperationLayer();
                mDropCeilLayer.SetDefaultExtent(0.001f);
                mDropCeilLayer.PointTolerance = 0.03f;
            }
            return mDropCeilLayer;
        }

        public void SetDropCeilsLayer(OperationLayer layer)
        {
            mDropCeilLayer = layer;
        }

        /// <summary>
        /// Tears down one drop ceiling in a fixed order. The matching curver is looked up while the
        /// ring's segments still exist, because GetCurverFromDropCeil finds them by the ring's
        /// vertices. The ceiling is then removed from the ceiling, describe and drop-ceiling
        /// describe managers, and its geometry is stripped from the layer. Finally it leaves the
        /// list, is deleted, and DropCeilOpera is marked dirty.
        /// </summary>
        public void DeleteDropCeil(DropCeiling ceil)
        {
            Curver curver = GetCurverFromDropCeil(ceil);
            if (curver != null)
            {
                // A curver being removed closes the length input view first, so it does not stay
                // open on a curver that no longer exists.
                TSingleton<UIHelper>.Instance().ShowLengthInputView(false, null, null);
                mDropCeilLayer.RemoveCurver(curver);
            }
            TSingleton<CeilingManager>.Instance().RemoveCeiling(ceil);
            TSingleton<DropCeilDescribrMgr>.Instance().RemoveDescribe(this, ceil);
            TSingleton<DescribeManager>.Instance().RemoveDropCeilsDescribe(ceil);
            DeleteSegmentOfRing(ceil.GetRing());
            mDropCeilLayer.RemoveRing(ceil.GetRing());
            mDropCeils.Remove(ceil);
            ceil.DeleteMe();
            TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
        }

        /// <summary>
        /// Removes a ring from the drop ceiling layer along with the geometry only it used. Each
        /// consecutive vertex pair's segment is either queued for deletion, when fewer than two
        /// rings reference it, or has this ring detached, when another ring still shares it. The
        /// ring goes before the queued segments are deleted. Then vertices with fewer than two
        /// links are pruned until none remain.
        /// </summary>
        public void DeleteSegmentOfRing(Ring ring)
        {
            List<OperationVertex> ringVertices = ring.GetVertexArray();
            List<Segment> segsToDelete = new List<Segment>();
            // Only pairs (i, i+1) inside the vertex array are visited; no pair wraps from the last
            // vertex back to the first.
            for (int i = 0; i < ringVertices.Count - 1; ++i)
            {
                Segment seg = mDropCeilLayer.GetSegment(ringVertices[i], ringVertices[i + 1], false);
                if (seg != null)
                {
                    // A segment seen by fewer than two rings belongs to this ring alone, so
                    // deleting it cannot open another ceiling's outline.
                    if (seg.GetReleatedRings().Count < 2)
                    {
                        segsToDelete.Add(seg);
                        continue;
                    }
                    seg.RemoveRing(ring);
                }
            }
            mDropCeilLayer.RemoveRing(ring);
            for (int i = 0; i < segsToDelete.Count; ++i)
            {
                mDropCeilLayer.DeleteSegment(segsToDelete[i]);
            }
            List<OperationVertex> vertices = ring.GetVertexArray();
            // Deleting one dangling vertex can lower a neighbour's link count, so the search
            // restarts from the end after every deletion. It stops when no vertex of this ring has
            // fewer than two links.
            OperationVertex vertex = vertices.FindLast(p => p.GetLinkedCount() < 2);
            while (vertex != null)
            {
                mDropCeilLayer.DeletePoint(vertex);
                vertices.Remove(vertex);
                vertex = vertices.FindLast(p => p.GetLinkedCount() < 2);
            }
        }

        public List<DropCeiling> GetDropCeils()
        {
            return mDropCeils;
        }

        /// <summary>
        /// Returns the first curver in the layer on which every segment between consecutive ring
        /// vertices lies, or null if there is none. A ring with fewer than two vertices skips the
        /// inner check, so the first curver, if any, is returned.
        /// </summary>
        public Curver GetCurverFromDropCeil(DropCeiling ceil)
        {
            List<Curver> curvers = mDropCeilLayer.GetCurvers();
            List<OperationVertex> vertices = ceil.GetRing().GetVertexArray();
            for (int i = 0; i < curvers.Count; ++i)
            {
                bool allOnCurver = true;
                for (int j = 0; j < vertices.Count - 1; ++j)
                {
                    Segment seg = mDropCeilLayer.GetSegment(vertices[j], vertices[j + 1], false);
                    if (!curvers[i].IsSegmentOn(seg))
                    {
                        allOnCurver = false;
                        break;
                    }
                }
                if (allOnCurver)
                {
                    return curvers[i];
                }
            }
            return null;
        }

        public void AddDropCeil(DropCeiling dropCeiling)
        {
            PritaDex.Utility.StaticFuncs.ListAddUnique(ref mDropCeils, dropCeiling);
        }

        /// <summary>
        /// Swaps in a fresh layer, dropping every ring and curver. Only the list is cleared: the
        /// ceilings themselves are not deleted or unregistered here.
        /// </summary>
        public void ClearDropCeils()
        {
            mDropCeilLayer = new OperationLayer();
            mDropCeilLayer.PointTolerance = 0.03f;
            mDropCeilLayer.SetDefaultExtent(0.001f);
            mDropCeils.Clear();
        }

        /// <summary>
        /// Cut FloorPolygon by wall Polygon
        /// </summary>
        /// <param name="wallPoly"></param>
        public void FloorPolygonCut(Polygon wallPoly)
        {
            FloorPolygon = GpcWrapper.Clip(GpcOperation.Difference, FloorPolygon, wallPoly);
        }

        /// <summary>
        /// Must run after FloorPolygon is final, including any FloorPolygonCut. The bound is taken
        /// from the first non-hole contour before ordering. The strip is built from the ordered
        /// polygon. Position and area come last because CalculateRoomPosition can fall back to
        /// Bound.
        /// </summary>
        public void OnCaculatedPoly()
        {
            //create draw data and bound
            Vector2[] tempOuterPoly = FloorPolygon.GetContourNotHole(0);
            Bound = CGMath.GetBoxRect(tempOuterPoly);
            FloorPolygon.Ordering();
            DrawData = FloorPolygon.ToTristrip();
            CeilingPoly.Ordering();
            CalculateRoomPosition();
            CalculateAcreage();
        }

        /// <summary>
        /// 计算房间的信息点位置
        /// 房间信息点如果在房间外 就显示不出房间信息
        /// </summary>
        protected void CalculateRoomPosition()
        {
            // With contours present, the outer contour is first merged at 0.001 so nearly
            // collinear points do not spoil the convexity test. For a concave outline such as an
            // L-shaped room, the overall center can fall in the missing corner, so the center of
            // the largest convex sub-polygon is used instead.
            if (FloorPolygon.Contour != null)
            {
                List<Vector2> temp = CGMath.MergeCollinearPoints(FloorPolygon.GetContourNotHole(0).ToList(), 0.001f).ToList();
                Vector2 pos = Vector2.zero;
                int concaveIndex;
                if (CGMath.IsConvexPoly(temp, out concaveIndex))
                {
                    pos = CGMath.GetCenterPoint(temp);
                }
                else
                {
                    Vector2[] maxConvexPoly = CGMath.GetPolygonMaxConvexPoly(temp);
                    pos = CGMath.GetCenterPoint(maxConvexPoly);
                }
                mPosition = pos;
            }
            else
            {
                mPosition = Bound.center;
            }
        }
        /// <summary>
        /// 根据多边形计算面积
        /// </summary>
        protected void CalculateAcreage()
        {
            // Holes subtract. If PolyArea gives 20 for a 5 × 4 outer contour and 1 for a 1 × 1
            // column hole, FloorAcreage ends at 20 − 1 = 19.
            FloorAcreage = 0;
            for (int i = 0; i < FloorPolygon.NofContours; ++i)
            {
                var tempArea = CGMath.PolyArea(FloorPolygon.GetContour(i));
                if (!FloorPolygon.ContourIsHole[i])
                {
                    FloorAcreage += tempArea;
                }
                else
                {
                    FloorAcreage -= tempArea;
                }
            }
        }
        /// <summary>
        /// Soft delete: after the base step the room is queued on its floor's will-delete list.
        /// Recover undoes this, and ForceDestroy does the actual teardown.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            var floor = this.GetOwner<Floor>();
            if (floor != null)
            {
                floor.AddWillDeleteRoom(this);
            }
        }
        /// <summary>
        /// Undoes DeleteMe by taking the room off the floor's will-delete list after the base
        /// recovery.
        /// </summary>
        public override void Recover()
        {
            base.Recover();
            var floor = this.GetOwner<Floor>();
            if (floor != null)
            {
                floor.RemoveWillDeleteRoom(this);
            }
        }
        /// <summary>
        /// Final teardown. Wall face groups are deleted, furniture on the same floor that points at
        /// this room is unbound rather than deleted, every tile is deleted, and the tile references
        /// are dropped. Skirting lines and the ceiling line are destroyed last.
        /// </summary>
        public override void ForceDestroy()
        {
            base.ForceDestroy();
            DeleteAllWallFaceAreaGroup();
            var floor = this.GetOwner<Floor>();
            if (floor != null)
            {
                var furnitures = floor.GetFurnitures();
                for (int i = 0; i < furnitures.Count; ++i)
                {
                    if (furnitures[i].GetOwner<Room>() == this)
                    {
                        //解除家具所属房间的绑定
                        furnitures[i].SetOwner(null);
                    }
                }
            }
            var alltile = GetAllTile();
            // GetAllTile returns a new list with the main tile at index 0, so iterating backwards
            // deletes the sub-tiles first and the main tile last.
            for (int i = alltile.Count - 1; i > -1; --i)
            {
                alltile[i].DeleteMe();
            }
            //销毁主地砖
            mMainTile = null;
            //销毁子地砖
            mSubTiles.Clear();
            //销毁踢脚线
            DestroySkirtintLines();
            DeleteCeilingLine();
        }

        /// <summary>
        /// Test if Polygon contain line
        /// </summary>
        /// <param name="vStart"></param>
        /// <param name="vEnd"></param>
        /// <returns></returns>
        public bool TestIfRoomLine(Vector2 vStart, Vector2 vEnd)
        {
            // Walks every edge of every contour, including the closing edge from the last point
            // back to the first. It returns true as soon as SegmentOverlapTest reports an overlap
            // whose out value s is below 0.001.
            for (int i = 0; i < FloorPolygon.NofContours; ++i)
            {
                var contour = FloorPolygon.GetContour(i);
                for (int j = 0; j < contour.Length; j++)
                {
                    Vector2 a = contour[j];
                    Vector2 b = contour[(j + 1) % contour.Length];
                    float s = 0.0f;
                    if (CGMath.SegmentOverlapTest(a, b, vStart, vEnd, out s))
                    {
                        if (s < 0.001f)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check a point if on room's edges.
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        public bool IsPointOnLine(Vector2 vPos, float fEpsilon = 0.001f)
        {
            // Hole edges count too, and the modulo index adds the closing edge. Any edge within
            // fEpsilon of vPos gives true.
            if (FloorPolygon == null)
            {
                return false;
            }
            for (int i = 0; i < FloorPolygon.NofContours; ++i)
            {
                var contour = FloorPolygon.GetContour(i);
                for (int j = 0, tl = contour.Length; j < tl; ++j)
                {
                    Vector2 start = contour[j];
                    Vector2 end = contour[(j + 1) % tl];
                    if (CGMath.IsPointOnSegment(start, end, vPos, fEpsilon))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scanline测试 Check if a point in a polygon
        /// </summary>
        /// <param name="vPos"></param>
        /// <param name="bIgnoreHole"></param>
        /// <returns></returns>
        public bool IsPointInRoomByScanLine(Vector2 vPos, bool bIgnoreHole = false)
        {
            // The first contour that contains the point decides: a hole gives false and an outer
            // contour gives true, so the result follows contour order. With bIgnoreHole, holes are
            // skipped, and a point inside a column hole then counts as inside its outer contour.
            if (FloorPolygon == null)
            {
                return false;
            }
            for (int i = 0; i < FloorPolygon.NofContours; ++i)
            {
                if (bIgnoreHole && FloorPolygon.ContourIsHole[i])
                {
                    continue;
                }
                else
                {
                    var contour = FloorPolygon.GetContour(i);
                    if (FloorPolygon.ContourIsHole[i])
                    {
                        if (CGMath.IsPointInPolygonByScanline(vPos, contour.ToList()))
                        {
                            return false;
                        }
                    }
                    else if (CGMath.IsPointInPolygonByScanline(vPos, contour.ToList()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Check if a point in the room polygon
        /// </summary>
        /// <param name="vPos"></param>
        /// <param name="fTolerance"></param>
        /// <param name="bIgnoreHole"></param>
        /// <returns></returns>
        public bool IsPointInRoom(Vector2 vPos, float fTolerance = 0.001f, bool bIgnoreHole = false)
        {
            if (FloorPolygon == null)
            {
                return false;
            }
            // A null polygon answers false; otherwise Polygon.PointTest decides, with the given
            // tolerance and hole flag.
            return FloorPolygon.PointTest(vPos, fTolerance, bIgnoreHole);
        }

        /// <summary>
        /// Writes one Room element. Version "1000" is the highest value SerializeIn still accepts.
        /// Child order: Name, type, both materials, RingID, drop ceiling layer, tiles, wall faces,
        /// ceiling line flag, skirting flag.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            var node = doc.CreateNode(XmlNodeType.Element, "Room", null);
            parent.AppendChild(node);
            XmlWrapper.CreateNode(doc, node, "version", "1000");
            XmlWrapper.CreateNode(doc, node, "Name", m_strName);
            XmlWrapper.CreateNode(doc, node, "type", mRoomName);
            var floorMatNode = doc.CreateNode(XmlNodeType.Element, "FloorMaterial", null);
            node.AppendChild(floorMatNode);
            FloorMaterial.SerializeOut(doc, floorMatNode);
            var ceilingMatNode = doc.CreateNode(XmlNodeType.Element, "CeilingMaterial", null);
            node.AppendChild(ceilingMatNode);
            CeilingMaterial.SerializeOut(doc, ceilingMatNode);
            var indexNode = doc.CreateNode(XmlNodeType.Element, "RingID", null);
            node.AppendChild(indexNode);
            // The ring's ID is always written under RingID. SerializeInRing reads it only for the
            // new layer version, and reads the RingIndex element for older files.
            XmlWrapper.CreateNode(doc, indexNode, "Index", ReleatedRing.GetID().ToString());
            SerializeOutDropCeilingOperation(doc, node);
            SerializeOutRoomTile(doc, node);
            SerializeOutWallFaceAreaGroup(doc, node);
            SerializeOutCeilingLine(doc, node);
            //小地砖生成踢脚线
            var skirtLineNode = XmlWrapper.CreateSubNode(doc, node, "Skirtingline");
            XmlWrapper.CreateNode(doc, skirtLineNode, "Exist", AllowCreateSkirtingLine.ToString());
        }
        /// <summary>
        /// With no layer created yet, no DropCeilingOperation element is written at all.
        /// </summary>
        protected void SerializeOutDropCeilingOperation(XmlDocument doc, XmlNode parent)
        {
            if (mDropCeilLayer != null)
            {
                var node = doc.CreateNode(XmlNodeType.Element, "DropCeilingOperation", null);
                parent.AppendChild(node);
                mDropCeilLayer.SerializeOut(doc, node);
            }
        }

        /// <summary>
        /// Each live ceiling whose ring index is not negative becomes one Polygon element. Deleted
        /// or unindexed ceilings are left out.
        /// </summary>
        public void SerializeOutDropCeilingPolygon(XmlDocument doc, XmlNode parent)
        {
            var ceils = GetDropCeils();
            for (int i = 0; i < ceils.Count; ++i)
            {
                var ceil = ceils[i];
                if (!ceil.IsDeleted() && ceil.GetRingIndex() >= 0)
                {
                    var node = doc.CreateNode(XmlNodeType.Element, "Polygon", null);
                    parent.AppendChild(node);
                    ceil.SerializeOut(doc, node);
                }
            }
        }

        /// <summary>
        /// Builds a standalone document, Root holding DropCeilingOperation and Polygons, in the
        /// layout SerializeInDropCeilingDataFromDoc reads back.
        /// </summary>
        public void SerializeOutDropCeilingDataToDoc(XmlDocument doc)
        {
            var root = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(root);
            SerializeOutDropCeilingOperation(doc, root);
            var polyNode = doc.CreateNode(XmlNodeType.Element, "Polygons", null);
            root.AppendChild(polyNode);
            SerializeOutDropCeilingPolygon(doc, polyNode);
        }

        /// <summary>
        /// Order matters. The layer is cleared and reloaded before the polygons so each DropCeiling
        /// can attach to loaded rings. CreateDropCeiling then reconciles the list with the layer's
        /// closed rings and splits overlaps.
        /// </summary>
        public void SerializeInDropCeilingDataFromDoc(XmlDocument doc)
        {
            ClearDropCeils();
            var root = doc.SelectSingleNode("Root");
            SerializeInDropCeilingOperation(doc, root);
            SerializeInDropCeilingPolygon(doc, root);
            CreateDropCeiling();
        }

        /// <summary>
        /// This room's ceilings are removed from CeilingManager only when a Polygons element is
        /// present. Children whose type is not "DropCeiling" are ignored. Added ceilings are
        /// appended without a duplicate check, which relies on ClearDropCeils having emptied the
        /// list.
        /// </summary>
        protected void SerializeInDropCeilingPolygon(XmlDocument doc, XmlNode parent)
        {
            var polyNode = parent.SelectSingleNode("Polygons");
            if (polyNode != null)
            {
                var childNodes = polyNode.SelectNodes("Polygon");
                if (childNodes != null)
                {
                    CeilingManager.Instance().RemoveCeilingAtRoom(this);
                    foreach (XmlNode child in childNodes)
                    {
                        var type = XmlWrapper.GetNodeValue(child, "type");
                        if (type == "DropCeiling")
                        {
                            DropCeiling ceiling = new DropCeiling(this);
                            ceiling.SerializeIn(doc, child);
                            mDropCeils.Add(ceiling);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing version, or one up to 1000, goes to the V1000 reader; a larger one is logged
        /// and rejected. A non-numeric version makes int.Parse throw a FormatException instead of
        /// returning false.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // 获取版本号
            string version = XmlWrapper.GetNodeValue(parent, "version");
            //没有版本号或是老版本（小于1000）
            if (string.IsNullOrEmpty(version) || int.Parse(version) <= 1000)
            {
                return SerializeInV1000(doc, parent);
            }
            Debug.Log("[Room.SerializeIn] 不支持的版本 : " + version);
            return false;
        }


        /// <summary>
        /// Same version gate as SerializeIn, but the reader behind it restores only name, materials
        /// and ring.
        /// </summary>
        public bool SerializeInForSmartHome(XmlDocument doc, XmlNode parent)
        {
            string version = XmlWrapper.GetNodeValue(parent, "version");
            if (string.IsNullOrEmpty(version) || int.Parse(version) <= 1000)
            {
                return SerializeInV1000ForSmartHome(doc, parent);
            }
            Debug.Log("[Room.SerializeIn] 不支持的版本 : " + version);
            return false;
        }

        /// <summary>
        /// Restores the room in dependency order: type label, floor and ceiling materials, then the
        /// ring. A missing ring returns false before anything else is read. After that come the
        /// drop ceiling layer, tiles (skipped for 2D houses), wall face groups, the ceiling line
        /// flag and the skirting flag.
        /// </summary>
        private bool SerializeInV1000(XmlDocument doc, XmlNode parent)
        {
            mRoomName = XmlWrapper.GetNodeValue(parent, "type");
            EmMaterial mat;
            //floor material
            if (XmlWrapper.GetMaterial(parent, "FloorMaterial", out mat))
            {
                FloorMaterial = mat;
                if (FloorMaterial.IsEmpty())
                {
                    ChangeMaterial(FloorMaterial, PolygonFlags.Floor);
                }
            }
            //ceiling material
            EmMaterial ceilMat;
            if (XmlWrapper.GetMaterial(parent, "CeilingMaterial", out ceilMat))
            {
                CeilingMaterial = ceilMat;
                if (CeilingMaterial.IsEmpty())
                {
                    ChangeMaterial(CeilingMaterial, PolygonFlags.Ceiling);
                }
            }
            //房间整体区域
            if (!SerializeInRing(parent))
            {
                return false;
            }
            // Runs even when the file has no DropCeilingOperation element, so the room always ends
            // with a fresh layer after loading.
            SerializeInDropCeilingOperation(doc, parent);
            if (House.Instance().GetHouseType() != HouseType.e_2DType)
            {
                SerializeInRoomTile(doc, parent);
            }
            SerializeInWallFaceAreaGroup(doc, parent);
            SerializeInCeilingLine(doc, parent);
            var skirtLineNode = parent.SelectSingleNode("Skirtingline");
            if (skirtLineNode != null)
            {
                var exist = XmlWrapper.GetNodeValue(skirtLineNode, "Exist");
                // bool.Parse accepts "True"/"False" in any case, which matches bool.ToString in
                // SerializeOut; other text throws.
                AllowCreateSkirtingLine = bool.Parse(exist);
            }
            return true;
        }

        /// <summary>
        /// Reduced reader: after the materials and ring it stops. Drop ceilings, tiles, wall faces,
        /// ceiling line and skirting flag keep whatever state the room already had.
        /// </summary>
        private bool SerializeInV1000ForSmartHome(XmlDocument doc, XmlNode parent)
        {
            mRoomName = XmlWrapper.GetNodeValue(parent, "type");
            EmMaterial mat;
            //floor material
            if (XmlWrapper.GetMaterial(parent, "FloorMaterial", out mat))
            {
                FloorMaterial = mat;
                if (FloorMaterial.IsEmpty())
                {
                    ChangeMaterial(FloorMaterial, PolygonFlags.Floor);
                }
            }
            //ceiling material
            EmMaterial ceilMat;
            if (XmlWrapper.GetMaterial(parent, "CeilingMaterial", out ceilMat))
            {
                CeilingMaterial = ceilMat;
                if (CeilingMaterial.IsEmpty())
                {
                    ChangeMaterial(CeilingMaterial, PolygonFlags.Ceiling);
                }
            }
            //房间整体区域
            if (!SerializeInRing(parent))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the room's ring on the owner floor. New-layer files look up the RingID value in
        /// the floor's OpLayer. Older files parse RingIndex/Index and let the floor convert that
        /// index into a ring. Any lookup failure returns false. Success calls Init, so FloorPolygon
        /// is rebuilt but derived members wait for OnCaculatedPoly.
        /// </summary>
        private bool SerializeInRing(XmlNode parent)
        {
            CppRing ring = null;
            if (House.Instance().IsNewLayerVersion())
            {
                int index;
                if (!XmlWrapper.GetInt(parent, "RingID", out index))
                {
                    return false;
                }
                ring = LogicObject.Cast<Floor>(m_Owner).OpLayer.GetRing(index);
            }
            else
            {
                var refNode = parent.SelectSingleNode("RingIndex");
                if (refNode == null)
                {
                    return false;
                }
                int retI = int.Parse(XmlWrapper.GetNodeValue(refNode, "Index"));
                ring = LogicObject.Cast<Floor>(m_Owner).ConvertToNewRing(retI);
            }
            if (ring == null)
            {
                return false;
            }
            Init(ring);
            return true;
        }

        /// <summary>
        /// Always replaces the layer, discarding any rings from before the load. The tolerances are
        /// set before SerializeIn so loaded points are merged with the same settings as edited
        /// ones.
        /// </summary>
        protected void SerializeInDropCeilingOperation(XmlDocument doc, XmlNode parent)
        {
            mDropCeilLayer = new OperationLayer();
            var node = parent.SelectSingleNode("DropCeilingOperation");
            mDropCeilLayer.SetDefaultExtent(0.001f);
            mDropCeilLayer.PointTolerance = 0.03f;
            mDropCeilLayer.SerializeIn(doc, node);
            mDropCeilLayer.PostChanged();
        }

        /// <summary>
        /// data may be a boxed PolygonFlags or a HitPolygonInfo whose PolyInfo carries the flag.
        /// Anything else, null included, returns silently. A flag other than Floor or Ceiling is
        /// logged and ignored. Only a floor change asks the main loop to refresh the map texture.
        /// </summary>
        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            PolygonFlags flag = PolygonFlags.None;
            if (data is PolygonFlags)
            {
                flag = (PolygonFlags)data;
            }
            else
            {
                var info = data as HitPolygonInfo;
                if (info == null)
                {
                    return;
                }
                flag = info.PolyInfo.Flag;
            }
            if (flag != PolygonFlags.Floor && flag != PolygonFlags.Ceiling)
            {
                Debug.LogWarningFormat("[Room.ChangeMaterialPure] mismatch polygon flag: {0}", flag);
                return;
            }
            if (flag == PolygonFlags.Floor)
            {
                FloorMaterial = mat;
                MainGameLoop.Get().UpdateMapTexture();
            }
            else if (flag == PolygonFlags.Ceiling)
            {
                CeilingMaterial = mat;
            }
        }

        public void DisableAutoLight()
        {
            mAutoLight = false;
        }

        /// <summary>
        /// Places ceiling-height lights once. An area light goes at the Bound center, 0.05 below
        /// the floor's top (start height plus height). For every contour edge longer than 1, a spot
        /// goes at the edge midpoint, pushed 0.05 off the edge along its normal, plus evenly spaced
        /// pairs on both sides. It then disables itself, so a later call needs bReset.
        /// </summary>
        public void AutoLights(bool bReset = false)
        {
            if (!mAutoLight && !bReset) return;
            Floor floor = this.GetOwner<Floor>();
            Vector3 vPos = CGMath.Vector2ToVector3(Bound.center, floor.GetStartHeight() + floor.GetHeight() - 0.05f);
            Spawn3D.Spawn<EmLight>(this, "", Vector3.zero, vPos, DefaultProperty.LIGHT_DIRECTION, Vector3.one, new LightInfo(LightType.Area), PlaceType.Floor);
            for (int i = 0; i < FloorPolygon.NofContours; i++)
            {
                var contour = FloorPolygon.GetContour(i);
                List<Vector2> temp = contour.ToList();
                temp = CGMath.MergeCollinearPoints(temp, 0.001f);
                // Hole contours flip the normal's sign, so their spots are pushed to the opposite
                // side of the edge from outer contours of the same winding.
                float inner = FloorPolygon.ContourIsHole[i] ? -1.0f : 1.0f;
                for (int j = 0; j < temp.Count; j++)
                {
                    int nextindex = (j + 1) % temp.Count;
                    Vector2 edgeVec = temp[nextindex] - temp[j];
                    float edgeVecLen = edgeVec.magnitude;
                    if (edgeVecLen > 1.0f)
                    {
                        Vector2 edgeVecNormal = CGMath.VectorNormal(edgeVec.normalized) * inner;
                        Vector2 pos = (temp[nextindex] + temp[j]) * 0.5f + edgeVecNormal * 0.05f;
                        float floorHeight = floor.GetStartHeight() + floor.GetHeight() - 0.05f;
                        vPos = CGMath.Vector2ToVector3(pos, floorHeight);
                        Spawn3D.Spawn<EmLight>(this, "", Vector3.zero, vPos, DefaultProperty.LIGHT_DIRECTION, Vector3.one, new LightInfo(LightType.Spot), PlaceType.Floor);
                        var gap = DefaultProperty.WALL_SPOTLIGHT_GAP;
                        // Pairs fit in the half-edge minus half a gap. For a 5-long edge with a
                        // gap of 1: (2.5 − 0.5) / 1 = 2 pairs at ±1 and ±2 from the midpoint, 5
                        // spots in total; the cast truncates any fraction.
                        int lightCnt = (int)(((0.5f * edgeVecLen) - (0.5f * gap)) / gap);
                        for (int k = 0; k < lightCnt; k++)
                        {
                            var vOffset = edgeVec.normalized * gap * (float)(k + 1);
                            var pos1 = pos + vOffset;
                            vPos = CGMath.Vector2ToVector3(pos1, floorHeight);
                            Spawn3D.Spawn<EmLight>(this, "", Vector3.zero, vPos, DefaultProperty.LIGHT_DIRECTION, Vector3.one, new LightInfo(LightType.Spot), PlaceType.Floor);
                            pos1 = pos - vOffset;
                            vPos = CGMath.Vector2ToVector3(pos1, floorHeight);
                            Spawn3D.Spawn<EmLight>(this, "", Vector3.zero, vPos, DefaultProperty.LIGHT_DIRECTION, Vector3.one, new LightInfo(LightType.Spot), PlaceType.Floor);
                        }
                    }
                }
            }
            DisableAutoLight();
        }

        /// <summary>
        /// 获取房间的轮廓各个点
        /// </summary>
        /// <returns></returns>
        public Vector2[] GetRoomPoints()
        {
            Vector2[] contourPoints = new Vector2[0];

            if (FloorPolygon != null)
            {
                for (int i = 0; i < FloorPolygon.NofContours; i++)
                {
                    if (!FloorPolygon.ContourIsHole[i])
                    {
                        contourPoints = FloorPolygon.GetContour(i);
                        return contourPoints;
                    }
                }
            }
            return contourPoints;
        }

        /// <summary>
        /// Same selection as GetRoomPoints but for any polygon, scanning by Contour.Length: first
        /// non-hole contour, or an empty array.
        /// </summary>
        private Vector2[] GetPolygonVec2(Polygon pol)
        {
            Vector2[] contourPoints = new Vector2[0];
            if (pol.Contour != null)
            {
                for (int i = 0; i < pol.Contour.Length; i++)
                {
                    if (!pol.ContourIsHole[i])
                    {
                        contourPoints = pol.GetContour(i);
                        return contourPoints;
                    }
                }
            }

            return contourPoints;
        }

        //图片自动灯光
        public void AutoRoomAreaLight()
        {
            // Splits the room's first outer contour into light regions. A quad with at least 3
            // near-right corners is recorded whole. Any other quad is split into a rectangle and a
            // triangle at its best corner. Outlines with more than 4 points go to AnalysisRect,
            // and fewer only log a message.
            Vector2[] roomPoints = GetRoomPoints();
            if (roomPoints != null)
            {
                Polygon polyROOM = new Polygon();
                polyROOM.AddContour(new VertexList(roomPoints));

                if (roomPoints.Length == 4)
                {
                    Dictionary<int, Vector2> cornner;
                    int isRect = RectAngle(roomPoints, out cornner);
                    if (isRect >= 3)//说明是长方形
                    {
                        AddLightArea(roomPoints);
                        return;
                    }
                    else
                    {
                        // Picks, among the vertices RectAngle recorded, the one with the shortest
                        // recorded edge vector. index stays -1 only when no corner was recorded,
                        // and then the quad is kept whole.
                        Vector2 minVector2 = new Vector2(100000000, 100000000);
                        int index = -1;
                        foreach (int noRect in cornner.Keys)
                        {
                            if ((cornner[noRect]).magnitude < minVector2.magnitude)
                            {
                                minVector2 = cornner[noRect];
                                index = noRect;
                            }
                        }
                        if (index != -1)
                        {
                            // Indices wrap around the 4 points. For index 0: next = 1, tempNext =
                            // 2, pre = 3, prePre = 2.
                            int nextIndex = (index + 1) % roomPoints.Length;
                            int tempNextNum = (nextIndex + 1) % roomPoints.Length;
                            int preIndex = index == 0 ? (roomPoints.Length - 1) : (index - 1);
                            int prePreIndex = preIndex == 0 ? (roomPoints.Length - 1) : (preIndex - 1);

                            Vector2[] rectPoints1 = null;
                            Vector2[] rectPoints2 = null;
                            // With both neighbours recorded, the cut follows the shorter recorded
                            // vector. The rectangle's fourth corner is a quad vertex moved by that
                            // recorded edge vector, and the triangle is what is left of the quad.
                            if (cornner.ContainsKey(nextIndex) && cornner.ContainsKey(preIndex))
                            {
                                if ((cornner[nextIndex]).magnitude < (cornner[preIndex]).magnitude)
                                {
                                    rectPoints1 = new[] { roomPoints[index], roomPoints[nextIndex], roomPoints[tempNextNum], roomPoints[index] + cornner[nextIndex] };
                                    rectPoints2 = new[] { roomPoints[index] + cornner[nextIndex], roomPoints[tempNextNum], roomPoints[preIndex] };
                                }
                                else
                                {
                                    rectPoints1 = new[] { roomPoints[preIndex] + cornner[index], roomPoints[preIndex], roomPoints[index], roomPoints[nextIndex] };
                                    rectPoints2 = new[] { roomPoints[preIndex] + cornner[index], roomPoints[prePreIndex], roomPoints[preIndex] };
                                }
                            }
                            else if (cornner.ContainsKey(preIndex))
                            {
                                rectPoints1 = new[] { roomPoints[nextIndex], roomPoints[nextIndex] - cornner[preIndex], roomPoints[preIndex], roomPoints[index] };
                                rectPoints2 = new[] { roomPoints[nextIndex] - cornner[preIndex], roomPoints[nextIndex], roomPoints[prePreIndex] };
                            }
                            else if (cornner.ContainsKey(nextIndex))
                            {
                                rectPoints1 = new[] { roomPoints[index], roomPoints[nextIndex], roomPoints[tempNextNum], roomPoints[index] + cornner[nextIndex] };
                                rectPoints2 = new[] { roomPoints[index] + cornner[nextIndex], roomPoints[index], roomPoints[preIndex] };
                            }

                            AddLightArea(rectPoints1);
                            AddLightArea(rectPoints2);
                            return;
                        }
                        else
                        {
                            AddLightArea(roomPoints);
                            return;
                        }
                    }
                }
                else if (roomPoints.Length > 4)
                {
                    AnalysisRect(polyROOM);
                    return;
                }
                else
                {
                    Debug.Log("Polygon 不合法");

                }
            }
        }




        /// <summary>
        /// Counts corners where the raw dot product of edge i→i+1 and edge i+1→i+2 lies strictly
        /// between −0.45 and 0.45. For each such corner it stores the first edge vector under i and
        /// the second under i+1, unless they already have one. The vectors are not normalized, so
        /// long edges must be closer to square: two 10-long edges pass only when |cos θ| &lt;
        /// 0.0045. A 2 × 2 square gives dot 0 at every corner and a count of 4.
        /// </summary>
        public int RectAngle(Vector2[] points, out Dictionary<int, Vector2> cornner)
        {
            int angleNumber = 0;
            cornner = new Dictionary<int, Vector2>();
            for (int i = 0; i < points.Length; i++)
            {
                int nextIndex = (i + 1) % points.Length;
                int nextNextIndex = (i + 2) % points.Length;
                Vector2 vector1 = points[nextIndex] - points[i];
                Vector2 vector2 = points[nextNextIndex] - points[nextIndex];

                if (Vector2.Dot(vector1, vector2) < 0.45f && Vector2.Dot(vector1, vector2) > -0.45f)
                {
                    angleNumber++;
                    if (!cornner.ContainsKey(i))
                    {
                        cornner[i] = vector1;
                    }
                    if (!cornner.ContainsKey(nextIndex))
                    {
                        cornner[nextIndex] = vector2;
                    }
                }
            }

            return angleNumber;
        }


        /// <summary>
        /// Peels rectangles off a polygon whose corners are near right angles and records each one
        /// as a light area. The rectangle is clipped away with GPC, and the remainder is merged,
        /// made counter-clockwise and handled again. Recursion stops once the remainder has 4 points or
        /// fewer, or no rectangle can be formed.
        /// </summary>
        public void AnalysisRect(Polygon polygon)
        {
            // Works on the first outer contour after merging nearly collinear points. Holes of the
            // input polygon play no part in the corner tests.
            Vector2[] roomPoints = CGMath.MergeCollinearPoints(GetPolygonVec2(polygon).ToList(), 0.001f).ToArray();
            Dictionary<int, Vector2> cornner;
            int isRect;
            // First case: every corner is near-right. FindSide picks the shortest edge whose
            // neighbours both pass its checks, and temp is that edge's normal. index is the end
            // vertex of that edge, so the short edge runs from preIndex to index.
            if ((isRect = RectAngle(roomPoints, out cornner)) == roomPoints.Length)
            {
                List<int> listIndex = new List<int>();
                int index = -1;
                Vector2 temp = CGMath.VectorNormal(FindSide(roomPoints, out index, listIndex));

                int nextIndex = (index + 1) % roomPoints.Length;
                int preIndex = index == 0 ? (roomPoints.Length - 1) : (index - 1);
                int prePreIndex = preIndex == 0 ? (roomPoints.Length - 1) : (preIndex - 1);
                Vector2[] rectPoints = null;
                if (index != -1)
                {
                    // Both neighbouring edges, index→next and pre→prePre, point along the normal,
                    // so the short edge closes a strip. The rectangle spans the shorter neighbour.
                    // With pre (0,0), index (1,0), next (1,3), prePre (0,2) and a normal of (0,1):
                    // 3 > 2, so the rectangle is (1,2), (0,2), (0,0), (1,0).
                    if (Vector2.Dot((roomPoints[nextIndex] - roomPoints[index]).normalized, temp) >= 0.55f && Vector2.Dot((roomPoints[prePreIndex] - roomPoints[preIndex]).normalized, temp) >= 0.55f)
                    {
                        if ((roomPoints[nextIndex] - roomPoints[index]).magnitude <= (roomPoints[prePreIndex] - roomPoints[preIndex]).magnitude)
                        {
                            rectPoints = new[] { roomPoints[nextIndex], roomPoints[nextIndex] + (roomPoints[preIndex] - roomPoints[index]), roomPoints[preIndex], roomPoints[index] };
                        }
                        else
                        {
                            rectPoints = new[] { roomPoints[prePreIndex] - (roomPoints[preIndex] - roomPoints[index]), roomPoints[prePreIndex], roomPoints[preIndex], roomPoints[index] };
                        }
                    }
                    else if (Vector2.Dot((roomPoints[nextIndex] - roomPoints[index]).normalized, temp) >= 0.55f)
                    {
                        rectPoints = new[] { roomPoints[preIndex], roomPoints[index], roomPoints[nextIndex], roomPoints[nextIndex] + roomPoints[preIndex] - roomPoints[index] };
                    }
                    else if (Vector2.Dot((roomPoints[prePreIndex] - roomPoints[preIndex]).normalized, temp) >= 0.55f)
                    {
                        rectPoints = new[] { roomPoints[prePreIndex], roomPoints[preIndex], roomPoints[index], roomPoints[index] + roomPoints[prePreIndex] - roomPoints[preIndex] };
                    }
                }
                Polygon polyTiles = new Polygon();//地砖组成的多边形
                if (rectPoints != null)
                {
                    AddLightArea(rectPoints);
                    polyTiles.AddContour(new VertexList(rectPoints));
                    // The recorded rectangle is clipped off the polygon being analysed. Only the
                    // first outer contour of the remainder is carried on, so a clip that leaves
                    // several pieces continues with one of them.
                    Polygon newPoly = GpcWrapper.Clip(GpcOperation.Difference, polygon, polyTiles);
                    Vector2[] roomPointsList = GetPolygonVec2(newPoly);
                    if (roomPointsList != null)
                    {
                        List<Vector2> temp1 = CGMath.MergeCollinearPoints(roomPointsList.ToList(), 0.001f);
                        // The remainder is turned counter-clockwise so the next pass reads its corners in
                        // the same order as the first.
                        if (!CGMath.IsPolygonInClockOrder(temp1))
                        {
                            roomPointsList = temp1.Reverse<Vector2>().ToArray();
                        }
                        else
                        {
                            roomPointsList = temp1.ToArray();
                        }
                        // A 4-point remainder is recorded as the last region. A longer one
                        // recurses, and a shorter one ends the analysis with nothing more added.
                        if (roomPointsList.Length == 4)
                        {
                            AddLightArea(roomPointsList);
                            return;
                        }
                        else if (roomPointsList.Length > 4)
                        {
                            Polygon tempAnalysis = new Polygon();
                            tempAnalysis.AddContour(new VertexList(roomPointsList));
                            AnalysisRect(tempAnalysis);
                            return;
                        }
                    }
                }
                else
                {
                    // No rectangle could be formed, so nothing is recorded for this polygon.
                    return;
                }
            }
            else if (isRect != roomPoints.Length && isRect > 1)
            {
                List<int> listIndex = new List<int>();
                int index = -1;
                Vector2 temp = CGMath.VectorNormal(FindSide(roomPoints, out index, listIndex));

                int nextIndex = (index + 1) % roomPoints.Length;
                int preIndex = index == 0 ? (roomPoints.Length - 1) : (index - 1);
                int prePreIndex = preIndex == 0 ? (roomPoints.Length - 1) : (preIndex - 1);
                Vector2[] rectPoints = null;
                if (index != -1)
                {
                    if (Vector2.Dot((roomPoints[nextIndex] - roomPoints[index]).normalized, temp) >= 0.55f)
                    {
                        if (Vector2.Dot((roomPoints[prePreIndex] - roomPoints[preIndex]).normalized, temp) >= 0.55f)
                        {
                            if ((roomPoints[nextIndex] - roomPoints[index]).magnitude <= (roomPoints[prePreIndex] - roomPoints[preIndex]).magnitude)
                            {
                                rectPoints = new[] { roomPoints[nextIndex], roomPoints[nextIndex] + (roomPoints[preIndex] - roomPoints[index]), roomPoints[preIndex], roomPoints[index] };
                            }
                            else
                            {
                                rectPoints = new[] { roomPoints[prePreIndex] - (roomPoints[preIndex] - roomPoints[index]), roomPoints[prePreIndex], roomPoints[preIndex], roomPoints[index] };
                            }
                        }
                    }
                    Polygon polyTiles = new Polygon();//地砖组成的多边形
                    if (rectPoints != null)
                    {
                        AddLightArea(rectPoints);
                        polyTiles.AddContour(new VertexList(rectPoints));
                        Polygon newPoly = GpcWrapper.Clip(GpcOperation.Difference, polygon, polyTiles);
                        Vector2[] roomPointsList = GetPolygonVec2(newPoly);
                        if (roomPointsList != null)
                        {
                            List<Vector2> temp1 = CGMath.MergeCollinearPoints(roomPointsList.ToList(), 0.001f);
                            if (!CGMath.IsPolygonInClockOrder(temp1))
                            {
                                roomPointsList = temp1.Reverse<Vector2>().ToArray();
                            }
                            else
                            {
                                roomPointsList = temp1.ToArray();
                            }
                            if (roomPointsList.Length == 4)
                            {
                                AddLightArea(roomPointsList);
                                return;
                            }
                            else if (roomPointsList.Length > 4)
                            {
                                Polygon tempAnalysis = new Polygon();
                                tempAnalysis.AddContour(new VertexList(roomPointsList));
                                AnalysisRect(tempAnalysis);
                                return;
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                AddLightArea(roomPoints);
                return;
            }
        }


        /// <summary>
        /// Keeps, from the floor's windows and doors for this room, those whose drag type is
        /// French, bay or normal window, or moveable door.
        /// </summary>
        public List<WinDoorBase> GetWins()
        {
            List<WinDoorBase> windors = new List<WinDoorBase>();
            var winDoorList = (m_Owner as Floor).GetWinDoorsFromRoom(this);
            if (winDoorList.Count > 0)
            {
                for (int i = 0; i < winDoorList.Count; i++)
                {
                    Drag2DInfo info2D = winDoorList[i].GetDragInfo();
                    if (info2D.m_eType == DragType.FrenchWindow || info2D.m_eType == DragType.BayWindow || info2D.m_eType == DragType.NormalWindow || info2D.m_eType == DragType.MoveableDoor)
                    {
                        windors.Add(winDoorList[i]);
                    }
                }
            }
            return windors;
        }



        /// <summary>
        /// Finds the shortest edge i→i+1 whose end index is not in listIndex, setting index to that
        /// end vertex. If either neighbour fails its check against the edge's normal, the index is
        /// added to listIndex and the search repeats. The next edge is tested with its raw length
        /// and the previous-side edge with its unit direction. Each retry lists one more index, so
        /// once all are listed index stays −1 and Vector2.zero is returned.
        /// </summary>
        public Vector2 FindSide(Vector2[] points, out int index, List<int> listIndex)
        {
            index = -1;
            // Start value far larger than any plan edge, so the first eligible edge always
            // replaces it.
            Vector2 vector = new Vector2(100000000, 100000000);
            int nextIndex = -1;
            for (int i = 0; i < points.Length; i++)
            {
                nextIndex = (i + 1) % points.Length;
                if (!IsIndexExite(nextIndex, listIndex))
                {
                    Vector2 tempVector = (points[nextIndex] - points[i]);
                    if (vector.magnitude > tempVector.magnitude)
                    {
                        vector = tempVector;
                        index = nextIndex;
                    }
                }
            }
            Vector2 vec = CGMath.VectorNormal(vector);
            int nextIndex1 = (index + 1) % points.Length;
            int preIndex = index == 0 ? (points.Length - 1) : (index - 1);
            int prePreIndex = preIndex == 0 ? (points.Length - 1) : (preIndex - 1);
            // With index −1, preIndex becomes −2, so this guard is what turns an exhausted search
            // into Vector2.zero rather than an index error.
            if (nextIndex1 >= points.Count() || nextIndex1 < 0 || preIndex >= points.Count() || preIndex < 0 || prePreIndex >= points.Count() || prePreIndex < 0 || index >= points.Count() || index < 0)
            {
                return Vector2.zero;
            }
            else
            {
                if (Vector2.Dot((points[nextIndex1] - points[index]), vec) < 0.55f || Vector2.Dot((points[prePreIndex] - points[preIndex]).normalized, vec) < 0.55f)//垂直
                {
                    listIndex.Add(index);
                    return FindSide(points, out index, listIndex);
                }
                else
                {
                    return vector;
                }
            }
        }

        /// <summary>
        /// Axis-aligned box around the points. An empty array leaves min at (1e8, 1e8) and max at
        /// (−1e8, −1e8).
        /// </summary>
        public Rect GetRect(Vector2[] rectPoints)
        {
            Rect rect = new Rect();
            Vector2 minLeftPoint = new Vector2(100000000, 100000000);
            Vector2 maxRightPoint = -minLeftPoint;
            for (int i = 0; i < rectPoints.Length; i++)
            {
                minLeftPoint.x = Mathf.Min(minLeftPoint.x, rectPoints[i].x);
                minLeftPoint.y = Mathf.Min(minLeftPoint.y, rectPoints[i].y);
                maxRightPoint.x = Mathf.Max(maxRightPoint.x, rectPoints[i].x);
                maxRightPoint.y = Mathf.Max(maxRightPoint.y, rectPoints[i].y);
            }
            rect.min = minLeftPoint;
            rect.max = maxRightPoint;
            return rect;
        }
        public Rect GetRect()
        {
            return GetRect(FloorPolygon.GetContourNotHole(0));
        }
        public bool IsIndexExite(int index, List<int> listIndex)
        {
            for (int i = 0; i < listIndex.Count; i++)
            {
                if (index == listIndex[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 创建地板笔刷
        /// </summary>
        /// <param name="fThickness"></param>
        /// <returns></returns>
        public List<BrushData> CreateFloorBrushDatas(float fThickness)
        {
            Floor floor = this.GetOwner<Floor>();
            return CreateRoomBrush(floor, FloorPolygon, BrushFlag.Floor, floor.GetStartHeight() - fThickness, fThickness);
        }

        /// <summary>
        /// 创建天花板笔刷
        /// </summary>
        /// <param name="fThickness"></param>
        /// <returns></returns>
        public List<BrushData> CreateCeilingBrushDatas(float fThickness)
        {
            Floor floor = this.GetOwner<Floor>();
            float startHeight = floor.GetStartHeight() + floor.GetHeight();

            return CreateRoomBrush(floor, CeilingPoly, BrushFlag.Ceiling, startHeight, fThickness);
        }

        /// <summary>
        /// Lifts the 2D contour to fStartHeight and fills a brush with this room as owner, the
        /// flag, Add or Sub mode, and the thickness. Floor and Ceiling flags also set the matching
        /// material and name the brush "floor_add", "ceiling_sub" and so on. Any other flag leaves
        /// the material unset and the name just "add" or "sub".
        /// </summary>
        protected BrushData CreateFaceBrush(Floor floor, Vector2[] convexPoly, BrushFlag eFlag, bool bAdd, float fStartHeight, float fThickness)
        {
            //convert to vec3
            var points = new Vector3[convexPoly.Length];
            for (int i = 0; i < convexPoly.Length; ++i)
            {
                points[i] = CGMath.Vector2ToVector3(convexPoly[i], fStartHeight);
            }

            var brush = new BrushData();
            brush.m_objOwner = this;
            brush.m_eFlag = eFlag;
            brush.m_eCsgMode = bAdd ? BrushType.Add : BrushType.Sub;
            brush.m_FacePoints = points.ToList();
            brush.m_fThickness = fThickness;

            string prefix = null;
            switch (eFlag)
            {
                case BrushFlag.Floor:
                    prefix = "floor_";
                    brush.m_Material = FloorMaterial;
                    break;
                case BrushFlag.Ceiling:
                    prefix = "ceiling_";
                    brush.m_Material = CeilingMaterial;
                    break;
            }
            brush.name = bAdd ? prefix + "add" : prefix + "sub";
            return brush;
        }

        /// <summary>
        /// Create brush data for room
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="fStartHeight"></param>
        /// <param name="fThickness"></param>
        /// <returns></returns>
        protected List<BrushData> CreateRoomBrush(Floor floor, Polygon poly, BrushFlag eFlag, float fStartHeight, float fThickness)
        {
            List<BrushData> brushList = new List<BrushData>();
            List<BrushData> addBrushList = new List<BrushData>();
            List<BrushData> subBrushList = new List<BrushData>();
            for (int i = 0; i < poly.NofContours; ++i)
            {
                BrushData data = null;
                Vector2[] convexPoly = poly.Contour[i].ToPoints();
                if (!poly.ContourIsHole[i])
                {
                    data = CreateFaceBrush(floor, convexPoly, eFlag, true, fStartHeight, fThickness);
                    addBrushList.Add(data);
                }
                else
                {
                    data = CreateFaceBrush(floor, convexPoly, eFlag, false, fStartHeight, fThickness);
                    subBrushList.Add(data);
                }
            }
            brushList.AddRange(addBrushList);
            brushList.AddRange(subBrushList);

            return brushList;
        }

        private void AddLightArea(Vector2[] points)
        {
            // List.Contains on arrays compares references, so only the same array instance is kept
            // out twice.
            if (!mLightsRectArea.Contains(points))
            {
                mLightsRectArea.Add(points);
            }
        }

        public List<Vector2[]> GetLightAreas()
        {

            // The list is new, but the point arrays inside are the same instances as in
            // mLightsRectArea.
            List<Vector2[]> rects = new List<Vector2[]>();
            rects.AddRange(mLightsRectArea);
            return rects;

        }

        public List<LampTroughData> GetLightTroughDatas()
        {
            // Collects lamp trough data only from this room's ceilings (as listed by
            // CeilingManager) that have IsAttachLamp set.
            List<DropCeiling> ceilings = CeilingManager.Instance().GetCeilingAtOwner(this);
            List<LampTroughData> result = new List<LampTroughData>();
            for (int i = 0; i < ceilings.Count; ++i)
            {
                if (ceilings[i].IsAttachLamp)
                {
                    result.AddRange(ceilings[i].GetLampTroughData());
                }
            }
            return result;
        }

        public void ClearLightAreas()
        {
            mLightsRectArea.Clear();
        }

        public bool IsBalcony()
        {
            // True when any wall facing this room borders only one ring and is flagged IsSpecial.
            List<Wall> walls = GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                if (walls[i].GetReleatedRingsCount() == 1 && walls[i].IsSpecial)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reconciles the ceiling list with the layer's closed rings. A kept ceiling whose ring is
        /// dirty is re-initialised and dropped, also from CeilingManager, if its ring is no longer
        /// valid; a clean one is kept as is. Each old ceiling's ring is taken out of validRings, so
        /// only unclaimed valid rings get new ceilings, with the edit model's lamp setting.
        /// Overlapping ceilings are split at the end.
        /// </summary>
        public void CreateDropCeiling()
        {
            DropCeilingEditModel dropCeilingModel = UIController.Instance().GetModel<DropCeilingEditView, DropCeilingEditModel>();
            List<Ring> validRings = GetDropCeilsLayer().GetLayerClosedRingList();
            //copy old list for differentiate add & remove dropceil
            List<DropCeiling> oldList = new List<DropCeiling>(mDropCeils);
            mDropCeils.Clear();
            for (int i = 0; i < oldList.Count; ++i)
            {
                var dropCeil = oldList[i];
                var ring = dropCeil.GetRing();
                if (ring != null)
                {
                    if (ring.IsDirty())
                    {
                        dropCeil.Init(ring);
                        if (dropCeil.IsRingValid())
                        {
                            mDropCeils.Add(dropCeil);
                        }
                        else
                        {
                            CeilingManager.Instance().RemoveCeiling(dropCeil);
                        }
                    }
                    else
                    {
                        mDropCeils.Add(dropCeil);
                    }
                }
                // A ceiling with a null ring is dropped from the list without a CeilingManager
                // call.
                validRings.Remove(ring);
            }
            for (int i = 0; i < validRings.Count; ++i)
            {
                if (validRings[i].IsValid())
                {
                    DropCeiling dropCeilNew = new DropCeiling(this);
                    dropCeilNew.IsAttachLamp = dropCeilingModel.IsAttachLamp;
                    dropCeilNew.Init(validRings[i]);
                    if (dropCeilNew.IsRingValid())
                        mDropCeils.Add(dropCeilNew);
                }
            }
            SplitDropCeils();
        }


        /// <summary>
        /// Rebuilds the full curver segment list on every call and compares by reference.
        /// </summary>
        public bool IsSegmentOnCurver(Segment seg)
        {
            List<Segment> curverSegs = GetAllCurverSegment();
            for (int i = 0; i < curverSegs.Count; i++)
            {
                if (seg == curverSegs[i])
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds a temporary segment, tolerance 0.12, for each consecutive pair of curver points,
        /// including the closing pair from last to first. Layer segments are collected by Equals
        /// against them, so one layer segment can appear more than once if it equals several
        /// temporaries.
        /// </summary>
        public List<Segment> GetSegmentFromCurver(Curver curver, List<Segment> allSegs)
        {
            List<Segment> curverSegs = new List<Segment>();

            int ptNum = curver.CurverPoints.Count;

            for (int i = 0; i < ptNum; ++i)
            {
                int nexti = (i + 1) % ptNum;
                Segment seg = new Segment(new OperationVertex(curver.CurverPoints[i]), new OperationVertex(curver.CurverPoints[nexti]), 0.12f);
                for (int j = 0; j < allSegs.Count; j++)
                {
                    if (allSegs[j].Equals(seg))
                    {
                        curverSegs.Add(allSegs[j]);
                    }
                }
            }
            return curverSegs;
        }

        public List<Segment> GetAllCurverSegment()
        {
            List<Segment> ListSegmentCurver = new List<Segment>();
            List<Segment> allSegments = GetDropCeilsLayer().GetLayerSegmentList();
            List<Curver> curvers = GetDropCeilsLayer().GetCurvers();
            for (int i = 0; i < curvers.Count; i++)
            {
                List<Segment> segs = GetSegmentFromCurver(curvers[i], allSegments);
                ListSegmentCurver.AddRange(segs);
            }
            return ListSegmentCurver;
        }
        /// <summary>
        /// split intersect dropceils in ValidLayer
        /// </summary>
        protected void SplitDropCeils()
        {
            if (mDropCeils.Count < 2)
            {
                return;
            }
            OperationLayer validLayer = GetDropCeilsLayer();
            for (int i = mDropCeils.Count - 1, cnt = 0; cnt < i; ++cnt)
            {
                DropCeiling ceil = mDropCeils[cnt];
                for (int j = cnt + 1; j < mDropCeils.Count; ++j)
                {
                    DropCeiling nextCeil = mDropCeils[j];
                    if (validLayer.TestRingContain(nextCeil.GetRing(), ceil.GetRing()))
                    {
                        ceil.Cut(nextCeil.GetPolygonCopy());
                    }
                    else if (validLayer.TestRingContain(ceil.GetRing(), nextCeil.GetRing()))
                    {
                        nextCeil.Cut(ceil.GetPolygonCopy());
                    }
                    else if (validLayer.TestRingOverlap(ceil.GetRing(), nextCeil.GetRing()))
                    {
                        // ceil is copied before it is cut, so nextCeil is cut by ceil's original
                        // shape rather than its already reduced one.
                        Polygon polyCpy = ceil.GetPolygonCopy();
                        ceil.Cut(nextCeil.GetPolygonCopy());
                        nextCeil.Cut(polyCpy);
                    }
                }
            }
        }

        /// <summary>
        /// Get walls of this room generate tile
        /// </summary>
        /// <returns></returns>
        public List<Wall> GetWalls()
        {
            List<Wall> walls = new List<Wall>();
            List<Wall> allWalls = this.GetOwner<Floor>().GetWalls();
            for (int i = 0; i < allWalls.Count; ++i)
            {
                Wall wall = allWalls[i];
                if (wall.FaceToRoom(this))
                {
                    walls.Add(wall);
                }
            }
            return walls;
        }

        /// <summary>
        /// House-wide search, groups included. GetRoomFurnitures below only looks at this floor's
        /// furniture list.
        /// </summary>
        public List<Spawn3D> GetRoomFurnituresIncludeGroup()
        {
            var allFurnitures = House.Instance().GetAllFurnituresIncludeGroup();
            List<Spawn3D> furnitures = new List<Spawn3D>();
            foreach (var item in allFurnitures)
            {
                if (this == item.GetOwner<Room>())
                {
                    furnitures.Add(item);
                }
            }
            return furnitures;
        }

        public List<Furniture> GetRoomFurnitures()
        {
            List<Furniture> allFurnitures = this.GetOwner<Floor>().GetFurnitures();
            List<Furniture> furnitures = new List<Furniture>();
            foreach (var item in allFurnitures)
            {
                if (this == item.GetOwner<Room>())
                {
                    furnitures.Add(item);
                }
            }
            return furnitures;
        }

        public List<ObjectGroup> GetRoomObjGroups()
        {
            List<ObjectGroup> allGroups = this.GetOwner<Floor>().GetObjectGroups();
            List<ObjectGroup> groups = new List<ObjectGroup>();
            foreach (var item in allGroups)
            {
                Floor didove;
                // The owning floor returned through the out argument is not used; only the owning
                // room is compared.
                var room = House.Instance().GetObjectOwner(item, out didove);
                if (this == room)
                {
                    groups.Add(item);
                }
            }
            return groups;
        }

        /// <summary>
        /// Floor tile zones come first, from GetAllArea, then wall face tile zones from non-deleted
        /// groups. Null areas and null zones are skipped.
        /// </summary>
        public List<TileZone> GetRoomTileZones()
        {
            List<TileZone> tileZones = new List<TileZone>();
            List<Area> allArea = GetAllArea();
            List<WallFaceAreaGroup> wallFaceAreaGroups = GetWallFaceAreaGroupList();
            for (int i = 0; i < allArea.Count; i++)
            {
                if (allArea[i].TileZone != null)
                {
                    tileZones.Add(allArea[i].TileZone);
                }
            }
            //增加墙面地砖
            for (int i = 0; i < wallFaceAreaGroups.Count; i++)
            {
                List<WallFaceArea> wallFaceAreas = wallFaceAreaGroups[i].GetAllWallFaceArea();
                for (int j = 0; j < wallFaceAreas.Count; j++)
                {
                    var wallFaceArea = wallFaceAreas[j];
                    if (wallFaceArea != null)
                    {
                        if (wallFaceArea.TileZone != null)
                        {
                            tileZones.Add(wallFaceArea.TileZone);
                        }
                    }

                }
            }
            return tileZones;
        }

        public List<WallFaceArea> GetAllWallFaceAreas()
        {
            List<WallFaceArea> areas = new List<WallFaceArea>();
            List<WallFaceAreaGroup> groups = GetWallFaceAreaGroupList();
            for (int i = 0; i < groups.Count; ++i)
            {
                areas.AddRange(groups[i].GetAllWallFaceArea());
            }
            return areas;
        }

        public bool HasTiles()
        {
            return mMainTile != null || mSubTiles.Count > 0;
        }

        public List<TileArea> GetSubTiles()
        {
            // Copy of the list, so callers can add or delete tiles while iterating it.
            List<TileArea> areas = new List<TileArea>();
            areas.AddRange(mSubTiles);
            return areas;
        }

        public void AddSubTile(TileArea tileArea)
        {
            PritaDex.Utility.StaticFuncs.ListAddUnique(ref mSubTiles, tileArea);
        }

        public TileArea MainTile
        {
            get { return mMainTile; }
            set { mMainTile = value; }
        }

        /// <summary>
        /// Main tile areas first, then each sub-tile's areas in list order.
        /// </summary>
        public List<Area> GetAllArea()
        {
            List<Area> areas = new List<Area>();
            if (mMainTile != null)
            {
                areas.AddRange(mMainTile.GetAllAreas());
            }
            if (mSubTiles.Count > 0)
            {
                for (int i = 0; i < mSubTiles.Count; ++i)
                {
                    areas.AddRange(mSubTiles[i].GetAllAreas());
                }
            }

            return areas;
        }
        /// <summary>
        /// Only tiles whose wave lines exist add their wave line areas.
        /// </summary>
        public List<Area> GetWaveLineArea()
        {
            List<Area> areas = new List<Area>();
            if (mMainTile != null && mMainTile.WaveLines.Exist)
            {
                areas.AddRange(mMainTile.WaveLines.GetAreas());
            }

            if (mSubTiles.Count > 0)
            {
                for (int i = 0; i < mSubTiles.Count; ++i)
                {
                    if (mSubTiles[i].WaveLines.Exist)
                    {
                        areas.AddRange(mSubTiles[i].WaveLines.GetAreas());
                    }
                }
            }


            return areas;
        }


        public List<Area> GetSubAreas()
        {
            List<Area> areas = new List<Area>();
            if (mSubTiles.Count > 0)
            {
                for (int i = 0; i < mSubTiles.Count; ++i)
                {
                    areas.AddRange(mSubTiles[i].GetAllAreas());
                }
            }
            return areas;
        }

        /// <summary>
        /// Main tile first, then sub-tiles, in a new list that is safe to iterate while tiles are
        /// deleted.
        /// </summary>
        public List<TileArea> GetAllTile()
        {
            List<TileArea> allTiles = new List<TileArea>();
            if (mMainTile != null)
            {
                allTiles.Add(mMainTile);
            }
            if (mSubTiles.Count > 0)
            {
                allTiles.AddRange(mSubTiles);
            }
            return allTiles;
        }

        public void SortSubTilesByAcreage()
        {
            // Descending order because y is compared to x: acreages 2, 5, 3 become 5, 3, 2.
            mSubTiles.Sort((TileArea x, TileArea y) =>
              {
                  return y.GetAcreage().CompareTo(x.GetAcreage());
              });
        }

        /// <summary>
        /// Clean all tiles in room
        /// </summary>
        public void ClearAllTiles()
        {
            // The count is taken once; each sub-tile is deleted before the list is emptied and the
            // main tile is deleted and released.
            for (int cnt = mSubTiles.Count, i = 0; i < cnt; ++i)
            {
                mSubTiles[i].DeleteMe();
            }
            mSubTiles.Clear();
            if (mMainTile != null)
            {
                mMainTile.DeleteMe();
                mMainTile = null;
            }
        }

        /// <summary>
        /// A sub-tile leaves the list; the main tile clears MainTile. A tile owned by neither is
        /// still deleted.
        /// </summary>
        public void DeleteTile(TileArea tileArea)
        {
            if (mSubTiles.Contains(tileArea))
            {
                mSubTiles.Remove(tileArea);
                tileArea.DeleteMe();
            }
            else if (MainTile == tileArea)
            {
                tileArea.DeleteMe();
                MainTile = null;
            }
            else
            {
                tileArea.DeleteMe();
            }
        }

        public bool IsMainTile(Area area)
        {
            // AreaOperation maps the area back to its tile, and only that tile being MainTile
            // gives true.
            if (area != null)
            {
                var tileArea = TSingleton<AreaOperation>.Instance().GetTile(area);
                if (tileArea != null)
                {
                    return tileArea == MainTile;
                }
            }
            return false;
        }
        /// <summary>
        /// Recreates the main tile, then each sub-tile, against the current room outline, and
        /// finally lets AreaOperation clip this room's areas.
        /// </summary>
        public void UpdateAllTile()
        {
            if (MainTile != null)
            {
                RecreateTile(MainTile);
            }
            for (int i = 0; i < mSubTiles.Count; i++)
            {
                RecreateTile(mSubTiles[i]);
            }
            TSingleton<AreaOperation>.Instance().ClipRoomAreas(this);
        }

        /// <summary>
        /// Recreate tile against new generate wave lines
        /// </summary>
        /// <param name="oldTile"></param>
        /// <returns></returns>
        public TileArea RecreateTile(TileArea oldTile)
        {
            if (oldTile != null)
            {
                TileArea newTile = null;
                if (oldTile == MainTile)
                {
                    newTile = CreateRoomTile();
                }
                else
                {
                    newTile = RecreateSubTile(oldTile);
                }
                if (newTile == null)
                {
                    DeleteTile(oldTile);
                    return null;
                }
                string assetId;
                //生成波打线
                if (oldTile.WaveLines.Exist)
                {
                    var oldWaveLine = oldTile.WaveLines;
                    List<string> waveMatList = oldWaveLine.GetMatIdList();
                    PaveStyle waveStyle = oldWaveLine.PaveStyle;
                    newTile.WaveLines.TileData = oldWaveLine.TileData.Copy();
                    TSingleton<AreaOperation>.Instance().CreateWaveLines(newTile, waveStyle, newTile.WaveLines.YScale, waveMatList, oldWaveLine.TileData.InitWidth, oldWaveLine.TileData.InitLength);
                }
                //背景地砖
                assetId = oldTile.InnerArea.AreaMaterial.AssetID;
                if (!string.IsNullOrEmpty(assetId))
                {
                    newTile.InnerArea.ChangeMaterial(new EmMaterial(assetId), null);
                }
                if (oldTile.InnerArea.TileZone != null)
                {
                    TSingleton<AreaOperation>.Instance().CopyTileZone(newTile.InnerArea, oldTile.InnerArea, true);
                }
                TSingleton<AreaOperation>.Instance().CopyAreaProperty(newTile.InnerArea, oldTile.InnerArea);
                newTile.PaveStyle = oldTile.PaveStyle;
                //删除旧瓷砖
                DeleteTile(oldTile);
                return newTile;
            }
            return null;
        }
        /// <summary>
        /// 生成房间瓷砖
        /// 根据房间墙的边和房间厚度生成
        /// </summary>
        /// <returns></returns>
        public TileArea CreateRoomTile()
        {
            // 生成一块完整的只包含外围的区域
            TileArea newTile = null;
            var areas = TSingleton<AreaOperation>.Instance().CreateAreas(FloorPolygon);
            if (areas.Count > 0)
            {
                areas[0].Thinkness = 0.004f;
                newTile = TileArea.Create(this, areas[0], true);
                if (newTile != null)
                {
                    newTile.InnerArea.ChangeMaterial(FloorMaterial, null);
                }
            }
            return newTile;
        }
        /// <summary>
        /// The tile's first outer contour is cut against the room by AreaOperation, and only the
        /// first resulting area becomes the new non-main tile. The result is null when nothing
        /// remains.
        /// </summary>
        private TileArea RecreateSubTile(TileArea tile)
        {
            TileArea newTile = null;
            List<Vector2> pts = tile.OuterPoly.GetContourNotHole(0).ToList();
            List<Area> areas = TSingleton<AreaOperation>.Instance().CreateAreaByCutRoomPoly(this, pts);
            if (areas.Count > 0)
            {
                newTile = TileArea.Create(this, areas[0], false);
            }
            return newTile;
        }
        /// <summary>
        /// Clears all tiles first, including deleting them. Each loaded tile gets its owner before
        /// SerializeIn, and the sub-tile list is replaced with a new one when SubTile elements
        /// exist.
        /// </summary>
        protected void SerializeInRoomTile(XmlDocument doc, XmlNode parent)
        {
            ClearAllTiles();
            var tileNode = parent.SelectSingleNode("RoomTile");
            if (tileNode != null)
            {
                var mainTileNode = tileNode.SelectSingleNode("MainTile");
                if (mainTileNode != null)
                {
                    TileArea ta = new TileArea();
                    ta.SetOwner(this);
                    ta.SerializeIn(doc, mainTileNode);
                    MainTile = ta;
                }

                var subNodes = tileNode.SelectSingleNode("SubTiles");
                if (subNodes != null)
                {
                    var list = subNodes.SelectNodes("SubTile");
                    if (list != null && list.Count > 0)
                    {
                        mSubTiles = new List<TileArea>();
                        foreach (XmlNode child in list)
                        {
                            TileArea ta = new TileArea();
                            ta.SetOwner(this);
                            ta.SerializeIn(doc, child);
                            mSubTiles.Add(ta);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A MainTile element is written whenever MainTile is set, but it stays empty if that tile
        /// is deleted. Deleted sub-tiles get no element at all.
        /// </summary>
        protected void SerializeOutRoomTile(XmlDocument doc, XmlNode parent)
        {
            var node = doc.CreateNode(XmlNodeType.Element, "RoomTile", null);
            parent.AppendChild(node);
            if (MainTile != null)
            {
                var mainNode = XmlWrapper.CreateSubNode(doc, node, "MainTile");
                if (!MainTile.IsDeleted())
                {
                    MainTile.SerializeOut(doc, mainNode);
                }
            }
            if (mSubTiles.Count > 0)
            {
                var subsNode = XmlWrapper.CreateSubNode(doc, node, "SubTiles");
                for (int i = 0; i < mSubTiles.Count; ++i)
                {
                    if (!mSubTiles[i].IsDeleted())
                    {
                        var subNode = XmlWrapper.CreateSubNode(doc, subsNode, "SubTile");
                        mSubTiles[i].SerializeOut(doc, subNode);
                    }
                }
            }
        }
        /// <summary>
        /// Only the creation flag is stored, as "1" or "0"; the line geometry is rebuilt from the
        /// room later.
        /// </summary>
        protected void SerializeOutCeilingLine(XmlDocument doc, XmlNode parent)
        {
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "CeilingLine", null);
            parent.AppendChild(node);
            int isCreate = mCreateCeilingLine ? 1 : 0;
            XmlWrapper.CreateNode(doc, node, "IsCreate", isCreate.ToString());
        }
        protected void SerializeInCeilingLine(XmlDocument doc, XmlNode parent)
        {
            var node = parent.SelectSingleNode("CeilingLine");
            if (node != null)
            {
                var flagNode = node.SelectSingleNode("IsCreate");
                // Only "1" changes state. It sets the flag and marks CeilingLineOperation dirty so
                // the line is rebuilt. Anything else leaves the current flag as it is.
                if (flagNode != null && flagNode.InnerText == "1")
                {
                    mCreateCeilingLine = true;
                    TSingleton<CeilingLineOperation>.Instance().MarkDirty();
                }
            }
        }
        /// <summary>
        /// Wraps the tile data in a standalone Root element, in the layout
        /// SerializeInRoomTileFromDoc reads.
        /// </summary>
        public void SerializeOutRoomTileToDoc(XmlDocument doc)
        {
            var root = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(root);
            SerializeOutRoomTile(doc, root);
        }

        public void SerializeInRoomTileFromDoc(XmlDocument doc)
        {
            var root = doc.SelectSingleNode("Root");
            SerializeInRoomTile(doc, root);

        }


        /// <summary>
        /// Each WallFaceAreaGroup element becomes a new group owned by this room. Existing groups
        /// are not cleared first.
        /// </summary>
        protected void SerializeInWallFaceAreaGroup(XmlDocument doc, XmlNode parent)
        {
            var WallFace = parent.SelectSingleNode("WallFace");
            if (WallFace != null)
            {
                var child_list = WallFace.SelectNodes("WallFaceAreaGroup");
                for (int i = 0; i < child_list.Count; i++)
                {
                    WallFaceAreaGroup newGro = new WallFaceAreaGroup(this);
                    newGro.SerializeIn(doc, child_list[i]);
                    AddWallFaceAreaGroup(newGro);
                }
            }
        }

        /// <summary>
        /// The WallFace element is written even with no groups. Deleted groups are skipped.
        /// </summary>
        protected void SerializeOutWallFaceAreaGroup(XmlDocument doc, XmlNode parent)
        {
            var WallFace = doc.CreateNode(XmlNodeType.Element, "WallFace", null);
            parent.AppendChild(WallFace);

            for (int i = 0; i < mWallFaceAreaGroup.Count; ++i)
            {
                WallFaceAreaGroup group = mWallFaceAreaGroup[i];
                if (!group.IsDeleted())
                {
                    group.SerializeOut(doc, WallFace);
                }
            }
        }


        /// <summary>
        /// Filters out groups already marked deleted. Such groups stay in mWallFaceAreaGroup until
        /// RemoveWallFaceAreaGroup or DeleteAllWallFaceAreaGroup takes them out.
        /// </summary>
        public List<WallFaceAreaGroup> GetWallFaceAreaGroupList()
        {
            List<WallFaceAreaGroup> areaGroup = new List<WallFaceAreaGroup>();
            for (int i = 0; i < mWallFaceAreaGroup.Count; i++)
            {
                WallFaceAreaGroup informationArea = mWallFaceAreaGroup[i];
                if (!informationArea.IsDeleted())
                {
                    areaGroup.Add(informationArea);
                }
            }
            return areaGroup;
        }

        /// <summary>
        /// Returns the first live group whose base segment matches seg2d within 0.001, or null.
        /// </summary>
        public WallFaceAreaGroup GetWallFaceAreaGroupBySegment2D(Segment2D seg2d)
        {
            List<WallFaceAreaGroup> areaGroup = GetWallFaceAreaGroupList();
            for (int i = 0; i < areaGroup.Count; i++)
            {
                WallFaceAreaGroup group = areaGroup[i];
                if (seg2d.EqualsWithTolerance(group.BaseSeg, 0.001f))
                {
                    return group;
                }
            }
            return null;
        }

        public List<WallFaceAreaGroup> GetAllWallFaceAreaGroup()
        {
            return new List<WallFaceAreaGroup>(mWallFaceAreaGroup);
        }

        public void AddWallFaceAreaGroup(WallFaceAreaGroup areaGroup)
        {
            PritaDex.Utility.StaticFuncs.ListAddUnique(ref mWallFaceAreaGroup, areaGroup);
        }

        public void DeleteAllWallFaceAreaGroup()
        {
            for (int i = 0; i < mWallFaceAreaGroup.Count; ++i)
            {
                mWallFaceAreaGroup[i].DeleteMe();
            }
            mWallFaceAreaGroup.Clear();
        }

        /// <summary>
        /// Keeps a group only if its base segment matches, within 0.001, some edge of some floor
        /// contour after merging collinear points. Other groups are deleted but stay in the list,
        /// where GetWallFaceAreaGroupList already skips them.
        /// </summary>
        public void RemoveInvalidWallFaceAreaGroup()
        {
            var innerContourPoints = GetInnerContourPoints();
            List<WallFaceAreaGroup> areaGroup = GetWallFaceAreaGroupList();
            for (int i = 0; i < areaGroup.Count; i++)
            {
                WallFaceAreaGroup group = areaGroup[i];
                bool isKeep = false;
                for (int j = 0; j < innerContourPoints.Count; j++)
                {
                    List<Vector2> contoursPoints = innerContourPoints[j];
                    if (contoursPoints.Count > 0)
                    {
                        contoursPoints = CGMath.MergeCollinearPoints(contoursPoints, 0.001f);
                        // Repeating the first point makes the k loop also test the closing edge.
                        contoursPoints.Add(contoursPoints[0]);
                        for (int k = 0; k < contoursPoints.Count - 1; k++)
                        {
                            Vector2 vec2d = contoursPoints[k];
                            Vector2 vec2d1 = contoursPoints[k + 1];
                            Segment2D contour = new Segment2D(vec2d, vec2d1);
                            if (contour.EqualsWithTolerance(group.BaseSeg, 0.001f))
                            {
                                isKeep = true;
                                break;
                            }
                        }
                        if (isKeep)
                        {
                            break;
                        }
                    }
                }
                if (!isKeep)
                {
                    group.DeleteMe();
                }
            }
        }

        public void RemoveWallFaceAreaGroup(WallFaceAreaGroup areaGroup)
        {
            mWallFaceAreaGroup.Remove(areaGroup);
        }

        /// <summary>
        /// Destroys each skirting line through SpawnManager, then forgets them all.
        /// </summary>
        public void DestroySkirtintLines()
        {
            for (int i = 0; i < mSkirtingLines.Count; ++i)
            {
                TSingleton<SpawnManager>.Instance().Destroy(mSkirtingLines[i]);
            }
            mSkirtingLines.Clear();
        }

        public List<SkirtingLine> GetSkirtingLines()
        {
            return mSkirtingLines;
        }

        public void AddSkirtingLine(SkirtingLine skirtingLine)
        {
            PritaDex.Utility.StaticFuncs.ListAddUnique(ref mSkirtingLines, skirtingLine);
        }

        public bool HasSkirtingLines()
        {
            return mSkirtingLines.Count > 0;
        }
        public CeilingLine GetCeilingLine()
        {
            return mCeilingLine;
        }

        public void SetCeilingLineDatas(List<CeilingLineData> clDatas)
        {
            mCeilingLineDatas.AddRange(clDatas);
        }

        public List<CeilingLineData> GetCeilingLineDatas()
        {
            return mCeilingLineDatas;
        }

        public bool IsExistCeilingLine()
        {
            if (mCeilingLine != null)
            {
                return true;
            }
            return false;
        }

        public bool IsCreateCeilingLine()
        {
            return mCreateCeilingLine;
        }

        /// <summary>
        /// The data list is always cleared. The flag is reset only together with an existing line.
        /// </summary>
        public void DeleteCeilingLine()
        {
            mCeilingLineDatas.Clear();
            if (mCeilingLine != null)
            {
                mCeilingLine.Destroy();
                mCreateCeilingLine = false;
                mCeilingLine = null;
            }
        }
        /// <summary>
        /// CeilingLineOperation builds the room's ceiling line data first, and a line is spawned
        /// only if that succeeds. On failure, a message is logged to the UI and nothing else
        /// changes.
        /// </summary>
        public void CreateCeilingLine()
        {
            bool result = TSingleton<CeilingLineOperation>.Instance().CreateCeilingLineDatasByRoom(this);
            if (result)
            {
                mCreateCeilingLine = true;
                mCeilingLine = CeilingLine.SpawnCeilingLine(this);
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("创建顶线失败", MessageColor.Black);
            }
        }

        /// <summary>
        /// 获取非洞地面的轮廓
        /// </summary>
        /// <returns></returns>
        public List<List<Vector2>> GetInnerContourPoints()
        {
            List<List<Vector2>> contourPoints = new List<List<Vector2>>();
            for (int i = 0; i < FloorPolygon.NofContours; i++)
            {
                List<Vector2> points = new List<Vector2>(FloorPolygon.Contour[i].ToPoints());
                if (CGMath.IsPolygonInClockOrder(points) == FloorPolygon.ContourIsHole[i])
                {
                    points.Reverse();
                }
                contourPoints.Add(points);
            }

            return contourPoints;
        }


        /// <summary>
        /// Collects the Unity objects of floor tile zones, then of wall face tile zones. Areas
        /// without a zone are skipped.
        /// </summary>
        public List<GameObject> GetExportableVisibelMeshesTile()
        {
            List<GameObject> retObjs = new List<GameObject>();
            List<Area> allArea = GetAllArea();
            for (int i = 0; i < allArea.Count; i++)
            {
                if (allArea[i].TileZone != null)
                {
                    retObjs.Add(allArea[i].TileZone.U3DObject);
                }
            }
            //增加墙面地砖
            List<WallFaceAreaGroup> groups = GetWallFaceAreaGroupList();
            for (int i = 0; i < groups.Count; i++)
            {
                List<WallFaceArea> wallFaceAreas = groups[i].GetAllWallFaceArea();
                for (int j = 0; j < wallFaceAreas.Count; j++)
                {
                    var wallFaceArea = wallFaceAreas[j];
                    if (wallFaceArea != null)
                    {
                        if (wallFaceArea.TileZone != null)
                        {
                            retObjs.Add(wallFaceArea.TileZone.U3DObject);
                        }
                    }

                }
            }
            return retObjs;
        }

        public string GetAreaName()
        {
            return RoomName;
        }

        /// <summary>
        /// Two decimals: 19.5 becomes "19.50".
        /// </summary>
        public string GetAreaAcreage()
        {
            return FloorAcreage.ToString("f2");
        }

        /// <summary>
        /// mPosition from CalculateRoomPosition, so it is zero until OnCaculatedPoly has run.
        /// </summary>
        public Vector2 GetMeterPos()
        {
            return mPosition;
        }

        public bool IsAreaDeleted()
        {
            return IsDeleted();
        }

        public string RoomName
        {
            get { return mRoomName; }
            // Every assignment sends RoomNameChanged, even when the value is unchanged. Writing
            // mRoomName directly, as the loaders do, sends none.
            set
            {
                mRoomName = value;
                this.Notify(new RoomNameChanged());
            }
        }
    }
}
