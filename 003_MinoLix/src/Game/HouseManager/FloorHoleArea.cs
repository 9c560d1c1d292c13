/*
 * Describes a hole cut through a floor. The hole's outline is kept as lines and arcs in a
 * CppOperationLayer, which is filled by InitLayer or loaded from XML. GetPolygon turns that
 * layer's rings into one polygon by subtracting every later ring from the first. CreateBrushData
 * lifts one outer contour of that polygon to a given height and wraps it in a subtracting brush.
 * The layer and material are written as sibling XML nodes and read back in the same shape.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.GPCWrapper;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Core.Xml;
using alteNex.selroRex;
using Polygon = MinoLix.GPCWrapper.Polygon;

namespace MinoLix.Game.HouseManager
{
    public class FloorHoleArea : MinoLix.LogicObject
    {
        public CppOperationLayer Layer { get; set; }

        protected EmMaterial m_Material = DefaultProperty.WALL_MATERIAL;

        public FloorHoleArea(LogicObject owner)
        {
            SetOwner(owner);
            Layer = new CppOperationLayer(0.06f);
        }

        public FloorHoleArea(FloorHoleArea right)
        {
            // The owner is shared by reference, while the material is taken through DeepCopy so
            // later changes to this hole's material go through its own object.
            Layer = new CppOperationLayer(right.Layer);
            
            m_Owner = right.m_Owner;
            m_Material = right.m_Material.DeepCopy();
        }
        public BrushData CreateBrushData(float fStartHeight)
        {
            Polygon polygon = GetPolygon();
            if (polygon == null)
            {
                return null;
            }
            
            List<Vector3> points = new List<Vector3>();
            // Only outer contour 0 becomes the brush face; any further outer pieces left by the
            // ring subtraction are not included.
            List<Vector2> res = polygon.GetContourNotHole(0).ToList();
            for (int ii = 0; ii < res.Count; ++ii)
            {
                points.Add(CGMath.Vector2ToVector3(res[ii], fStartHeight));
            }

            // The thickness comes from the house-wide FloorSpecing, so the cut spans that value
            // for every hole rather than a per-hole depth.
            BrushData data = new BrushData
            {
                m_objOwner = this,
                m_eFlag = BrushFlag.FloorAreaHole,
                m_eCsgMode = BrushType.Q_BRUSH_SUBTRACT,
                m_FacePoints = new List<Vector3>(points),
                m_fThickness = TSingleton<House>.Instance().FloorSpecing,
                m_Material = m_Material,
                name = "FloorHole_Sub"
            };

            return data;
        }

        /// <summary>
        /// Each entry needs at least a start and an end point at indexes 0 and 1, and an entry with
        /// fewer throws. Any points after index 2 are ignored. The layer is cleared first, so a
        /// failed call leaves it holding only the partly added lines.
        /// </summary>
        public bool InitLayer(List<List<Vector2>> lines)
        {
            Layer.Clear();

            for (int ii = 0; ii < lines.Count; ++ii)
            {
                List<Vector2> line = lines[ii];
                Vector2 start = line[0];
                Vector2 end = line[1];
                Layer.AddLine(start, end);

                // A third point is an arc centre. The segment that AddLine just created is read
                // back as the last one in GetSegments, and that segment is bent into a circle
                // curve.
                if (line.Count == 3)
                {
                    Vector2 center = line[2];
                    CppSegment[] segments = Layer.GetSegments();
                    CppSegment segment = segments[segments.Length - 1];
                    int segCount = (int)CGMath.CalculateCircleCurveNumSides(start, end, center);
                    Layer.TurnSegment2CircleCurve(segment, center, segCount);
                }
            }

            // The result reports whether the lines formed a valid layer, which GetPolygon and
            // SerializeIn also require.
            return Layer.IsValid();
        }

        public Polygon GetPolygon()
        {
            if (Layer.IsValid())
            {
                // With rings A, B and C this yields (A minus B) minus C, so ring order decides
                // which ring is the outline.
                CppRing[] ringArray = Layer.GetRings();
                Polygon polygon = ringArray[0].GetPolygon();
                for(int itr = 1; itr < ringArray.Length; ++itr)
                {
                    polygon = GpcWrapper.Clip(GpcOperation.GPC_OP_DIFF, polygon, ringArray[itr].GetPolygon());
                }

                return polygon;
            }

            return null;
        }
        
        public List<Vector2> GetOperationPoints()
        {
            List<Vector2> points = new List<Vector2>();
            CppOperationVertex[] vertices = Layer.GetVertices();
            for (int ii = 0; ii < vertices.Length; ++ii)
            {
                points.Add(vertices[ii].GetPoint());
            }

            return points;
        }

        public string GetMaterialHashCode()
        {
            return m_Material.GetHashCode().ToString();
        }
        
        /// <summary>
        /// The base cleanup runs first. After that Layer is null, so any later call other than
        /// SerializeOut throws.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();

            Layer.Destory();
            Layer = null;
        }

        public override void ChangeMaterialPure(EmMaterial mat , object data)
        {
            m_Material = mat;
        }


        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Returns false when there is no Layer node or the loaded layer is invalid, and in
            // that case the material is left unchanged.
            XmlNode layerNode = parent.SelectSingleNode("Layer");
            if (layerNode != null)
            {
                Layer.SerializeIn(layerNode);
                if (Layer.IsValid())
                {
                    EmMaterial mat;
                    // The material node is optional, and the current material is kept when it is
                    // absent.
                    if (XmlWrapper.GetMaterial(parent, "Material", out mat))
                    {
                        m_Material = mat;
                    }
                    return true;
                }
            }

            return false;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            if (Layer != null)
            {
                // Layer and Material are written as siblings under parent, which is the shape
                // SerializeIn reads back.
                XmlNode layerNode = doc.CreateNode(XmlNodeType.Element, "Layer" , null);
                parent.AppendChild(layerNode);
                Layer.SerializeOut(doc, layerNode);
                
                XmlWrapper.CreateMaterialNode(doc, parent, "Material", m_Material);
            }
        }
    }
}
