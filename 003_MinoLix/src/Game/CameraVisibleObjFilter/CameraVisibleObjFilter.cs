/*
 * Gathers, over several frames, the scene objects, rooms and lights visible from a camera position
 * so they can be read once gathering ends. The constructor starts two coroutines on
 * SystemManager's instance: one fills the three result lists and then sets m_isFinished, the other
 * waits for that flag and logs the elapsed time. When the camera stands in a room, that room's
 * objects are taken first; neighbouring rooms' objects are added when rays from the camera reach
 * them through a wall hole, a special wall or a transparent window or door; a final physics
 * raycast pass keeps leftover objects it hits first. Lights are then picked from the current room
 * and the neighbours reached this way. The getters return new lists, so reading them before
 * m_isFinished is set yields only what has been gathered so far.
 */
using static MinoLix.CGMath;
using MinoLix.Core;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Exporter;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.CameraVisibleObjFilter
{
    /// <summary>
    /// Relies on the m_isFinished flag from AsyncBase to signal completion, which both the
    /// filtering coroutine and TimePiece use.
    /// </summary>
    internal class CameraVisibleObjFilter : AsyncBase
    {
        /// <summary>
        /// Result list of visible objects, and also the "already taken" set: GetObj3dsRoomFilter
        /// and GetObject3DWallFilter skip anything it already contains, so entries added earlier
        /// are never repeated.
        /// </summary>
        private List<Spawn3D> m_lstObj3ds;
        /// <summary>
        /// Assigned only at the very end of the filtering coroutine, so GetRooms returns an empty
        /// list until then.
        /// </summary>
        private List<Room> m_lstRooms;
        /// <summary>
        /// Time budget in milliseconds; once a loop has worked this long since the last yield, the
        /// coroutine yields one frame.
        /// </summary>
        private const int YIELD_TIME = 30;
        /// <summary>
        /// Created at the start of the filtering coroutine and filled only by VisibleHSLights,
        /// after all objects are chosen.
        /// </summary>
        private List<EmLight> m_lstLights;
        /// <summary>
        /// Unity runs a started coroutine up to its first yield at once, so the result lists are
        /// created and House data is read during construction; TimePiece is started second and
        /// measures from this point.
        /// </summary>
        public CameraVisibleObjFilter(Vector3 cameraPos,bool isHD, bool bIgnoreVisible)
        {
            SystemManager.Instance().StartCoroutine(GetExportableVisibelMeshesFromCamerPos(cameraPos, isHD, bIgnoreVisible));
            SystemManager.Instance().StartCoroutine(TimePiece());
        }

       /// <summary>
       /// Returns a copy, so callers can change it without touching the filter's state; a null
       /// field gives an empty list.
       /// </summary>
       public List<Spawn3D> GetVisibleObjs()
        {
            List<Spawn3D> lstObjs = new List<Spawn3D>();
            if (m_lstObj3ds != null)
            {
                lstObjs.AddRange(m_lstObj3ds);
            }
          return lstObjs;
        }
        public List<Room> GetRooms()
        {
            List<Room> lstObjs = new List<Room>();
            if (m_lstRooms != null)
            {
                lstObjs.AddRange(m_lstRooms);
            }
            return lstObjs;
        }

        public List<EmLight> GetLights()
        {
            List<EmLight> lstObjs = new List<EmLight>();
            if (m_lstLights != null)
            {
                lstObjs.AddRange(m_lstLights);
            }
            return lstObjs;
        }
        /// <summary>
        /// Chooses visible objects in stages, each working on pressObj3DFilterRoom, the objects no
        /// earlier stage has claimed: room ownership, wall holes, special walls, transparent
        /// windows and doors, then direct raycasts. Every loop checks the elapsed time and yields
        /// when YIELD_TIME is used up.
        /// </summary>
        IEnumerator GetExportableVisibelMeshesFromCamerPos(Vector3 cameraPos, bool isHD,bool bIgnoreVisible)
        {
            m_lstObj3ds = new List<Spawn3D>();
            m_lstLights = new List<EmLight>();
            // Candidate meshes for every later stage; bIgnoreVisible is passed straight through.
            List<Spawn3D> lstObj3Ds = House.Instance().GetExportableMeshes(bIgnoreVisible,false);
            // The room is found from the camera's 2D projection; null when the camera is outside
            // every room of the current floor.
            Room currentRoom = GetRoomWithPos(cameraPos);
            // With no containing room, the house's current floor is used, so floor is set in both
            // branches for the door and rail additions below.
            Floor floor = currentRoom != null ? currentRoom.GetOwner<Floor>() : House.Instance().GetCurrentFloor();
            // Start of the current time slice; reset after every yield.
            System.DateTime dt = System.DateTime.Now;
            // Receives the objects left unclaimed by the room filter and is narrowed after each
            // stage.
            List<Spawn3D> pressObj3DFilterRoom = null;
            List<WinDoorBase> lstWinDoors = new List<WinDoorBase>();
            List<Wall> lstWall = new List<Wall>();
            List<WallHole> lstWallHole = new List<WallHole>();
            Dictionary<WallHole, Room> dicWallHoleRoom = new Dictionary<WallHole, Room>();
            Dictionary<Wall, Room> dicWallRoom = new Dictionary<Wall, Room>();
            Dictionary<WinDoorBase, Room> dicWindDoorRoom = new Dictionary<WinDoorBase, Room>();
            List<Room> rooms = new List<Room>();
            // Outside any room, every candidate is kept, and the room list is derived from where
            // those objects stand.
            if (currentRoom == null)
            {
                rooms = GetRoomsWithVisibleObj(lstObj3Ds);
                m_lstObj3ds.AddRange(lstObj3Ds);
            }
            else
            {
                rooms.Add(currentRoom);
                // Takes objects owned by the current room plus ownerless ones; the rest, minus the
                // room's own objects, goes into pressObj3DFilterRoom.
                List<Spawn3D> pressObj3Ds = GetObj3dsRoomFilter(currentRoom, lstObj3Ds, out pressObj3DFilterRoom);
                m_lstObj3ds.AddRange(pressObj3Ds);

                List<Spawn3D> pressObj3DFilterWallHole = null;
                // Every wall hole on the floor is tested, not just those of the current room;
                // IsCollectionWithWallHole decides which matter.
                List<WallHole> holes = currentRoom.GetOwner<Floor>().GetWallHoles(null);
                for (int i = 0; i < holes.Count; i++)
                {
                    Room collectionRoom = null;
                    // collectionRoom becomes the room on the far side of the hole's wall; if none
                    // is found it stays null and the room filter below then returns nothing.
                    if (IsCollectionWithWallHole(holes[i], cameraPos, currentRoom, out collectionRoom))
                    {
                        List<Vector3> lstFacePoints = holes[i].GetBrushData().m_FacePoints;
                        // The out list is rebuilt from pressObj3DFilterRoom on each call, so after
                        // the loop it holds the remainder from the last hole that got this far.
                        List<Spawn3D> pressObjs = GetObj3dsRoomFilter(collectionRoom, pressObj3DFilterRoom, out pressObj3DFilterWallHole);
                        Wall wall = holes[i].GetOwner<Wall>();
                        // The hole's face points define a plane; an object is kept when a ray from
                        // the camera to its centre or a box corner crosses that plane close enough
                        // to the hole's centre.
                        List<Spawn3D> ls = GetObject3DWallFilter(pressObjs, lstFacePoints, cameraPos, wall);
                        if (ls.Count > 0)
                        {
                            m_lstObj3ds.AddRange(ls);
                            // A room and the opening that first revealed it are listed only once,
                            // but dicWallHoleRoom records every hole that showed objects so lights
                            // can be gathered through each of them.
                            if (!rooms.Contains(collectionRoom))
                            {
                                rooms.Add(collectionRoom);
                                lstWallHole.Add(holes[i]);
                            }
                            dicWallHoleRoom[holes[i]] = collectionRoom;
                        }
                    }

                    // Yields a frame once 30 ms of this loop have run, keeping the frame rate up
                    // on floors with many holes.
                    if ((System.DateTime.Now - dt).TotalMilliseconds >= YIELD_TIME)
                    {
                        dt = System.DateTime.Now;
                        yield return 0;
                    }
                }
                // Only when some hole reached the room filter is the remainder replaced; otherwise
                // pressObj3DFilterRoom is left as it was.
                if (pressObj3DFilterWallHole != null)
                {
                    pressObj3DFilterRoom.Clear();
                    pressObj3DFilterRoom.AddRange(pressObj3DFilterWallHole);
                }


                List<Spawn3D> pressObj3DFilterWall = null;
                for (int i = 0; i < floor.GetWallsCount(); i++)
                {
                    Wall wall = currentRoom.GetOwner<Floor>().GetWalls()[i];
                    // Only special walls facing the current room are tested; the time check sits
                    // inside this branch, so runs of ordinary walls never yield.
                    if (wall.IsSpecial)
                    {
                        if (!wall.FaceToRoom(currentRoom))
                        {
                            continue;
                        }
                        Room collectionRoom = null;
                        if (IsCollectionWithWall(wall, cameraPos, currentRoom, out collectionRoom))
                        {
                            // The wall's segment ends are lifted into 3D and raised by the wall
                            // height and by the floor height to get three points for the opening's
                            // plane.
                            Vector2 StartPos = floor.OpLayer.GetSegmentStartPoint(wall.Segment);
                            Vector2 EndPos = floor.OpLayer.GetSegmentEndPoint(wall.Segment);
                            Vector3 SPos = CGMath.Vector2ToVector3(StartPos, 0);
                            Vector3 EPos = CGMath.Vector2ToVector3(EndPos, 0);
                            Vector3 SEHigh = new Vector3(SPos.x, SPos.y + wall.Height, SPos.z);
                            Vector3 EEHigh = new Vector3(EPos.x, EPos.y + wall.Height, EPos.z);

                            Vector3 EH = new Vector3(EPos.x, EPos.y + currentRoom.GetOwner<Floor>().GetHeight(), EPos.z);
                            Vector3 SH = new Vector3(SPos.x, SPos.y + currentRoom.GetOwner<Floor>().GetHeight(), EPos.z);

                            // Three points: the wall top at both ends and the end point raised by
                            // the floor height; GetObject3DWallFilter builds its plane from them
                            // and measures the hole radius from their centroid.
                            List<Vector3> vectors = new List<Vector3>();
                            vectors.Add(SEHigh);
                            vectors.Add(EEHigh);
                            vectors.Add(EH);
                            // Works on the remainder left by the wall-hole stage, so objects
                            // already claimed there are not tested again.
                            List<Spawn3D> pressObjs = GetObj3dsRoomFilter(collectionRoom, pressObj3DFilterRoom, out pressObj3DFilterWall);
                            List<Spawn3D> ls = GetObject3DWallFilter(pressObjs, vectors, cameraPos, wall);
                            if (ls.Count > 0)
                            {
                                m_lstObj3ds.AddRange(ls);
                                if (!rooms.Contains(collectionRoom))
                                {
                                    rooms.Add(collectionRoom);
                                    lstWall.Add(wall);
                                }
                                dicWallRoom[wall] = collectionRoom;
                            }
                        }
                       
                        if ((System.DateTime.Now - dt).TotalMilliseconds >= YIELD_TIME)
                        {
                            dt = System.DateTime.Now;
                            yield return 0;
                        }
                    }
                }
                // As with holes, the remainder from the last wall that reached the room filter
                // replaces the working list.
                if (pressObj3DFilterWall != null)
                {
                    pressObj3DFilterRoom.Clear();
                    pressObj3DFilterRoom.AddRange(pressObj3DFilterWall);
                }


                List<Spawn3D> pressObj3DFilterWinDoor = null;
                // Windows and doors count as openings only when some material is see-through
                // (alpha below 0.95) and their wall faces the current room.
                List<WinDoorBase> winDoors = floor.GetWinDoorsFromRoom(currentRoom);
                for (int i = 0; i < winDoors.Count;i++)
                {
                    if (IsObjHasTransparentMat(winDoors[i]))
                    {
                        Wall wall = winDoors[i].GetOwner<Wall>();
                        if (wall.FaceToRoom(currentRoom))
                        {
                            Room collectionRoom = null;
                            if (IsCollectionWithWall(wall, cameraPos, currentRoom, out collectionRoom))
                            {
                                // The window's own face points define the opening, so only rays
                                // passing through the glass area count.
                                List<Vector3> lstFacePoints = winDoors[i].GetBrushData().m_FacePoints;
                                List<Spawn3D> pressObjs = GetObj3dsRoomFilter(collectionRoom, pressObj3DFilterRoom, out pressObj3DFilterWinDoor);
                                List<Spawn3D> ls = GetObject3DWallFilter(pressObjs, lstFacePoints, cameraPos, wall);
                                if (ls.Count > 0)
                                {
                                    m_lstObj3ds.AddRange(ls);
                                    if (!rooms.Contains(collectionRoom))
                                    {
                                        rooms.Add(collectionRoom);
                                        lstWinDoors.Add(winDoors[i]);
                                    }
                                    dicWindDoorRoom[winDoors[i]] = collectionRoom;
                                }
                                // This time check runs only for windows and doors that passed
                                // every test above.
                                if ((System.DateTime.Now - dt).TotalMilliseconds >= YIELD_TIME)
                                {
                                    dt = System.DateTime.Now;
                                    yield return 0;
                                }
                            }
                        }
                    }
                }
                if (pressObj3DFilterWinDoor != null)
                {
                    pressObj3DFilterRoom.Clear();
                    pressObj3DFilterRoom.AddRange(pressObj3DFilterWinDoor);
                }

                // Last pass over unclaimed objects: an object counts as visible when a physics ray
                // from the camera towards its centre or a corner hits that object first.
                for (int i = 0; i < pressObj3DFilterRoom.Count; i++)
                {
                    Bounds bounds = pressObj3DFilterRoom[i].GetBounds();
                    // Extents are pulled in by 0.002 on each axis so every direction aims just
                    // inside the box instead of at its exact edge.
                    Vector3 extents = bounds.extents - new Vector3(0.002f, 0.002f, 0.002f);
                    Vector3 center = bounds.center;
                    List<Vector3> vectors = new List<Vector3>();
                    // Nine target points: the centre followed by the eight corners of the shrunken
                    // box.
                    vectors.Add(center);
                    vectors.Add(new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z));
                    vectors.Add(new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z));
                    vectors.Add(new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z));
                    vectors.Add(new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z));
                    vectors.Add(new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z));
                    vectors.Add(new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z));
                    vectors.Add(new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z));
                    vectors.Add(new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z));
                    for (int vIndex = 0; vIndex < vectors.Count; vIndex++)
                    {
                        Vector3 endPos = vectors[vIndex];
                        Vector3 direction = endPos - cameraPos;
                        // Only the first collider hit counts, so an object hidden behind another
                        // is not kept from this point.
                        Spawn3D spawn3D = GetObj3D(cameraPos, direction);
                        
                        if (spawn3D == pressObj3DFilterRoom[i])
                        {
                            // The Contains check keeps an object already added by an earlier stage
                            // from being added twice; either way the remaining points are skipped.
                            if (m_lstObj3ds.Contains(pressObj3DFilterRoom[i]))
                                break;
                            m_lstObj3ds.Add(pressObj3DFilterRoom[i]);
                            break;
                        }
                    }

                    if ((System.DateTime.Now - dt).TotalMilliseconds >= YIELD_TIME)
                    {
                        dt = System.DateTime.Now;
                        yield return 0;
                    }
                }
            }

            // In both branches, every window and door of the floor and every rail returned for a
            // null argument are added if not already present, whether or not a ray reached them.
            List<WinDoorBase> Doors = floor.GetWinDoors(null);
            for (int i=0;i<Doors.Count;i++)
            {
                if (!m_lstObj3ds.Contains(Doors[i]))
                {
                    m_lstObj3ds.Add(Doors[i]);
                }
            }
            List<Rail> rails = floor.GetRails(null);
            for (int i = 0; i < rails.Count; i++)
            {
                if (!m_lstObj3ds.Contains(rails[i]))
                {
                    m_lstObj3ds.Add(rails[i]);
                }
            }
            // Copied into the field only now, after all room collection is done.
            m_lstRooms = new List<Room>(rooms);

            // Lights are chosen after the objects because they depend on the rooms reached through
            // each opening, recorded in the three dictionaries.
            VisibleHSLights(cameraPos, currentRoom, dicWallHoleRoom, dicWallRoom, dicWindDoorRoom);
            // Set last, so TimePiece and anyone polling the flag only see it once all three lists
            // are complete.
            m_isFinished = true;
        }

        /// <summary>
        /// Runs beside the filtering and logs how long it took, once it has finished.
        /// </summary>
        IEnumerator TimePiece()
        {
            // Polls once per frame, so the logged time includes every frame the filter spent
            // yielding.
            System.DateTime dtStart = System.DateTime.Now;
            while (!m_isFinished)
            {
                yield return null;
            }
            Debug.Log("CameraVisibleObjFilter: filtered in " + (System.DateTime.Now - dtStart).TotalMilliseconds + " ms");
        }

        /// <summary>
        /// Keeps lights inside the current room and lights within 2 units of that room's windows
        /// and doors. For each neighbour reached through an opening, an opening of area at most 1
        /// admits only neighbour lights inside a camera-based polygon, while a larger one admits
        /// all of them. With no current room every light is kept.
        /// </summary>
        void VisibleHSLights(Vector3 cameraPos, Room currentRoom, Dictionary<WallHole, Room> dicWallHole, Dictionary<Wall, Room> dicWall, Dictionary<WinDoorBase, Room> dicWinDoors)
        {
            Floor floor = House.Instance().GetCurrentFloor();
            List<EmLight> pressLights = new List<EmLight>();
            List<EmLight> lights = House.Instance().GetAllLights();
            if (currentRoom != null)
            {
                List<EmLight> tempLights = new List<EmLight>();
                // tempLights ends up holding only the lights outside the current room; the
                // neighbour checks below draw from it.
                tempLights.AddRange(lights);
                //删除当前房间的灯
                for (int i = 0; i < lights.Count; i++)
                {
                    Vector2 vLight = lights[i].GetPosition().Vector3ToVector2();
                    if (currentRoom.IsPointInRoom(vLight))
                    {
                        pressLights.Add(lights[i]);
                        tempLights.Remove(lights[i]);
                    }
                   
                }
                //处理门洞
                List<WinDoorBase> lstWindDoors = new List<WinDoorBase>();
                List<WinDoorBase> currentWinDoors = floor.GetWinDoorsFromRoom(currentRoom);
                lstWindDoors.AddRange(currentWinDoors);
                for (int i = 0; i < tempLights.Count; i++)
                {
                    if (!pressLights.Contains(tempLights[i]))
                    {
                        Vector2 v = tempLights[i].GetPosition().Vector3ToVector2();
                        
                        for (int w = 0; w < lstWindDoors.Count; w++)
                        {
                            Vector2 lightPos = lstWindDoors[w].GetPosition().Vector3ToVector2();
                            float d = Vector2.Distance(v, lightPos);
                            // A light at (3,0) and a door at (4.5,0) are 1.5 apart, so the light
                            // is kept; break stops the same light being added once per nearby
                            // door.
                            if (d <= 2f)
                            {
                                pressLights.Add(tempLights[i]);
                                break;
                            }
                        }
                    }
                }

                //处理破洞
                foreach (KeyValuePair<WallHole, Room> item in dicWallHole)
                {
                    WallHole wallHole = item.Key;
                    Vector3 size = wallHole.GetRealSize();
                    // Width times height of the hole: a 0.8 by 1.2 hole gives 0.96, so it takes
                    // the narrow polygon test; a 1.0 by 2.1 hole gives 2.1 and admits every light
                    // of that room.
                    float area = size.x * size.y;
                    // Candidates are lights outside the current room that lie in the neighbour
                    // room or within 2 units of its windows and doors.
                    List<EmLight> lights1 = GetLightsWithRoom(item.Value, tempLights);
                    if (area <= 1)
                    {
                        Wall wall = wallHole.GetOwner<Wall>();
                        Vector2 start = wallHole.GetDragInfo().DragStart.Point;
                        Vector2 end = wallHole.GetDragInfo().DragEnd.Point;
                        // The polygon comes from the camera's 2D position and the hole's two drag
                        // points; only lights whose 2D position falls inside it are kept.
                        List<Vector2> lstVisiblePoly = GetVisibleArea(cameraPos.Vector3ToVector2(), item.Value, start, end,1000);
                        for (int i = 0; i < lights1.Count; i++)
                        {
                            bool bScr = CGMath.IsPointInPolygon(lights1[i].GetPosition().Vector3ToVector2(), lstVisiblePoly);
                            if (bScr)
                            {
                                if (!pressLights.Contains(lights1[i]))
                                {
                                    pressLights.Add(lights1[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < lights1.Count; i++)
                        {
                            if (!pressLights.Contains(lights1[i]))
                            {
                                pressLights.Add(lights1[i]);
                            }
                        }
                    }
                }
                //处理破墙
                foreach (KeyValuePair<Wall, Room> item in dicWall)
                {
                    Wall wall = item.Key;
                    Vector3 size = wall.GetWallSize();
                    float area = size.x * size.y;
                    // Area comes from GetWallSize, so the 1-unit threshold is judged on the whole
                    // wall.
                    List<EmLight> lights1 = GetLightsWithRoom(item.Value, tempLights);
                    if (area <= 1)
                    {
                        CppOperationLayer opLayer = wall.GetOwner<Floor>().OpLayer;
                        Vector2 start = opLayer.GetSegmentStartPoint(wall.Segment);
                        Vector2 end = opLayer.GetSegmentEndPoint(wall.Segment);
                        List<Vector2> lstVisiblePoly = GetVisibleArea(cameraPos.Vector3ToVector2(), item.Value, start, end, 1000);
                        for (int i = 0; i < lights1.Count; i++)
                        {
                            bool bScr = CGMath.IsPointInPolygon(lights1[i].GetPosition().Vector3ToVector2(), lstVisiblePoly);
                            if (bScr)
                            {
                                if (!pressLights.Contains(lights1[i]))
                                {
                                    pressLights.Add(lights1[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < lights1.Count; i++)
                        {
                            if (!pressLights.Contains(lights1[i]))
                            {
                                pressLights.Add(lights1[i]);
                            }
                        }
                    }
                }

              
                // Same rule for transparent windows and doors, using their drag points as the
                // opening's edges.
                foreach (KeyValuePair<WinDoorBase, Room> item in dicWinDoors)
                {
                    WinDoorBase wallHole = item.Key;
                    Vector3 size = wallHole.GetRealSize();
                    float area = size.x * size.y;
                    List<EmLight> lights1 = GetLightsWithRoom(item.Value, tempLights);
                    if (area <= 1)
                    {
                        Wall wall = wallHole.GetOwner<Wall>();
                        Vector2 start = wallHole.GetDragInfo().DragStart.Point;
                        Vector2 end = wallHole.GetDragInfo().DragEnd.Point;
                        List<Vector2> lstVisiblePoly = GetVisibleArea(cameraPos.Vector3ToVector2(), item.Value, start, end, 1000);
                        for (int i = 0; i < lights1.Count; i++)
                        {
                            bool bScr = CGMath.IsPointInPolygon(lights1[i].GetPosition().Vector3ToVector2(), lstVisiblePoly);
                            if (bScr)
                            {
                                if (!pressLights.Contains(lights1[i]))
                                {
                                    pressLights.Add(lights1[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < lights1.Count; i++)
                        {
                            if (!pressLights.Contains(lights1[i]))
                            {
                                pressLights.Add(lights1[i]);
                            }
                        }
                    }
                }
            }
            else
            {
                // With the camera outside every room there is no reference room, so every light in
                // the house is kept.
                for (int i = 0; i < lights.Count; i++)
                {
                    pressLights.Add(lights[i]);
                }
            }
            // Appended to the list created at the start of the filtering coroutine; a light
            // reached through two openings is added only once, thanks to the Contains checks.
            m_lstLights.AddRange(pressLights);
        }

        /// <summary>
        /// Multi-room variant: keeps lights inside any of the given rooms, plus lights within 1
        /// unit of any window or door of those rooms. A null list only logs a warning and adds no
        /// lights.
        /// </summary>
        void VisibleHSLights(List<Room> rooms)
        {
            Floor floor = House.Instance().GetCurrentFloor();
            List<EmLight> pressLights = new List<EmLight>();
            List<EmLight> lights = House.Instance().GetAllLights();
            List<EmLight> tempLights = new List<EmLight>();
            tempLights.AddRange(lights);
            if (rooms != null)
            {
                //删除当前房间的灯
                for (int i = 0; i < lights.Count; i++)
                {
                    Vector2 vLight = lights[i].GetPosition().Vector3ToVector2();
                    for (int j = 0; j < rooms.Count; j++)
                    {
                        if (rooms[j].IsPointInRoom(lights[i].GetPosition().Vector3ToVector2()))
                        {
                            pressLights.Add(lights[i]);
                            tempLights.Remove(lights[i]);
                        }
                    }
                }
                //处理门洞
                List<WinDoorBase> lstWindDoors = new List<WinDoorBase>();
                for (int i = 0; i < rooms.Count; i++)
                {
                    List<WinDoorBase> currentWinDoors = floor.GetWinDoorsFromRoom(rooms[i]);
                    lstWindDoors.AddRange(currentWinDoors);
                }
                for (int i = 0; i < tempLights.Count; i++)
                {
                    if (!pressLights.Contains(tempLights[i]))
                    {
                        Vector2 v = tempLights[i].GetPosition().Vector3ToVector2();

                        for (int w = 0; w < lstWindDoors.Count; w++)
                        {
                            Vector2 lightPos = lstWindDoors[w].GetPosition().Vector3ToVector2();
                            float d = Vector2.Distance(v, lightPos);
                            if (d <= 1f)
                            {
                                pressLights.Add(tempLights[i]);
                            }
                        }
                    }
                }

               
            }
            else
            {
               Debug.LogWarning("VisibleHSLights :: rooms is Null");
            }
            m_lstLights.AddRange(pressLights);
        }

        /// <summary>
        /// Returns lights from the given list that lie inside the room in 2D, followed by lights
        /// within 2 units of any of the room's windows and doors.
        /// </summary>
        List<EmLight> GetLightsWithRoom(Room room, List<EmLight> Lights)
        {
            List<EmLight> lstPressLight = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                Vector2 v = Lights[i].GetPosition().Vector3ToVector2();
                if (room.IsPointInRoom(v))
                {
                    lstPressLight.Add(Lights[i]);
                }
            }
            List<WinDoorBase> lstWindDoors = new List<WinDoorBase>();
            List<WinDoorBase> currentWinDoors = room.GetOwner<Floor>().GetWinDoorsFromRoom(room);
            lstWindDoors.AddRange(currentWinDoors);
            for (int i = 0; i < Lights.Count; i++)
            {
                if (!lstPressLight.Contains(Lights[i]))
                {
                    Vector2 v = Lights[i].GetPosition().Vector3ToVector2();

                    for (int w = 0; w < lstWindDoors.Count; w++)
                    {
                        Vector2 lightPos = lstWindDoors[w].GetPosition().Vector3ToVector2();
                        float d = Vector2.Distance(v, lightPos);
                        if (d <= 2f)
                        {
                            lstPressLight.Add(Lights[i]);
                        }
                    }
                }
            }
            return lstPressLight;
        }
        /// <summary>
        /// Projects each world point to screen pixels with the given camera; the implicit
        /// Vector3-to-Vector2 conversion drops the depth.
        /// </summary>
        List<Vector2> GetVector3ToVector2(List<Vector3> lstVec3, Camera camera)
        {
            List<Vector2> lstVec2 = new List<Vector2>();
            for (int i = 0; i < lstVec3.Count; i++)
            {
                lstVec2.Add(camera.WorldToScreenPoint(lstVec3[i]));
            }
            return lstVec2;
        }
        /// <summary>
        /// Returns three points: the camera, then the offsets from the camera to start and to end,
        /// each multiplied by distance. Example: camera (0,0), start (1,2), end (2,1), distance
        /// 1000 gives (0,0), (1000,2000), (2000,1000).
        /// </summary>
        List<Vector2> GetVisibleArea(Vector2 cameraPos, Room room, Vector2 start, Vector2 end, float distance)
        {
            List<Vector2> points = new List<Vector2>();
            List<Wall> lstWall = room.GetWalls();
            List<FaceInfo> lstFaceInfo = new List<FaceInfo>();
            Vector2 startPoint = start - cameraPos;
            Vector2 endPoint = end - cameraPos;
            points.Add(cameraPos);
            points.Add(startPoint * distance);
            points.Add(endPoint * distance);
            return points;
        }
        /// <summary>
        /// Casts an unlimited ray against colliders in the default raycast layers and maps the
        /// first hit to its Spawn3D through the nearest MonoActor on the hit transform or its
        /// parents; null when nothing is hit or no actor is found.
        /// </summary>
        Spawn3D GetObj3D(Vector3 origin, Vector3 direction)
        {                                                                
            RaycastHit hit;
            if (Physics.Raycast(origin, direction, out hit))
            {
                MonoActor monoActor = hit.transform.GetComponentInParent<MonoActor>();
                if (monoActor != null)
                {
                    Spawn3D spawn3D = monoActor.GetObject3D();
                    if (spawn3D != null)
                    {
                        return spawn3D;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same unlimited ray as GetObj3D, but returns the hit GameObject itself with no MonoActor
        /// lookup.
        /// </summary>
        GameObject GetGameObj(Vector3 origin, Vector3 direction)
        {
            RaycastHit hit;
            if (Physics.Raycast(origin, direction, out hit))
            {
                if (hit.transform != null)
                {
                    return hit.transform.gameObject;
                }
              
            }
            return null;
        }

        /// <summary>
        /// Viewport x and y must fall in [0,1), since Rect.Contains excludes the maximum edge, and
        /// viewport z, the distance along the view in world units, must lie between the near and
        /// far clip planes.
        /// </summary>
        bool IsPointInCamera(Camera cam, Vector3 wordPos)
        {
            Vector3 v = cam.WorldToViewportPoint(wordPos);
            Rect rect = new Rect(0, 0, 1, 1);
            bool bContains = rect.Contains(v);
            bool bZValue = false;
            if ((v.z >= cam.nearClipPlane) && (v.z <= cam.farClipPlane))
            {
                bZValue = true;
            }
            return bContains && bZValue;
        }

        /// <summary>
        /// Tests the 2D projection against the current floor's rooms in order, so where rooms
        /// overlap the first listed one wins; null when none contains the point.
        /// </summary>
        Room GetRoomWithPos(Vector3 cameraPos)
        {
            List<Room> lstRoom = House.Instance().GetCurrentFloor().GetRooms();
            Vector2 vCamera = cameraPos.Vector3ToVector2();
            for (int i = 0; i < lstRoom.Count; i++)
            {
                if (lstRoom[i].IsPointInRoom(vCamera))
                {
                    return lstRoom[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Collects each room containing an object's position once, in the order first seen;
        /// objects outside all rooms are skipped.
        /// </summary>
        List<Room> GetRoomsWithVisibleObj(List<Spawn3D> visibleObj)
        {
            List<Room> lstRoom = new List<Room>();
            for (int i = 0; i < visibleObj.Count;i++)
            {
                Vector3 v3D = visibleObj[i].GetPosition();
                Room room = GetRoomWithPos(v3D);
                if (room != null)
                {
                    if (!lstRoom.Contains(room))
                    {
                        lstRoom.Add(room);
                    }
                }
            }
            return lstRoom;
        }
        /// <summary>
        /// 得到房屋下的摄像头可见物
        /// </summary>
        List<Spawn3D> GetObj3dsRoomFilter(Room room, List<Spawn3D> lstObj3Ds,out List<Spawn3D> pressObjs)
        {
            // pressObjs starts as a copy of the input and loses only the room's own objects, so
            // ownerless objects stay in it even though they are also returned.
            pressObjs = new List<Spawn3D>();
            pressObjs.AddRange(lstObj3Ds);
            List<Spawn3D> lstAdd = new List<Spawn3D>();
            // Example: input [A owned by R, B with no owner, C owned by S], room R and an empty
            // m_lstObj3ds returns [A, B] and leaves pressObjs as [B, C]. A null room returns an
            // empty list and leaves pressObjs a full copy.
            if (room != null)
            {
                for (int i = 0; i < lstObj3Ds.Count; i++)
                {
                    Room ownerRoom = lstObj3Ds[i].GetOwner<Room>();
                    if (ownerRoom == room)
                    {
                        if (!m_lstObj3ds.Contains(lstObj3Ds[i]))
                        {
                            lstAdd.Add(lstObj3Ds[i]);
                        }
                        pressObjs.Remove(lstObj3Ds[i]);
                    }
                    else
                    {
                        if ((ownerRoom == null))
                        {
                            if (!m_lstObj3ds.Contains(lstObj3Ds[i]))
                            {
                                lstAdd.Add(lstObj3Ds[i]);
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("CameraVisibleObjFilter:GetObj3dsRoomFilter room is null");
            }
               
            return lstAdd;
        }
        /// <summary>
        /// 得到3D物的筛选
        /// </summary>
        List<Spawn3D> GetObject3DWallFilter(List<Spawn3D> pressObjs, List<Vector3> lstVect3, Vector3 cameraPos, Wall wall)
        {
            // Needs at least three points; the plane passes through the first three, and all of
            // them are used for the hole test.
            Plane plane = new Plane(lstVect3[0], lstVect3[1], lstVect3[2]);
            List<Spawn3D> pressObj3ds = new List<Spawn3D>();
            for (int i = 0; i < pressObjs.Count; i++)
            {
                Bounds bounds = pressObjs[i].GetBounds();
                Vector3 extents = bounds.extents;
                Vector3 center = bounds.center;
                // Nine test points per object: the centre and the eight corners of its bounding
                // box.
                List<Vector3> vectors = new List<Vector3>();
                vectors.Add(center);
                vectors.Add(new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z));
                vectors.Add(new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z));
                vectors.Add(new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z));
                vectors.Add(new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z));
                vectors.Add(new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z));
                vectors.Add(new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z));
                vectors.Add(new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z));
                vectors.Add(new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z));


                for (int j = 0; j < vectors.Count; j++)
                {
                    Vector2 camPos2D = cameraPos.Vector3ToVector2();
                    Vector2 item2D = vectors[j].Vector3ToVector2();
                    // The 2D line from camera to point must not cross any other wall of the floor,
                    // which keeps objects hidden behind a second wall from being seen through the
                    // opening.
                    if (!IsIntersectsWithWall(camPos2D, item2D, wall))
                    {
                        Vector3 endPos = vectors[j];
                        Vector3 direction = endPos - cameraPos;
                        Ray ray = new Ray(cameraPos, direction);
                        float enter = 0;
                        // Plane.Raycast succeeds only when the plane lies ahead of the camera
                        // along the ray and the ray is not parallel to it.
                        if (plane.Raycast(ray, out enter))
                        {
                            if (!m_lstObj3ds.Contains(pressObjs[i]))
                            {
                                // Once an object is accepted, the next point reaches this check
                                // and ends its loop, so each object is added at most once.
                                if (pressObj3ds.Contains(pressObjs[i]))
                                {
                                    break;
                                }

                                Vector3 HitPos = ray.GetPoint(enter);
                                bool IsIn = IsInWallHole(lstVect3, HitPos);
                                if (IsIn)
                                {
                                    pressObj3ds.Add(pressObjs[i]);
                                }
                            }
                        }
                    }
                }
            }
            return pressObj3ds;
        }
        /// <summary>
        /// 检查是否有墙体穿越
        /// </summary>
        bool IsIntersectsWithWall(Vector2 startPosOne, Vector2 endPosOne,Wall wall)
        {
            // Only the opening's own wall is skipped, so the line may cross the opening it is
            // being tested through.
            Floor floor = wall.GetOwner<Floor>();
            List<Wall> lstWall = floor.GetWalls();           
            for (int i = 0; i < lstWall.Count; i++)
            {
                if (wall != lstWall[i])
                {
                    CppSegment segment = lstWall[i].Segment;                  
                    Vector2 startPosTwo = floor.OpLayer.GetSegmentStartPoint(segment);
                    Vector2 endPosTwo = floor.OpLayer.GetSegmentEndPoint(segment);
                    Vector2 pointSect = Vector2.zero;
                    int v = CGMath.SegmentsIntersection(startPosOne, endPosOne, startPosTwo, endPosTwo, ref pointSect);
                    // A result of 0 from SegmentsIntersection is treated as the two segments
                    // crossing.
                    if (v == 0)//有相交
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        Vector3 GetCenterPoint(List<Vector3> lstPoints)
        {
            // Arithmetic mean of the points; an empty list yields NaN components.
            Vector3 vResult = Vector3.zero;
            for (int i = 0; i < lstPoints.Count; i++)
            {
                 vResult = vResult + lstPoints[i];               
            }
            return vResult / lstPoints.Count;
        }
        bool IsInWallHole(List<Vector3> lstVector3, Vector3 Point)
        {
            // A point counts as inside when it lies no farther from the centroid than the nearest
            // face point. For a 2 by 1 rectangle centred at the origin each corner is about 1.118
            // away, so a hit 1.0 from the centre is inside.
            Vector3 center = GetCenterPoint(lstVector3);
            float determine = Vector3.Distance(center, Point);
            for (int i = 0; i < lstVector3.Count; i++)
            {
                float dis = Vector3.Distance(center, lstVector3[i]);
                if (determine > dis)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 门窗是否是透明
        /// </summary>
        bool IsObjHasTransparentMat(Spawn3D obj3d)
        {
            // Any one material with alpha below 0.95 is enough; an object with no materials counts
            // as opaque.
            List<Material> lstMats = obj3d.GetAllMaterials();
            for (int i = 0; i < lstMats.Count;i++)
            {
                Color color = lstMats[i].GetColor("_Color");
                if (color.a <0.95f)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 破洞的处理
        /// </summary>
        bool IsCollectionWithWallHole(WallHole wallHole, Vector3 cameraPos, Room currentRoom,out Room collectorRoom)
        {
            // Returns false only when the hole's wall faces the current room and that room's face
            // normal points the same way as the 2D direction from camera to hole, giving a
            // positive dot product. Example: normal (1,0) and hole to the camera's right gives 1,
            // so false. Otherwise it returns true.
            collectorRoom = null;
            Wall wall = wallHole.GetOwner<Wall>();
            if (wall.FaceToRoom(currentRoom))
            {
                // collectorRoom ends as the last face owner that is neither null nor the current
                // room; if the wall does not face the current room it stays null.
                List<FaceInfo> lstFaceInfo = wall.Faces;
                Vector2 v2 = (wallHole.GetDragInfo().m_vPos - cameraPos.Vector3ToVector2());
                for (int i = 0; i < lstFaceInfo.Count; i++)
                {
                    if (lstFaceInfo[i].m_Owner == currentRoom)
                    {
                        float value = Vector2.Dot(lstFaceInfo[i].m_vNormal.Vector3ToVector2().normalized, v2.normalized);
                        if (value > 0f)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if ((lstFaceInfo[i].m_Owner != currentRoom) && (lstFaceInfo[i].m_Owner != null))
                        {
                            collectorRoom = lstFaceInfo[i].m_Owner;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 破墙的处理
        /// </summary>
        bool IsCollectionWithWall(Wall wall, Vector3 cameraPos, Room currentRoom, out Room collectorRoom)
        {
            // collectorRoom ends as the last face owner that is neither null nor currentRoom; with
            // no such face it stays null, and the callers' room filter then adds nothing.
            collectorRoom = null;
            List<FaceInfo> lstFaceInfo = wall.Faces;
            // Direction from the camera to the wall's centre in 2D, for comparison with face
            // normals.
            Vector2 v2 = ((Vector3)wall.GetWallCenterPos()).Vector3ToVector2() - cameraPos.Vector3ToVector2();
            for (int i = 0; i < lstFaceInfo.Count; i++)
            {
                if ((lstFaceInfo[i].m_Owner != currentRoom) && (lstFaceInfo[i].m_Owner != null))
                {
                    if (lstFaceInfo[i].m_Owner == currentRoom)
                    {
                        float value = Vector2.Dot(lstFaceInfo[i].m_vNormal.Vector3ToVector2().normalized, v2.normalized);
                        if (value > 0f)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if ((lstFaceInfo[i].m_Owner != currentRoom) && (lstFaceInfo[i].m_Owner != null))
                        {
                            collectorRoom = lstFaceInfo[i].m_Owner;
                        }
                    }
                }
            }          
            return true;
        }
    }
}
