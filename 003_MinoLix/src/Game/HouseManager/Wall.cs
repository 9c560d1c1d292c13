/*
 * Models one wall of a floor as a logic object tied to a CppSegment from the floor's operation
 * layer. It holds thickness, height, an outline polygon with its triangle strip and edge lines,
 * and a list of FaceInfo entries, each holding a normal, a material and a room owner. Faces are
 * found by comparing normals within 0.001, and material picks pass through ChangeMaterialPure to
 * ChangeFaceMateiral and then ChangeSingleFaceMateiral. Segment must be set by Init or SerializeIn
 * before geometry, length or serialization methods are used. Height and thickness changes reach
 * observers through WallHeightChanged and WallThicknessChanged events.
 */
using UnityEngine;
using MinoLix.CPPOPERATIONLAYER;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Xml;
using alteNex.selroRex;
using MinoLix;
using MinoLix.Core;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Owned by the Floor passed to the constructor, and most methods reach that floor's OpLayer
    /// through GetOwner&lt;Floor&gt;().
    /// </summary>
    public class Wall : MinoLix.LogicObject, DescribeMgr.ISegmentDescribable
    {
        public CppSegment Segment { get; private set; }
        public bool IsMain { get; private set; }
        public bool IsSpecial { get; private set; }

        /// <summary>
        /// The setter does not notify anyone. Callers must call OnSetThickness afterwards, and two
        /// sets with no OnSetThickness between them overwrite the first old value.
        /// </summary>
        public float Thickness
        {
            get { return m_fThickness; }
            set
            {
                // OnSetThickness runs after the new value is set, so it scales the holes from this.
                m_fOldThickness = m_fThickness;
                m_fThickness = value;
            }
        }
        private float m_fThickness = DefaultProperty.WALL_THICKNESS;
        private float m_fOldThickness = DefaultProperty.WALL_THICKNESS;
        /// <summary>
        /// Replaced by the owning floor's height in the constructor.
        /// </summary>
        public float Height { get; private set; } = DefaultProperty.MIN_FLOOR_HEIGHT;
        public Vector2 InterStart { get; set; }
        public Vector2 InterEnd { get; set; }
        /// <summary>
        /// Polygon and DrawData are replaced together by UpdatePolygon.
        /// </summary>
        public GPCWrapper.Polygon Polygon { get; private set; } = new GPCWrapper.Polygon();
        public GPCWrapper.Tristrip DrawData { get; private set; } = new GPCWrapper.Tristrip();
        /// <summary>
        /// Outline edges that touch neither end of the segment, rebuilt by UpdatePolygon.
        /// </summary>
        public List<Segment2D> DrawLines { get; private set; } = new List<Segment2D>();
        /// <summary>
        /// Faces are told apart by normal, not by index, in every lookup below.
        /// </summary>
        public List<FaceInfo> Faces { get; private set; } = new List<FaceInfo>();
        /// <summary>
        /// Area of the first non-hole contour, updated only when UpdatePolygon gets a non-empty
        /// list.
        /// </summary>
        public float Acreage { get; private set; }

        public Wall(Floor floor)
        {
            m_Owner = floor;
            Height = floor.GetHeight();
        }

        public void Init(CppSegment seg)
        {
            Segment = seg;
        }

        /// <summary>
        /// Rebuilds the outline from vList, which is reversed in place if needed so the stored
        /// polygon is always counter-clockwise; an empty list leaves an empty polygon.
        /// </summary>
        public void UpdatePolygon(List<Vector2> vList)
        {
            DrawLines.Clear();
            if (vList.Count > 0)
            {
                // The segment's first and last points, used below to drop the outline edges that
                // meet them.
                var pts = Segment.GetPoints();
                var sP = pts[0];
                var eP = pts[pts.Count - 1];
                if (!vList.IsPolygonInClockOrder())
                {
                    vList.Reverse();
                }
                Polygon = new GPCWrapper.Polygon();
                // The whole vertex list goes in as a single contour, so GetContourNotHole(0) and
                // GetContour(0) refer to it.
                Polygon.AddContour(new GPCWrapper.VertexList(vList.ToArray()), false);
                Polygon.Ordering();
                Acreage = CGMath.PolyArea(Polygon.GetContourNotHole(0));

                // The index ii wraps to 0, so the closing edge from the last vertex to the first
                // is also tested.
                for (int i = 0; i < vList.Count; ++i)
                {
                    int ii = (i + 1) % vList.Count;
                    // An edge is kept only when neither end lies within 0.001 of either segment
                    // end. For example, an outline A, sP, B, C, eP, D drops A-sP, sP-B, C-eP and
                    // eP-D, leaving B-C and D-A.
                    if (!CGMath.IsZeroVector2(vList[i] - sP, 0.001f) && !CGMath.IsZeroVector2(vList[i] - eP, 0.001f)
                        && !CGMath.IsZeroVector2(vList[ii] - sP, 0.001f) && !CGMath.IsZeroVector2(vList[ii] - eP, 0.001f))
                    {
                        var line = new Segment2D(vList[i], vList[ii]);
                        DrawLines.Add(line);
                    }
                }
            }
            else
            {
                Polygon = new GPCWrapper.Polygon();
            }
            // Both branches assign a new polygon, so the tristrip is rebuilt from the current
            // outline, and an empty outline gives an empty strip.
            DrawData = Polygon != null ? Polygon.ToTristrip() : new GPCWrapper.Tristrip();
        }

        /// <summary>
        /// Clears IsSpecial. Together with SetSpecialWall(true) clearing IsMain, these setters
        /// never leave both flags true.
        /// </summary>
        public void SetMainWall(bool bMainWall)
        {
            this.IsMain = bMainWall;
            this.IsSpecial = false;
        }

        public void SetSpecialWall(bool bSpecial)
        {
            this.IsSpecial = bSpecial;
            if (IsSpecial)
            {
                IsMain = false;
            }
        }

        public bool IsCircleCurve()
        {
            return Segment is CppCircleCurve;
        }

        /// <summary>
        /// Reads the owning floor's height and goes through SetHeight, so observers are notified.
        /// </summary>
        public void SetFloorHeight()
        {
            var floor = GetOwner<Floor>();
            float floorH = floor.GetHeight();
            this.SetHeight(floorH);
        }

        public void SetHeight(float height)
        {
            Height = height;
            Notify(new WallHeightChanged());
        }

        /// <summary>
        /// A non-special wall ignores fHeight and follows its floor's height.
        /// </summary>
        public void SetSpecialHeight(float fHeight)
        {
            if (IsSpecial)
            {
                SetHeight(fHeight);
            }
            else
            {
                SetFloorHeight();
            }
        }

        /// <summary>
        /// Sums straight distances between consecutive segment points. For example, (0,0), (3,4),
        /// (3,10) gives 5 + 6 = 11, and a single point gives 0.
        /// </summary>
        public float GetLength()
        {
            float length = 0.0f;
            var pts = Segment.GetPoints();
            var startP = pts[0];
            for (int i = 1; i < pts.Count; ++i)
            {
                var endP = pts[i];
                float dx = endP.x - startP.x;
                float dy = endP.y - startP.y;

                length += Mathf.Sqrt(dx * dx + dy * dy);
                startP = endP;
            }

            return length;
        }

        public Vector2 GetDir()
        {
            return GetOwner<Floor>().OpLayer.GetSegmentDir(Segment);
        }

        public Vector2 GetNormal()
        {
            return GetOwner<Floor>().OpLayer.GetSegmentFaceRingNormal(Segment);
        }

        /// <summary>
        /// Writes format version 1.1, which SerializeIn checks to decide whether faces load as
        /// saved. Floats use three decimals, so 0.24 is written as "0.240".
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            var node = doc.CreateNode(XmlNodeType.Element, "Wall", null);
            parent.AppendChild(node);
            DataMgr.XmlWrapper.CreateAttribute(doc, node, "Version", "1.1");
            DataMgr.XmlWrapper.CreateNode(doc, node, "SegID", Segment.GetID().ToString());
            DataMgr.XmlWrapper.CreateNode(doc, node, "Thickness", Thickness.ToString("f3"));
            DataMgr.XmlWrapper.CreateNode(doc, node, "Height", Height.ToString("f3"));
            DataMgr.XmlWrapper.CreateNode(doc, node, "MainWall", IsMain.ToString());
            DataMgr.XmlWrapper.CreateNode(doc, node, "SpecialWall", IsSpecial.ToString());

            var faceList = DataMgr.XmlWrapper.CreateSubNode(doc, node, "Faces");
            for (int i = 0; i < Faces.Count; ++i)
            {
                var subNode = DataMgr.XmlWrapper.CreateSubNode(doc, faceList, "Face");
                Faces[i].SerializeOut(doc, subNode);
            }
        }

        /// <summary>
        /// Reads in this order: segment, thickness, special flag and height, main flag, then faces.
        /// It returns false only when the segment cannot be resolved, and in that case nothing else
        /// is read.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {

            if (!SerializeInSegment(parent)) { return false; }

            var strThickness = DataMgr.XmlWrapper.GetNodeValue(parent, "Thickness");
            if (float.TryParse(strThickness, out float fBuf))
            {
                // Goes through the Thickness setter, so m_fOldThickness also changes, but
                // OnSetThickness is not called here.
                Thickness = float.Parse(strThickness);
            }



            var strSpecialWall = DataMgr.XmlWrapper.GetNodeValue(parent, "SpecialWall");
            if (!string.IsNullOrEmpty(strSpecialWall))
            {
                // bool.Parse accepts only "True" or "False" in any letter case and throws on other
                // text.
                var bSpecial = bool.Parse(strSpecialWall);
                this.SetSpecialWall(bSpecial);
                string strHeight = DataMgr.XmlWrapper.GetNodeValue(parent, "Height");
                if (string.IsNullOrEmpty(strHeight))
                {
                    SetFloorHeight();
                }
                else
                {
                    // Sets Height directly, so no WallHeightChanged is sent while loading.
                    Height = float.Parse(strHeight);
                }
            }
            else
            {
                this.SetSpecialWall(false);
                SetFloorHeight();
            }
      

            // The main flag is read only for non-special walls. A main wall then takes the floor
            // height, which overrides any saved Height: a saved 3.2 on a 2.8 floor ends at 2.8.
            if (!IsSpecial)
            {
                string strMainWall = DataMgr.XmlWrapper.GetNodeValue(parent, "MainWall");
                if (string.IsNullOrEmpty(strMainWall))
                {
                    SetMainWall(false);
                }
                else
                {
                    var isMainWall = bool.Parse(strMainWall);
                    this.SetMainWall(isMainWall);
                    if (isMainWall)
                    {
                        SetFloorHeight();
                    }
                }
            }

            // A missing or unparseable Version attribute is treated as 1.0.
            if (!float.TryParse(DataMgr.XmlWrapper.GetAttribute(parent, "Version"), out float version))
            {
                version = 1.0f;
            }
            // Faces load as saved unless the data is version 1.0 and the wall is a circle curve.
            // That case goes to the regrouping branch below.
            if (version > 1.0f || !(Segment is CppCircleCurve))
            {

                var faceList = parent.SelectSingleNode("Faces");
                if (faceList != null)
                {
                    var subNodes = faceList.SelectNodes("Face");
                    if (subNodes != null)
                    {
                        Faces.Clear();
                        foreach (XmlNode node in subNodes)
                        {
                            var faceInfo = new FaceInfo();
                            faceInfo.SerializeIn(doc, node);
                            Faces.Add(faceInfo);
                        }
                    }
                }
            }
            else
            {
                var faceList = parent.SelectSingleNode("Faces");
                if (faceList != null)
                {
                    var subNodes = faceList.SelectNodes("Face");
                    if (subNodes != null)
                    {
                        Faces.Clear();
                        // Normals are grouped by material name. The first material object seen for
                        // each name is kept, and faces without a material are dropped.
                        var facePointMap = new Dictionary<string, List<Vector3>>();
                        var faceMatMap = new Dictionary<string, EmMaterial>();
                        foreach (XmlNode node in subNodes)
                        {
                            var faceInfo = new FaceInfo();
                            faceInfo.SerializeIn(doc, node);
                            if (null != faceInfo.m_Material)
                            {
                                if(facePointMap.TryGetValue(faceInfo.m_Material.Name, out List<Vector3> points))
                                {
                                    points.Add(faceInfo.m_vNormal);
                                }
                                else
                                {
                                    facePointMap.Add(faceInfo.m_Material.Name, new List<Vector3> { faceInfo.m_vNormal });
                                    faceMatMap.Add(faceInfo.m_Material.Name, faceInfo.m_Material);
                                }
                            }

                        }

                        // With one material, two faces get GetNormal() and its opposite with that
                        // material, and no room owner.
                        if(facePointMap.Count == 1)
                        {
                            FaceInfo faceInfo = new FaceInfo();
                            faceInfo.m_Material = faceMatMap[faceMatMap.Keys.ToList()[0]];
                            faceInfo.m_vNormal = GetNormal().Vector2ToVector3();
                            Faces.Add(faceInfo);
                            FaceInfo faceInfo1 = new FaceInfo();
                            faceInfo1.m_Material = faceMatMap[faceMatMap.Keys.ToList()[0]];
                            faceInfo1.m_vNormal = (-GetNormal()).Vector2ToVector3();
                            Faces.Add(faceInfo1);
                        }
                        else
                        {
                            // With several materials, each one gets a single face whose normal is
                            // the normalized sum of its normals. For example, (1,0,0) and (0,0,1)
                            // give about (0.707,0,0.707), and opposite normals sum to zero, which
                            // Unity's Normalize leaves as zero. No materials at all leaves Faces
                            // empty.
                            foreach (var item in facePointMap)
                            {
                                Vector3 resultVec = Vector3.zero;
                                for (int index = 0; index < item.Value.Count; ++index)
                                {
                                    resultVec += item.Value[index];
                                }

                                resultVec.Normalize();
                                FaceInfo faceInfo = new FaceInfo();
                                faceInfo.m_Material = faceMatMap[item.Key];
                                faceInfo.m_vNormal = resultVec;
                                Faces.Add(faceInfo);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// New-layer data looks the segment up by SegID. Older data converts the RP Start and End
        /// integers through the floor. The result is false when RP is missing or no segment is
        /// found.
        /// </summary>
        protected bool SerializeInSegment(XmlNode parent)
        {
            var floor = GetOwner<Floor>();

            if(TSingleton<House>.Instance().IsNewLayerVersion())
            {
                DataMgr.XmlWrapper.GetInt(parent, "SegID", out int id);
                Segment = floor.OpLayer.GetSegmentByID(id);
            }
            else
            {
                var RP = parent.SelectSingleNode("RP");
                if (RP == null) { return false; }

                var strBuf = DataMgr.XmlWrapper.GetNodeValue(RP, "Start");
                var strEnd = DataMgr.XmlWrapper.GetNodeValue(RP, "End");
                Segment = floor.ConvertToNewSegment(int.Parse(strBuf), int.Parse(strEnd));
            }

            return Segment != null;
        }

        /// <summary>
        /// Returns the first edge, across all contours and including each closing edge, whose
        /// VectorNormal(p1 - p2) is within 0.001 of vNormal. It returns null when no edge matches.
        /// </summary>
        public Segment2D GetSegment2D(Vector2 vNormal)
        {
            if (Polygon == null)
            {
                return null;
            }
            for (var i = 0; i < Polygon.NofContours; ++i)
            {
                var points = Polygon.GetContour(i);
                for (var j = 0; j < points.Length; ++j)
                {
                    var p1 = points[j];
                    var p2 = points[(j + 1) % points.Length];
                    if (CGMath.IsZeroVector2(CGMath.VectorNormal(p1 - p2) - vNormal, 0.001f))
                    {
                        return new Segment2D(p1, p2);
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Matches an edge given in either direction, using Vector2 equality rather than the 0.001
        /// tolerance used elsewhere.
        /// </summary>
        public Segment2D GetSegment2D(Vector2 start, Vector2 end)
        {
            if (Polygon == null)
            {
                return null;
            }
            for (var i = 0; i < Polygon.NofContours; ++i)
            {
                var points = Polygon.GetContour(i);
                for (var j = 0; j < points.Length; ++j)
                {
                    var p1 = points[j];
                    var p2 = points[(j + 1) % points.Length];
                    if (p1 == start && p2 == end || p1 == end && p2 == start)
                    {
                        return new Segment2D(p1, p2);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The new face gets the default wall material and edge points from the outline. The return
        /// value is its index in Faces.
        /// </summary>
        public int AddFace(Vector3 vNormal, Room owner)
        {
            var faceInfo = new FaceInfo();
            faceInfo.m_vNormal = vNormal;
            faceInfo.m_Material = DefaultProperty.WALL_MATERIAL;
            faceInfo.m_Owner = owner;
            UpdateFacePoints(faceInfo);
            Faces.Add(faceInfo);
            return Faces.Count - 1;
        }

        /// <summary>
        /// Searches only the first contour, with a tighter 0.0001 tolerance, for the edge whose
        /// negated normal matches the face normal. Start and End are stored reversed, next vertex
        /// first. With no match they stay unchanged.
        /// </summary>
        public void UpdateFacePoints(FaceInfo info)
        {
            if (Polygon == null) { return; }

            var contour = Polygon.GetContour(0);
            if (contour == null) { return; }

            var normal2D = CGMath.Vector3ToVector2(info.m_vNormal);
            for (var i = 0; i < contour.Length; ++i)
            {
                var j = (i + 1) % contour.Length;
                var vNormal = -CGMath.VectorNormal(contour[j] - contour[i]);
                if (CGMath.IsZeroVector2(normal2D - vNormal, 0.0001f))
                {
                    info.Start = contour[j];
                    info.End = contour[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first face whose normal is within 0.001 of vNormal, or null.
        /// </summary>
        public FaceInfo GetFaceInfo(Vector3 vNormal)
        {
            var infos = Faces.Where(info => CGMath.IsZeroVector(vNormal - info.m_vNormal, 0.001f)).ToList();
            if (infos != null && infos.Count > 0)
            {
                return infos[0];
            }

            return null;
        }

        /// <summary>
        /// Compares owners by reference, so faces with a null owner are returned for a null room.
        /// </summary>
        public List<FaceInfo> GetFaces(Room room)
        {
            return Faces.Where(info => info.m_Owner == room).ToList();
        }

        public bool FaceToRoom(Room room)
        {
            for (int i = 0; i < Faces.Count; ++i)
            {
                if (Faces[i].m_Owner == room)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same first-match rule as GetFaceInfo, returning that face's owner or null.
        /// </summary>
        public Room GetFaceOwner(Vector3 vNormal)
        {
            var infos = Faces.Where(info => CGMath.IsZeroVector(vNormal - info.m_vNormal, 0.001f)).ToList();
            if (infos != null && infos.Count > 0)
            {
                return infos[0].m_Owner;
            }
            return null;
        }
        /// <summary>
        /// Straight walls and side hits on curved walls use the hit normal directly. For other hits
        /// on a curve, the wall normal's sign is set by IsNegativeCurveSide, and the face is chosen
        /// by whether the hit lies beyond the radius. For example, with radius 5 a hit 5.3 from the
        /// centre uses normal1.
        /// </summary>
        public void ChangeFaceMateiral(HitPolygonInfo hitInfo, EmMaterial material)
        {
            if (!(Segment is CppCircleCurve))
            {
                ChangeSingleFaceMateiral(hitInfo.Normal, material);
                return;
            }

            if (hitInfo.PolyFlag != selroRex.PolygonFlags.Wall_Side)
            {
                var cppCurve = Segment as CppCircleCurve;
                var opLayer = GetOwner<Floor>().OpLayer;
                Vector2 startP = default, endP = default;
                opLayer.GetCurveEndPoints(cppCurve, out startP, out endP);
                Vector2 normal1, normal2;
                var faceNormal = GetNormal();
                if (opLayer.IsNegativeCurveSide(cppCurve, startP, endP))
                {
                    normal1 = -faceNormal;
                    normal2 = faceNormal;
                }
                else
                {
                    normal1 = faceNormal;
                    normal2 = -faceNormal;
                }

                var dis = Vector2.Distance(opLayer.GetCircleCurveCenterPoint(cppCurve), hitInfo.HitPoint.Vector3ToVector2());
                if (dis > cppCurve.GetRadius())
                {
                    ChangeSingleFaceMateiral(normal1, material);
                }
                else
                {
                    ChangeSingleFaceMateiral(normal2, material);
                }
            }
            else
            {
                ChangeSingleFaceMateiral(hitInfo.Normal, material);
            }
        }

        /// <summary>
        /// Changes only the first face within 0.001 of vNormal. With no match nothing changes.
        /// </summary>
        public void ChangeSingleFaceMateiral(Vector3 vNormal, EmMaterial material)
        {
            var face = Faces.Find(test => CGMath.IsZeroVector(vNormal - test.m_vNormal, 0.001f));
            if (face != null)
            {
                face.m_Material = material;
            }
        }

        /// <summary>
        /// Returns the first face that has a room owner and whose normal points against vForward.
        /// For example, forward (0,0,1) and normal (0,0,-1) give a dot product of -1, so that face
        /// is returned. With no such face the result is zero.
        /// </summary>
        public Vector3 GetFaceNormal(Vector3 vForward)
        {
            for (int i = 0; i < Faces.Count; ++i)
            {
                if (Faces[i].m_Owner != null && Vector3.Dot(vForward, Faces[i].m_vNormal) < -0.0001f)
                {
                    return Faces[i].m_vNormal;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Order matters here: drag infos are refreshed first, then holes are rescaled, then
        /// observers are notified.
        /// </summary>
        public void OnSetThickness()
        {
            GetOwner<Floor>().UpdateDragInfos();

            UpdateWallHolesByThickness(Thickness);
            Notify(new WallThicknessChanged() { });
        }

        /// <summary>
        /// Scales hole depth by new over old thickness, e.g. 0.12 / 0.24 halves it.
        /// </summary>
        private void UpdateWallHolesByThickness(float fNewValue)
        {
            // Only holes owned by this wall are rescaled, and only along z, with their resize
            // reapplied.
            var holes = GetOwner<Floor>().GetWallHoles();
            var fRatio = fNewValue / m_fOldThickness;
            foreach (var hole in holes)
            {
                if (hole.GetOwner<Wall>().Equals(this))
                {
                    hole.GetDragInfo().m_vScale.z *= fRatio;
                    hole.UpdateResize();
                }
            }
        }

        /// <summary>
        /// Only notifies observers. Nothing is recomputed here.
        /// </summary>
        public void OnSetLength()
        {
            Notify(new WallLengthChanged() { });
        }

        /// <summary>
        /// Averages the segment's points instead of taking the midpoint by length. For example,
        /// (0,0), (4,0), (4,2) gives about (2.67,0.67). No points gives zero.
        /// </summary>
        public Vector2 GetWallCenterPos()
        {
            var pts = Segment.GetPoints();
            if (pts.Count < 1)
            {
                return Vector2.zero;
            }

            float x = 0, y = 0;
            for (int i = 0; i < pts.Count; ++i)
            {
                x += pts[i].x;
                y += pts[i].y;
            }
            return new Vector2(x / pts.Count, y / pts.Count);
        }

        /// <summary>
        /// Uses the bounding box of the first contour: its x size, then Height, then its y size as
        /// depth.
        /// </summary>
        public Vector3 GetWallSize()
        {
            var rect = CGMath.GetBoxRect(Polygon.Contour[0].ToPoints());
            return new Vector3(rect.size.x, Height, rect.size.y);
        }

        /// <summary>
        /// True when the room's related ring ID is among the segment's related ring IDs.
        /// </summary>
        public bool IsPartOfRoom(Room room)
        {
            var pRing = room.ReleatedRing;
            if (Segment.GetReleatedRingIDs().ToList().Contains(pRing.GetID()))
            {
                return true;
            }
            return false;
        }

        public int GetReleatedRingsCount()
        {
            return Segment.GetReleatedRingsCount();
        }

        /// <summary>
        /// An empty material is ignored. Any data that is not a HitPolygonInfo is logged as an
        /// error and changes nothing.
        /// </summary>
        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty()) return;

            var hitInfo = data as HitPolygonInfo;
            if (hitInfo == null)
            {
                Debug.LogError("HitPolygonInfo is null, change material failed");
                return;
            }
            this.ChangeFaceMateiral(hitInfo, mat);
        }

        public Vector2 GetSegStart()
        {
            return this.GetOwner<Floor>().OpLayer.GetSegmentStartPoint(this.Segment);
        }
        public Vector2 GetSegEnd()
        {
            return this.GetOwner<Floor>().OpLayer.GetSegmentEndPoint(this.Segment);
        }

        /// <summary>
        /// Opposite of GetNormal.
        /// </summary>
        public Vector2 GetSegNormal()
        {
            return -this.GetNormal();
        }

    }
}
