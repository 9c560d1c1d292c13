/*
 * Reads a packed house description, sorts its furniture and object groups into the rooms they
 * stand in, and re-places them in the first room of the current live floor by matching walls,
 * openings and proportional positions. A path set through the console command is consumed by
 * Update, which unpacks the archive, loads House.xml and runs a coroutine that fills
 * m_dicRoomObj3Ds and then calls AutoSmartHome. AutoSmartHome orders both rooms' walls starting
 * from an entrance door and splits the source items into wall-bound and free ones. LoadObj3DInfo
 * then spawns the copies. The room dictionary must be filled before SaveObj3DInfo reads it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using UnityEngine;

using MinoLix;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Game.selroRex;

// estimate house layout by similarity
// 根据户型相似性自动估算智能家装布局
public class SmartHomeMgr : TSingleton<SmartHomeMgr>
{
    /// <summary>
    /// When called, consumes the path stored by SHTest, so the load runs here rather than inside
    /// the console command.
    /// </summary>
    public void Update()
    {
        if( !string.IsNullOrEmpty(m_loadPath) ) 
        {
            // The path is cleared only after LoadHspack returns, so one request triggers exactly
            // one load; a later SHTest call queues the next.
            LoadHspack(m_loadPath);
            m_loadPath = string.Empty;
        }
    }

    // 解析存放智能家装信息的.hspack文件
    static public string m_loadPath = string.Empty;
    /// <summary>
    /// Console entry point: it only records the path, and Update does the unpacking and parsing
    /// later.
    /// </summary>
    [Console]
    static void SHTest(string path)
    {
        m_loadPath = path;
    }

    private void LoadHspack(string path) 
    {
        // Every pack is unpacked into the same user cache directory, so files from an earlier pack
        // may still sit beside the new ones.
        string strCacheDir = TSingleton<MinoLix.Tool.UserHelper>.Instance().GetCacheDirectory();
        List<LinkInfo> lstInfos;
        // House.xml is read only when UnpackFiles reports success; on failure nothing is parsed
        // and the scene is left untouched.
        if (HPackCompress.UnpackFiles(strCacheDir, path, out lstInfos))
        {
            // The pack is expected to hold House.xml at the top level of the unpacked content.
            string xmlPath = Path.Combine(strCacheDir, "House.xml");
            LoadXml(xmlPath);
        }
    }

    private void LoadXml(string xmlPath) 
    {
        // The whole document is loaded into memory, so the reader can be closed before the
        // coroutine starts reading nodes.
        XmlDocument doc = new XmlDocument();
        XmlReader fs = XmlReader.Create(xmlPath);
        doc.Load(fs);
        fs.Close();
        // Parsing continues as a coroutine on SystemManager because Floor deserialization is
        // yielded on and may span several frames.
        SystemManager.Instance().StartCoroutine(SerializeRoomObj3DInfo(doc, null));  
    }

    // 按房间存储家装信息
    private Dictionary<Room, List<DataInfo>> m_dicRoomObj3Ds = new Dictionary<Room, List<DataInfo>>();

    /// <summary>
    /// Immutable pair of a display name and a SpawnInfo holding pose, size, place type and
    /// resource; this is the common type stored per room and passed to SpawnObj3D.
    /// </summary>
    private class DataInfo
    {
        /// <summary>
        /// Name and Info are set only in the constructor; the private setters keep every entry
        /// read-only afterwards.
        /// </summary>
        public string Name { get; private set; }
        public SpawnInfo Info { get; private set; }

        public DataInfo(string name, SpawnInfo info) 
        {
            Name = name;
            Info = info;
        }
    }

    /// <summary>
    /// Adds the XML type attribute; SpawnFurniture maps "Furniture" and "Cupboard" to Furniture,
    /// and "DropCeiling" and "DropCeilingFurniture" to DropCeilingFurniture.
    /// </summary>
    private class FurnitureDataInfo : DataInfo
    {
        public string Type { get; private set; }
        public FurnitureDataInfo(string type, string name, SpawnInfo info) : base(name, info) 
        {
            Type = type;
        }
    }

    /// <summary>
    /// An object group with its guid, its own pose, and the furniture entries that make it up.
    /// </summary>
    private class GroupDataInfo : DataInfo
    {
        public string Guid { get; private set; }
        /// <summary>
        /// True when the group XML carried no Size element, so the group's SpawnInfo has no stored
        /// size.
        /// </summary>
        public bool BUpdateMember { get; private set; }
        /// <summary>
        /// Returns a fresh copy on each read, so callers cannot change the stored members, but each
        /// access allocates a new list.
        /// </summary>
        public List<FurnitureDataInfo> ChildrenInfo { 
            get 
            {
                // Copying here is what lets SpawnObjGroup and CalcBounds iterate the members
                // without affecting the group.
                return new List<FurnitureDataInfo>(m_lstChildrenInfo);
            }
        }

        /// <summary>
        /// Filled once in the constructor and read only through ChildrenInfo.
        /// </summary>
        private List<FurnitureDataInfo> m_lstChildrenInfo = new List<FurnitureDataInfo>();
        public GroupDataInfo(string name, string guid, bool bUpdateMember, SpawnInfo info, List<FurnitureDataInfo> dataInfos) : base(name, info) 
        {
            Guid = guid;
            BUpdateMember = bUpdateMember;
            // AddRange copies the entries, so later changes to the caller's list do not reach the
            // group.
            m_lstChildrenInfo.AddRange(dataInfos);
        }
    }

    /// <summary>
    /// For each Floor node it builds a Floor, registers its rooms with empty lists, and assigns
    /// parsed furniture and groups to rooms by position. After all floors it picks a source room
    /// and hands it to AutoSmartHome.
    /// </summary>
    private IEnumerator SerializeRoomObj3DInfo(XmlDocument doc, XmlElement parent)
    {
        // The path Root/Floors/Floor is required; if Root or Floors is absent, SelectSingleNode
        // returns null and the next call throws.
        XmlNodeList floorNodes = doc.SelectSingleNode("Root").SelectSingleNode("Floors").SelectNodes("Floor");
        foreach (XmlNode floorNode in floorNodes)
        {
            // Each floor in the pack becomes its own Floor object; its rooms become the keys that
            // items are filed under.
            Floor floor = new Floor();
            // Yielding the floor's deserialization makes the coroutine wait until its rooms exist
            // before they are read below.
            yield return floor.SerialzeInForSmartHome(doc, floorNode);
            // The rooms come from the freshly parsed floor, not from the live House.
            List<Room> lstRooms = floor.GetRooms();
            // Every room gets an empty list first, so later lookups by room never miss even when a
            // room holds no items.
            for (int i = 0; i < lstRooms.Count; i++) 
            {
                // Assigning rather than adding means a room key seen again is reset to an empty
                // list instead of throwing.
                m_dicRoomObj3Ds[lstRooms[i]] = new List<DataInfo>();
            }
            // Furniture is read from the same Floor node that the rooms came from, so items are
            // matched only against rooms of their own floor.
            List<FurnitureDataInfo> furnitureDataInfos = SerializeInObj3DInfos(doc, floorNode);
            for (int i = 0; i < furnitureDataInfos.Count; i++) 
            {
                FurnitureDataInfo curObj3DInfo = furnitureDataInfos[i];

                // Only the 2D footprint position is tested; the height is ignored when assigning
                // rooms.
                Vector2 pos = curObj3DInfo.Info.GetPosition().Vector3ToVector2();

                // Rooms are tried in the floor's order, and the first one that accepts the item
                // wins.
                for (int j = 0; j < lstRooms.Count; j++) 
                {
                    Room curRoom = lstRooms[j];
                    // bFind marks whether this room accepts the item, either by its position or
                    // through a bay window.
                    bool bFind = false;
                    // A 0.001 tolerance is passed so positions lying on a room edge can still
                    // count as inside.
                    if( curRoom.IsPointInRoom( pos, 0.001f ) )
                    {
                        bFind = true;
                    }
                    else
                    {
                        // for openings
                        var bounds = this.CalcBounds(curObj3DInfo);
                        // The bay-window test only runs for items whose centre lies outside the
                        // room outline.
                        List<WinDoorBase> winDoors = floor.GetWinDoorsFromRoom(curRoom);
                        for( int woindex = 0; woindex < winDoors.Count; ++woindex )
                        {
                            var cur = winDoors[woindex];
                            // Only bay windows are checked, so an item in a bay recess beyond the
                            // outline is still given to the room owning that window.
                            if( cur.GetDragInfo().m_eType == DragType.BayWindow )
                            {
                                // The test compares the window's bounds with the item's bounds
                                // from CalcBounds, built according to the item's own place type.
                                if( cur.GetBounds().Intersects( bounds ) )
                                {
                                    bFind = true;
                                    break;
                                }
                            }
                        }
                    }
                    
                    // An item matched by neither test in any room is left out of the dictionary
                    // and is never re-placed.
                    if ( bFind ) 
                    {
                        m_dicRoomObj3Ds[curRoom].Add(furnitureDataInfos[i]);
                        // The break stops at the first matching room, so each furniture entry is
                        // stored in at most one room.
                        break;
                    }
                }
            }

            // Groups are parsed after loose furniture, so in each room's list the group entries
            // follow the furniture entries of the same floor.
            List<GroupDataInfo> groupDataInfos = SerializeInGroupDataInfos(doc, floorNode);
            for (int i = 0; i < groupDataInfos.Count; i++) 
            {
                // Groups use only their stored position; there is no bay-window test for them.
                Vector2 pos = groupDataInfos[i].Info.GetPosition().Vector3ToVector2();

                // There is no break here, so a group whose point counts as inside several rooms,
                // for example on a shared edge within the tolerance, is added to each.
                for (int j = 0; j < lstRooms.Count; j++) 
                {
                    Room curRoom = lstRooms[j];
                    // The group is added to every room whose outline contains its position within
                    // the 0.001 tolerance.
                    if ( curRoom.IsPointInRoom(pos, 0.001f) ) 
                    {
                        m_dicRoomObj3Ds[curRoom].Add(groupDataInfos[i]);
                    }
                }
            }
        }

        // Stays null when no floor produced any room.
        Room srcRoom = null;
        // The loop keeps overwriting srcRoom, so the source room is the last key the dictionary
        // enumeration yields.
        foreach (KeyValuePair<Room, List<DataInfo>> pair in m_dicRoomObj3Ds)
        {
            srcRoom = pair.Key;
        }
        // The source room is one from the parsed pack, while the target is the first room of the
        // live house's current floor.
        AutoSmartHome(srcRoom, House.Instance().GetCurrentFloor().GetRooms()[0]);
    }

    // 反序列化户型家装信息
    private List<FurnitureDataInfo> SerializeInObj3DInfos(XmlDocument doc, XmlNode parent) 
    {
        // Every Furniture element under Furnitures becomes one entry; a missing Furnitures node
        // yields an empty list.
        List<FurnitureDataInfo> lstObj3DInfos = new List<FurnitureDataInfo>();

        // Looks for a Furnitures child directly under the given Floor node.
        XmlNode furnitureNodes = parent.SelectSingleNode("Furnitures");
        if (furnitureNodes != null)
        {
            // Only direct Furniture children are visited; furniture nested inside ObjGroups is
            // read separately by SerializeInGroupDataInfos.
            foreach (XmlNode furnitureNode in furnitureNodes.SelectNodes("Furniture"))
            {
                SpawnInfo info;
                // Entries whose resource data is incomplete make SerializeInFurniture return false
                // and are silently skipped.
                if( SerializeInFurniture(furnitureNode, out info) )
                {
                    // The type and name attributes are required; a missing attribute makes the
                    // Attributes indexer return null and the Value access throw.
                    string type = furnitureNode.Attributes["type"].Value;
                    string name = furnitureNode.Attributes["name"].Value;
                    lstObj3DInfos.Add(new FurnitureDataInfo(type, name, info));
                }
            }
        }
        // The list keeps document order, which sets the order in which items are filed into rooms.
        return lstObj3DInfos;        
    }

    /// <summary>
    /// Builds a SpawnInfo from Location, Rotation and Scale and attaches a Resource from the
    /// Resource child. It returns false when Size, PlaceType or AssetID is missing.
    /// </summary>
    private bool SerializeInFurniture(XmlNode furNode, out SpawnInfo info) 
    {
        // Allocated before any check so the out parameter is set on every return path, including
        // the false ones.
        info = new SpawnInfo();

        // position & rotation & scale 
        Vector3 position;
        // The result of reading Location is not checked, so a missing pose does not reject the
        // item.
        XmlWrapper.GetVector3(furNode, "Location", out position);
        info.SetPosition( position );
        Quaternion rotation;
        XmlWrapper.GetRotation(furNode, "Rotation", out rotation);
        info.SetRotation( rotation );
        Vector3 scale;
        // Scale is likewise optional; whatever GetVector3 leaves in the out value is stored.
        XmlWrapper.GetVector3(furNode, "Scale", out scale);
        info.SetScale( scale );

        // userdata
        var resource = new MinoLix.DatabaseTableObj.Resource();
        // Size, PlaceType and AssetID all come from this one Resource node, so the three checks
        // below depend on it.
        XmlNode resourceNode = furNode.SelectSingleNode("Resource");
        resource.Name = XmlWrapper.GetNodeValue(resourceNode, "Name");
        Vector3 size;
        // Without a Size the item is rejected, since CalcBounds and spawning need it.
        if ( !XmlWrapper.GetVector3(resourceNode, "Size", out size))
            return false;
        // The same size is copied into the Resource's X, Y and Z fields and into the SpawnInfo.
        resource.X = size.x;
        resource.Y = size.y;
        resource.Z = size.z;
        info.SetSize( size );
        int nPlaceType = 0;
        // A missing PlaceType rejects the item; the value is later used as the PlaceType enum for
        // bounds and wall attachment.
        if( !XmlWrapper.GetInt(resourceNode, "PlaceType", out nPlaceType) )
        {
            return false;
        }
        info.SetPlaceType( (PlaceType)nPlaceType );
        // The same integer is also stored as the resource's Position.
        resource.Position = nPlaceType;
        string assetID = XmlWrapper.GetNodeValue(resourceNode, "AssetID");
        // A null or empty AssetID rejects the item.
        if (string.IsNullOrEmpty(assetID))
            return false;
        resource.Guid = assetID;
        // The Resource becomes the user data; SpawnFurniture later casts it back to Resource when
        // it starts model loading.
        info.SetUserData(resource);
        return true;
    }

    /// <summary>
    /// Each ObjGroup becomes one GroupDataInfo with a name, guid, pose, member furniture and
    /// optional size and place type.
    /// </summary>
    private List<GroupDataInfo> SerializeInGroupDataInfos(XmlDocument doc, XmlNode parent) 
    {
        // The list that is returned, which also holds any groups read before an early return.
        List<GroupDataInfo> lstObj3DInfos = new List<GroupDataInfo>();

        XmlNode groupNodes = parent.SelectSingleNode("ObjGroups");
        if (groupNodes != null)
        {
            foreach (XmlNode groupNode in groupNodes.SelectNodes("ObjGroup"))
            {
                // 组名
                string name = "未命名";
                // The default name is kept when GroupName is absent.
                if (groupNode.SelectSingleNode("GroupName") != null)
                    name = XmlWrapper.GetNodeValue(groupNode, "GroupName");

                // guid
                string guid = XmlWrapper.GetNodeValue(groupNode, "Guid");

                // The group's own pose; members keep their stored world poses in their own
                // SpawnInfos.
                SpawnInfo info = new SpawnInfo();

                // position & rotation
                Vector3 position;
                // As with furniture, missing Location or Rotation values are not rejected.
                XmlWrapper.GetVector3(groupNode, "Location", out position);
                info.SetPosition(position);
                Quaternion rotation;
                XmlWrapper.GetRotation(groupNode, "Rotation", out rotation);
                info.SetRotation(rotation);

                // Only direct Furniture children of the group are members.
                XmlNodeList children = groupNode.SelectNodes("Furniture");
                // With fewer than two members the method logs and returns at once, so this group
                // and every later group on the floor are dropped, while earlier ones are kept.
                if (children == null || children.Count < 2)
                {
                    UnityEngine.Debug.LogError("[ObjectGroup.SerializeIn] furniture count is less than 3");
                    return lstObj3DInfos;
                }

                List<FurnitureDataInfo> lstFurnitureDataInfos = new List<FurnitureDataInfo>();
                foreach (XmlNode childNode in children)
                {
                    // Members need a type attribute but get an empty name.
                    string type = childNode.Attributes["type"].Value;
                    SpawnInfo furInfo;
                    // Members with incomplete resource data are skipped, so a group may end up
                    // with fewer members than it listed.
                    if (SerializeInFurniture(childNode, out furInfo))
                    {
                        lstFurnitureDataInfos.Add(new FurnitureDataInfo(type, "", furInfo));
                    }
                }

                // bUpdate stays true unless a Size element is found; it feeds
                // GroupDataInfo.BUpdateMember.
                bool bUpdate = true;
                Vector3 size;
                if( XmlWrapper.GetVector3(groupNode, "Size", out size) ) 
                {
                    info.SetSize( size );
                    bUpdate = false;
                }
                int nPlaceType;
                // PlaceType is optional for groups; when it is missing, the SpawnInfo keeps
                // whatever default it holds.
                if( XmlWrapper.GetInt(groupNode, "PlaceType", out nPlaceType) ) 
                {
                    info.SetPlaceType((PlaceType)nPlaceType);
                }

                lstObj3DInfos.Add(new GroupDataInfo(name, guid, bUpdate, info, lstFurnitureDataInfos));
            }
        }
        return lstObj3DInfos;        
    }

    /// <summary>
    /// Copies the source room's floor and ceiling materials to the target, orders both rooms'
    /// walls, splits source items between walls and free space, places them, then rebuilds and
    /// redisplays the house.
    /// </summary>
    private void AutoSmartHome(Room origionRoom, Room toRoom)
    {
        // Uses ChangeMaterialPure with the Floor and Ceiling flags, so only those two surfaces
        // take the source materials.
        toRoom.ChangeMaterialPure( origionRoom.FloorMaterial, PolygonFlags.Floor );
        toRoom.ChangeMaterialPure( origionRoom.CeilingMaterial, PolygonFlags.Ceiling );

        // 计算源墙信息
        List<WallInfo> origionWallInfos = CalcWallInfo( origionRoom );

        // Both wall lists come from GetSortedWall, so index 0 is the entrance wall in each room
        // and the relative angles and indexes can be compared.
        List<WallInfo> toWallInfos = CalcWallInfo( toRoom );

        // 根据墙体保存对应家装信息
        Dictionary<WallInfo, List<DataInfo>> dicOrigionWall2LocalPosInfo;
        // Receives the source items that attach to no wall; they are placed by room-relative
        // proportions instead.
        List<DataInfo> otherObj3DsInfo;
        // Reads m_dicRoomObj3Ds for the source room, so the coroutine must already have filed that
        // room's items.
        SaveObj3DInfo(origionRoom, origionWallInfos, out dicOrigionWall2LocalPosInfo, out otherObj3DsInfo);

        // Spawns every copied item into the target room before the house is rebuilt.
        LoadObj3DInfo(origionRoom, toRoom, origionWallInfos, toWallInfos, dicOrigionWall2LocalPosInfo, otherObj3DsInfo);
        // The house is marked dirty and recreated only after all items have been spawned.
        TSingleton<House>.Instance().MarkDirty( true );
        TSingleton<House>.Instance().Create();
        // Visibility is reapplied after Create, either showing every floor or only the current
        // one.
        if (House.Instance().ForceShowAllFloor) 
        {
            House.Instance().ShowAllFloor();
        }
        else 
        {
            House.Instance().OnlyShowFloor(House.Instance().GetCurrentFloor());
        }
        // Outer wall transparency is refreshed last, once the new geometry exists.
        House.Instance().UpdateOuterWallTransparency( true );
    }

    /// <summary>
    /// 以下部分操作发生在目标户型中，所以返回对象为目标户型对应的数据对象
    /// </summary>
    private WinDoorBase FindMainDoor(List<WinDoorBase> windoors)
    {
        // A single door is preferred: the first SingleDoor in list order is returned before any
        // double door is considered.
        for (int i = 0; i < windoors.Count; i++)
        {
            if (windoors[i] is SingleDoor)
            {
                return windoors[i];
            }
        }
        // This fallback is reached only when the list holds no SingleDoor; it returns the first
        // DoubleDoor.
        for (int i = 0; i < windoors.Count; i++)
        {
            if (windoors[i] is DoubleDoor)
            {
                return windoors[i];
            }
        }
        // Null means the list holds neither kind of door.
        return null;
    }

    /// <summary>
    /// Files each item of the room under the wall it sticks to (as judged by IsAppressWall without
    /// the floor-ray mode); everything else goes to otherDatas.
    /// </summary>
    private void SaveObj3DInfo(Room room, List<WallInfo> wallInfos, out Dictionary<WallInfo, List<DataInfo>> dic, out List<DataInfo> otherDatas)
    {
        // Both outputs are always newly created, so callers get empty collections rather than null
        // when the room has no items.
        dic = new Dictionary<WallInfo, List<DataInfo>>();
        otherDatas = new List<DataInfo>();

        // The indexer throws KeyNotFoundException if the room was never registered by the
        // coroutine.
        List<DataInfo> datas = m_dicRoomObj3Ds[room];
        for (int i = 0; i < datas.Count; i++)
        {
            DataInfo objInfo = datas[i];
            WallInfo wallInfo;
            // The first wall in list order that accepts the item wins, so each item lands in
            // exactly one bucket.
            if (IsAppressWall(wallInfos, objInfo, out wallInfo))
            {
                // WallInfo is a struct, so keys compare field by field (wall, opening list, angle,
                // index); entries from the same list therefore match later lookups.
                if (!dic.ContainsKey(wallInfo))
                {
                    dic[wallInfo] = new List<DataInfo>();
                }
                // Items keep their room-list order within each wall's bucket.
                dic[wallInfo].Add(objInfo);
            }
            else
            {
                // Items that attach to no wall are placed later by their position relative to the
                // room centre.
                otherDatas.Add(objInfo);
            }
        }
    }

    /// <summary>
    /// Two passes: items on matched walls are re-anchored to corresponding openings along the
    /// target wall, then free items are placed by their proportional offset from the room centre
    /// and their nearest wall.
    /// </summary>
    private void LoadObj3DInfo(Room oriRoom, Room toRoom, List<WallInfo> oriWallInfos, List<WallInfo> toWallInfos, Dictionary<WallInfo, List<DataInfo>> dic, List<DataInfo> otherDatas)
    {
        // The first walls of both sorted lists give the reference normals that rotate free items
        // in the second pass; both lists must be non-empty.
        Wall oriWall = oriWallInfos[0].wall;
        Wall toWall = toWallInfos[0].wall;

        // 布置内围护墙上的物件
        foreach (KeyValuePair<WallInfo, WallInfo> pair in FindMatchingWalls(toWallInfos, oriWallInfos))
        {
            // Key is a source wall and Value the target wall chosen for it by FindMatchingWalls.
            WallInfo wallInfo = pair.Key;
            WallInfo matchWallInfo = pair.Value;

            Wall wall = wallInfo.wall;
            Wall matchWall = matchWallInfo.wall;
            // Every matched target wall takes the source wall's interior face material, even when
            // no items sit on it.
            matchWall.ChangeSingleFaceMateiral( matchWall.GetNormal().Vector2ToVector3(), 
                wall.GetFaceInfo(wall.GetNormal().Vector2ToVector3()).m_Material );

            // Openings on the target wall are the candidates for the anchor an item is measured
            // from.
            List<WinDoorBase> matchWallWindoors = matchWallInfo.windoors;
            List<DataInfo> lstDataInfo;
            // Walls with no filed items stop after the material copy.
            if (dic.TryGetValue(wallInfo, out lstDataInfo))
            {
                // The interior endpoints are swapped when needed so that start-to-end follows the
                // room's ring order; the target wall gets the same treatment so both run in the
                // same sense.
                Vector2 startPoint = wall.InterStart;
                Vector2 endPoint = wall.InterEnd;
                if (!IsCorrectDirInRoom(oriRoom, wall.Segment))
                {
                    Vector2 temp = startPoint;
                    startPoint = endPoint;
                    endPoint = temp;
                }
                Vector2 matchingStartPoint = matchWall.InterStart;
                Vector2 matchingEndPoint = matchWall.InterEnd;
                // Signed angle in degrees from the source normal to the target normal; used to
                // rotate both each item's offset from the wall and its orientation.
                float deltaAngle = CalcAngle(wall.GetNormal(), matchWall.GetNormal());
                if (!IsCorrectDirInRoom(toRoom, matchWall.Segment))
                {
                    Vector2 temp = matchingStartPoint;
                    matchingStartPoint = matchingEndPoint;
                    matchingEndPoint = temp;
                }

                for (int i = 0; i < lstDataInfo.Count; i++)
                {
                    DataInfo data = lstDataInfo[i];
                    SpawnInfo info = data.Info;

                    // The source wall's openings sorted from nearest to farthest from this item.
                    List<WinDoorBase> windoors = SortNearWindoors(wall, data);
                    int nearIndex = 0;

                    // find windoor
                    List<WinDoorBase> lstOwnerWindoor = null;
                    WinDoorBase ownerWindoor = null;
                    // Walks from nearest to farthest and stops at the first opening whose type
                    // also exists on the target wall; if none does, nearIndex ends at the list
                    // count.
                    while (nearIndex < windoors.Count)
                    {
                        // FindAll always returns a list, so lstOwnerWindoor is null only when the
                        // source wall has no openings.
                        lstOwnerWindoor = matchWallWindoors.FindAll(x => x.GetDragInfo().m_eType == windoors[nearIndex].GetDragInfo().m_eType);
                        if (lstOwnerWindoor != null && lstOwnerWindoor.Count > 0)
                            break;
                        nearIndex++;
                    }

                    if (lstOwnerWindoor != null && lstOwnerWindoor.Count > 0)
                    {
                        // The anchor's rank among same-type openings along the source wall is
                        // reused on the target. For example, the 2nd of three windows (rank 1)
                        // maps to the 2nd target window, or to the last one if the target has only
                        // one.
                        int matchIndex = FindWindoorIndexInWindoors(windoors[nearIndex], GetWallWindoors(wall), startPoint, endPoint - startPoint);
                        lstOwnerWindoor.Sort(delegate (WinDoorBase left, WinDoorBase right)
                        {
                            // Target candidates are ordered by their projected distance from the
                            // target start point, the same order as the source ranking.
                            Vector2 leftLastPos = matchingStartPoint.ProjectPointToLine(matchingEndPoint - matchingStartPoint, left.GetPosition().Vector3ToVector2());
                            Vector2 rightLastPos = matchingStartPoint.ProjectPointToLine(matchingEndPoint - matchingStartPoint, right.GetPosition().Vector3ToVector2());
                            // CalcDistance returns the squared distance, which gives the same
                            // ordering as the true distance.
                            float lDis = CalcDistance(leftLastPos, matchingStartPoint);
                            float rDis = CalcDistance(rightLastPos, matchingStartPoint);
                            if (lDis < rDis)
                            {
                                return -1;
                            }
                            else if (lDis == rDis)
                            {
                                return 0;
                            }
                            else
                            {
                                return 1;
                            }
                        });
                        // When the target has fewer same-type openings than the rank, the farthest
                        // one is taken.
                        if (matchIndex < lstOwnerWindoor.Count)
                        {
                            ownerWindoor = lstOwnerWindoor[matchIndex];
                        }
                        else
                        {
                            ownerWindoor = lstOwnerWindoor[lstOwnerWindoor.Count - 1];
                        }
                    }

                    Vector2 oriWindoorPos = Vector2.zero;
                    Vector2 windoorPos = Vector2.zero;
                    Vector2 oriWindoorSize = Vector2.zero;
                    Vector2 windoorSize = Vector2.zero;
                    // Without an anchor, the wall start points act as the reference and the
                    // opening sizes stay zero.
                    if (ownerWindoor == null)
                    {
                        oriWindoorPos = startPoint;
                        windoorPos = matchingStartPoint;
                    }
                    else
                    {
                        WinDoorBase oriOwnerWindoor = windoors[nearIndex];
                        // Both anchors are projected onto their wall lines, so only their
                        // positions along the walls matter.
                        oriWindoorPos = startPoint.ProjectPointToLine(endPoint - startPoint, oriOwnerWindoor.GetPosition().Vector3ToVector2());
                        windoorPos = matchingStartPoint.ProjectPointToLine(matchingEndPoint - matchingStartPoint, ownerWindoor.GetPosition().Vector3ToVector2());
                        // The footprint is the real size rotated by the opening's rotation, taking
                        // the absolute x and z extents.
                        Vector3 oriSize = windoors[nearIndex].GetTransform().rotation * windoors[nearIndex].GetRealSize();
                        oriWindoorSize = new Vector2(Mathf.Abs(oriSize.x), Mathf.Abs(oriSize.z));
                        Vector3 size = ownerWindoor.GetTransform().rotation * ownerWindoor.GetRealSize();
                        windoorSize = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.z));
                    }
                    // newObjPos is the item's foot point on the source wall line; objPos -
                    // newObjPos is its offset off the wall, which is rotated and reapplied at the
                    // end.
                    Vector2 objPos = info.GetPosition().Vector3ToVector2();
                    Vector2 newObjPos = startPoint.ProjectPointToLine(endPoint - startPoint, objPos);

                    // 查找差值中使用非just Windoor差值
                    Vector2 oriDeltaDir = startPoint - oriWindoorPos;
                    // Vector from the anchor to the item's foot point, used to decide which wall
                    // end lies on the item's side.
                    Vector2 oriDeltaDir2 = newObjPos - oriWindoorPos;
                    Vector2 startPos = Vector2.zero;
                    Vector2 matchingStartPos = Vector2.zero;
                    // Chooses the wall end on the item's side of the anchor. For example, with the
                    // anchor at 2 m along a 5 m wall and the item at 1 m, both vectors point
                    // toward the start, so the start is used. With no anchor the first vector is
                    // zero, so the end is chosen.
                    if (Vector2.Dot(oriDeltaDir, oriDeltaDir2) > 0)
                    {
                        startPos = startPoint;
                        matchingStartPos = matchingStartPoint;
                    }
                    else
                    {
                        oriDeltaDir = endPoint - oriWindoorPos;
                        startPos = endPoint;
                        matchingStartPos = matchingEndPoint;
                    }

                    // 需将开窗转向
                    oriWindoorPos += oriDeltaDir.normalized * oriWindoorSize * 0.5f;
                    // Both anchors are moved to the edge of their opening that faces the chosen
                    // end, by half the footprint; Vector2 multiplication is per component. With no
                    // anchor the sizes are zero and nothing moves.
                    windoorPos += (matchingStartPos - windoorPos).normalized * windoorSize * 0.5f;
                    if (ownerWindoor != null)
                    {
                        // A negative dot means the shifted edge has passed the item, so the item
                        // lies within that half of the opening; interpolation then runs between
                        // the opening centre and that edge on both walls.
                        if (Vector2.Dot(oriWindoorPos - newObjPos, -oriDeltaDir2) < 0)
                        {
                            startPos = oriWindoorPos - oriDeltaDir.normalized * oriWindoorSize * 0.5f;
                            matchingStartPos = windoorPos - (matchingStartPos - windoorPos).normalized * windoorSize * 0.5f;
                        }
                        else
                        {
                            // Otherwise the far reference is pulled in to the nearest opening
                            // between the anchor and the wall end, on each wall separately.
                            FindNearestPoint(wall, oriWindoorPos, ref startPos);
                            FindNearestPoint(matchWall, windoorPos, ref matchingStartPos);

                            float oriDis = 0;
                            float dis = 0;
                            // The item's bounds are built as a wall-mounted object, whatever its
                            // place type, and projected onto the anchor-to-end line.
                            Bounds bounds = CalcBounds(data.Info, PlaceType.Wall);
                            Vector2 dir = (startPos - oriWindoorPos).normalized;
                            Vector2 min = bounds.min.Vector3ToVector2();
                            min = oriWindoorPos.ProjectPointToLine(startPos - oriWindoorPos, min);
                            Vector2 max = bounds.max.Vector3ToVector2();
                            max = oriWindoorPos.ProjectPointToLine(startPos - oriWindoorPos, max);
                            // Works out which projected extent lies toward the anchor, so oriDis
                            // is the distance to the anchor-side extent and dis to the end-side
                            // extent.
                            if (Vector2.Dot(dir, objPos - min) > 0)
                            {
                                oriDis = (newObjPos - min).magnitude;
                                dis = (newObjPos - max).magnitude;
                            }
                            else
                            {
                                dis = (newObjPos - min).magnitude;
                                oriDis = (newObjPos - max).magnitude;
                            }
                            // Shrinks the interval by the item's extents. For example, with the
                            // anchor at 0, the end at 4 m and a 1 m item centred at 2 m, the
                            // interval becomes 0.5 to 3.5 m.
                            Vector2 oriPos = oriWindoorPos + dir * oriDis;
                            Vector2 toPos = startPos - dir * dis;
                            // The shrink is kept only if the interval does not turn inside out.
                            if (Vector2.Dot(oriPos - toPos, oriWindoorPos - startPos) > 0)
                            {
                                oriWindoorPos = oriPos;
                                startPos = toPos;
                            }
                            // The source distances are reused on the target wall, so the item
                            // keeps the same clearance from the anchor and from the end.
                            dir = (matchingStartPos - windoorPos).normalized;
                            oriPos = windoorPos + dir * oriDis;
                            toPos = matchingStartPos - dir * dis;
                            if (Vector2.Dot(oriPos - toPos, windoorPos - matchingStartPos) > 0)
                            {
                                windoorPos = oriPos;
                                matchingStartPos = toPos;
                            }
                            else if (Vector2.Dot(matchingStartPos - oriPos, matchingStartPos - windoorPos) > 0)
                            {
                                // The anchor alone moves only while it stays short of the end, so
                                // the target gap is never inverted.
                                windoorPos = oriPos;
                            }
                        }
                    }

                    // The item's fraction of the way from the anchor to the end. For example, 0.5
                    // on a target interval from 0.5 to 2.5 m puts the foot point at 1.5 m; the
                    // rotated offset off the wall is added and the original height kept.
                    float ratio = Vector2.Distance(newObjPos, oriWindoorPos) / Vector2.Distance(startPos, oriWindoorPos);
                    Vector2 relativePos = objPos - newObjPos;
                    Vector3 newObjPosition = (windoorPos + (matchingStartPos - windoorPos) * ratio + CGMath.RotateVector2(relativePos, Vector2.zero, deltaAngle)).Vector2ToVector3(data.Info.GetPosition().y);
                    // The source rotation is turned about the vertical axis by the angle between
                    // the two wall normals.
                    Quaternion newObjQuat = Quaternion.AngleAxis(deltaAngle, Vector3.up) * data.Info.GetRotation();
                    // Groups and furniture both go through SpawnObj3D, which dispatches on the
                    // entry type.
                    SpawnObj3D(newObjPosition, newObjQuat, data);
                }
            }
        }

        // 处理对应户型所有物体
        Floor oriFloor = oriRoom.GetOwner<Floor> ();
        // The second pass measures everything against the axis-aligned rect centres of the two
        // rooms.
        Rect oriRect = oriRoom.GetRect();
        Vector2 oriCenter = oriRect.center;
        float height = oriFloor.GetHeight ();
        Vector2 oriDir = oriWall.GetNormal();
        Rect newRect = toRoom.GetRect();
        Vector2 newCenter = newRect.center;
        float toHeight = toRoom.GetOwner<Floor>().GetHeight ();
        Vector2 newOriDir = toWall.GetNormal();
        // The floor-height ratio scales only the item's vertical position. For example, floors of
        // 2.8 m and 3.0 m move an item at 1.4 m to 1.5 m.
        float scale = toHeight / height;
        // Angle between the entrance-wall normals, used to turn each free item's footprint and
        // rotation.
        float relativeAngle = CalcAngle(oriDir, newOriDir);
        Quaternion quat = Quaternion.AngleAxis(relativeAngle, Vector3.up);

        for (int i = 0; i < otherDatas.Count; i++)
        {
            DataInfo data = otherDatas[i];
            Vector2 objPos = data.Info.GetPosition().Vector3ToVector2();
            // A zero real size falls back to the size of the item's bounds.
            Vector3 objSize = data.Info.GetRealSize();
            if (objSize == Vector3.zero)
                objSize = CalcBounds(data).extents * 2;
            // The footprint is rotated by the item's own rotation, then the absolute x and z give
            // its extent on the floor plan.
            objSize = data.Info.GetRotation() * objSize;
            Vector2 xyObjSize = new Vector2(Mathf.Abs(objSize.x), Mathf.Abs(objSize.z));

            WallInfo wallInfo;
            // Here floor items also count as wall-bound if the wall face line passes through their
            // bounds; if no wall qualifies, FindDirWall picks the wall whose sector from the room
            // centre holds the item.
            if (!IsAppressWall(oriWallInfos, data, out wallInfo, true)) 
            {
                wallInfo = FindDirWall(objPos, oriCenter, oriWallInfos);
            }
            Wall wall = wallInfo.wall;
            List<Vector2> wallSegPoints = wall.Segment.GetPoints();
            // The wall line is shifted half a thickness along the normal onto one wall face.
            Vector2 wallStartPos = wallSegPoints[0] + wall.GetNormal() * wall.Thickness * 0.5f;
            Vector2 wallEndPos = wallSegPoints[wallSegPoints.Count - 1] + wall.GetNormal() * wall.Thickness * 0.5f;
            Vector2 wallMiddlePos = (wallStartPos + wallEndPos) * 0.5f;
            if (!IsCorrectDirInRoom(oriRoom, wall.Segment))
            {
                Vector2 temp = wallStartPos;
                wallStartPos = wallEndPos;
                wallEndPos = temp;
            }
            // The point on the wall line closest to the room centre; the centre-to-wall axis is
            // measured along it.
            Vector2 wallPos = wallStartPos.ProjectPointToLine(wallEndPos - wallStartPos, oriCenter);
            Vector2 objProjPos = oriCenter.ProjectPointToLine(wallPos - oriCenter, objPos);
            // Checks whether the item and the centre lie on the same side of the wall line; this
            // sets which way the half footprint is applied.
            bool bDirRightOrWrong = IsTwoPointInSameSide(wallStartPos, wallEndPos - wallStartPos, objPos, oriCenter);
            // The wall reference is pulled toward the centre by half the footprint, per component,
            // so a large item stops short of the wall.
            Vector2 oldWallPos = wallPos + xyObjSize * 0.5f * (oriCenter - wallPos).normalized * (bDirRightOrWrong ? 1 : -1);
            
            // How far the item sits from the centre relative to that pulled-in wall point. For
            // example, with 3 m from centre to wall, a 1 m footprint and the item projected 2 m
            // out, the ratio is 2 / 2.5 = 0.8.
            float oldRatio = Vector2.Distance(oriCenter, objProjPos) / Vector2.Distance(oriCenter, oldWallPos);

            Vector2 moveDir = wallEndPos;
            // Stays true when the item's foot point is not closer to the start, meaning the end is
            // the reference; it is set false when the start is closer.
            bool bMoveToStart = true;
            Vector2 vertical = wallStartPos.ProjectPointToLine(wallEndPos - wallStartPos, objPos);
            if (Vector2.Distance(wallStartPos, vertical) < Vector2.Distance(wallEndPos, vertical))
            {
                moveDir = wallStartPos;
                bMoveToStart = false;
            }
            // 按照朝向移动
            bDirRightOrWrong = Vector2.Dot(wallStartPos - wallPos, wallEndPos - wallPos) < 0; //正确朝向
            bool bMoveToDirRightOrWrong = Vector2.Distance(wallEndPos, wallPos) < Vector2.Distance(wallStartPos, wallPos); // 贴近End比贴近Start更合理
            // The item's along-wall offset from the wall middle as a fraction of the distance from
            // the middle to the chosen end, pulled in by half the footprint; the sign of the pull
            // depends on the flags above.
            float delta = Vector2.Distance(wallMiddlePos, vertical)
                / Vector2.Distance(wallMiddlePos, moveDir + (wallPos - moveDir).normalized 
                * (bDirRightOrWrong || bMoveToDirRightOrWrong != bMoveToStart ? 1 : -1) * xyObjSize * 0.5f);

            // The footprint is turned by the room-to-room angle before measuring in the target
            // room.
            objSize = quat * objSize;
            xyObjSize = new Vector2(Mathf.Abs(objSize.x), Mathf.Abs(objSize.z));
            // The target wall is the one whose angle from the entrance wall is closest to the
            // source wall's, with ties broken by index.
            WallInfo toClosestWallInfo = FindMatchDirWall(wallInfo, toWallInfos);
            wall = toClosestWallInfo.wall;
            wallSegPoints = wall.Segment.GetPoints();
            wallStartPos = wallSegPoints[0] + wall.GetNormal() * wall.Thickness * 0.5f;
            wallEndPos = wallSegPoints[wallSegPoints.Count - 1] + wall.GetNormal() * wall.Thickness * 0.5f;
            wallMiddlePos = (wallStartPos + wallEndPos) * 0.5f;
            if (!IsCorrectDirInRoom(toRoom, wall.Segment))
            {
                Vector2 temp = wallStartPos;
                wallStartPos = wallEndPos;
                wallEndPos = temp;
            }
            // The same centre-to-wall construction is repeated in the target room around its rect
            // centre.
            Vector2 toWallPos = wallStartPos.ProjectPointToLine(wallEndPos - wallStartPos, newCenter);
            bDirRightOrWrong = Vector2.Dot(toClosestWallInfo.wall.GetNormal(), newCenter - toWallPos) >= 0;
            Vector2 newWallPos = toWallPos + xyObjSize * 0.5f * (newCenter - toWallPos).normalized 
                * (bDirRightOrWrong ? 1 : -1);

            // Puts the item along the target centre-to-wall axis at the same ratio oldRatio gave
            // in the source room.
            Vector2 newObjPos = newCenter + Vector2.Distance(newCenter, newWallPos) * oldRatio * (toWallPos - newCenter).normalized;


            bDirRightOrWrong = Vector2.Dot(wallEndPos - toWallPos, wallStartPos - toWallPos) < 0; //正确朝向
            // The same end as in the source is used, according to bMoveToStart.
            moveDir = bMoveToStart ? wallEndPos : wallStartPos;
            bool bToMoveToDirRightOrWrong = Vector2.Distance(wallEndPos, toWallPos) < Vector2.Distance(wallStartPos, toWallPos);
            // The along-wall offset is rebuilt by scaling the target middle-to-end span by delta,
            // then made relative to toWallPos so it can be added to newObjPos.
            Vector2 objFinalPos = (moveDir - (moveDir - toWallPos).normalized * (bDirRightOrWrong || bToMoveToDirRightOrWrong != bMoveToStart ? 1 : -1) * xyObjSize * 0.5f - wallMiddlePos) 
                * delta + wallMiddlePos - toWallPos;

            // The stored height is scaled by the floor-height ratio.
            Vector3 newObjPosition = (newObjPos + objFinalPos).Vector2ToVector3( data.Info.GetPosition().y * scale);
            // For free items the room turn is multiplied on the right of the stored rotation,
            // unlike wall items, which get it on the left.
            Quaternion newObjQuat = data.Info.GetRotation() * quat;

            SpawnObj3D(newObjPosition, newObjQuat, data);
        }
    }

    /// <summary>
    /// Among the wall's openings, projects each onto the line from windoorPoint toward wallPoint,
    /// ignores those behind windoorPoint, and moves wallPoint to the nearest projection pulled back
    /// toward windoorPoint by half that opening's footprint. wallPoint is unchanged when no opening
    /// qualifies.
    /// </summary>
    private void FindNearestPoint(Wall oriWall, Vector2 windoorPoint, ref Vector2 wallPoint) 
    {
        List<WinDoorBase> windoors = GetWallWindoors(oriWall);
        // minLen starts at float.MaxValue so the first qualifying opening always becomes the
        // current nearest.
        float minLen = float.MaxValue;
        Vector2 nearestPos = Vector2.zero;
        int nearestIndex = -1;
        for (int i = 0; i < windoors.Count; i++) 
        {
            Vector2 pos = windoors[i].GetPosition().Vector3ToVector2();
            // Only the opening's position is projected, so openings off to the side of the line
            // still count by their projection.
            Vector2 vertical = windoorPoint.ProjectPointToLine(wallPoint - windoorPoint, pos);
            
            // 是windoorPoint和wallPoint连线的垂点
            if (Vector2.Dot(vertical - windoorPoint, wallPoint - windoorPoint) < 0)
                continue;
            // 寻找最近的垂点
            if (Vector2.Distance(vertical, windoorPoint) < minLen)
            {
                minLen = Vector2.Distance(vertical, windoorPoint);
                nearestPos = vertical;
                nearestIndex = i;
            }                
        }
        // nearestIndex stays -1 when no opening lies ahead of windoorPoint.
        if (nearestIndex != -1)
        {
            WinDoorBase windoor = windoors[nearestIndex];
            Vector3 size = windoor.GetTransform().rotation * windoor.GetRealSize();
            Vector2 xySize = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.z));
            // The half footprint is applied per component, as elsewhere in this class.
            wallPoint = nearestPos + (windoorPoint - wallPoint).normalized * xySize * 0.5f;    
        }
    }

    // 判断两点是否在直线同侧
    private bool IsTwoPointInSameSide(Vector2 start, Vector2 dir, Vector2 point1, Vector2 point2)
    {
        // Both points are classified against the same line through start along dir.
        int lftResult = start.PointLineTest(dir, point1);
        int rgtResult = start.PointLineTest(dir, point2);
        // Only results that are exact negatives of each other count as opposite sides, so two zero
        // results are reported as different sides, while one zero and one non-zero count as the
        // same side.
        if (lftResult == -rgtResult)
            return false;
        else
            return true;
    }

    /// <summary>
    /// True when the segment's start and end IDs appear as consecutive entries in the room ring's
    /// vertex array. Callers swap the wall endpoints when it is false, so every wall runs in ring
    /// order.
    /// </summary>
    private bool IsCorrectDirInRoom(Room room, MinoLix.CPPOPERATIONLAYER.CppSegment seg) 
    {
        int[] vertexIDs = room.ReleatedRing.GetVertexIDArray();
        int startID = seg.GetStartID();
        int endID = seg.GetEndID();
        // Only pairs i and i+1 inside the array are tested; a segment stored in the opposite order
        // returns false.
        for (int i = 0; i < vertexIDs.Length - 1; i++) 
        {
            if (startID == vertexIDs[i] && endID == vertexIDs[i + 1])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first wall whose sector, seen from startPoint (the room centre) through the
    /// wall's two endpoints, contains pos; if none does, it returns the first wall.
    /// </summary>
    private WallInfo FindDirWall(Vector2 pos, Vector2 startPoint, List<WallInfo> lstInfos)
    {
        for (int i = 0; i < lstInfos.Count; i++)
        {
            WallInfo info = lstInfos[i];
            List<Vector2> wallSegPoints = info.wall.Segment.GetPoints();
            Vector2 lftDir = wallSegPoints[0] - startPoint;
            Vector2 rgtDir = wallSegPoints[wallSegPoints.Count - 1] - startPoint;
            // pos lies between the two rays when it sits on one of them or on opposite sides of
            // them.
            int lResult = startPoint.PointLineTest(lftDir, pos);
            int rResult = startPoint.PointLineTest(rgtDir, pos);
            if (lResult == 0 || rResult == 0 || lResult == -rResult)
            {
                float lftCos = Vector2.Dot(lftDir, pos - startPoint);
                float rgtCos = Vector2.Dot(rgtDir, pos - startPoint);
                // Both dot products must be positive so that a point behind the centre, which also
                // falls between the lines, is rejected.
                if (lftCos > 0 && rgtCos > 0)
                {
                    return info;
                }
            }
        }
        // The fallback means the list must be non-empty.
        return lstInfos[0];
    }

    /// <summary>
    /// Picks the wall whose relativeAngle is closest to the given one, breaking ties by the
    /// smallest index difference. For example, for a source wall at 90 degrees with index 1, target
    /// walls at 90 degrees with indexes 1 and 3 give index 1.
    /// </summary>
    private WallInfo FindMatchDirWall(WallInfo info, List<WallInfo> lstInfos)
    {
        float abs = info.relativeAngle;
        float minDelta = float.MaxValue;
        List<int> clostestIndexs = new List<int>();
        for (int i = 0; i < lstInfos.Count; i++)
        {
            // The first pass only finds the minimum difference; the second collects every wall
            // with exactly that difference.
            float delta = Mathf.Abs(abs - lstInfos[i].relativeAngle);
            if (delta < minDelta)
            {
                minDelta = delta;
            }
        }
        for (int i = 0; i < lstInfos.Count; i++) 
        {
            if (Mathf.Abs(abs - lstInfos[i].relativeAngle) == minDelta) 
            {
                clostestIndexs.Add(i);
            }
        }
        // With equal index differences, the earlier candidate is kept because the comparison is
        // strict.
        int closestIndex = int.MaxValue;
        int listIndex = 0;
        for (int i = 0; i < clostestIndexs.Count; i++) 
        {
            int dis = Mathf.Abs(lstInfos[clostestIndexs[i]].index - info.index);
            if (dis < closestIndex) 
            {
                closestIndex = dis;
                listIndex = i;
            }
        }
        return lstInfos[clostestIndexs[listIndex]];
    }

    // 计算信息主要是计算差值所需基础数据，在函数运行过程中数据不发生改变的信息
    private List<WallInfo> CalcWallInfo(Room room) 
    {
        // Each wall gets its signed angle from the first sorted wall's normal and its position in
        // the sorted order; these feed matching by angle and by index.
        List<WallInfo> wallInfos = new List<WallInfo>();
        List<Wall> lstWalls = GetSortedWall(room);
        // The first wall's normal is the reference, so the first wall always gets an angle of 0
        // and an opposite wall 180.
        Vector2 lstNormal = lstWalls[0].GetNormal();
        for (int i = 0; i < lstWalls.Count; i++) 
        {
            Wall curWall = lstWalls[i];
            Vector2 curNormal = curWall.GetNormal();
            float absDeltaAngle = CalcAngle(lstNormal, curNormal);
            // The openings are captured once here; later matching reads these lists rather than
            // asking the floor again.
            List<WinDoorBase> curWallWindoors = GetWallWindoors(curWall);
            wallInfos.Add(new WallInfo(curWall, curWallWindoors, absDeltaAngle, i ));
        }

        return wallInfos;
    }

    private float CalcAngle(Vector2 fromDir, Vector2 toDir) 
    {
        // Acos of the normalised dot product gives an unsigned angle from 0 to 180 degrees.
        float deltaAngle = CGMath.Acos(Vector2.Dot(fromDir, toDir) / (fromDir.magnitude * toDir.magnitude));
        // The sign comes from the 2D cross product, so the result runs from -180 to 180 degrees
        // and depends on turning direction.
        if (fromDir.VectorCross(toDir) < 0)
        {
            deltaAngle = -deltaAngle;
        }
        return deltaAngle * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Dispatches on the runtime type; any other DataInfo returns null without spawning.
    /// </summary>
    private Spawn3D SpawnObj3D(Vector3 newObjPos, Quaternion newObjQuat, DataInfo data) 
    {
        if (data is FurnitureDataInfo) 
        {
            return SpawnFurniture(newObjPos, newObjQuat, data as FurnitureDataInfo);
        }
        else if (data is GroupDataInfo) 
        {
            return SpawnObjGroup(newObjPos, newObjQuat, data as GroupDataInfo);
        }
        return null;
    }

    /// <summary>
    /// Creates the scene object for the type string, using the stored size, scale, user data and
    /// place type with the given pose, then starts async model loading from the stored Resource.
    /// </summary>
    private Spawn3D SpawnFurniture(Vector3 newObjPos, Quaternion newObjQuat, FurnitureDataInfo data)
    {
        if (data == null)
        {
            Debug.LogError("SpawnObj3D error");
            return null;
        }
        string typeName = data.Type;
        Spawn3D go = null;
        // Furniture and Cupboard share one spawn path.
        if (typeName == "Furniture" || typeName == "Cupboard")
        {
            go = Spawn3D.Spawn<Furniture>(null, "", data.Info.GetSize(), newObjPos, newObjQuat, data.Info.GetScale(), data.Info.GetUserData(), data.Info.GetPlaceType());
        }
        else if (typeName == "DropCeiling")
        {
            // Both drop-ceiling type strings spawn the same DropCeilingFurniture type.
            go = Spawn3D.Spawn<DropCeilingFurniture>(null, "", data.Info.GetSize(), newObjPos, newObjQuat, data.Info.GetScale(), data.Info.GetUserData(), data.Info.GetPlaceType());
        }
        else if (typeName == "DropCeilingFurniture")
        {
            go = Spawn3D.Spawn<DropCeilingFurniture>(null, "", data.Info.GetSize(), newObjPos, newObjQuat, data.Info.GetScale(), data.Info.GetUserData(), data.Info.GetPlaceType());
        }
        // Model loading starts after the spawn call and receives the same Resource attached in
        // SerializeInFurniture.
        TSingleton<SpawnManager>.Instance().StartToInitModelAsync(go, data.Info.GetUserData() as MinoLix.DatabaseTableObj.Resource, null);
        return go;
    }

    /// <summary>
    /// Rebuilds a group through the shared ObjectGroupTemplate: sets the template to the stored
    /// group pose, spawns each member at its stored world pose, builds the template from them,
    /// instantiates it, then moves and turns the result.
    /// </summary>
    private Spawn3D SpawnObjGroup(Vector3 newObjPos, Quaternion newObjQuat, GroupDataInfo groupData)
    {
        // The template is a shared singleton, so each group build reuses and overwrites its state.
        ObjectGroupTemplate template = ObjectGroupTemplate.Instance;
        template.SetPosition(groupData.Info.GetPosition());
        template.SetRotation(groupData.Info.GetRotation());

        List<Spawn3D> furnitures = new List<Spawn3D>();
        List<FurnitureDataInfo> lstDataInfos = groupData.ChildrenInfo;
        for (int i = 0; i < lstDataInfos.Count; i++)
        {
            FurnitureDataInfo spawnData = lstDataInfos[i];
            SpawnInfo spawnInfo = spawnData.Info;
            // Members go through SpawnFurniture at their original positions; the group transform
            // applied afterwards carries them to the target.
            Spawn3D spawnObj = SpawnFurniture(spawnInfo.GetPosition(), spawnInfo.GetRotation(), spawnData);
            furnitures.Add(spawnObj);
        }
        ObjectGroupTemplate.QuickInstance(furnitures);

        ObjectGroup group = ObjectGroupTemplate.Instantiate();
        group.SetPosition(newObjPos);
        // The stored group rotation is divided back out; for wall items, where newObjQuat is the
        // angle-axis turn times the stored rotation, this leaves just the turn between the walls.
        group.SetRotation(newObjQuat * Quaternion.Inverse(groupData.Info.GetRotation()));
        // The instantiated group takes the parsed name and guid.
        group.DataInfo.Name = groupData.Name;

        group.DataInfo.Guid = groupData.Guid;
        ObjectGroupTemplate.Instantiate();

        return group;
    }

    /// <summary>
    /// 以下部分操作全部发生在源数据户型，并将操作结果保留在目标户型
    /// </summary>
    private struct WallInfo 
    {
        /// <summary>
        /// The wall this entry describes, used as part of the dictionary key in SaveObj3DInfo and
        /// FindMatchingWalls.
        /// </summary>
        public Wall wall;
        /// <summary>
        /// Openings on this wall, captured when the entry was built by CalcWallInfo.
        /// </summary>
        public List<WinDoorBase> windoors;
        public float relativeAngle; // 横向对比差异性，绝对值最小者将会被命中
        public int index; // 墙体索引
        public WallInfo(Wall wall, List<WinDoorBase> windoors, float relativeAngle, int index) 
        {
            this.wall = wall;
            this.windoors = windoors;
            this.relativeAngle = relativeAngle;
            this.index = index;
        }
    }

    /// <summary>
    /// One candidate pairing of a source wall with a target wall; per source wall these are kept
    /// best-first, and the head of the list is the current choice.
    /// </summary>
    private struct MatchWallInfo
    {
        public WallInfo info;
        public int matchingLevel; // 匹配等级越高，被命中概率越大
        public float deltaAngle; // 差值夹角绝对值越小，被命中概率越大
        public MatchWallInfo(WallInfo info, int matchingLevel, float deltaAngle) 
        {
            this.info = info;
            this.matchingLevel = matchingLevel;
            this.deltaAngle = deltaAngle;
        }
    }

    /// <summary>
    /// Scores every target wall against each source wall by opening types and index distance,
    /// orders candidates best-first, then resolves cases where two source walls want the same
    /// target. The returned dictionary maps each source wall to its final target.
    /// </summary>
    private Dictionary<WallInfo, WallInfo> FindMatchingWalls(List<WallInfo> allWallInfos, List<WallInfo> compareWallInfos) 
    {
        // 储存匹配情况，第一个list存放每户型内墙的匹配情况，第二个list存放同户型某一面墙的不同命中情况，倒数第一的下标槽存放命中置信度
        List<List<MatchWallInfo>> allMatchWallInfos = new List<List<MatchWallInfo>>();
        // 遍历对比户型每面墙
        for (int j = 0; j < compareWallInfos.Count; j++)
        {
            // j is the source wall; its candidate list is stored at allMatchWallInfos[j].
            WallInfo cmpWallInfo = compareWallInfos[j];
            // 遍历内部户型每面墙
            List<int> matchingLevels = new List<int>();
            List<WinDoorBase> cmpWallWindoors = cmpWallInfo.windoors;
            for (int k = 0; k < allWallInfos.Count; k++)
            {
                List<WinDoorBase> allWallWindoors = allWallInfos[k].windoors;
                int matchingLevel = 0;
                // 暂不考虑匹配数量，假定户型内墙体物件只会偏移，不会增多或减少
                int samecount;
                // When every source opening finds a same-type opening on the target wall, the
                // score is 100 minus the extra openings on the target minus the index gap. For
                // example, one source window against two target openings with one window, at equal
                // index, gives 99.
                if ( IsWindoorTypeAllSame(cmpWallWindoors, allWallWindoors, out samecount) )
                {
                    matchingLevel += 100 - (allWallWindoors.Count - cmpWallWindoors.Count) - Mathf.Abs( j - k );
                }
                else 
                {
                    // Partial type matches score 100 minus the target openings left unmatched, on
                    // top of -100; walls sharing no type fall to -200 minus the index gap.
                    matchingLevel -= 100;
                    if (samecount > 0) 
                    {
                        matchingLevel += 100 - (allWallWindoors.Count - samecount);
                    }
                    else 
                    {
                        matchingLevel -= 100;
                        // 考虑前后偏移
                        matchingLevel -= Mathf.Abs( j - k );
                    }
                }

                matchingLevels.Add(matchingLevel);
            }
            // Builds the distinct scores in descending order: each score is inserted before the
            // first smaller one, or appended, and duplicates are skipped.
            List<int> hadSortedMatchingLevels = new List<int>();
            hadSortedMatchingLevels.Add(matchingLevels[0]);
            for (int i = 1; i < matchingLevels.Count; i++)
            {
                int matchingLevel = matchingLevels[i];
                int size = 0;
                while (size < hadSortedMatchingLevels.Count)
                {
                    int oldMatchingLevel = hadSortedMatchingLevels[size];
                    if (matchingLevel > oldMatchingLevel && !hadSortedMatchingLevels.Contains(matchingLevel))
                    {
                        hadSortedMatchingLevels.Insert(size, matchingLevel);
                        break;
                    }
                    size++;
                    if (size == hadSortedMatchingLevels.Count)
                    {
                        if (!hadSortedMatchingLevels.Contains(matchingLevel))
                            hadSortedMatchingLevels.Insert(size, matchingLevel);
                    }
                }
            }

            // Candidates are emitted score by score from highest to lowest, so the list head is
            // the best-scoring target.
            for (int i = 0; i < hadSortedMatchingLevels.Count; i++) 
            {
                int matchingLevel = hadSortedMatchingLevels[i];
                List<int> indexs = new List<int>();
                for ( int k = 0; k < matchingLevels.Count; k++)
                {
                    if (matchingLevels[k] == matchingLevel)
                    {
                        indexs.Add(k);
                    }
                }
                // Ties on score are ordered by the signed difference of relative angles, so a
                // difference of -90 sorts before 0.
                if (indexs.Count > 1) 
                {
                    List<float> absDeltaAngles = new List<float>();
                    for (int k = 0; k < indexs.Count; k++)
                    {
                        float absAngleDelta = allWallInfos[indexs[k]].relativeAngle;
                        absDeltaAngles.Add(absAngleDelta - cmpWallInfo.relativeAngle);
                    }
                    List<float> sortedAngleDeltas = new List<float>(absDeltaAngles);
                    sortedAngleDeltas.Sort();
                    for (int k = 0; k < sortedAngleDeltas.Count; k++)
                    {

                        // IndexOf returns the first equal difference, so tied targets with equal
                        // angle differences resolve to the same position in absDeltaAngles.
                        int index = absDeltaAngles.IndexOf(sortedAngleDeltas[k]);
                        index = indexs[index];
                        WallInfo data = allWallInfos[index];
                        // Lists are appended in j order, so the count equals j the first time wall
                        // j adds a candidate.
                        if (allMatchWallInfos.Count == j)
                        {
                            allMatchWallInfos.Add(new List<MatchWallInfo>());
                        }
                        else if (allMatchWallInfos.Count < j)
                        {
                            Debug.LogError("Find Matching Wall Error");
                            return null;
                        }
                        allMatchWallInfos[j].Add(new MatchWallInfo(data, matchingLevels[index], sortedAngleDeltas[k]));
                    }
                }
                else
                {
                    if (allMatchWallInfos.Count == j)
                    {
                        allMatchWallInfos.Add(new List<MatchWallInfo>());
                    }
                    else if (allMatchWallInfos.Count < j)
                    {
                        Debug.LogError("Find Matching Wall Error");
                        return null;
                    }
                    int index = indexs[0];
                    // A single candidate stores its signed angle difference directly.
                    allMatchWallInfos[j].Add(new MatchWallInfo(allWallInfos[indexs[0]], matchingLevels[index], allWallInfos[indexs[0]].relativeAngle - cmpWallInfo.relativeAngle));
                }
            }
        }

        // 计算最终结果
        for (int i = 0; i < allMatchWallInfos.Count; i++) 
        {
            // Compares this source wall's current choice with every other source wall's current
            // choice.
            MatchWallInfo newInfo = allMatchWallInfos[i][0];
            for (int j = 0; j < allMatchWallInfos.Count; j++) 
            {
                if (j == i)
                {
                    continue;
                }
                else 
                {
                    MatchWallInfo oldInfo = allMatchWallInfos[j][0];
                    // A conflict is two source walls whose heads point at the same target wall.
                    if (newInfo.info.wall == oldInfo.info.wall)
                    {
                        // The higher score keeps the wall; the other source drops its head unless
                        // it has no alternative, and the scan restarts from the first source wall.
                        if (newInfo.matchingLevel > oldInfo.matchingLevel)
                        {
                            if (allMatchWallInfos[j].Count == 1)
                            {
                                // A source with only one candidate keeps it, so two source walls
                                // can still end up sharing a target.
                                continue;
                            }
                            else
                            {
                                allMatchWallInfos[j].RemoveAt(0);
                                i = -1;
                                break;
                            }
                        }
                        else if (newInfo.matchingLevel < oldInfo.matchingLevel)
                        {
                            if (allMatchWallInfos[i].Count != 1)
                            {
                                allMatchWallInfos[i].RemoveAt(0);
                                newInfo = allMatchWallInfos[i][0];
                                j = -1;
                            }
                        }
                        else
                        {
                            // On equal scores, the smaller or equal angle difference keeps the
                            // wall.
                            if (newInfo.deltaAngle <= oldInfo.deltaAngle)
                            {
                                if (allMatchWallInfos[j].Count == 1)
                                {
                                    continue;
                                }
                                else
                                {
                                    allMatchWallInfos[j].RemoveAt(0);
                                    i = -1;
                                    break;
                                }
                            }
                            else
                            {
                                if (allMatchWallInfos[i].Count != 1)
                                {
                                    allMatchWallInfos[i].RemoveAt(0);
                                    newInfo = allMatchWallInfos[i][0];
                                    j = -1;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Requires every source wall to have at least one candidate, which holds when the target
        // room has walls.
        Dictionary<WallInfo, WallInfo> dic = new Dictionary<WallInfo, WallInfo>();
        for (int i = 0; i < allMatchWallInfos.Count; i++) 
        {
            // Each source wall maps to the head of its candidate list after resolution.
            dic[compareWallInfos[i]] = allMatchWallInfos[i][0].info;
        }
        return dic;
    }

    /// <summary>
    /// Sorts the wall's openings by squared 3D distance from the item's position, nearest first.
    /// </summary>
    private List<WinDoorBase> SortNearWindoors(Wall wall, DataInfo data) 
    {
        List<WinDoorBase> windoors = GetWallWindoors(wall);
        Vector3 objPos = data.Info.GetPosition();
        // The sort happens in place on the list returned by GetWallWindoors.
        windoors.Sort(delegate (WinDoorBase left, WinDoorBase right) {
            float lDis = CalcDistance(left.GetPosition(), objPos);
            float rDis = CalcDistance(right.GetPosition(), objPos);
            if (lDis < rDis)
                return -1;
            else if (lDis == rDis)
            {
                return 0;
            }
            else
                return 1;
        });
        return windoors;
    }

    /// <summary>
    /// Returns the rank of the given opening among the same-type openings of the list, ordered by
    /// distance from start along dir; IndexOf gives -1 when it is absent.
    /// </summary>
    private int FindWindoorIndexInWindoors(WinDoorBase windoor, List<WinDoorBase> windoors, Vector2 start, Vector2 dir) 
    {
        // FindAll builds a new list, so sorting below leaves the caller's list unchanged.
        windoors = windoors.FindAll(x => x.GetDragInfo().m_eType == windoor.GetDragInfo().m_eType);
        windoors.Sort(delegate (WinDoorBase left, WinDoorBase right) {
            Vector2 leftPos = start.ProjectPointToLine(dir, left.GetPosition().Vector3ToVector2());
            Vector2 rightPos = start.ProjectPointToLine(dir, right.GetPosition().Vector3ToVector2());
            float lDis = CalcDistance(leftPos, start);
            float rDis = CalcDistance(rightPos, start);
            if (lDis < rDis)
                return -1;
            else if (lDis == rDis)
            {
                return 0;
            }
            else
                return 1;
        });
        return windoors.IndexOf(windoor);
    }

    /// <summary>
    /// Returns the squared distance with no square root, which is enough for ordering; Vector2
    /// arguments convert implicitly to Vector3 with z set to 0.
    /// </summary>
    private float CalcDistance(Vector3 l, Vector3 r)
    {
        float h = l.x - r.x;
        float v = l.y - r.y;
        float th = l.z - r.z;
        float res = h * h + v * v + th * th;
        return res;
    }
    
    // 墙上Windoors是不是一样
    private bool IsWindoorTypeAllSame(List<WinDoorBase> windoors1, List<WinDoorBase> windoors2, out int sameCount) 
    {
        // sameCount is reset first, so it is valid even on the early return.
        sameCount = 0;
        // Two walls without openings count as fully matching.
        if (windoors1.Count == windoors2.Count && windoors1.Count == 0)
            return true;
        List<WinDoorBase> windoors1_ = new List<WinDoorBase>(windoors1);
        List<WinDoorBase> windoors2_ = new List<WinDoorBase>(windoors2);
        int i = 0;
        // Each opening of the first list consumes at most one same-type opening of the second, so
        // repeated types are counted pairwise.
        for(; i < windoors1.Count; i++) 
        {
            WinDoorBase wall1windoor = windoors1[i];
            for (int j = 0; j < windoors2_.Count; j++) 
            {
                if (wall1windoor.GetDragInfo().m_eType == windoors2_[j].GetDragInfo().m_eType) 
                {
                    // windoors1_ is only trimmed; the result depends on sameCount and the second
                    // list's copy.
                    windoors1_.Remove(wall1windoor);
                    windoors2_.RemoveAt(j);
                    ++sameCount;
                    break;
                }
            }
        }
        // True only when every opening of the first list found a partner; extra openings in the
        // second list are allowed. An empty first list against a non-empty second gives false.
        if (sameCount == i && sameCount != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decides which wall, if any, an item belongs to. Wall items must lie on a wall's face line;
    /// floor items either cross that line, in ray mode, or overlap an opening on the wall. Other
    /// place types never attach.
    /// </summary>
    private bool IsAppressWall(List<WallInfo> wallInfos, DataInfo data, out WallInfo wallInfo, bool BIncludeFloorObj = false) 
    {
        wallInfo = new WallInfo();
        SpawnInfo info = data.Info;
        Vector3 pos = info.GetPosition();
        Vector2 objPos = pos.Vector3ToVector2();
        PlaceType type = info.GetPlaceType();
        // Bounds导致判定问题，将BoundsSize扩大0.001个单位
        Bounds bounds = CalcBounds(data);
        // The bounds are grown a little so contact exactly at a surface still counts as
        // intersecting.
        bounds.Expand(0.001f);
        // 判断当前物体贴附的墙体是哪个
        for (int i = 0; i < wallInfos.Count; i++)
        {
            WallInfo curWallInfo = wallInfos[i];
            Wall curWall = curWallInfo.wall;
            // The segment is taken on the side facing the wall normal, so wall items are tested
            // against the face they hang on.
            Segment2D segment2D = curWall.GetSegment2D( curWall.GetNormal() );
            Vector2 start = segment2D.Start;
            Vector2 end = segment2D.End;
            if (type == PlaceType.Wall)
            {
                // 墙上物件仅需判断是否在墙体朝向直线上即可
                if (start.PointLineTest(end - start, objPos) == 0)
                {
                    wallInfo = curWallInfo;
                    return true;
                }
            }
            else if (type == PlaceType.Floor)
            {
                if ( BIncludeFloorObj )
                {
                    // In ray mode a ray from the segment start along the wall must hit the bounds
                    // within the segment length.
                    Ray ray = new Ray(start.Vector2ToVector3(0), (end - start).Vector2ToVector3(0));
                    float distance;
                    if( bounds.IntersectRay( ray, out distance ) && distance <= Vector2.Distance(start, end) ) 
                    {
                        wallInfo = curWallInfo;
                        return true;
                    }
                }
                else
                {
                    // Without ray mode, floor items attach only when they overlap one of the
                    // wall's openings, for example a cabinet under a window.
                    List<WinDoorBase> lstWindoor = curWallInfo.windoors;
                    for( int j = 0; j < lstWindoor.Count; ++j )
                    {
                        var boundsCur = lstWindoor[j].GetBounds();
                        if( bounds.Intersects( boundsCur ) )
                        {
                            wallInfo = curWallInfo;
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    private List<WinDoorBase> GetWallWindoors(Wall wall)
    {
        // Openings are asked from the floor that owns the wall at the top level.
        return (wall.GetTopOwner() as Floor).GetWinDoors(wall);
    }

    /// <summary>
    /// Returns the room's walls rotated so the entrance door's wall comes first; without single or
    /// double doors, the floor's original order is returned.
    /// </summary>
    private List<Wall> GetSortedWall(Room destRoom) 
    {
        List<Wall> sortedWall = new List<Wall>();
        Floor floor = destRoom.GetOwner<Floor>();
        List<WinDoorBase> winDoors = floor.GetWinDoorsFromRoom(destRoom);
        List<WinDoorBase> singleAndDoubleDoors = new List<WinDoorBase>();
        // Single doors are listed before double doors, so a single door is preferred.
        singleAndDoubleDoors.AddRange(winDoors.FindAll(x => x.GetDragInfo().m_eType == DragType.SingleDoor));
        singleAndDoubleDoors.AddRange(winDoors.FindAll(x => x.GetDragInfo().m_eType == DragType.DoubleDoor));
        List<Wall> lstOldSortedWall = floor.GetWallsByRoom( destRoom );
        if (singleAndDoubleDoors.Count > 0)
        {
            WinDoorBase curWindoor = null;
            // Stops at the first door whose wall borders fewer than two rings, or whose
            // neighbouring rooms include none named 阳台; if none stops the loop, the last door
            // checked is used.
            for (int i = 0; i < singleAndDoubleDoors.Count; i++)
            {
                curWindoor = singleAndDoubleDoors[i];
                Wall curWall = curWindoor.GetOwner<Wall>();
                int ringCount = curWall.Segment.GetReleatedRingsCount();
                if (ringCount == 1 || ringCount < 2) 
                {
                    break;
                }
                List<int> ringIDs = curWall.Segment.GetReleatedRingIDs().ToList();
                // The room's own ring is removed so only the rooms across the wall are checked.
                ringIDs.Remove( destRoom.ReleatedRing.GetID() );
                bool foundIt = true;
                for( int k = 0; k < ringIDs.Count; ++k )
                {
                    if( floor.GetRoom( ringIDs[k] ).RoomName == "阳台" )
                    {
                        foundIt = false;
                        break;
                    }
                }
                if( foundIt )
                    break;
            }
            
            Wall cur = curWindoor.GetOwner<Wall>();
            int curIndex = lstOldSortedWall.IndexOf( cur );
            // Cyclic rotation: with four walls and the door on index 2, the order becomes 2, 3, 0,
            // 1.
            for( int sortedIter = curIndex; sortedIter < curIndex + lstOldSortedWall.Count; ++sortedIter )
            {
                sortedWall.Add( lstOldSortedWall[ sortedIter % lstOldSortedWall.Count ] );
            }
        }
        else
        {
            sortedWall = lstOldSortedWall;
        }
        return sortedWall;
    }


    /// <summary>
    /// utils
    /// </summary>
    private Bounds CalcBounds( DataInfo data ) 
    {
        // Falls back to default zero bounds for any DataInfo that is neither furniture nor a
        // group.
        Bounds groupBounds = new Bounds();
        if (data is FurnitureDataInfo) 
        {
            SpawnInfo info = data.Info;
            PlaceType placeType = info.GetPlaceType();
            groupBounds = CalcBounds(info, placeType);
        }
        else if (data is GroupDataInfo) 
        {
            // A group's bounds are the union of its members' bounds, each built with the member's
            // own place type.
            List<FurnitureDataInfo> datas = ( data as GroupDataInfo ).ChildrenInfo;
            // The first member seeds the bounds, so at least one member is needed.
            SpawnInfo info = datas[0].Info;
            PlaceType placeType = info.GetPlaceType();

            groupBounds = CalcBounds(info, placeType);

            for (int i = 1; i < datas.Count; i++) 
            {
                info = datas[i].Info;
                placeType = info.GetPlaceType();
                groupBounds.Encapsulate(CalcBounds(info, placeType));
            }
        }
        return groupBounds;
    }
    
    /// <summary>
    /// Builds the eight corners of the item's box in its local frame, with the origin set by place
    /// type, transforms them by the item's TRS matrix and returns the axis-aligned bounds around
    /// them.
    /// </summary>
    private Bounds CalcBounds(SpawnInfo info, PlaceType type) 
    {
        Vector3 size = info.GetSize();
        Vector3 halfsize = size * 0.5f;
        Matrix4x4 trs = info.GetTransformMatrix();
        List<Vector3> transformedVertices = new List<Vector3>();
        switch (type)
        {
            // Floor items have their origin at the bottom centre and extend upward by size.y.
            case MinoLix.Game.PlaceType.Floor:
                {
                    transformedVertices = new List<Vector3>
                    {
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, -halfsize.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, 0, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, 0, -halfsize.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, size.y, -halfsize.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, size.y, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, size.y, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, size.y, -halfsize.z)),
                    };
                }
                break;
            // Wall items have their origin at the top of the back face: centred in x, extending
            // down by size.y and out by size.z.
            case MinoLix.Game.PlaceType.Wall:
                {
                    transformedVertices = new List<Vector3>
                    {
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, 0)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, 0, 0)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, -size.y, 0)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, -size.y, 0)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, size.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, size.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, -size.y, size.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, -size.y, size.z)),
                    };
                }
                break;
            // Ceiling and drop-ceiling items have their origin at the top centre and extend
            // downward.
            case MinoLix.Game.PlaceType.Ceiling:
            case MinoLix.Game.PlaceType.DropCeiling:
                {
                    transformedVertices = new List<Vector3>
                    {
                        trs.MultiplyPoint(new Vector3(-halfsize.x, -size.y, -halfsize.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, -size.y, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, -size.y, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, -size.y, -halfsize.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, -halfsize.z)),
                        trs.MultiplyPoint(new Vector3(-halfsize.x, 0, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, 0, halfsize.z)),
                        trs.MultiplyPoint(new Vector3(halfsize.x, 0, -halfsize.z)),
                    };
                }
                break;
        }
        Vector3 min = Vector3.zero; 
        Vector3 max = Vector3.zero;
        // MinMaxPoints fills min and max from the transformed corners.
        transformedVertices.MinMaxPoints(ref min, ref max);
        // The Bounds is built from the midpoint and the full extent of the box.
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
