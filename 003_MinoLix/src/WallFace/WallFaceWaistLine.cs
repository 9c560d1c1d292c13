/*
 * Represents an editable band of a wall face as an outline polygon plus a list of WallFaceArea
 * objects. The outline is stored only through UpdatePolygon, which merges collinear points, keeps
 * the old outline when too few corners remain, and unifies the winding. The areas are owned here:
 * this object sets itself as their owner and deletes them when they are replaced or when it is
 * deleted. The tile properties read from the first area and write to every area, so most members
 * assume at least one area. SerializeOut and SerializeIn write and read a WaistLine element
 * holding the outline vertices and the areas.
 */
using System.Xml;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.GPCWrapper;
using MinoLix.OM;
using MinoLix.TileSpace;

namespace MinoLix.WallFace
{
    /// <summary>
    /// 墙面上可编辑的一圈区域，包括腰线和base区域
    /// </summary>
    public class WallFaceWaistLine : LogicObject
    {
        /// <summary>
        /// 此腰线的轮廓
        /// </summary>
        private GPCWrapper.Polygon m_outerPolygon;
        /// <summary>
        /// 此腰线参考的墙面线段
        /// </summary>
        private Segment2D m_baseSeg;
        /// <summary>
        /// 从上到下区域列表
        /// </summary>
        private List<WallFaceArea> m_Areas = new List<WallFaceArea>();

        /// <param name="baseSeg">参考的墙面线段</param>
        public WallFaceWaistLine(Segment2D baseSeg)
        {
            // Leaves the outline null and the area list empty until SerializeIn reads them.
            // GetBaseArea, UpdateAreas, HasTileZone and the tile properties index the first area,
            // and GetOuterPoints reads the outline.
            this.m_baseSeg = baseSeg;
        }

        public WallFaceWaistLine(Segment2D baseSeg, GPCWrapper.Polygon outerPolygon, List<WallFaceArea> areas)
        {
            this.m_baseSeg = baseSeg;
            // If the given outline merges to fewer than four points, the outline stays null.
            UpdatePolygon(outerPolygon);
            // The caller's list object is stored as is, not copied, so later changes the caller
            // makes to it show up here.
            this.m_Areas = areas;
            SetAreasOwner();
        }

        private void SetAreasOwner()
        {
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].SetOwner(this);
            }
        }

        /// <summary>
        /// 获取腰线或base所有区域
        /// </summary>
        public List<WallFaceArea> GetWaistLineAreas()
        {
            return m_Areas;
        }

        public WallFaceArea GetBaseArea()
        {
            // Index 0 is treated as the base area; an empty list throws here.
            return m_Areas[0];
        }  

        public GPCWrapper.Polygon GetOuterPolygon()
        {
            return this.m_outerPolygon;
        }

        /// <summary>
        /// 更新轮廓（编辑的时候会用到）
        /// </summary>
        public void UpdatePolygon(List<Vector2> points)
        {
            // Outlines with fewer than four points after merging are ignored and the old outline
            // is kept. Points are put in counter-clockwise order before being stored.
            var tmpList = CGMath.MergeCollinearPoints(points, 0.001f);
            if (tmpList.Count >= 4)
            {
                // Reversing flips the winding, so stored outlines share one orientation whatever
                // order the caller gave.
                if (!CGMath.IsPolygonInClockOrder(tmpList))
                {
                    tmpList.Reverse();
                }
                var poly = new GPCWrapper.Polygon();
                // GetOuterPoints and SerializeOutPolygon read back contour 0 of this polygon.
                poly.AddContour(new GPCWrapper.VertexList(tmpList.ToArray()), false);
                this.m_outerPolygon = poly;
            }
        }

        public void UpdatePolygon(GPCWrapper.Polygon outerPolygon)
        {
            // Only the first non-hole contour of the given polygon is used.
            List<Vector2> wallPoly = new List<Vector2>(outerPolygon.GetContourNotHole(0));
            UpdatePolygon(wallPoly);
        }

        public void UpdatePolygon(Ring ring)
        {
            var wallPoly = ring.GetPolyon();
            UpdatePolygon(wallPoly);
        }

        /// <summary>
        /// 更新区域编辑的时候会用到
        /// </summary>
        public void UpdateAreas(List<WallFaceArea> areas)
        {
            // The current first area acts as the template. When it can hold a tile zone, each new
            // area gets its own Copy of that area's TileData and LayoutData, and this happens
            // before the old areas are deleted.
            var firstArea = m_Areas[0];
            if (firstArea.CanCreateTileZone)
            {
                for (int i = 0; i < areas.Count; i++)
                {
                    var data = firstArea.TileData.Copy();
                    var layoutData = firstArea.LayoutData.Copy();
                    areas[i].CopyTileZone(data, layoutData);
                }
            }

            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].DeleteMe();
            }
            m_Areas.Clear();
            // The items of the passed list are added to the existing list object, so a reference
            // handed out by GetWaistLineAreas stays valid.
            m_Areas.AddRange(areas);
            SetAreasOwner();
        }

        public void CopyTileZone(TileData data, LayoutData layout)
        {
            // The same data and layout instances go to every area, unlike UpdateAreas, which makes
            // one copy per area.
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].CopyTileZone(data, layout);
            }
        }

        public List<Vector2> GetOuterPoints()
        {
            return this.m_outerPolygon.GetContourNotHole(0).ToList();
        }

        public override void DeleteMe()
        {
            base.DeleteMe();
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].DeleteMe();
            }
            m_Areas.Clear();
        }

        #region 以下为区域属性，方便控制器修改属性时用

        /// <summary>
        /// 是否有砖
        /// </summary>
        public bool HasTileZone()
        {
            return m_Areas[0].TileZone != null;
        }
        /// <summary>
        /// 更换砖的材质
        /// </summary>
        public void ChangeTileMaterial(EmMaterial material, int index)
        {
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].ChangeTileMaterial(material, index);
            }
        }
        public void RefreshTileZone()
        {
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].RefreshTileZone();
            }
        }
        public void RebuildTileZoneObj()
        {
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].RebuildTileZoneObj();
            }
        }
        public float RotateAngle
        {
            // Getters read area 0 and setters write every area, so after any setter call the areas
            // agree on the value. Thinkness, Alignment, GapWidth, GapColor, Offset, UScale and
            // VScale follow the same pattern.
            get { return m_Areas[0].RotateAngle; }
            set 
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].RotateAngle = value;
                }
            }
        }
        public float Thinkness
        {
            get { return m_Areas[0].Thickness; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].Thickness = value;
                }
            }
        }
        public AreaAlignment Alignment
        {
            get { return m_Areas[0].Alignment; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].Alignment = value;
                }
            }
        }
        public float GapWidth
        {
            get { return m_Areas[0].GapWidth; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].GapWidth = value;
                }
            }
        }
        public Color GapColor
        {
            get { return m_Areas[0].GapColor; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].GapColor = value;
                }
            }
        }
        public Vector2 Offset
        {
            get { return m_Areas[0].Offset; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].Offset = value;
                }
            }
        }
        public float UScale
        {
            get { return m_Areas[0].UScale; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].UScale = value;
                }
            }
        }
        public float VScale
        {
            get { return m_Areas[0].VScale; }
            set
            {
                for (int i = 0; i < m_Areas.Count; i++)
                {
                    m_Areas[i].VScale = value;
                }
            }
        }
        #endregion

        public float GetWidth()
        {
            // Returns the largest vertical spread between any two outline points by comparing
            // every pair. For point y values 0.2, 1.0, 1.0 and 0.2, the result is 0.8; one point
            // or none gives 0.
            float height = 0.0f;
            List<Vector2> points = GetOuterPoints();
            for (int i = 0; i < points.Count; i++)
            {
                for (int j = i + 1; j < points.Count; j++)
                {
                    float hTemp = Mathf.Abs(points[i].y - points[j].y);
                    if (hTemp > height)
                    {
                        height = hTemp;
                    }
                }
            }
            return height;
        }

        public float GetMinHeight()
        {
            // Returns the absolute value of the largest y among the outline points. The y values
            // 0.2, 1.0, 1.0, 0.2 give 1.0, the values -0.5, -1.5 give 0.5, and an empty outline
            // gives 0.
            float height = 0.0f;
            List<Vector2> points = GetOuterPoints();
            if (points.Count > 0)
            {
                height = points[0].y;
                for (int i = 1; i < points.Count; i++)
                {
                    if (points[i].y > height)
                    {
                        height = points[i].y;
                    }
                }
            }
            return Mathf.Abs(height);
        }


        public float GetCenterPointY()
        {
            // Takes the mean of the vertex y values, not the area centroid. The four values above
            // average to 0.6, and an empty list returns 0 without dividing.
            float height = 0.0f;
            List<Vector2> points = GetOuterPoints();
            if (points.Count > 0)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    height += points[i].y;
                }
                height /= points.Count;
            }
            return height;
        }

        public void AutoAdjustVScale()
        {
            // Acts only when the first area has a tile zone: VScale is set on every area to the
            // GetWidth spread (0.8 in the example above), and then each area refreshes.
            if (HasTileZone())
            {
                var w = GetWidth();
                VScale = w;
                RefreshTileZone();
            }
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // Writes WaistLine containing OuterPoly, which holds VertexList with one point node
            // per vertex, followed by AreasRoot with each area's output in list order; SerializeIn
            // expects this layout.
            var waistline = doc.CreateNode(XmlNodeType.Element, "WaistLine", null);
            parent.AppendChild(waistline);

            SerializeOutPolygon(doc, waistline);
            SerializeOutAreas(doc, waistline);
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode waistlineNode)
        {
            // Reading follows the write order, outline first and then areas, and the result is
            // always true.
            SerializeInPolygon(doc, waistlineNode);
            SerializeInAreas(doc, waistlineNode);

            return true;
        }

        private void SerializeOutPolygon(XmlDocument doc, XmlNode parent)
        {
            var polyNode = doc.CreateNode(XmlNodeType.Element, "OuterPoly", null);
            parent.AppendChild(polyNode);
            var vertexesNode = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
            polyNode.AppendChild(vertexesNode);

            // Requires an outline; a waist line built with only a base segment and never loaded
            // has none.
            Vector2[] vs = m_outerPolygon.GetContourNotHole(0);
            for (int i = 0; i < vs.Length; i++)
            {
                XmlWrapper.CreateVector2Node(doc, vertexesNode, "point", vs[i]);
            }
        }

        private void SerializeOutAreas(XmlDocument doc, XmlNode parent)
        {
            var areasNode = doc.CreateNode(XmlNodeType.Element, "AreasRoot", null);
            parent.AppendChild(areasNode);
            for (int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].SerializeOut(doc, areasNode);
            }
        }

        private void SerializeInPolygon(XmlDocument doc, XmlNode parent)
        {
            // OuterPoly and VertexList are looked up without null checks, so a file missing either
            // node throws.
            var polyNode = parent.SelectSingleNode("OuterPoly");
            var vertexesNode = polyNode.SelectSingleNode("VertexList");
            var nodes = vertexesNode.SelectNodes("point");
            List<Vector2> vertexes = new List<Vector2>();
            for (int i = 0; i < nodes.Count; i++)
            {
                Vector2 v = Vector2.zero;
                XmlWrapper.GetVector2(nodes[i], out v);
                vertexes.Add(v);
            }
            // Loaded vertices go through the same merge and winding step as edited ones, so the
            // stored outline can differ from the file.
            UpdatePolygon(vertexes);
        }

        private void SerializeInAreas(XmlDocument doc, XmlNode parent)
        {
            var areasNode = parent.SelectSingleNode("AreasRoot");
            // Only children named WallFaceArea are read, and the areas are appended to the current
            // list rather than replacing it.
            var nodes = areasNode.SelectNodes("WallFaceArea");
            for (int i = 0; i < nodes.Count; i++)
            {
                // Each area gets its own copy of the base segment, so the areas do not share one
                // Segment2D.
                var area = new WallFaceArea(m_baseSeg.Copy());
                area.SerializeIn(doc, nodes[i]);
                m_Areas.Add(area);
            }
            SetAreasOwner();
        }
    }
}
