/*
 * Builds and maintains a floor-like area: a polygon from BaseArea plus texture placement (base
 * point, offsets, scale, rotation), thickness, a surface material and an optional tile zone.
 * BoundBox reduces the first contour to nine anchor points, and InitBox stores them, resets the
 * texture base to their center and refreshes the acreage and label position. CreateBrushData turns
 * the contours into CSG brushes that carry the texture settings, while RefreshTileZone and
 * RebuildTileZoneObj regenerate tile geometry through TileMgr after the shape or the tile
 * materials change. SerializeOut and SerializeIn write and read the same XML Shape and Polygon
 * nodes, and SerializeIn also accepts an older vertex-only layout.
 */
using System;
using UnityEngine;
using MinoLix.Core;
using MinoLix.GPCWrapper;
using MinoLix.OM;
using MinoLix.DatabaseTableObj;
using MinoLix.DataMgr;
using MinoLix.DescribeMgr;
using System.Xml;
using MinoLix.Game.AreaOpe;
using System.Collections.Generic;
using System.Linq;
using MinoLix.TileSpace;
using alteNex;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// function: calculate origin points' bound box.
    /// </summary>
    public struct BoundBox
    {
        /// <summary>
        /// Tolerance for the min/max scan: a coordinate replaces the current extreme only when it
        /// exceeds it by more than this, so near-equal values keep the first one seen.
        /// </summary>
        const float EPSINON = 1e-05f;

        /// <summary>
        /// The second component of each point is used as the plan-view Z, so "Up" means the
        /// smallest y and "Down" the largest y.
        /// </summary>
        public Vector2 UpLeft;
        public Vector2 UpRight;
        public Vector2 DownLeft;
        public Vector2 DownRight;
        public Vector2 Up;
        public Vector2 Down;
        public Vector2 Left;
        public Vector2 Right;
        public Vector2 Center;

        public BoundBox(Vector2[] vertices)
        {
            // An empty vertex array yields a degenerate box with every anchor at the origin.
            if (vertices.Length == 0)
            {
                UpLeft = Vector2.zero;
                UpRight = Vector2.zero;
                DownLeft = Vector2.zero;
                DownRight = Vector2.zero;
                Up = Vector2.zero;
                Down = Vector2.zero;
                Left = Vector2.zero;
                Right = Vector2.zero;
                Center = Vector2.zero;

                return;
            }

            // The first vertex seeds all four extremes, so a single-vertex array gives a box with
            // every anchor on that vertex.
            Vector2 vertex = vertices[0];
            float maxX = vertex.x;
            float minX = vertex.x;
            float maxZ = vertex.y;
            float minZ = vertex.y;
            foreach (Vector2 v in vertices)
            {
                if (v.x - maxX > EPSINON)
                {
                    maxX = v.x;
                }
                if (minX - v.x > EPSINON)
                {
                    minX = v.x;
                }
                if (v.y - maxZ > EPSINON)
                {
                    maxZ = v.y;
                }
                if (minZ - v.y > EPSINON)
                {
                    minZ = v.y;
                }
            }

            // Worked example: vertices (0,0), (4,0), (4,2), (0,2) give minX 0, maxX 4, minZ 0,
            // maxZ 2, so UpLeft (0,0), UpRight (4,0), DownLeft (0,2), DownRight (4,2).
            UpLeft = new Vector2(minX, minZ);
            UpRight = new Vector2(maxX, minZ);
            DownLeft = new Vector2(minX, maxZ);
            DownRight = new Vector2(maxX, maxZ);
            // Edge midpoints and center use the halfway values; with the example above Up is
            // (2,0), Left is (0,1) and Center is (2,1).
            Up = new Vector2((minX + maxX) / 2, minZ);
            Down = new Vector2((minX + maxX) / 2, maxZ);
            Left = new Vector2(minX, (minZ + maxZ) / 2);
            Right = new Vector2(maxX, (minZ + maxZ) / 2);
            Center = new Vector2((minX + maxX) / 2, (minZ + maxZ) / 2);
        }
    }

    /// <summary>
    /// Area , Indoor's floor ,Ceil etc data.
    /// </summary>
    public class Area : BaseArea, MinoLix.DescribeMgr.IAreaDescribable
    {

        ///   //BoundBox of Thre area's origin points(3d simplify to 2d).
        public BoundBox Box
        {
            get;
            set;
        }

        /// <summary>
        /// Raw texture base point; UvBase returns it with UOffset and VOffset added, while
        /// Alignment and serialization use the raw value.
        /// </summary>
        private Vector2 m_uvBase = Vector2.zero;		///<  texture's base position.
        private Vector3 m_V = Vector3.forward;			///<  texture's vertical axle vector.
        private Vector2 m_vec2Pos = Vector2.zero;       ///< position of meter, label.
        /// <summary>
        /// Added to the base point on every UvBase read, so changing an offset moves the texture
        /// without touching m_uvBase.
        /// </summary>
        private float m_UOffset = 0.0f;
        private float m_VOffset = 0.0f;
        private float m_angle = 0.0f;
        ///<  texture's uv position offset
        public float UOffset
        {
            get { return m_UOffset; }
            set { m_UOffset = value; }
        }
        public float VOffset
        {
            get { return m_VOffset; }
            set { m_VOffset = value; }
        }

        private float m_fThinkness = 0.005f;///< <  thinkness of the area's mesh
        private float m_UScale = 1.0f;					///< <  texture's u scale degree
        private float m_VScale = 1.0f;					///< <  texture's v scale degree
        private bool m_bIsCorner = false;				///< <  true means the area is subordinate to one room's corner
        ///<  euler angle of texture rotate when AutoRotateEnable's false.
        public float Angle
        {
            get { return m_angle; }
            set
            {
                // Values above 360 are wrapped, e.g. 450 becomes 90 and 720 becomes 0; values at
                // or below 360, including negatives, are kept as given.
                this.m_angle = value;
                if (m_angle > 360)
                {
                    m_angle %= 360;
                }
                // Each angle change rebuilds the texture rotation about the world up axis,
                // replacing any quaternion assigned directly to UvRotateQua before.
                UvRotateQua = Quaternion.AngleAxis(Angle, Vector3.up);
            }
        }
        ///<  quaternion of texture rotate .
        public Quaternion UvRotateQua
        {
            get { return m_uvRotateQua; }
            set { m_uvRotateQua = value; }
        }
        private Quaternion m_uvRotateQua = Quaternion.identity;
        ///< <  texture's uv position

        public Vector2 UvBase
        {
            // Example: a raw base of (1,2) with UOffset 0.5 and VOffset -1 reads back as (1.5,1).
            get { return new Vector2(m_uvBase.x + UOffset, m_uvBase.y + VOffset); }
            set { m_uvBase = value; }
        }
        ///<  texture's u scale degree
        public float UScale
        {
            get { return m_UScale; }
            set { m_UScale = value; }
        }
        ///<  texture's v scale degree
        public float VScale
        {
            get { return m_VScale; }
            set { m_VScale = value; }
        }
        ///<  texture's vertical axle vector.
        public Vector3 V
        {
            get { return m_V; }
            set { m_V = value; }
        }

        /// <summary>
        /// Order in which Alignment tests the box anchors; the first anchor that matches wins, so
        /// when several anchors coincide (e.g. a degenerate box) the earlier entry is reported.
        /// </summary>
        private static readonly AreaAlignment[] s_alignmentOrder =
        {
            AreaAlignment.UpLeft,
            AreaAlignment.Up,
            AreaAlignment.UpRight,
            AreaAlignment.Left,
            AreaAlignment.Center,
            AreaAlignment.Right,
            AreaAlignment.DownLeft,
            AreaAlignment.Down,
            AreaAlignment.DownRight
        };

        /// <summary>
        /// Maps an alignment value to the matching anchor of the current Box; values outside the
        /// nine listed return false with a zero point.
        /// </summary>
        private bool TryGetAlignmentPoint(AreaAlignment alignment, out Vector2 point)
        {
            BoundBox box = Box;
            switch (alignment)
            {
                case AreaAlignment.UpLeft: point = box.UpLeft; return true;
                case AreaAlignment.Up: point = box.Up; return true;
                case AreaAlignment.UpRight: point = box.UpRight; return true;
                case AreaAlignment.Left: point = box.Left; return true;
                case AreaAlignment.Center: point = box.Center; return true;
                case AreaAlignment.Right: point = box.Right; return true;
                case AreaAlignment.DownLeft: point = box.DownLeft; return true;
                case AreaAlignment.Down: point = box.Down; return true;
                case AreaAlignment.DownRight: point = box.DownRight; return true;
                default:
                    point = Vector2.zero;
                    return false;
            }
        }

        /// <summary>
        /// 贴图基准点在包围盒上的对齐方式
        /// </summary>
        public AreaAlignment Alignment
        {
            get
            {
                // Compares the raw base point, not the offset-adjusted UvBase, against each anchor
                // with a 0.001 tolerance per component.
                foreach (AreaAlignment alignment in s_alignmentOrder)
                {
                    Vector2 point;
                    if (TryGetAlignmentPoint(alignment, out point) && CGMath.IsZeroVector2(m_uvBase - point, 0.001f))
                    {
                        return alignment;
                    }
                }
                // When the base point sits on none of the anchors the alignment is reported as
                // Center, even though the base is elsewhere.
                return AreaAlignment.Center;
            }
            set
            {
                Vector2 point;
                // Moves the raw base point onto the chosen anchor; offsets are left unchanged, and
                // an unknown alignment leaves the base as it was.
                if (TryGetAlignmentPoint(value, out point))
                {
                    UvBase = point;
                }
            }
        }

        ///<  thinkness of the area's mesh
        public float Thinkness
        {
            get { return m_fThinkness; }
            set
            {
                // With a tile zone present the thickness is also written into the zone's side
                // height, which RefreshTileZone and UpdateHeight read back.
                if (TileZone != null)
                {
                    TileData.SideData.Height = value;
                }
                m_fThinkness = value;
            }
        }
        ///<  true means the area is subordinate to one room's corner(now is not used in program logic) .
        public bool IsCorner
        {
            get { return m_bIsCorner; }
            set { m_bIsCorner = value; }
        }

        /// <summary>
        /// 此Area使用的样式信息。
        /// </summary>
        /// <value>The style info.</value>
        public TileStyleInfo StyleInfo
        {
            get { return m_StyleInfo; }
            set { m_StyleInfo = value; }
        }

        private MinoLix.DatabaseTableObj.TileStyleInfo m_StyleInfo;
        private MinoLix.TileSpace.TileZone m_tileZone;

        /// <summary>
        /// 磁砖存储的对象（关联TileZone）
        /// </summary>
        /// <value>The tiles.</value>
        public MinoLix.TileSpace.TileZone TileZone
        {
            get { return m_tileZone; }
            set
            {
                m_tileZone = value;
            }
        }

        /// <summary>
        /// 磁砖的数据存储对象
        /// </summary>
        /// <value>数据对象</value>
        public MinoLix.TileSpace.TileData TileData
        {
            get
            {
                // Without a tile zone a new, unattached TileData is returned on each read, so
                // changes made to it are not kept.
                if (m_tileZone == null)
                {
                    return new TileData();
                }
                return m_tileZone.TileData;
            }
        }

        /// <summary>
        /// 装饰磁砖的对象
        /// </summary>
        /// <value>装饰对象</value>
        public MinoLix.TileSpace.LayoutData TileLayoutData
        {
            get
            {
                // The zone's layout data takes priority; the locally held layout is only used when
                // there is no zone or the zone has none.
                if (TileZone != null && TileZone.LayoutData != null)
                {
                    return TileZone.LayoutData;
                }

                // Lazily creates the local layout so callers never receive null.
                if (m_layOutData == null)
                {
                    m_layOutData = new MinoLix.TileSpace.LayoutData();
                }

                return m_layOutData;
            }
            set
            {
                // With a zone present the value goes to the zone only and the local field is left
                // unchanged.
                if (TileZone != null)
                {
                    TileZone.LayoutData = value;
                    return;
                }
                m_layOutData = value;
            }
        }


        private MinoLix.TileSpace.LayoutData m_layOutData;

        /// <summary>
        /// 目前用于请求数据时使用的数据包Guid
        /// </summary>
        /// <value>The tile data pack GUID.</value>
        public string TileDataPackGuid { get { return m_TileDataPackGuid; } set { this.m_TileDataPackGuid = value; } }
        /// <summary>
        /// Guid under which SerializeOut registers a tile data pack, or the one read back by
        /// SerializeIn; a new guid is generated on every save that has a tile zone.
        /// </summary>
        private string m_TileDataPackGuid = "";

        /// <summary>
        /// Counts completed tile material loads; ChangeTileMaterialPure rebuilds the tiles once
        /// this reaches the number of loaded material entries and then resets it.
        /// </summary>
        private int m_AutoChangeMatCnt = 0;
        /// <summary>
        /// Material in use before the last ChangeMaterial call, kept so ChangeMaterialPure can
        /// restore it if the new material arrives empty.
        /// </summary>
        private EmMaterial m_oldAreaMaterial;

        /// <summary>
        /// 初始化
        /// </summary>
        public Area()
        {
            // A new area starts with the default floor material, which is also the fallback for a
            // failed first change.
            m_material = DefaultProperty.FLOOR_MATERIAL;
            m_oldAreaMaterial = m_material;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="polygon">多边形顶点集合</param>
        public override void Init(List<Vector2> polygon)
        {
            // Unlike SetPolygon, Init also rebuilds an existing tile zone so the tiles follow the
            // new outline.
            base.Init(polygon);
            InitBox();
            RefreshTileZone();
        }
        /// <summary>
        /// 设置第一个面积
        /// </summary>
        /// <param name="polygon"></param>
        public void SetPolygon(List<Vector2> polygon)
        {
            // Replaces the outline and recomputes box, acreage and label position without touching
            // the tile zone.
            base.Init(polygon);
            InitBox();
        }

        private void InitBox()
        {
            // The box is built from contour 0 only, so holes and any later contours do not affect
            // the anchors.
            Box = new global::MinoLix.Game.HouseManager.BoundBox(m_InnerPoly.GetContour(0));
            // Resetting the base to the center discards any earlier alignment; SerializeIn calls
            // this before it restores the stored base point.
            this.m_uvBase = Box.Center;
            this.ResetAreaInfo();
        }
        public void ResetAreaInfo()
        {
            CaculateAcreage();
            // Falls back to contour 0 when every contour is a hole; otherwise the first solid
            // contour is used for the label position.
            int nContourIndex = 0;
            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                if (m_InnerPoly.ContourIsHole[i])
                {
                    continue;
                }
                nContourIndex = i;
                break;
            }
            // Collinear points are merged with a 0.001 tolerance before the center of gravity is
            // taken, so redundant points on a straight edge do not pull the label position.
            List<UnityEngine.Vector2> vec2List= CGMath.MergeCollinearPoints(m_InnerPoly.GetContour(nContourIndex).ToList(), 0.001f);
            this.m_vec2Pos = CGMath.GetCenterOfGravityPoint(vec2List);
        }
        public override void DeleteMe()
        {
            base.DeleteMe();

            // ClearTileZone keeps the tile thickness on the area before the zone is dropped.
            this.ClearTileZone();

            this.StyleInfo = null;
        }

        /// <summary>
        /// Gets the mat guids.
        /// </summary>
        /// <returns>The mat guids.</returns>
        public List<string> GetMatGuids()
        {
            List<string> guids = new List<string>();
            // With a tile zone the guids come from the zone's material data, otherwise the list
            // holds only the surface material's asset id.
            if (this.TileZone != null)
            {
                guids = this.TileData.MatData.GetGuids();
            }
            else
            {
                guids.Add(this.AreaMaterial.AssetID);
            }
            return guids;

        }

        EmMaterial m_material = null;

        /// <summary>
        /// 面积涂层材质
        /// </summary>
        public EmMaterial AreaMaterial
        {
            get { return m_material; }
            set { m_material = value; }
        }

        /// <summary>
        /// 实现IAreaDescribable接口，用于获得室内信息显示面积涂层数据。
        /// </summary>
        public String GetAreaName()
        {
            return "";
        }
        public String GetAreaAcreage()
        {
            // Formats the cached acreage from the last ResetAreaInfo with two decimals, e.g. 12.5
            // becomes "12.50".
            return this.m_fRealAcreage.ToString("f2");
        }
        public Vector2 GetMeterPos()
        {
            return m_vec2Pos;

        }

        public bool IsAreaDeleted()
        {
            return this.IsDeleted();
        }

        public List<BrushData> GetBrushDatas(Floor floor)
        {
            return CreateBrushData(floor);
        }

        protected List<BrushData> CreateBrushData(Floor floor)
        {
            List<BrushData> lstBrushData = new List<BrushData>();
            List<BrushData> lstBrushDataInner = new List<BrushData>();
            List<BrushData> lstBrushDataHole = new List<BrushData>();
            Polygon src = m_InnerPoly;
            // Walks the stored polygon itself, not a copy, so the orientation change below
            // persists in m_InnerPoly.
            for (int i = 0; i < src.NofContours; i++)
            {
                // Contours are forced counter-clockwise in place, so this permanently changes the stored
                // polygon, not just the brush input.
                if (!CGMath.IsPolygonInClockOrder(src.Contour[i].ToPoints().ToList()))
                {
                    src.Contour[i].arrVertex.Reverse();
                }

                BrushData brushData = null;
                List<Vector2> verList = src.Contour[i].ToPoints().ToList();
                if (!src.ContourIsHole[i])
                {
                    // Solid contours add material only when there is no tile zone; with tiles
                    // present they become subtract brushes, and hole contours always subtract.
                    CreateBrushes(floor, verList, TileZone == null, out brushData);
                    lstBrushDataInner.Add(brushData);
                }
                else
                {
                    CreateBrushes(floor, verList, false, out brushData);
                    lstBrushDataHole.Add(brushData);
                }
            }
            // All solid-contour brushes are returned before all hole brushes, regardless of
            // contour order.
            lstBrushData.AddRange(lstBrushDataInner);
            lstBrushData.AddRange(lstBrushDataHole);

            return lstBrushData;
        }

        protected void CreateBrushes(Floor floor, List<Vector2> convexPoly, bool bAdd, out BrushData areaBrush)
        {

            Vector3[] arrVer = new Vector3[convexPoly.Count];

            for (int j = 0; j < convexPoly.Count; j++)
            {
                // Each plan-view point is lifted to 3D at the floor's start height.
                arrVer[j] = CGMath.Vector2ToVector3(convexPoly[j], floor.GetStartHeight());
            }
            areaBrush = new BrushData();
            areaBrush.m_objOwner = this;
            areaBrush.m_eFlag = BrushFlag.Area;
            areaBrush.m_eCsgMode = bAdd ? alteNex.selroRex.BrushType.CSGADD : alteNex.selroRex.BrushType.CSGSUBTRACT;
            areaBrush.m_FacePoints = arrVer.ToList();
            areaBrush.m_fThickness = Thinkness;
            areaBrush.name = bAdd ? "area_add" : "area_sub";
            areaBrush.m_Material = this.AreaMaterial;

            // The texture rotation is applied to the vertical axis here, which is why m_uvQua
            // below stays identity.
            areaBrush.m_vV = this.UvRotateQua * this.m_V;

            // The texture base sits on the top face: floor start height plus thickness, using the
            // offset-adjusted UvBase.
            areaBrush.m_vBase = CGMath.Vector2ToVector3(this.UvBase, floor.GetStartHeight() + Thinkness);	///< z + thinkness
            areaBrush.m_uvQua = Quaternion.identity;
            areaBrush.m_bUseUV = true;
            // Scale is taken from the fields directly; UScale and VScale return the same values.
            areaBrush.m_uvScale = new Vector2(m_UScale, m_VScale);
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // The Polygon node is written first, beside the Shape node under the same parent,
            // which is where SerializeIn looks for it.
            SerializeOutPolygon(doc, parent);
            XmlNode shapeNode = doc.CreateNode(XmlNodeType.Element, "Shape", null);
            parent.AppendChild(shapeNode);

            //text
            XmlWrapper.CreateNode(doc, shapeNode, "Thickness", Thinkness.ToString());
            XmlWrapper.CreateNode(doc, shapeNode, "UOffset", UOffset.ToString());
            XmlWrapper.CreateNode(doc, shapeNode, "VOffset", VOffset.ToString());
            XmlWrapper.CreateNode(doc, shapeNode, "UScale", UScale.ToString());
            XmlWrapper.CreateNode(doc, shapeNode, "VScale", VScale.ToString());
            // Both Angle and the quaternion are written; on load the quaternion is applied after
            // the angle and overrides the rotation the angle produces.
            XmlWrapper.CreateNode(doc, shapeNode, "Angle", Angle.ToString());
            XmlWrapper.CreateRotationNode(doc, shapeNode, "UvRotateQua", UvRotateQua);

            XmlWrapper.CreateNode(doc, shapeNode, "IsCorner", m_bIsCorner.ToString());

            //vector,quaternion
            XmlWrapper.CreateVector2Node(doc, shapeNode, "UvBase", m_uvBase);
            // The raw base point is stored; the offsets are saved separately above, so UvBase is
            // not double-counted on load.
            XmlWrapper.CreateVector3Node(doc, shapeNode, "V", m_V);

            //materials
            XmlNode nodeMats = doc.CreateNode(XmlNodeType.Element, "Materials", null);
            shapeNode.AppendChild(nodeMats);
            XmlNode nodeTopface = doc.CreateNode(XmlNodeType.Element, "TopFace", null);
            nodeMats.AppendChild(nodeTopface);
            XmlNode nodeMat = doc.CreateNode(XmlNodeType.Element, "Material", null);
            nodeTopface.AppendChild(nodeMat);
            AreaMaterial.SerializeOut(doc, nodeMat);
            
            if(TileZone != null)
            {
                // A fresh guid is generated on each save, so every save registers a new pack.
                TileDataPackGuid = System.Guid.NewGuid().ToString();
                XmlWrapper.CreateNode(doc, shapeNode, "TileDataPackGuid", TileDataPackGuid);
                // The pack is built from Copy() results of the tile data and the layout data,
                // registered with TileDataManager under the new guid.
                TSingleton<TileDataManager>.Instance().AddSaveTileDataPack(TileDataPackGuid, new TileDataPack(){TileData = m_tileZone.TileData.Copy(), LayoutData = TileLayoutData.Copy()});
            }
        }

        private void SerializeOutPolygon(XmlDocument doc, XmlNode parent)
        {
            //root node
            XmlNode polygonNode = doc.CreateNode(XmlNodeType.Element, "Polygon", null);
            parent.AppendChild(polygonNode);

            //outer poly
            XmlNode outerNode = doc.CreateNode(XmlNodeType.Element, "OuterPoly", null);
            polygonNode.AppendChild(outerNode);

            // Only non-hole contours are written; SerializeInPolygon reads each VertexList back as
            // a separate contour.
            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                if (m_InnerPoly.ContourIsHole[i])
                {
                    continue;
                }
                XmlNode vertexListNode = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
                outerNode.AppendChild(vertexListNode);

                Vector2[] vertices = m_InnerPoly.GetContour(i);
                for (int j = 0; j < vertices.Length; j++)
                {
                    XmlWrapper.CreateVector2Node(doc, vertexListNode, "point", vertices[j]);
                }
            }
        }
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            XmlNode shapeNode = parent.SelectSingleNode("Shape");
            if (shapeNode == null)
            {
                return false;
            }
            // The Polygon node is looked up under the parent, while the older layout kept its
            // vertices inside Shape.
            XmlNode polygonNode = parent.SelectSingleNode("Polygon");

            if (polygonNode != null)
            {
                // The newer path only rebuilds the box, while the older path below goes through
                // Init, which also refreshes an existing tile zone.
                SerializeInPolygon(doc, polygonNode);

                InitBox();
            }
            else//old version
            {
                XmlNode vertexListNode = shapeNode.SelectSingleNode("VertexList");
                if (vertexListNode == null)
                {
                    return false;
                }
                XmlNodeList vertexNodeList = vertexListNode.SelectNodes("Vertex");
                if (vertexNodeList == null)
                {
                    return false;
                }

                List<Vector2> lVertex = new List<Vector2>();
                foreach (XmlNode node in vertexNodeList)
                {
                    string vx = XmlWrapper.GetNodeValue(node, "x");
                    string vy = XmlWrapper.GetNodeValue(node, "y");

                    // Any vertex lacking an x or y value aborts the whole load with false.
                    if (vx != "" && vy != "")
                    {
                        lVertex.Add(new Vector2(float.Parse(vx), float.Parse(vy)));
                    }
                    else
                    {
                        return false;
                    }
                }

                Init(lVertex);
            }

            // topface
            XmlNode nodeMats = shapeNode.SelectSingleNode("Materials");
            if (nodeMats != null)
            {
                XmlNode nodeTopface = nodeMats.SelectSingleNode("TopFace");
                if (nodeTopface != null)
                {
                    XmlWrapper.GetMaterial(nodeTopface, "Material", out m_material);
                    // A material read with an asset id is empty until it is loaded, and
                    // ChangeMaterial loads it; a default material is loaded already and kept as read.
                    if (m_material.IsEmpty())
                    {
                        ChangeMaterial(m_material, false);
                    }
                }
            }

            Vector3 v;
            // V keeps its current value when the node is missing or unreadable.
            if (XmlWrapper.GetVector3(shapeNode, "V", out v))
            {
                m_V = v;
            }

            //U0(this.Position) and Thinkness
            float fThinkness = 0.0f;

            if (!XmlWrapper.GetFloat(shapeNode, "Thickness", out fThinkness))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid Thinkness!");
            }

            // Assigned through the property so an existing tile zone's side height is updated too.
            this.Thinkness = fThinkness;
            float fU = 0.0f;
            if (!XmlWrapper.GetFloat(shapeNode, "UOffset", out fU))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid UOffset!");
            }

            this.UOffset = fU;

            float fV = 0.0f;
            if (!XmlWrapper.GetFloat(shapeNode, "VOffset", out fV))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid VOffset!");
            }
            this.VOffset = fV;

            float fScaleU = 1.0f;
            if (!XmlWrapper.GetFloat(shapeNode, "UScale", out fScaleU))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid UScale!");
            }
            this.UScale = fScaleU;

            float fScaleV = 1.0f;
            if (!XmlWrapper.GetFloat(shapeNode, "VScale", out fScaleV))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid VScale!");
            }
            this.VScale = fScaleV;

            float fAngle = 0.0f;
            if (!XmlWrapper.GetFloat(shapeNode, "Angle", out fAngle))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid Angle!");
            }
            // The angle setter derives a rotation, but the stored UvRotateQua read next replaces
            // it.
            this.Angle = fAngle;

            Quaternion uvRotQua = Quaternion.identity;
            if (!XmlWrapper.GetRotation(shapeNode, "UvRotateQua", out uvRotQua))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid UvRotateQua!");
            }
            this.UvRotateQua = uvRotQua;

            //UvBase

            Vector2 uvBase = Vector2.zero;
            // Restored after InitBox has reset the base to the box center, so the saved placement
            // wins when present.
            if (XmlWrapper.GetVector2(shapeNode, "UvBase", out uvBase))
            {
                m_uvBase = uvBase;
            }
            string strIsCorner = XmlWrapper.GetNodeValue(shapeNode, "IsCorner");
            if(string.IsNullOrEmpty(strIsCorner))
            {
                IsCorner = false;
            }
            else
            {
                // bool.Parse accepts only true or false (case-insensitive) and throws on any other
                // text.
                IsCorner = bool.Parse(strIsCorner);
            }

            string tileDataPackGuid = XmlWrapper.GetNodeValue(shapeNode, "TileDataPackGuid");
            // A stored pack guid only records the guid; the legacy TileInfoId branch runs only
            // when no guid was saved.
            if (!string.IsNullOrEmpty(tileDataPackGuid))
            {
                TileDataPackGuid = tileDataPackGuid;
            }
            else
            {
                // Legacy tile data: the style guid and optional serialized layout are read from
                // Shape, and the tile model is then built asynchronously.
                string strFloorType = XmlWrapper.GetNodeValue(shapeNode, "TileInfoId");
                if (!string.IsNullOrEmpty(strFloorType))
                {
                    if (StyleInfo == null)
                    {
                        StyleInfo = new TileStyleInfo();
                    }
                    StyleInfo.Guid = strFloorType;
                    string strLayoutData = XmlWrapper.GetNodeValue(shapeNode, "LayOutData");
                    if (!string.IsNullOrEmpty(strLayoutData))
                    {
                        // Goes through the TileLayoutData setter, so it lands in the tile zone
                        // when one exists and otherwise in the local layout.
                        TileLayoutData = TileSpace.LayoutData.DeSerialize(strLayoutData);
                    }
                    StartCoroutine(TSingleton<AreaOperation>.Instance().InitializeModel(this));
                }
            }
            return true;
        }

        private void SerializeInPolygon(XmlDocument doc, XmlNode polygonNode)
        {
            // The previous polygon is discarded; unlike BaseArea.Init, no collinear merging or
            // orientation change is applied to loaded contours.
            m_InnerPoly = new Polygon();

            //VertexList
            XmlNodeList vertexListNodes = polygonNode.SelectSingleNode("OuterPoly").SelectNodes("VertexList");
            foreach (XmlNode vertexListNode in vertexListNodes)
            {
                List<Vector2> vertices = new List<Vector2>();
                XmlNodeList nodeListP = vertexListNode.SelectNodes("point");

                for (int j = 0; j < nodeListP.Count; j++)
                {
                    Vector2 vP = Vector2.zero;
                    XmlWrapper.GetVector2(nodeListP[j], out vP);
                    vertices.Add(vP);
                }

                // Each vertex list becomes one contour, added with the same flag BaseArea.Init
                // uses for its single contour.
                m_InnerPoly.AddContour(new VertexList(vertices.ToArray()), false);
            }
        }


        /// <summary>
        /// 当 面积发生变化时，需要用TileZone的方式重建地砖
        /// </summary>
        public void RefreshTileZone()
        {
            // Does nothing without a tile zone; areas without tiles are drawn through brushes
            // instead.
            if (m_tileZone != null)
            {
                m_tileZone.ClearTiles();

                //创建磁砖段
               List<Vector2> wallPoints = GetInnerPoints();

                // The thickness is pushed into the tile data before the zone is recreated so the
                // new zone carries it.
                m_tileZone.TileData.SideData.Height =  this.Thinkness;

                // A new zone is built from the first solid contour, reusing the old zone's tile
                // and layout data; m_tileZone is replaced, so ClipTileZoneHole below works on the
                // new zone.
                m_tileZone = TSingleton<TileMgr>.Instance().CreateTileZone(wallPoints, m_tileZone.TileData, m_tileZone.LayoutData);
                // 生成裁剪面片
                ClipTileZoneHole();
                TSingleton<TileMgr>.Instance().RebuildTileZoneStructure(null, MinoLix.GPCWrapper.GpcOperation.GPC_INT);

            }

        }

        private void ClipTileZoneHole()
        {
            // Clip polygons are rebuilt from scratch, so holes removed from the outline also
            // disappear from the clipping.
            TileZone.LayoutData.DicClipPolygon.Clear();
            // 生成裁剪面片
            if (m_InnerPoly.NofContours > 1)
            {
                for (int i = 0; i < m_InnerPoly.NofContours; i++)
                {
                    if (m_InnerPoly.ContourIsHole[i])
                    {
                        // Each hole becomes its own single-contour polygon registered as a
                        // difference clip for the tiles.
                        Vector2[] v = m_InnerPoly.GetContour(i);
                        Polygon polygon = new Polygon();
                        polygon.AddContour(new VertexList(v), false);

                        TileZone.LayoutData.DicClipPolygon[polygon] = GpcOperation.GPC_DIFF;
                    }
                }
            }
        }

        /// <summary>
        /// 在动态修改地砖数据以后必须刷新磁砖生成片
        /// </summary>
        public void RebuildTileZoneObj()
        {
            if (TileZone != null)
            {
                // The zone is handed to TileMgr first, so the object rebuild for this area works
                // on it.
                TSingleton<TileMgr>.Instance().SetTileZone(TileZone);
                TSingleton<TileMgr>.Instance().RebuildTileZoneU3DObj(this);

                // Runs after the rebuild because it moves the freshly built Unity object.
                UpdateHeight();
            }
        }

        /// <summary>
        /// 更新高度
        /// </summary>
        void UpdateHeight()
        {
            // Stays 0 when the top owner is not a Floor.
            float floorHeight = 0f;
            Floor floor = GetTopOwner() as Floor;
            if (floor != null)
            {
                floorHeight = floor.GetStartHeight();
            }
            
            Vector3 pos = TileZone.U3DObject.transform.position;
            // Example: a floor starting at 3.0 with a side height of 0.02 places the tiles at y =
            // 3.02.
            pos.y = floorHeight + TileZone.TileData.SideData.Height;
            TileZone.U3DObject.transform.position = pos;
        }

        /// <summary>
        /// 改变磁砖的贴图
        /// </summary>
        /// <returns><c>true</c>, if material was changed, <c>false</c> otherwise.</returns>
        /// <param name="mat">Mat.</param>
        /// <param name="index">Index.</param>
        public bool ChangeTileMaterial(EmMaterial mat, int index)
        {
            if (mat == null || m_tileZone == null)
            {
                UnityEngine.Debug.LogError("[Area.ChangeMaterial] can't change material. because of mat or tilezone is null");
                return false;
            }

            // The entry at index is updated at once; index must address an existing material
            // entry.
            MatData.MatInfo info = TileData.MatData.MatInfos[index];
            info.Guid = mat.AssetID;
            info.Material = mat;

            // The index travels as the callback data; ChangeTileMaterialPure is called once the
            // load finishes.
            TSingleton<MaterialManager>.Instance().AsyncLoadMaterial(mat, this, ChangeTileMaterialPure, index);
            return true;
        }

        protected void ChangeTileMaterialPure(EmMaterial mat, object data)
        {
            // Empty results are not counted, so a failed load means the count below may never
            // reach its target until further loads succeed.
            if (mat.IsEmpty())
            {
                UnityEngine.Debug.LogError("[Area.ChangeMaterial] can't change tilezone's material, because of material is empty or default!");
                return;
            }

            m_AutoChangeMatCnt++;

            // Example: with three entries whose guids are at least five characters long, the third
            // successful load rebuilds the tiles once and resets the counter.
            if (m_AutoChangeMatCnt >= TileData.MatData.MatInfos.Count(m => m.Guid.Length >= 5))
            {

                // 刷新磁砖数据生成器
                RefreshTileZone();

                RebuildTileZoneObj();
                m_AutoChangeMatCnt = 0;
            }

            // The map texture is updated after every successful load, even when the tiles are not
            // yet rebuilt.
            MainGameLoop.Get().UpdateMapTexture();
        }

        public override bool ChangeMaterial(EmMaterial mat, object data = null)
        {
            // The current material is saved before the switch so ChangeMaterialPure can revert to
            // it if the new one turns out empty.
            m_oldAreaMaterial = this.AreaMaterial;
            this.AreaMaterial = mat;

            return base.ChangeMaterial(mat, null);
        }

        public override void ChangeMaterialPure(EmMaterial mat, object data = null)
        {
            // An empty result restores the previous material and skips marking the house dirty.
            if (mat.IsEmpty())
            {
                this.AreaMaterial = m_oldAreaMaterial;
                this.m_oldAreaMaterial = null;
                return;
            }
            else
            {
                this.m_oldAreaMaterial = null;
            }
            // Only a successful change marks the house as modified.
            MinoLix.Core.TSingleton<House>.Instance().MarkDirty(true);
            MainGameLoop.Get().UpdateMapTexture();
        }

        /// <summary>
        /// 清除磁砖，并保留磁砖的厚度
        /// </summary>
        public void ClearTileZone()
        {
            if (m_tileZone != null)
            {
                // Reading the zone's height and writing it through Thinkness keeps the tile
                // thickness on the area once the zone is gone.
                this.Thinkness = this.TileZone.TileData.SideData.Height;
                this.m_tileZone.ClearTiles();
                m_tileZone = null;
            }
        }
        /// <summary>
        /// 显示隐藏磁砖
        /// </summary>
        public void SetTileZoneVisiable(bool bVisiable)
        {
            // Does nothing when there is no zone or its Unity object has not been built.
            if (m_tileZone != null && m_tileZone.U3DObject != null)
            {
                m_tileZone.U3DObject.SetActive(bVisiable);
            }
        }
    }
}
