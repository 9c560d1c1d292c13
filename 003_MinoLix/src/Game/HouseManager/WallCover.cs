/*
 * Stores one material per 2D edge in MatMap for a wall covering on a floor, and builds CSG brushes
 * from the floor's wall regions. A material pick reuses a mapped edge under the hit point, or else
 * takes a room inner-contour edge there. RemoveInvalid drops mappings whose edge no longer matches
 * any room edge. MatMap is written and read as MaterialMap XML nodes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using alteNex.selroRex;

namespace MinoLix.Game.HouseManager
{
    public class WallCover : LogicObject
    {
        public BrushFlag BrushFlag;
        public Dictionary<Segment2D, EmMaterial> MatMap = new Dictionary<Segment2D, EmMaterial>();
        public WallCover(Floor floor, BrushFlag flag)
        {
            SetOwner(floor);
            BrushFlag = flag;
        }
        /// <summary>
        /// An existing key is tried first, so repeated picks on one edge overwrite its entry
        /// instead of adding a near-duplicate. A point on no edge changes nothing.
        /// </summary>
        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            var vPoint = (data as HitPolygonInfo).HitPoint.Vector3ToVector2();
            var key = GetExistSeg2D(vPoint);
            if (key == null)
            {
                key = GetRoomSeg2D(vPoint);
            }
            if (key != null)
            {
                MatMap[key] = mat;
            }
        }
        /// <summary>
        /// Each wall-region contour becomes one brush at fStartHeight: a hole subtracts, any other
        /// contour adds. Added brushes come first, so contours [outer0, hole1, outer2] give add0,
        /// add2, sub1, and names keep the contour index, such as "WallCover_1_sub".
        /// </summary>
        public List<BrushData> CreateBrushDatas(float fStartHeight, float fThickness)
        {
            var walls = GetOwner<Floor>().GetWallRegions();
            List<BrushData> mainDatas = new List<BrushData>();
            List<BrushData> subDatas = new List<BrushData>();
            for (int i = 0; i < walls.NofContours; ++i)
            {

                var vertexs = walls.Contour[i].ToPoints().ToList();
                // Contours are made counter-clockwise so face points share one winding before CSG.
                if (!vertexs.IsPolygonInClockOrder()) { vertexs.Reverse(); }

                var facePoints = new List<Vector3>();
                for (int j = 0; j < vertexs.Count; ++j)
                {
                    facePoints.Add(vertexs[j].Vector2ToVector3(fStartHeight));
                }
                var bHole = walls.ContourIsHole[i];

                var brushData = new BrushData();
                brushData.m_objOwner = this;
                brushData.m_eFlag = this.BrushFlag;
                brushData.m_eCsgMode = bHole ? global::alteNex.selroRex.BrushType.Type_Subtract : global::alteNex.selroRex.BrushType.Type_Add;
                brushData.m_FacePoints = facePoints;
                brushData.m_fThickness = fThickness;
                brushData.m_Material = DefaultProperty.WALL_MATERIAL;
                brushData.name = string.Format("WallCover_{0}_{1}", i, bHole ? "sub" : "add");
                if (bHole)
                {
                    subDatas.Add(brushData);
                }
                else
                {
                    mainDatas.Add(brushData);
                }
            }

            var datas = new List<BrushData>();
            datas.AddRange(mainDatas);
            datas.AddRange(subDatas);
            return datas;
        }

        /// <summary>
        /// Returns the first key, in dictionary enumeration order, with the point within 0.001 of
        /// its segment.
        /// </summary>
        Segment2D GetExistSeg2D(Vector2 vPoint)
        {
            foreach (var item in MatMap)
            {
                if (CGMath.IsPointOnSegment(item.Key.Start, item.Key.End, vPoint, 0.001f))
                {
                    return item.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Same test as GetExistSeg2D, returning the mapped material or null.
        /// </summary>
        public EmMaterial GetMat(Vector2 vPoint)
        {
            foreach (var item in MatMap)
            {
                if (CGMath.IsPointOnSegment(item.Key.Start, item.Key.End, vPoint, 0.001f))
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks rooms in order and returns the first inner-contour edge under the point, or null.
        /// </summary>
        Segment2D GetRoomSeg2D(Vector2 vPoint)
        {
            var rooms = GetOwner<Floor>().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                var contour = rooms[i].GetInnerContourPoints();
                for (int j = 0; j < contour.Count; ++j)
                {
                    var points = contour[j];
                    if (points.Count <= 0) continue;

                    // Appending the first point makes the last edge, back to the start, part of
                    // the loop.
                    points.Add(points[0]);
                    for (int k = 0; k < points.Count - 1; ++k)
                    {
                        var a = points[k];
                        var b = points[k + 1];
                        if (CGMath.IsPointOnSegment(a, b, vPoint, 0.001f))
                        {
                            return new Segment2D(a, b);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps a key only if some room inner-contour edge equals it within 0.001. With no rooms,
        /// every mapping is removed.
        /// </summary>
        public void RemoveInvalid()
        {
            // Keys are copied first so entries can be removed from MatMap during the loop.
            var keys = new List<Segment2D>(MatMap.Keys);
            if (keys.Count <= 0) return;

            var contours = new List<List<List<Vector2>>>();
            var rooms = GetOwner<Floor>().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                contours.Add(rooms[i].GetInnerContourPoints());
            }

            for (int m = 0; m < keys.Count; ++m)
            {
                var key = keys[m];
                var isFind = false;
                for (int i = 0; i < contours.Count; ++i)
                {
                    var contour = contours[i];
                    for (int j = 0; j < contour.Count; ++j)
                    {
                        var points = contour[j];
                        if (points.Count <= 0) continue;

                        // Closes each contour so its last edge is compared too.
                        points.Add(points[0]);
                        for (int k = 0; k < points.Count - 1; ++k)
                        {
                            var a = points[k];
                            var b = points[k + 1];
                            var seg2D = new Segment2D(a, b);
                            if (key.EqualsWithTolerance(seg2D, 0.001f))
                            {
                                isFind = true;
                                break;
                            }
                        }
                        if (isFind) break;
                    }
                    if (isFind) break;
                }

                if (!isFind)
                {
                    MatMap.Remove(key);
                }
            }
        }
        /// <summary>
        /// Adds to the existing MatMap without clearing it. An entry whose material cannot be read
        /// is skipped.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            var pMatMaps = parent.SelectNodes("MaterialMap");
            foreach (XmlNode pMatMap in pMatMaps)
            {
                var pSeg = pMatMap.SelectSingleNode("Segment");
                var pStart = pSeg.SelectSingleNode("Start");
                var pEnd = pSeg.SelectSingleNode("End");
                Vector2 vS;
                DataMgr.XmlWrapper.GetVector2(pStart, out vS);
                Vector2 vE;
                DataMgr.XmlWrapper.GetVector2(pEnd, out vE);
                EmMaterial mat;
                if (DataMgr.XmlWrapper.GetMaterial(pMatMap, "Material", out mat))
                {
                    MatMap.Add(new Segment2D(vS, vE), mat);
                }
            }
            return true;
        }
        /// <summary>
        /// Writes one MaterialMap node per entry: a Segment node with Start and End, then a
        /// Material node.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            foreach (var item in MatMap)
            {
                var pMatMap = doc.CreateNode(XmlNodeType.Element, "MaterialMap", null);
                parent.AppendChild(pMatMap);
                var pSeg = doc.CreateNode(XmlNodeType.Element, "Segment", null);
                pMatMap.AppendChild(pSeg);
                DataMgr.XmlWrapper.CreateVector2Node(doc, pSeg, "Start", item.Key.Start);
                DataMgr.XmlWrapper.CreateVector2Node(doc, pSeg, "End", item.Key.End);
                var pMat = doc.CreateNode(XmlNodeType.Element, "Material", null);
                item.Value.SerializeOut(doc, pMat);
                pMatMap.AppendChild(pMat);
            }
        }
    }
}
