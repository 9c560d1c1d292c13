/*
 * Builds skirting-line pieces along room floor outlines, either for every floor or for a single
 * room. Each room's floor polygon has its floor-hole areas cut out and is turned into oriented
 * segments. Each segment is cut by raycasts against temporary box colliders on the walls' windows
 * and doors, wall holes and rails. Those colliders are enabled before a pass and disabled after
 * it, so the raycasts in GenerateSkirtingLines must run inside that window. The remaining pieces
 * are handed to a coroutine queue. mLastCreatedSeg carries the previous piece between spawns so
 * that corners can be lengthened.
 */
using MinoLix;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.GPCWrapper;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Game.FloorHoleOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MinoLix.Game
{
    public class SkirtingLineOperation : TSingleton<SkirtingLineOperation>
    {
        /// <summary>
        /// Resolved once on first use and then reused.
        /// </summary>
        private string m_AssetPath = null;
        private GameObject m_SkirtingLineParent = null;
        /// <summary>
        /// Created on demand at the origin with no rotation. A destroyed parent compares equal to
        /// null under Unity's object equality, so it is rebuilt.
        /// </summary>
        private GameObject SkirtingLineParent
        {
            get
            {
                if (m_SkirtingLineParent == null)
                {
                    m_SkirtingLineParent = new GameObject("SkirtingLineParent");
                    m_SkirtingLineParent.transform.position = Vector3.zero;
                    m_SkirtingLineParent.transform.eulerAngles = Vector3.zero;
                }
                return m_SkirtingLineParent;
            }
        }
        /// <summary>
        /// Every skirting piece is spawned through this queue. It is reset only by
        /// CreateAllSkirtingLines.
        /// </summary>
        private CoroutineQueue m_AyncLoads = new CoroutineQueue(3);
        /// <summary>
        /// Reset by CreateAllSkirtingLines but not by CreateRoomSkirtingLines, so a single-room
        /// rebuild can link to the last piece built earlier.
        /// </summary>
        private Segment2D mLastCreatedSeg = null;

        /// <summary>
        /// y is the piece height and z its thickness. z offsets each piece from the wall and
        /// lengthens pieces at corners. x stays 1, and each piece's length comes from its scale
        /// instead.
        /// </summary>
        public Vector3 SkirtingLineSize { get; } = new Vector3(1, 0.12f, 0.018f);

        public string GetAssetPath()
        {
            if (string.IsNullOrEmpty(m_AssetPath))
                m_AssetPath = PathHelper.GetStreamAssetPath(DefaultProperty.SKIRTINGLINE_PATH);

            return m_AssetPath;
        }

        private void ClearCoroutineQueue()
        {
            m_AyncLoads.Reset();
        }

        /// <summary>
        /// Returns early after the reset when the house has no floors. Otherwise each floor is
        /// rebuilt in turn.
        /// </summary>
        public void CreateAllSkirtingLines()
        {
            ClearCoroutineQueue();
            mLastCreatedSeg = null;
            List<Floor> lstFloors = House.Instance().GetFloors();
            if (lstFloors.Count <= 0)
                return;
            for (int i = 0; i < lstFloors.Count; i++)
            {
                Floor floor = lstFloors[i];
                // Old pieces go first so that repeated calls do not stack duplicates.
                floor.DestroySkirtintLines();
                // Colliders must be live during the synchronous raycasts in
                // CreateSkirtingLinesByRooms and are turned off right after.
                CreateTempsCollider(floor);
                CreateSkirtingLinesByRooms(floor.GetRooms());
                CloseTempsCollider(floor);
            }
        }

        /// <summary>
        /// Only objects that have an owning wall get a collider, because that wall's thickness sets
        /// the collider depth.
        /// </summary>
        private void CreateTempsCollider(Floor floor)
        {
            List<WinDoorBase> winDoorBases = floor.GetWinDoors();
            for (int i = 0; i < winDoorBases.Count; i++)
            {
                var item = winDoorBases[i];
                if (item.GetOwner<Wall>() != null)
                    CreateTempBoxCollider(item.GetOwner<Wall>().Thickness, item);
            }

            List<WallHole> wallHoles = floor.GetWallHoles();
            for (int i = 0; i < wallHoles.Count; i++)
            {
                var item = wallHoles[i];
                if (item.GetOwner<Wall>() != null)
                    CreateTempBoxCollider(item.GetOwner<Wall>().Thickness, item);
            }

            List<Rail> rails = floor.GetRails();
            for (int i = 0; i < rails.Count; i++)
            {
                var item = rails[i];
                if (item.GetOwner<Wall>() != null)
                    CreateTempBoxCollider(item.GetOwner<Wall>().Thickness, item);
            }
        }

        /// <summary>
        /// Same as the floor version, but limited to objects on the walls of this room.
        /// </summary>
        private void CreateTempsCollider(Room room)
        {
            Floor floor = room.GetOwner<Floor>();
            List<Wall> walls = room.GetWalls();

            for (int j = 0; j < walls.Count; j++)
            {
                Wall wall = walls[j];
                List<WinDoorBase> winDoorBases = floor.GetWinDoors(wall);
                for (int i = 0; i < winDoorBases.Count; i++)
                {
                    var item = winDoorBases[i];
                    if (item.GetOwner<Wall>() != null)
                        CreateTempBoxCollider(item.GetOwner<Wall>().Thickness, item);
                }

                List<WallHole> wallHoles = floor.GetWallHoles(wall);
                for (int i = 0; i < wallHoles.Count; i++)
                {
                    var item = wallHoles[i];
                    if (item.GetOwner<Wall>() != null)
                        CreateTempBoxCollider(item.GetOwner<Wall>().Thickness, item);
                }

                List<Rail> rails = floor.GetRails(wall);
                for (int i = 0; i < rails.Count; i++)
                {
                    var item = rails[i];
                    if (item.GetOwner<Wall>() != null)
                        CreateTempBoxCollider(item.GetOwner<Wall>().Thickness, item);
                }
            }
        }

        /// <summary>
        /// Disables the colliders but leaves them attached, so CreateTempBoxCollider reuses them
        /// next time.
        /// </summary>
        private void CloseTempsCollider(Floor floor)
        {
            List<WinDoorBase> winDoorBases = floor.GetWinDoors();
            for (int i = 0; i < winDoorBases.Count; i++)
            {
                var item = winDoorBases[i];
                if (item.GetOwner<Wall>() != null)
                    CloseBoxCollider(item);
            }

            List<WallHole> wallHoles = floor.GetWallHoles();
            for (int i = 0; i < wallHoles.Count; i++)
            {
                var item = wallHoles[i];
                if (item.GetOwner<Wall>() != null)
                    CloseBoxCollider(item);
            }

            List<Rail> rails = floor.GetRails();
            for (int i = 0; i < rails.Count; i++)
            {
                var item = rails[i];
                if (item.GetOwner<Wall>() != null)
                    CloseBoxCollider(item);
            }
        }

        private void CloseTempsCollider(Room room)
        {
            Floor floor = room.GetOwner<Floor>();
            List<Wall> walls = room.GetWalls();

            for (int j = 0; j < walls.Count; j++)
            {
                Wall wall = walls[j];
                List<WinDoorBase> winDoorBases = floor.GetWinDoors(wall);
                for (int i = 0; i < winDoorBases.Count; i++)
                {
                    var item = winDoorBases[i];
                    if (item.GetOwner<Wall>() != null)
                        CloseBoxCollider(item);
                }

                List<WallHole> wallHoles = floor.GetWallHoles(wall);
                for (int i = 0; i < wallHoles.Count; i++)
                {
                    var item = wallHoles[i];
                    if (item.GetOwner<Wall>() != null)
                        CloseBoxCollider(item);
                }
            
                List<Rail> rails = floor.GetRails(wall);
                for (int i = 0; i < rails.Count; i++)
                {
                    var item = rails[i];
                    if (item.GetOwner<Wall>() != null)
                        CloseBoxCollider(item);
                }
            }
        }

        private void CreateSkirtingLinesByRooms(List<Room> rooms)
        {
            for (int i = 0; i < rooms.Count; i++)
            {
                CreateSkirtingLinesByRoom(rooms[i]);
            }
        }

        private void CreateSkirtingLinesByRoom(Room room)
        {
            // Rooms switched off by DeleteRoomSkirtingLines are skipped here, so even a full
            // rebuild leaves them bare.
            if (!room.AllowCreateSkirtingLine)
                return;

            List<Segment2D> lstSegment2Ds = GetRoomSkirtingLinePoints(room);
            if (lstSegment2Ds.Count <= 0)
                return;

            // Counts leading segments while the final segment ends where segment i starts, is
            // perpendicular to it and has a negative cross product with it. lastSeg is not
            // advanced inside the loop. For a square A,B,C,D whose corner D→A qualifies, i=0
            // counts 1. At i=1, D ends at A.Start, which differs from B.Start unless A has zero
            // length, so the loop breaks and gives 1.
            int skipSegments = 0;
            Segment2D lastSeg = lstSegment2Ds[lstSegment2Ds.Count - 1];
            for (int i = 0; i < lstSegment2Ds.Count; i++)
            {
                Segment2D curSeg = lstSegment2Ds[i];
                if (!CGMath.IsZeroVector2(lastSeg.End - curSeg.Start, 0.001f)) break;

                Vector2 lastDir = lastSeg.Direction();
                Vector2 curDir = curSeg.Direction();
                if (!CGMath.IsVertical(lastDir, curDir, 0.01f)) break;

                if (CGMath.VectorCross(lastDir, curDir) >= 0) break;
                skipSegments++;
            }

            // If every segment passes, the count equals the list size, the modulo turns it into 0,
            // and nothing is rotated.
            skipSegments = skipSegments % lstSegment2Ds.Count;
            if (skipSegments > 0)
            {
                // Moves the leading run to the end. In the example the order becomes B,C,D,A, so A
                // is generated right after D and GenerateOneSkirtingLine can lengthen it at that
                // corner.
                List<Segment2D> lstSkipSeg2Ds = lstSegment2Ds.GetRange(0, skipSegments);
                lstSegment2Ds.RemoveRange(0, skipSegments);
                lstSegment2Ds.AddRange(lstSkipSeg2Ds);
            }

            for (int i = 0; i < lstSegment2Ds.Count; i++)
            {
                GenerateSkirtingLines(room, lstSegment2Ds[i]);
            }
        }

        private List<Segment2D> GetRoomSkirtingLinePoints(Room room)
        {
            Polygon polygon = room.FloorPolygon;
            Floor floor = room.GetOwner<Floor>();
            int floorIndex = House.Instance().GetFloorIndex(floor);
            // Fills the shared FloorHoleAreas list for this floor and polygon. That list is read
            // and then cleared below.
            TSingleton<FloorHoleAreaOperation>.Instance().InitAreas(floorIndex, polygon);
            List<Polygon> lstAreapolygons = new List<Polygon>();
            List<FloorHoleArea> lstAreas = TSingleton<FloorHoleAreaOperation>.Instance().FloorHoleAreas;
            if (lstAreas.Count > 0)
            {
                for (int i = 0; i < lstAreas.Count; i++)
                {
                    var areaPolygon = lstAreas[i].GetPolygon();
                    lstAreapolygons.Add(areaPolygon);
                    // Each area is subtracted from the result of the previous subtraction. Its
                    // polygon is also kept so that edges running along it can be found below.
                    polygon = GpcWrapper.Clip(GpcOperation.GPC_DIFF, polygon, areaPolygon);
                }
                // Clears the singleton's list so that areas from this room are not reused for the
                // next one.
                lstAreas.Clear();
            }

            List<Segment2D> result = new List<Segment2D>();
            for (int i = 0; i < polygon.NofContours; i++)
            {
                List<Vector2> points = polygon.GetContour(i).ToList();
                // Outer contours are made clockwise and holes counter-clockwise, which gives every
                // segment a consistent normal side for wall lookup and for placement.
                if (polygon.ContourIsHole[i])
                {
                    if (CGMath.IsPolygonInClockOrder(points)) points.Reverse();
                }
                else
                {
                    if (!CGMath.IsPolygonInClockOrder(points)) points.Reverse();
                }

                // Starts from the last point so that the closing edge from the last point to the
                // first is included.
                Vector2 prevPoint = points[points.Count - 1];
                bool prevInAreaPolygons = false;
                for (int j = 0; j < lstAreapolygons.Count; j++)
                {
                    if (lstAreapolygons[j].PointTest(prevPoint, 0.001f, false))
                    {
                        prevInAreaPolygons = true;
                        break;
                    }
                }
                for (int j = 0; j < points.Count; j++)
                {
                    Vector2 curPoint = points[j];

                    bool curInAreaPolygons = false;
                    for (int k = 0; k < lstAreapolygons.Count; k++)
                    {
                        if (lstAreapolygons[k].PointTest(curPoint, 0.001f, false))
                        {
                            curInAreaPolygons = true;
                            break;
                        }
                    }

                    // An edge is dropped only when both of its ends lie on or inside some hole
                    // area, within 0.001. That removes the boundary left by the cut-outs. When
                    // there are no areas, every edge is kept.
                    if (!prevInAreaPolygons || !curInAreaPolygons)
                    {
                        Segment2D segment = new Segment2D(prevPoint, curPoint);
                        result.Add(segment);
                    }

                    prevPoint = curPoint;
                    prevInAreaPolygons = curInAreaPolygons;
                }
            }

            return result;
        }

        private void GenerateSkirtingLines(Room room, Segment2D seg2D)
        {
            Floor floor = room.GetOwner<Floor>();
            // Walls are matched by the segment and its normal. Only walls carrying doors, windows,
            // holes or rails matter, because only these have colliders.
            List<Wall> walls = floor.GetWalls(seg2D.Start, seg2D.End, seg2D.GetNormal());
            List<ObjectsOnWall> lstObjsOnWalls = new List<ObjectsOnWall>();
            for (int i = 0; i < walls.Count; i++)
            {
                ObjectsOnWall objsOnWall = new ObjectsOnWall(walls[i]);
                if (objsOnWall.winDoorBases.Count > 0 || objsOnWall.wallHoles.Count > 0 || objsOnWall.rails.Count > 0)
                    lstObjsOnWalls.Add(objsOnWall);
            }

            bool bGenerateSkirtLine = true;
            List<Vector2> points = new List<Vector2>();
            List<Collider> lstStartHitColliders = new List<Collider>();
            List<Collider> lstEndHitColliders = new List<Collider>();
            // With no such walls, the whole segment becomes one piece from Start to End.
            if (lstObjsOnWalls.Count > 0)
            {
                // Rays run at the piece's mid-height, so only objects reaching down to that height
                // cut the line.
                float skinLinePosY = GetSkirtingLineStartPositionY(floor);
                points = RayTest(CGMath.Vector2ToVector3(seg2D.Start, skinLinePosY), CGMath.Vector2ToVector3(seg2D.End, skinLinePosY),out lstStartHitColliders,out lstEndHitColliders);
                // No hits means the segment never crosses an object boundary. If any object on
                // these walls sits low, the whole segment is skipped rather than drawn through it.
                if (points.Count <= 0)
                {
                    Vector2 vNormal = seg2D.GetNormal();
                    for (int i = 0; i < lstObjsOnWalls.Count; i++)
                    {
                        if (!CanCreateSkirtlineByObjectsOnWall(lstObjsOnWalls[i], vNormal))
                        {
                            bGenerateSkirtLine = false;
                            break;
                        }
                    }
                }
            }

            if (bGenerateSkirtLine)
            {
                // Points are Start, the sorted hits, then End, and they are paired as 0-1, 2-3 and
                // so on. For a segment from 0 to 4 with a door spanning 1 to 2, the start ray hits
                // at 1 and the end ray at 2, giving pieces 0-1 and 2-4.
                List<Vector2> lstRealPoints = new List<Vector2>();
                lstRealPoints.Add(seg2D.Start);
                if (points.Count > 0)
                    lstRealPoints.AddRange(points);
                lstRealPoints.Add(seg2D.End);
                if (points.Count > 0)
                {
                    // Unity raycasts do not report a collider they start inside. If Start sits in
                    // a door spanning -1 to 1, only the end ray hits it, at 1, so Start is dropped
                    // and the single piece is 1-4.
                    if (lstStartHitColliders.Count + 1 == lstEndHitColliders.Count)
                    {
                        lstRealPoints.RemoveAt(0);
                    }
                    else if (lstStartHitColliders.Count == lstEndHitColliders.Count + 1)
                    {
                        lstRealPoints.RemoveAt(lstRealPoints.Count - 1);
                    }
                    else if (lstStartHitColliders.Count == lstEndHitColliders.Count)
                    {
                        // Colliders hit from both sides are ones the segment crosses. If exactly
                        // one is seen only from each side, both ends lie inside colliders and both
                        // ends are dropped.
                        int sameCount = 0;
                        for (int i = 0; i < lstStartHitColliders.Count; i++)
                        {
                            Collider startCollider = lstStartHitColliders[i];
                            for (int j = 0; j < lstEndHitColliders.Count; j++)
                            {
                                if (startCollider == lstEndHitColliders[j])
                                {
                                    sameCount++;
                                    break;
                                }
                            }
                        }

                        int startLeftCount = lstStartHitColliders.Count - sameCount;
                        int endLeftCount = lstEndHitColliders.Count - sameCount;
                        if (startLeftCount == endLeftCount && startLeftCount == 1)
                        {
                            lstRealPoints.RemoveAt(lstRealPoints.Count - 1);
                            lstRealPoints.RemoveAt(0);
                        }
                    }
                }
                // An odd point count left by these rules produces no piece at all.
                GenerateSkirtingLinesByPoints(room, lstRealPoints);
            }
        }

        /// <summary>
        /// With a start height of 0 the threshold is 0.06 + 0.03 = 0.09, so a door positioned at y
        /// 0 blocks the segment. Windows, doors and rails are tested by position only.
        /// </summary>
        private bool CanCreateSkirtlineByObjectsOnWall(ObjectsOnWall objsOnWall, Vector2 vNormal)
        {
            Floor floor = objsOnWall.wall.GetOwner<Floor>();
            for (int i = 0; i < objsOnWall.winDoorBases.Count; i++)
            {
                if (objsOnWall.winDoorBases[i].GetPosition().y < GetSkirtingLineStartPositionY(floor) + 0.03f)
                {
                    Debug.LogWarning(objsOnWall.wall.GetName() + " can't generate skirting line!");
                    return false;
                }
            }

            for (int i = 0; i < objsOnWall.wallHoles.Count; i++)
            {
                WallHole wallHole = objsOnWall.wallHoles[i];
                Vector3 vWallHolePosition = wallHole.GetPosition();
                List<Vector2> bottomPoints = wallHole.GetBottomPoints();
                // A low wall hole blocks the segment only if one of its bottom points lies exactly
                // on the wall's line (PointLineTest returns 0).
                Segment2D segment2D = objsOnWall.wall.GetSegment2D(vNormal);
                bool bLineContains = false;
                for (int j = 0; j < bottomPoints.Count; j++)
                {
                    if (0 == CGMath.PointLineTest(segment2D.Start, segment2D.Direction(), bottomPoints[j]))
                    {
                        bLineContains = true;
                        break;
                    }
                }

                if (vWallHolePosition.y < GetSkirtingLineStartPositionY(floor) + 0.03f && bLineContains)
                {
                    Debug.LogWarning(objsOnWall.wall.GetName() + " can't generate skirting line!");
                    return false;
                }
            }

            for (int i = 0; i < objsOnWall.rails.Count; i++)
            {
                if (objsOnWall.rails[i].GetPosition().y < GetSkirtingLineStartPositionY(floor) + 0.03f)
                {
                    Debug.LogWarning(objsOnWall.wall.GetName() + " can't generate skirting line!");
                    return false;
                }
            }

            return true;
        }

        private void GenerateSkirtingLinesByPoints(Room room, List<Vector2> lstPoints)
        {
            // An odd count means the pairing is broken, and nothing is built.
            if (lstPoints.Count % 2 != 0)
                return;
            for (int i = 0; i < lstPoints.Count; i += 2)
            {
                Segment2D seg2D = new Segment2D(lstPoints[i], lstPoints[i + 1]);
                // Pieces of 0.01 or shorter are skipped.
                if (seg2D.GetLength() > 0.01f)
                    m_AyncLoads.Run(GenerateOneSkirtingLineByCoroutine(room, seg2D), TSingletonComponent<SystemManager>.Instance().StartCoroutine);
            }
        }

        /// <summary>
        /// Wraps the synchronous build so the queue can schedule it. All work happens on the
        /// coroutine's first step.
        /// </summary>
        private IEnumerator GenerateOneSkirtingLineByCoroutine(Room room, Segment2D seg2D)
        {
            GenerateOneSkirtingLine(room, seg2D);
            yield break;
        }
        
        private void GenerateOneSkirtingLine(Room room, Segment2D seg2D)
        {
            Floor floor = room.GetOwner<Floor>();
            // Centers the piece vertically, so its bottom sits at the floor's start height.
            float posY = floor.GetStartHeight() + SkirtingLineSize.y * 0.5f;
            Vector2 vCenter = (seg2D.Start + seg2D.End) * 0.5f;
            Vector3 vNormal = CGMath.Vector2ToVector3(seg2D.GetNormal()).normalized;
            float length = seg2D.GetLength();
            // Here curDir is the previous piece's direction and lastDir this piece's. At a
            // qualifying corner this piece grows by the thickness 0.018 and its center moves back
            // 0.009. A 2-long piece becomes 2.018, its far end stays fixed and its near end
            // overlaps the previous piece.
            if (mLastCreatedSeg != null && CGMath.IsZeroVector2(mLastCreatedSeg.End - seg2D.Start, 0.001f))
            {
                Vector2 curDir = mLastCreatedSeg.Direction();
                Vector2 lastDir = seg2D.Direction();
                if (CGMath.IsVertical(curDir, lastDir, 0.01f) && CGMath.VectorCross(curDir, lastDir) < 0)
                {
                    length += SkirtingLineSize.z;
                    vCenter -= lastDir * SkirtingLineSize.z * 0.5f;
                }
            }
            mLastCreatedSeg = seg2D;

            Vector3 position = CGMath.Vector2ToVector3(vCenter, posY);
            // Half a thickness along the normal, so one face of the piece lies on the segment
            // line.
            position += SkirtingLineSize.z * 0.5f * vNormal;
            Vector3 scale = new Vector3(length, 1, 1);
            // The piece's local forward is turned to face along the segment normal, and the x
            // scale stretches it over the length.
            Quaternion quaternion = Quaternion.FromToRotation(Vector3.forward, vNormal);

            SkirtingLine skirtingLine = SkirtingLine.SpawnSkirtingLine(room, SkirtingLineSize, position, scale, quaternion);
            if (skirtingLine != null)
            {
                skirtingLine.Material = floor.SkirtingLineMat;
                skirtingLine.GetTransform().SetParent(SkirtingLineParent.transform, false);
                // Parented without keeping world pose, which works because the parent sits at the
                // origin with no rotation.
                room.AddSkirtingLine(skirtingLine);
            }
        }

        private void CloseBoxCollider(Spawn3D obj)
        {
            if (obj != null)
            {
                GameObject go = obj.GetRoot();
                if (go == null)
                {
                    // A root missing at disable time is logged, and the object is left alone.
                    Debug.LogError(obj.GetName() + " Root is Null!");
                    return;
                }
                BoxCollider boxCollider = go.GetComponent<BoxCollider>();
                if (boxCollider != null)
                    boxCollider.enabled = false;
            }
        }

        /// <summary>
        /// Reuses an existing BoxCollider or adds one. Each box's center is raised by half its
        /// height, so the box rests on the object's origin.
        /// </summary>
        private void CreateTempBoxCollider(float wallThickness, Spawn3D obj)
        {
            if (obj != null && obj.GetSpawnInfo() != null && obj.GetRoot() != null)
            {
                GameObject go = obj.GetRoot();
                BoxCollider boxCollider = go.GetComponent<BoxCollider>();
                if (boxCollider == null)
                    boxCollider = go.AddComponent<BoxCollider>();

                SpawnInfo info = obj.GetSpawnInfo();
                Vector3 v = info.GetSize();
                Vector3 scale = info.GetScale();
                if (obj is Rail)
                {
                    // Rails use scaled x and y and a depth of wall thickness plus 0.1, centered on
                    // the wall.
                    boxCollider.size = new Vector3(v.x * scale.x, v.y * scale.y, wallThickness + 0.1f);//暴力修改
                    boxCollider.center = new Vector3(0, (v.y * scale.y) / 2.0f, 0);
                }
                else if (obj is WallHole)
                {
                    WallHole wallHole = obj as WallHole;
                    // Holes get their own brush depth plus 0.001. The center is shifted by half
                    // the difference from the wall thickness, so the box sits against one side of
                    // the wall.
                    boxCollider.size = new Vector3(v.x * scale.x, v.y * scale.y, wallHole.GetBrushData().m_fThickness + 0.001f);
                    boxCollider.center = new Vector3(0, (v.y * scale.y) / 2.0f, (wallHole.GetBrushData().m_fThickness - wallThickness) * 0.5f);
                }
                else
                {
                    // Here x and y are unscaled and the depth is divided by scale.z, so after the
                    // object's scale the world depth is wall thickness plus 0.1.
                    boxCollider.size = new Vector3(v.x, v.y, (wallThickness + 0.1f) / scale.z);//暴力修改
                    boxCollider.center = new Vector3(0, v.y / 2.0f, 0);
                }
                boxCollider.enabled = true;
            }
        }

        /// <summary>
        /// Casts across the full segment in both directions on the SkirtingLineCheck layer only.
        /// Each ray yields the entry points of colliders from its own side, and together they mark
        /// where objects start and end.
        /// </summary>
        private List<Vector2> RayTest(Vector3 vStart, Vector3 vEnd,out List<Collider> lstStartHitColliders, out List<Collider> lstEndHitColliders)
        {
            lstStartHitColliders = new List<Collider>();
            lstEndHitColliders = new List<Collider>();
            Ray ray1 = new Ray(vStart, vEnd - vStart);
            Ray ray2 = new Ray(vEnd, vStart - vEnd);
            float length = Vector3.Distance(vStart, vEnd);
            int mask = LayerMask.GetMask(new string[] { "SkirtingLineCheck" });
            RaycastHit[] hits1 = Physics.RaycastAll(ray1, length, mask);
            for (int i = 0; i < hits1.Length; i++)
            {
                lstStartHitColliders.Add(hits1[i].collider);
            }
            RaycastHit[] hits2 = Physics.RaycastAll(ray2, length, mask);
            for (int i = 0; i < hits2.Length; i++)
            {
                lstEndHitColliders.Add(hits2[i].collider);
            }
            List<Vector2> result = new List<Vector2>();
            for (int i = 0; i < hits1.Length; i++)
            {
                result.Add(CGMath.Vector3ToVector2(hits1[i].point));
            }
            for (int i = 0; i < hits2.Length; i++)
            {
                result.Add(CGMath.Vector3ToVector2(hits2[i].point));
            }
            // RaycastAll does not return hits in order, so all points are sorted by distance from
            // the start.
            result.Sort(delegate(Vector2 v1, Vector2 v2) 
            {
                return Vector2.SqrMagnitude(CGMath.Vector3ToVector2(vStart) - v1).CompareTo(Vector2.SqrMagnitude(CGMath.Vector3ToVector2(vStart) - v2));
            });
            return result;
        }

        /// <summary>
        /// Gives the piece's mid-height, which serves as both the ray height and the low-object
        /// threshold base.
        /// </summary>
        private float GetSkirtingLineStartPositionY(Floor floor)
        {
            return floor.GetStartHeight() + SkirtingLineSize.y * 0.5f;
        }
        
        public void DeleteRoomSkirtingLines(Room room)
        {
            room.DestroySkirtintLines();
            // The flag keeps later full rebuilds from restoring this room's pieces.
            room.AllowCreateSkirtingLine = false;
        }

        public void CreateRoomSkirtingLines(Room room)
        {
            // The flag must be set first, or CreateSkirtingLinesByRoom returns at once. Unlike the
            // full rebuild, this does not destroy the room's existing pieces.
            room.AllowCreateSkirtingLine = true;
            CreateTempsCollider(room);
            CreateSkirtingLinesByRoom(room);
            CloseTempsCollider(room);
        }
    }
}
