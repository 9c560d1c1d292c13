/*
 * Represents one drop ceiling tied to a closed ring in a room's drop-ceiling layer, with its
 * settings kept in the CeilingData owned by a SimpleDropCeiling. The Room constructor builds that
 * SimpleDropCeiling and registers the ceiling with CeilingManager. CreateBrushDatas then feeds the
 * inner polygon to it to produce geometry, and drops the ceiling from its room when nothing comes
 * out. The Thickness and IsAttachLamp setters keep thickness at least 0.01 above the lamp height,
 * and GetLampTroughData turns the lamp strip polygon into light quads. SerializeOut and
 * SerializeIn write and read XML keyed by room index, ring index and polygon-flag material names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;
using LitJson;
using System.Linq;
using MinoLix.Game;
using MinoLix.Game.selroRex;
using MinoLix.DataMgr;

namespace MinoLix.DropCeilings
{
    public class DropCeiling : MinoLix.Game.HouseManager.ReleatedRingArea
    {
        protected MinoLix.Game.HouseManager.Room m_attachRoom;
        public MinoLix.Game.HouseManager.Room AttachRoom
        {
            get { return m_attachRoom; }
        }
        private SimpleDropCeiling m_simpleCeiling;
        public SimpleDropCeiling SimpleCeiling
        {
            get { return m_simpleCeiling; }
            set { this.m_simpleCeiling = value; }
        }

        protected int m_ringIndex = -1;
        public int RingIndex
        {
            get { return m_ringIndex; }
            set { this.m_ringIndex = value; }
        }
        /// <summary>
        /// Builds a second DropCeiling from the source's fields by plain assignment, so no geometry
        /// is rebuilt; unlike the Room constructor it does not register with CeilingManager, and
        /// the owner is taken from AttachRoom.
        /// </summary>
        public static DropCeiling CopyDropCeiling(DropCeiling dropCeiling)
        {
            return new DropCeiling()
            {
                m_Owner = dropCeiling.AttachRoom,
                m_attachRoom = dropCeiling.AttachRoom,
                m_simpleCeiling = dropCeiling.SimpleCeiling,
                m_InnerPoly = dropCeiling.m_InnerPoly,
                RingIndex = dropCeiling.RingIndex,
                m_ReleatedRing = dropCeiling.m_ReleatedRing,
            };

        }
        private Vector3 uvBase = Vector3.zero;
        private Vector2 m_vec2Pos = Vector2.zero;

        public DropCeiling() 
        {

        }

        /// <summary>
        /// Registers the new ceiling with CeilingManager as soon as it has a room and a
        /// SimpleDropCeiling, so every instance made this way is tracked from construction.
        /// </summary>
        public DropCeiling(MinoLix.Game.HouseManager.Room attachRoom)
        {
            this.m_Owner = attachRoom;
            m_attachRoom = attachRoom;
            m_simpleCeiling = new SimpleDropCeiling(m_attachRoom);
            MinoLix.Core.TSingleton<CeilingManager>.Instance().AddCeiling(this);
        }
        /// <summary>
        /// Reads through m_simpleCeiling, so it needs a ceiling built with a room or copied from
        /// one; with a null SimpleCeiling the access throws.
        /// </summary>
        public CeilingData Data
        {
            get { return m_simpleCeiling.pCeilingData; }
        }

        /// <summary>
        /// Returns one quad per edge of the lamp strip polygon, or an empty list when there is
        /// none; it reads Data.LampStripData.Value, so the lamp strip data must be set whenever
        /// LampStripPoly is.
        /// </summary>
        public List<LampTroughData> GetLampTroughData()
        {
            List<LampTroughData> troughDatas = new List<LampTroughData>();
            if (m_simpleCeiling.LampStripPoly != null)
            {
                var poly = m_simpleCeiling.LampStripPoly;
                var floor = MinoLix.Core.TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
                var lampWidth = Data.LampStripData.Value.LampWidth;
                // Worked example: floor start 0, floor height 2.8, thickness 0.3 and lamp height
                // 0.08 give 0 + 2.8 - 0.3 + 0.04 = 2.54, the same height for every edge.
                var lightHeight = floor.GetStartHeight() + floor.GetHeight() - Data.Thickness + Data.LampStripData.Value.LampHeight * 0.5f;
                for (int i = 0; i < poly.Count; i++)
                {
                    List<Vector2> points = new List<Vector2>();
                    var p0 = poly[i % poly.Count];
                    // The modulo matters only for the last edge, joining the final vertex back to
                    // the first; for a 4-point strip the edges are 0-1, 1-2, 2-3 and 3-0.
                    var p1 = poly[(i + 1) % poly.Count];
                    // Each quad is the edge pushed sideways by lampWidth along the edge's normal,
                    // listed p0, p1, p3, p2 so the corners run around the quad instead of crossing
                    // it.
                    var offsetA = CGMath.VectorNormal(p0 - p1) * lampWidth;
                    var p2 = p0 + offsetA;
                    var p3 = p1 + offsetA;
                    points.Add(p0);
                    points.Add(p1);
                    points.Add(p3);
                    points.Add(p2);
                    // Winding depends on which side the normal points, so the quad is forced
                    // counter-clockwise for consumers that expect one winding.
                    if (!CGMath.IsPolygonInClockOrder(points))
                    {
                        points.Reverse();
                    }
                    var data = new LampTroughData()
                    {
                        Points = points.ToArray(),
                        LightHeight = lightHeight,
                        Normal = Vector3.up,
                        LightTroughHeight = Thickness * 1000,
                    };
                    troughDatas.Add(data);
                }
            }
            return troughDatas;
        }
        /// <summary>
        /// Finds m_ReleatedRing in the room's closed-ring list by Equals and caches its position in
        /// m_ringIndex; returns -1 when the list is null or the ring is missing, leaving the cached
        /// index unchanged.
        /// </summary>
        public int GetRingIndex()
        {
            var attachLayer = m_attachRoom.GetDropCeilsLayer();
            var loops = attachLayer.GetLayerClosedRingList();
            if (loops == null)
            {
                return -1;
            }
            for (int i = 0; i < loops.Count; i++)
            {
                if (loops[i].Equals(m_ReleatedRing))
                {
                    m_ringIndex = i;
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The setter first lifts a value below the lamp height plus 0.01 when a lamp strip is
        /// attached (lamp height 0.08 makes 0.05 become 0.09), then ignores any value that is zero
        /// or negative.
        /// </summary>
        public float Thickness
        {
            get { return Data.Thickness; }
            set
            {
                if (IsAttachLamp)
                {
                    float height = Data.LampStripData.Value.LampHeight + 0.01f;
                    if (value < height)
                    {
                        value = height;
                    }
                }
                if (value > 0)
                {
                    Data.Thickness = value;
                }
            }
        }
        /// <summary>
        /// Setting true on a ceiling without a lamp strip installs default sizes and raises
        /// thickness to at least 0.09 first; setting false removes the strip but keeps the
        /// thickness; setting the current state does nothing.
        /// </summary>
        public bool IsAttachLamp
        {
            get { return Data.LampStripData.HasValue; }
            set
            {
                if(!Data.LampStripData.HasValue&&value)
                {
                    var lampStripData = new CeilingLampStripData();
                    lampStripData.Width = 0.2f;
                    lampStripData.LampWidth = 0.16f;
                    lampStripData.LampHeight = 0.08f;

                    float height = lampStripData.LampHeight + 0.01f;
                    // Runs while LampStripData is still null, so the Thickness setter applies only
                    // its positive-value rule here.
                    if (Thickness < height)
                    {
                        Thickness = height;
                    }
                    Data.LampStripData = lampStripData;
                }
                else if(Data.LampStripData.HasValue&&!value)
                {
                    Data.LampStripData = null;
                }
            }
        }
        public override void Init(MinoLix.OM.Ring ring)
        {
            base.Init(ring);
            ring.GetVertexArray();
        }
        /// <summary>
        /// Rebuilds the ceiling geometry from m_InnerPoly after clearing the shared describe
        /// managers; an empty result removes this ceiling from its room and logs a message, and the
        /// empty list is still returned to the caller.
        /// </summary>
        public List<MinoLix.Game.BrushData> CreateBrushDatas()
        {
            m_simpleCeiling.InitData(m_InnerPoly);
            MinoLix.Core.TSingleton<MinoLix.DescribeMgr.DescribeManager>.Instance().ClearDropCeilingDescribe();
            MinoLix.Core.TSingleton<MinoLix.DescribeMgr.DropCeilDescribrMgr>.Instance().Clear();
            var brushDatas = m_simpleCeiling.CreateBrushDatas();
            if (brushDatas.Count <= 0)
            {
                AttachRoom.DeleteDropCeil(this);
                MinoLix.Core.TSingleton<MinoLix.Tool.UIHelper>.Instance().LogMessage("吊顶创建失败，将移除无效部分...", MinoLix.HUD.MessageColor.Black);
            }
            return brushDatas;
        }
        /// <summary>
        /// A point counts as inside only when every outer contour contains it and no hole contour
        /// does; a null polygon gives false and a polygon with no contours gives true.
        /// </summary>
        public bool IsPointInDropCeil(Vector2 vPos, float fEpsilon = 0.001f)
        {
            if (m_InnerPoly == null)
            {
                return false;
            }
            for (int i = 0; i < m_InnerPoly.NofContours; ++i)
            {
                Vector2[] ContourVertex = m_InnerPoly.GetContour(i);
                if (m_InnerPoly.ContourIsHole[i])
                {
                    if (CGMath.IsPointInPolygonByScanline(vPos, ContourVertex.ToList()))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!CGMath.IsPointInPolygonByScanline(vPos, ContourVertex.ToList()))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Writes version, type, owner room index and an empty name, then shape, ring and materials
        /// nodes; lamp strip and edge are each written only when set, and ringIndex comes from
        /// GetRingIndex, so it can be -1.
        /// </summary>
        public override void SerializeOut(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            XmlWrapper.CreateNode(doc, parent, "version", "1.0.0");
            XmlWrapper.CreateNode(doc, parent, "type", StaticFuncs.GetPureTypeName(GetType()));
            // ownerIndex is written at the top level, where the floor's loader reads it to pick the
            // owner room before this ceiling is read.
            XmlWrapper.CreateNode(doc, parent, "ownerIndex", m_attachRoom.GetOwner<MinoLix.Game.HouseManager.Floor>().GetRooms().IndexOf(m_attachRoom).ToString());
            XmlWrapper.CreateNode(doc, parent, "name", null);

            var shapeNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "shape", null);
            XmlWrapper.CreateAttribute(doc, shapeNode, "type", "layer");
            parent.AppendChild(shapeNode);
            XmlWrapper.CreateNode(doc, shapeNode, "thickness", Data.Thickness.ToString());
            if (Data.LampStripData.HasValue)
            {
                var lampScript = Data.LampStripData.Value;
                var lampStripNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "lampstrip", null);
                shapeNode.AppendChild(lampStripNode);
                XmlWrapper.CreateNode(doc, lampStripNode, "width", lampScript.Width.ToString());
                XmlWrapper.CreateNode(doc, lampStripNode, "lampWidth", lampScript.LampWidth.ToString());
                XmlWrapper.CreateNode(doc, lampStripNode, "lampHeight", lampScript.LampHeight.ToString());
            }
            if (Data.EdgeData.HasValue)
            {
                var edgeNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "edge", null);
                shapeNode.AppendChild(edgeNode);
                XmlWrapper.CreateNode(doc, edgeNode, "width", Data.EdgeData.Value.Width.ToString());
            }

            var ringNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "ring", null);
            parent.AppendChild(ringNode);
            XmlWrapper.CreateNode(doc, ringNode, "ownerType", StaticFuncs.GetPureTypeName(typeof(MinoLix.Game.HouseManager.Room)));
            XmlWrapper.CreateNode(doc, ringNode, "ringIndex", GetRingIndex().ToString());

            // Each material becomes an element named after its PolygonFlags value, which
            // SerializeIn_1_0_0 parses back with Enum.Parse; Keys and Values of one dictionary
            // enumerate in matching order, so ElementAt(i) pairs them.
            var materialsNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "materials", null);
            parent.AppendChild(materialsNode);
            if (Data.PolyMaterials.Count > 0)
            {
                for (int i = 0; i < Data.PolyMaterials.Count; i++)
                {
                    var key = Data.PolyMaterials.Keys.ElementAt(i).ToString();
                    var mat = Data.PolyMaterials.Values.ElementAt(i);
                    var tnode = doc.CreateNode(System.Xml.XmlNodeType.Element, key, null);
                    materialsNode.AppendChild(tnode);
                    mat.SerializeOut(doc, tnode);
                }
            }
        }

        /// <summary>
        /// Only version 1.0.0 is read. A missing version node or any other version gives false, and
        /// so does any exception during reading, though fields set before the failure stay set.
        /// </summary>
        public override bool SerializeIn(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            var node = parent.SelectSingleNode("version");
            bool bret = false;
            if (node == null)
            {
                return false;
            }
            try
            {
                var versionStr = node.InnerText;
                if (versionStr == "1.0.0")
                {
                    bret = SerializeIn_1_0_0(doc, parent);
                }
            }
            catch
            {
                return false;
            }
            return bret;
        }

        /// <summary>
        /// Restores room, ring, thickness, lamp strip or edge, and materials in that order; the
        /// room must be known first because the ring index is looked up in that room's drop-ceiling
        /// layer.
        /// </summary>
        public bool SerializeIn_1_0_0(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            int nIndex;
            var ringNode = parent.SelectSingleNode("ring");
            if (ringNode == null)
            {
                return false;
            }
            // The room is replaced only when the ring node holds ownerIndex; otherwise
            // m_attachRoom keeps its current value. Text that TryParse cannot read leaves nIndex
            // at 0, selecting the first room.
            if (ringNode.SelectSingleNode("ownerIndex") != null)
            {
                int.TryParse(ringNode.SelectSingleNode("ownerIndex").InnerText, out nIndex);
                m_attachRoom = MinoLix.Core.TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms()[nIndex];
            }
            if (ringNode.SelectSingleNode("ringIndex") != null)
            {
                int nRingIndex;
                int.TryParse(ringNode.SelectSingleNode("ringIndex").InnerText, out nRingIndex);
                m_ReleatedRing = m_attachRoom.GetDropCeilsLayer().GetLayerClosedRingList()[nRingIndex];
                m_ReleatedRing.MarkDirty();
            }
            else
            {
                return false;
            }

            var shapeNode = parent.SelectSingleNode("shape");
            if (shapeNode == null)
            {
                return false;
            }
            Data.Thickness = float.Parse(shapeNode.SelectSingleNode("thickness").InnerText);
            var lampNode = shapeNode.SelectSingleNode("lampstrip");
            // Edge data is read only when no lamp strip node exists, so a file holding both
            // restores only the lamp strip.
            if (lampNode != null)
            {
                var lampStrip = new CeilingLampStripData()
                {
                    Width = float.Parse(lampNode.SelectSingleNode("width").InnerText),
                    LampWidth = float.Parse(lampNode.SelectSingleNode("lampWidth").InnerText),
                    LampHeight = float.Parse(lampNode.SelectSingleNode("lampHeight").InnerText),
                };
                Data.LampStripData = lampStrip;
            }
            else
            {
                var edgeNode = shapeNode.SelectSingleNode("edge");
                if (edgeNode != null)
                {
                    var edgeData = new CeilingEdgeData()
                    {
                        Width = float.Parse(edgeNode.SelectSingleNode("width").InnerText),
                    };
                    Data.EdgeData = edgeData;
                }
            }
            var materialsNode = parent.SelectSingleNode("materials").ChildNodes;
            if (materialsNode != null)
            {
                for (int i = 0; i < materialsNode.Count; i++)
                {
                    // An element name that is not a PolygonFlags member makes Enum.Parse throw,
                    // which fails the whole load through SerializeIn.
                    var polyFlag = (PolygonFlags)System.Enum.Parse(typeof(PolygonFlags), materialsNode[i].Name);
                    EmMaterial material;
                    if (XmlWrapper.GetMaterial(materialsNode[i], polyFlag.ToString(), out material))
                    {
                        // The material goes both to the live SimpleDropCeiling and to
                        // PolyMaterials, where a repeated flag overwrites the earlier entry.
                        m_simpleCeiling.ChangeMaterial(material, polyFlag);
                        Data.PolyMaterials[polyFlag] = material;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// True only for the ceiling, covered-edge and indent flags; every other polygon flag is
        /// excluded.
        /// </summary>
        public static bool CanMoveInDropCeiling(PolygonFlags flag)
        {
            return flag == PolygonFlags.SC_Ceiling || flag == PolygonFlags.SC_CoveredEdge || flag == PolygonFlags.SC_Indent;
        }
    }
}
