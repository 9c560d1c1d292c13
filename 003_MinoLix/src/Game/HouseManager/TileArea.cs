/*
 * Keeps a room floor tile region as two linked shapes: OuterPoly, the full outline, and InnerArea,
 * the paved area left after the wave line strips are cut out of that outline. Create wires a new
 * instance into a Room and sets ownership in both directions. Edits flow both ways.
 * UpdatePolygon(ring) sets the outline, and ClearInnerHoleContours then derives InnerArea from it.
 * The parameterless UpdatePolygon instead rebuilds the outline by uniting InnerArea with the
 * strips, as SerializeIn does after loading. Only the first non-hole contour of each polygon is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.Core;
using MinoLix.FloorTile;
using MinoLix.GPCWrapper;
using MinoLix.DataMgr;
using MinoLix.TileSpace;
using MinoLix.Game.AreaOpe;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// 这个TileArea是Room做地面时用来表示区域的， 也里面包含了waveLines 。
    /// 由于有多个对话框操作这个面积的多边形范围，所以内部就要维护一个外多边形，一个是里面的面积，内多边形就是从外面剪切掉里面面積形成的
    /// </summary>
    public class TileArea : LogicObject
    {
        /// <summary>
        /// Full outline including the wave line strips. It is not saved, so SerializeIn rebuilds it
        /// from InnerArea and the wave areas.
        /// </summary>
        public GPCWrapper.Polygon OuterPoly { get; set; }
        /// <summary>
        /// 被创建的区域面积, 实际就是给Area的多边形用的
        /// </summary>
        public Area InnerArea { get; set; }
        public PaveStyle PaveStyle { get; set; }

        /// <summary>
        /// Starts empty, so Exist is false until wave line areas are added or loaded.
        /// </summary>
        public WaveLines WaveLines { get; set; } =  new WaveLines();
        /// <summary>
        /// Returns null and leaves the room untouched when innerArea is null. Otherwise the outline
        /// starts as a copy of the inner polygon, because no strips have been cut out yet.
        /// </summary>
        public static TileArea Create(Room room, Area innerArea, bool isMain = false)
        {
            if (innerArea == null)
            {
                return null;
            }
 
            TileArea tileArea = new TileArea(innerArea);
            innerArea.SetOwner(tileArea);

            // A main tile replaces room.MainTile; any other tile is added as a sub tile.
            if (isMain)
            {
                room.MainTile = tileArea;
            }
            else
            {
                room.AddSubTile(tileArea);
            }
            tileArea.SetOwner(room);
            return tileArea;
        }

        /// <summary>
        /// Leaves InnerArea, OuterPoly and PaveStyle unset until SerializeIn or the setters fill
        /// them.
        /// </summary>
        public TileArea() { }

        private TileArea(Area innerArea)
        {
            InnerArea = innerArea;
            OuterPoly = InnerArea.GetPolygonCopy();
        }

        public List<Vector2> GetPoints()
        {
            // Only the first non-hole contour is returned, as a new list, so editing the list does
            // not change OuterPoly.
            return OuterPoly.GetContourNotHole(0).ToList();
        }

    
        /// <summary>
        /// Replaces the outline with one contour taken from the ring. InnerArea is left as it was;
        /// ClearInnerHoleContours is what carries the new outline into it.
        /// </summary>
        public void UpdatePolygon(OM.Ring ring)
        {
            List<Vector2> poly = ring.GetPolyon(false);
            // Points are reversed when needed so the outline is always stored counter-clockwise, which the
            // area and edge code relies on.
            if (!CGMath.IsPolygonInClockOrder(poly))
            {
                poly.Reverse();
            }

            Vector2[] vertex = poly.ToArray();
            OuterPoly = new GPCWrapper.Polygon();
            OuterPoly.AddContour(new VertexList(vertex), hole:false);
        }

        /// <summary>
        /// Derives InnerArea by subtracting each wave line area from the outline in turn and
        /// keeping only the first non-hole contour, so any holes left by clipping are dropped. For
        /// example, a 4 by 4 square with a 0.2 wide strip along one side leaves a 3.8 by 4 polygon.
        /// </summary>
        public void ClearInnerHoleContours()
        {
            List<Vector2> cleanPoly = null;

            if (!WaveLines.Exist)
            {
                cleanPoly = OuterPoly.GetContourNotHole(0).ToList();
            }
            else
            {
                var targetpoly = OuterPoly.Copy();
                var areas = WaveLines.GetAreas();
                for (int i = 0; i < areas.Count; i++)
                {
                    targetpoly = GpcWrapper.Clip(GpcOperation.Difference, targetpoly, areas[i].GetPolygonCopy());
                }
                cleanPoly = targetpoly.GetContourNotHole(0).ToList();
            }
            InnerArea.SetPolygon(cleanPoly);
        }

        /// <summary>
        /// Removes all strips and gives InnerArea the whole outline back, so the paved area also
        /// covers the space the strips used. Nothing happens when there are no strips.
        /// </summary>
        public void DeleteWaveLine()
        {
            if (WaveLines.Exist)
            {
                WaveLines.DeleteMe();
                List<Vector2> cleanPoly = OuterPoly.GetContourNotHole(0).ToList();
                InnerArea.SetPolygon(cleanPoly);
            }
        }

        public override void DeleteMe()
        {
            base.DeleteMe();
            InnerArea.DeleteMe();
            WaveLines.DeleteMe();
        }

        /// <summary>
        /// Works the other way from ClearInnerHoleContours: it rebuilds the outline as InnerArea
        /// united with each wave line area. With a null InnerArea the outline is kept.
        /// </summary>
        public void UpdatePolygon()
        {
            if (InnerArea == null)
            {
                return;
            }

            var areaOringinal = InnerArea.GetPolygonCopy().Copy();

            if (WaveLines.Exist)
            {
                var areas = WaveLines.GetAreas();
                for (int i = 0; i < areas.Count; i++)
                {
                    areaOringinal = areaOringinal.Clip(GpcOperation.Union, areas[i].GetPolygonCopy());
                }
            }

            // Merging points within 0.001 removes the extra vertices along the seams where strips
            // were joined, so GetOuterLines does not return split edges.
            var poly = CGMath.MergeCollinearPoints(areaOringinal.GetContourNotHole(0).ToList(), 0.001f);

            // Same winding rule as the ring overload, so both paths store the outline the same
            // way.
            if (!CGMath.IsPolygonInClockOrder(poly))
            {
                poly.Reverse();
            }

            VertexList vl = new VertexList(poly.ToArray());
            OuterPoly = new GPCWrapper.Polygon();
            OuterPoly.AddContour(vl, false);
        }

        /// <summary>
        /// Get all areas, Used to cal acreage of allocated check
        /// 获取所包含的主区域以及看板
        /// </summary>
        /// <returns></returns>
        public List<Area> GetAllAreas()
        {
            // The wave areas are copied into this new list, so adding to it does not change
            // WaveLines.
            List<Area> areas = new List<Area>();
            if (InnerArea != null)
            {
                areas.Add(InnerArea);
            }
            if (WaveLines.Exist)
            {
                areas.AddRange(WaveLines.GetAreas());
            }
            return areas;
        }

        public float GetAcreage()
        {
            // Measured on the outline, so the result includes the wave strips as well as
            // InnerArea.
            return CGMath.PolyArea(OuterPoly.GetContourNotHole(0));
        }

        public List<Segment2D> GetOuterLines()
        {
            List<Segment2D> lines = new List<Segment2D>();
            var polygon = GetPoints();

            for (int i = 0; i < polygon.Count; i++)
            {
                // The modulo closes the loop: with 4 points the last segment runs from point 3
                // back to point 0. An empty outline gives no segments.
                lines.Add(new Segment2D(polygon[i], polygon[(i + 1) % polygon.Count]));
            }
            return lines;
        }


        public override bool SerializeIn(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            var tileNode = parent.SelectSingleNode("Tile");
            if (tileNode != null)
            {
                var tileInfoNode = tileNode.SelectSingleNode("TileInfo");
                if (tileInfoNode != null)
                {
                    string paveStyle = XmlWrapper.GetNodeValue(tileInfoNode, "PaveStyle");
                    // A blank PaveStyle keeps the current value, and Enum.Parse throws on a name
                    // the enum lacks.
                    if (string.IsNullOrEmpty(paveStyle))
                    {
                        Debug.LogWarning("[Area.SerializeIn] Invalid PaveStyle!"); //Very old file version
                    }
                    else
                    {
                        PaveStyle = (PaveStyle)Enum.Parse(typeof(PaveStyle), paveStyle);
                    }
                }

                //创建内超级区域
                var innerAreaNode = tileNode.SelectSingleNode("InnerArea");
                if (innerAreaNode != null)
                {
                    Area innerArea = new Area();
                    innerArea.SerializeIn(doc, innerAreaNode);
                    this.InnerArea = innerArea;
                    this.InnerArea.SetOwner(this);

                    // When the area refers to a stored tile data pack, the side height is set from
                    // the area thickness before the custom model is built from that pack.
                    TileDataPack tileDataPack = TSingleton<TileDataManager>.Instance().GetTileDataPack(this.InnerArea.TileDataPackGuid);
                    if (tileDataPack != null)
                    {
                        tileDataPack.TileData.SideData.Height = innerArea.Thinkness;
                        TSingleton<AreaOperation>.Instance().CreateCustomModel(innerArea, tileDataPack);
                    }

                }

                // Wave lines load after InnerArea because it is passed as their owner. If loading
                // fails, the strips already read are deleted.
                var waveNode = tileNode.SelectSingleNode("WaveLines");
                if (waveNode != null)
                {
                    if (!this.WaveLines.SerializeIn(doc, waveNode, this.InnerArea))
                    {
                        this.WaveLines.DeleteMe();
                    }
                }
            }
            // The outline is rebuilt here because SerializeOut does not write it.
            UpdatePolygon();
            return false;
        }

        public override void SerializeOut(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            // Writes a Tile node with TileInfo, InnerArea and WaveLines children, the layout that
            // SerializeIn reads back.
            var tileNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "Tile", null);
            parent.AppendChild(tileNode);

            var tileInfoNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "TileInfo", null); 
            XmlWrapper.CreateNode(doc, tileInfoNode, "PaveStyle", this.PaveStyle.ToString());
            tileNode.AppendChild(tileInfoNode);

            var innerAreaNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "InnerArea", null);
            this.InnerArea.SerializeOut(doc, innerAreaNode);
            tileNode.AppendChild(innerAreaNode);

            var waveNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "WaveLines", null);
            this.WaveLines.SerializeOut(doc, waveNode);
            tileNode.AppendChild(waveNode);
        }
    }
}
