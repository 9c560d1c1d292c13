/*
 * Holds the wall-face areas and waist lines laid on one wall segment of a room, and owns their
 * lifetime. Lookups filter out null and deleted entries instead of removing them, and
 * RemoveDeletedAreas purges them later. Saving writes the segment and then each child under its
 * own root node. Loading clears the group and rebuilds each child from XML on a copy of BaseSeg.
 * Copy reuses this round-trip through an in-memory document to clone the children onto a new room
 * and segment.
 */
using System;
using MinoLix.Game.HouseManager;
using MinoLix.DataMgr;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace MinoLix.WallFace
{
    public class WallFaceAreaGroup :LogicObject
    {
        List<WallFaceArea> m_WallFaceAreas = new List<WallFaceArea>();
        List<WallFaceWaistLine> m_WallFaceWaistLines = new List<WallFaceWaistLine>();
        public WallFaceAreaGroup(Room room)
        {
            SetOwner(room);
        }


        public bool IsVaild
        {
            get
            {
                return GetWaistLineCount() > 0 || GetWallFaceAreaCount() > 0;
            }
        }

        public Segment2D BaseSeg
        {
            get;set;
        }

        /// <summary>
        /// Waist-line areas come first, unsorted; the sort flag applies only to the plain areas
        /// that follow.
        /// </summary>
        public List<WallFaceArea> GetAllWallFaceArea(bool bSortByAcreage = false)
        {
            List<WallFaceArea> res = new List<WallFaceArea>();
            res.AddRange(GetWaistLineAreas());
            res.AddRange(GetWallFaceAreas(bSortByAcreage));
            return res;
        }

        public void RebuildAllTileZoneObj()
        {
            List<WallFaceArea> res = GetAllWallFaceArea();
            for (int i = 0; i < res.Count; i++)
            {
                res[i].RequestRebuildTileZoneObj();
            }
        }
        public override void DeleteMe()
        {
            base.DeleteMe();
            ClearAllWallFaceArea();
        }

       /// <summary>
       /// Each child is deleted before the lists are cleared, so their tile zones are released too.
       /// </summary>
       public void ClearAllWallFaceArea()
       {
            foreach (var item in m_WallFaceAreas)
            {
                item.DeleteMe();
            }
            m_WallFaceAreas.Clear();

            foreach (var item in m_WallFaceWaistLines)
            {
                item.DeleteMe();
            }
            m_WallFaceWaistLines.Clear();
        }
       public void RemoveDeletedAreas()
       {
           // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
           for (int i = m_WallFaceAreas.Count-1; i >= 0; i--)
           {
               if (m_WallFaceAreas[i].IsDeleted())
               {
                   m_WallFaceAreas.RemoveAt(i);
               }
           }
           for (int i = m_WallFaceWaistLines.Count-1; i >= 0; i--)
           {
               if (m_WallFaceWaistLines[i].IsDeleted())
               {
                   m_WallFaceWaistLines.RemoveAt(i);
               }
           }
       }

       public List<WallFaceArea> GetWallFaceAreas(bool bSortByAcreage = false)
        {
            List<WallFaceArea> res = new List<WallFaceArea>();

            for (int i = 0; i < m_WallFaceAreas.Count; i++)
            {
                var area = m_WallFaceAreas[i];
                if (area != null && !area.IsDeleted())
                {
                    res.Add(area);
                }
            }
            if (bSortByAcreage)
            {
                // Largest outer-polygon area first (y compared to x).
                res.Sort((x, y) => { return y.GetOuterPolyAcreage().CompareTo(x.GetOuterPolyAcreage()); });
            }
            
            return res;
        }

        /// <summary>
        /// Each area is reparented to this group before being stored.
        /// </summary>
        public void AddWallFaceArea(List<WallFaceArea> areas)
        {
            for (int i = 0; i < areas.Count; i++)
            {
                areas[i].SetOwner(this);
            }
            m_WallFaceAreas.AddRange(areas);
        }

        public void AddWallFaceArea(WallFaceArea area)
        {
            area.SetOwner(this);
            m_WallFaceAreas.Add(area);
        }
        public int GetWallFaceAreaCount()
        {
            return GetWallFaceAreas().Count;
        }

        public void AddWaistLine(WallFaceWaistLine waistLine)
        {
            waistLine.SetOwner(this);
            m_WallFaceWaistLines.Add(waistLine);
        }
        public List<WallFaceWaistLine> GetWaistLines(bool bSortAcreage = false)
        {
            List<WallFaceWaistLine> res = new List<WallFaceWaistLine>();
            for (int i = 0; i < m_WallFaceWaistLines.Count; i++)
            {
                var waistLine = m_WallFaceWaistLines[i];
                if (waistLine != null&&!waistLine.IsDeleted())
                {
                    res.Add(waistLine);
                }
            }
           
            return res;
        }

        public List<WallFaceArea> GetWaistLineAreas()
        {
            List<WallFaceArea> res = new List<WallFaceArea>();
            var waistLines = GetWaistLines();
            for (int i = 0; i < waistLines.Count; i++)
            {
                WallFaceWaistLine waistLine = waistLines[i];
                if (waistLine != null&&!waistLine.IsDeleted())
                {
                    res.AddRange(waistLine.GetWaistLineAreas());
                }
            }
            return res;
        }

        public int GetWaistLineCount()
        {
            return GetWaistLines().Count;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlNode newpointNode = doc.CreateNode(XmlNodeType.Element, "WallFaceAreaGroup", null);
            parent.AppendChild(newpointNode);

            SerializeOutSegment(doc, newpointNode);
            SerializeOutAreaDatas(doc, newpointNode);
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode wallFaceAreaGroupNode)
        {
            SerializeInSegment(doc, wallFaceAreaGroupNode);
            SerializeInAreaDatas(doc, wallFaceAreaGroupNode);
            return true;
        }

        void SerializeOutSegment(XmlDocument doc, XmlNode parent)
        {
            XmlNode segNode = doc.CreateNode(XmlNodeType.Element, "Segment", null);
            parent.AppendChild(segNode);

            XmlWrapper.CreateVector2Node(doc, segNode, "Start", BaseSeg.Start);
            XmlWrapper.CreateVector2Node(doc, segNode, "End", BaseSeg.End);
        }

        /// <summary>
        /// Deleted children are skipped, since only the filtered lists are written. Waist lines go
        /// under WaistLineRoot and areas under AreaRoot, matching what SerializeInAreaDatas reads.
        /// </summary>
        void SerializeOutAreaDatas(XmlDocument doc, XmlNode parent)
        {
            XmlNode waistLineNode = doc.CreateNode(XmlNodeType.Element, "WaistLineRoot", null);
            parent.AppendChild(waistLineNode);
            List<WallFaceWaistLine> waistLines = GetWaistLines();
            for (int i = 0; i < waistLines.Count; i++)
            {
                waistLines[i].SerializeOut(doc, waistLineNode);
            }

            XmlNode areaNode = doc.CreateNode(XmlNodeType.Element, "AreaRoot", null);
            parent.AppendChild(areaNode);
            List<WallFaceArea> areas = GetWallFaceAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                areas[i].SerializeOut(doc, areaNode);
            }
        }

        void SerializeInSegment(XmlDocument doc, XmlNode parent)
        {
            XmlNode segNode = parent.SelectSingleNode("Segment");
            var startNode = segNode.SelectSingleNode("Start");
            var endNode = segNode.SelectSingleNode("End");

            Vector2 start = Vector2.zero;
            XmlWrapper.GetVector2(startNode, out start);
            Vector2 end = Vector2.zero;
            XmlWrapper.GetVector2(endNode, out end);

            BaseSeg = new Segment2D(start, end);
        }

        /// <summary>
        /// Clears existing children first so loading replaces rather than appends. BaseSeg must
        /// already be set, since each child gets its own copy of it.
        /// </summary>
        void SerializeInAreaDatas(XmlDocument doc, XmlNode parent)
        {
            ClearAllWallFaceArea();

            var waistLineNodes = parent.SelectSingleNode("WaistLineRoot").SelectNodes("WaistLine");
            for (int i = 0; i < waistLineNodes.Count; i++)
            {
                WallFaceWaistLine area = new WallFaceWaistLine(BaseSeg.Copy());
                area.SerializeIn(doc, waistLineNodes[i]);
                AddWaistLine(area);
            }

            var areaNodes = parent.SelectSingleNode("AreaRoot").SelectNodes("WallFaceArea");
            for (int i = 0; i < areaNodes.Count; i++)
            {
                WallFaceArea area = new WallFaceArea(BaseSeg.Copy());
                area.SerializeIn(doc, areaNodes[i]);
                AddWallFaceArea(area);
            }
        }

        /// <summary>
        /// Wraps the children in a Root element so they can be saved without the segment.
        /// </summary>
        public void SerializeOutAreaDatas(XmlDocument doc)
        {
            XmlNode root = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(root);
            SerializeOutAreaDatas(doc, root);
        }

        public void SerializeInAreaDatas(XmlDocument doc)
        {
            var parent = doc.SelectSingleNode("Root");
            SerializeInAreaDatas(doc, parent);
        }

        /// <summary>
        /// The segment is not written. The new group gets newSeg2d before loading, so every rebuilt
        /// child is placed on the new wall. Tile data passes through TileDataManager under the new
        /// guids created during SerializeOut.
        /// </summary>
        public WallFaceAreaGroup Copy(Room room, Segment2D newSeg2d)
        {
            XmlDocument doc = new XmlDocument();
            SerializeOutAreaDatas(doc);
            var newWfag = new WallFaceAreaGroup(room);
            newWfag.BaseSeg = newSeg2d.Copy();
            newWfag.SerializeInAreaDatas(doc);
            return newWfag;
        }
    }
}
