/*
 * Snapshots the current house into nested info objects and turns them into LitJson trees.
 * ModelCombos reads the House singleton on construction and creates a FloorInfo per floor. Each
 * FloorInfo creates a RoomInfo per room. Each RoomInfo keeps furniture and object-group data and a
 * WallInfo per wall. It also gathers material asset ids from furniture, groups, the floor
 * material, tile zones, wave-line areas and windows or doors. All data is captured in
 * constructors, and the Get...Json methods only serialize what was captured, so later changes to
 * the house are not reflected.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Game.Main;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.TileSpace;

/// <summary>
/// All fields start as empty strings or false rather than null.
/// </summary>
public class MatPartInfo
{
    public bool IsMulti = false;
    public string ID = "";
    public string SubID = "";
    public string PartName = "";
    public string AssetId = "";
    public string Name = "";
    public string Bussiness = "";
}


public class FloorInfo
{
    /// <summary>
    /// The start height is kept in its string form, so "startHeight" is emitted as a JSON string,
    /// not a number.
    /// </summary>
    public string m_fStartHeight = "";
    List<RoomInfo> m_lstRoomInfo = new List<RoomInfo>();
    public FloorInfo(Floor floor)
    {
        m_fStartHeight = floor.GetStartHeight().ToString();

        var lstRoom = floor.GetRooms();
        for (int i = 0; i < lstRoom.Count; i++)
        {
            RoomInfo info = new RoomInfo(lstRoom[i]);
            m_lstRoomInfo.Add(info);
        }

    }

    public LitJson.JsonData GetFloorJson()
    {

        var json = new LitJson.JsonData();
        json["startHeight"] = m_fStartHeight;

        // The "rooms" key is written only when the floor has rooms, so readers must handle it
        // being absent. The same pattern applies to "walls", "furs" and "objGrp" in rooms and to
        // "floors" in ModelCombos.
        if (m_lstRoomInfo.Count != 0)
        {
            json["rooms"] = new LitJson.JsonData();
            foreach (var info in m_lstRoomInfo)
            {
                json["rooms"].Add(info.GetRoomJsonData());
            }
        }
        return json;
    }
}

public class RoomInfo
{
    string RoomTag = "";

    List<ObjGroupDataInfo> m_objGroupInfo = new List<ObjGroupDataInfo>();
    List<SingleDetailInfo> m_lstFursInfo = new List<SingleDetailInfo>();
    List<WallInfo> m_lstWall = new List<WallInfo>();
    List<string> m_lstMatGuid = new List<string>();
    List<string> m_TileZoneMaterialsGuid = new List<string>();
    List<string> m_WindoorMaterialsGuid = new List<string>();
    public RoomInfo(Room room)
    {
        RoomTag = room.RoomName;

        List<Furniture> list1 = room.GetRoomFurnitures();
        List<ObjectGroup> list2 = room.GetRoomObjGroups();

        // Furniture whose GetDataInfo returns null is skipped entirely, including its materials.
        foreach (var fur in list1)
        {
            SingleDetailInfo info = fur.GetDataInfo();
            if (info != null)
            {
                m_lstFursInfo.Add(info);

                foreach (var mat in info.m_lstMats)
                {
                    // The Contains check keeps m_lstMatGuid free of duplicates across furniture
                    // and groups. It is a linear search, so the cost grows with the number of
                    // materials.
                    if (!m_lstMatGuid.Contains(mat.AssetId))
                    {
                        m_lstMatGuid.Add(mat.AssetId);
                    }
                }
            }
        }

        foreach (var group in list2)
        {
            ObjGroupDataInfo lstInfo = group.DataInfo;
            if (lstInfo != null)
            {
                m_objGroupInfo.Add(lstInfo);

                foreach (var he in lstInfo.SingleInfos)
                {

                    foreach (var mat in he.m_lstMats)
                    {
                        if (!m_lstMatGuid.Contains(mat.AssetId))
                        {
                            m_lstMatGuid.Add(mat.AssetId);
                        }
                    }
                }
            }
        }

        var mataddfloor = room.FloorMaterial;

        // Unlike the ids added above, the floor material id is appended without a Contains or
        // empty check, so it can appear twice in the list.
        m_lstMatGuid.Add(mataddfloor.AssetID);

        var lstWall = room.GetWalls();
        foreach (var wall in lstWall)
        {
            WallInfo info = new WallInfo(wall, room);
            m_lstWall.Add(info);
        }

        // A null tile-zone list is skipped. Each zone's material guids are deduplicated and empty
        // ones dropped.
        var lstTileZone = room.GetRoomTileZones();
        if (lstTileZone != null)
        {
            foreach (var tileZone in lstTileZone)
            {
                MatData matData = tileZone.TileData.MatData;
                for (int i = 0; i < matData.MatInfos.Count; ++i)
                {
                    string matGuid = matData.MatInfos[i].Guid;
                    if (!string.IsNullOrEmpty(matGuid) && !m_TileZoneMaterialsGuid.Contains(matGuid))
                    {
                        m_TileZoneMaterialsGuid.Add(matGuid);
                    }
                }
            }
        }

      
        // Wave-line area materials go into the same list as tile-zone materials and share its
        // duplicate check.
        List<Area> list = room.GetWaveLineArea();
        if (list != null)
        {
            foreach(var area in list)
            {
                string matGuid = area.AreaMaterial.AssetID;
                if (!string.IsNullOrEmpty(matGuid) && !m_TileZoneMaterialsGuid.Contains(matGuid))
                {
                    m_TileZoneMaterialsGuid.Add(matGuid);
                }
            } 
        }
             

        // Windows and doors are fetched from the owning Floor for this room. Their changed
        // materials go into a separate list.
        List<WinDoorBase> winDoors = room.GetOwner<Floor>().GetWinDoorsFromRoom(room);
        if (winDoors != null)
        {
            foreach (var item in winDoors)
            {
                List<Spawn3DMaterialInfo> changeMaterialInfos = item.GetChangeMaterialInfos();
                for (int i = 0; i < changeMaterialInfos.Count; i++)
                {
                    string matGuid = changeMaterialInfos[i].Material.AssetID;
                    if (!string.IsNullOrEmpty(matGuid) && !m_WindoorMaterialsGuid.Contains(matGuid))
                    {
                        m_WindoorMaterialsGuid.Add(matGuid);
                    }
                }
            }
        }

    }


    public LitJson.JsonData GetRoomJsonData()
    {
        var json = new LitJson.JsonData();
        json["tag"] = RoomTag.ToString();
        if (m_lstWall.Count != 0)
        {
            json["walls"] = new LitJson.JsonData();
            foreach (var wall in m_lstWall)
            {

                json["walls"].Add(wall.GetWallJsonData());
            }
        }

        if (m_lstFursInfo.Count != 0)
        {
            json["furs"] = new LitJson.JsonData();
            foreach (var fur in m_lstFursInfo)
            {
                json["furs"].Add(fur.GetSingleJson());
            }
        }

        if (m_objGroupInfo.Count != 0)
        {
            json["objGrp"] = new LitJson.JsonData();
            foreach (var group in m_objGroupInfo)
            {
                json["objGrp"].Add(group.ToJsonData());
            }
        }

        //所有的材质guid放在matGuidList下
        json["matGuidList"] = new LitJson.JsonData();

        // The guids are added in order: tile-zone, then window/door, then furniture, group and
        // floor. Each list is deduplicated only within itself, so one guid can appear more than
        // once in matGuidList.
        if (m_TileZoneMaterialsGuid.Count > 0)
        {
            foreach (var tileZone in m_TileZoneMaterialsGuid)
            {
                json["matGuidList"].Add(tileZone);
            }
        }

        if (m_WindoorMaterialsGuid.Count > 0)
        {
            foreach (var tileZone in m_WindoorMaterialsGuid)
            {
                json["matGuidList"].Add(tileZone);
            }
        }
       
        if (m_lstMatGuid.Count > 0)
        {
            foreach (var mat in m_lstMatGuid)
            {
                json["matGuidList"].Add(mat);
            }
        }

        return json;

    }

}

public class WallInfo
{
    public string m_WallFist = "";
    public string m_WallSecond = "";
    public string MatGuid = "";

    /// <summary>
    /// Takes the first face towards this room that has a material. If there is none, all three
    /// fields stay empty strings. Start and End are formatted with three decimals.
    /// </summary>
    public WallInfo(Wall wall, Room room)
    {
        var temps = wall.GetFaces(room);
        foreach (var temp in temps)
        {
            if (temp != null && temp.m_Material != null)
            {
                m_WallFist = temp.Start.ToString("f3");
                m_WallSecond = temp.End.ToString("f3");
                MatGuid = temp.m_Material.AssetID;

                break;
            }
        }
    }
    public LitJson.JsonData GetWallJsonData()
    {
        // This is a JsonMapper round trip, so the JSON keys are the public field names m_WallFist,
        // m_WallSecond and MatGuid.
        return LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(this));


    }
}


public class ModelCombos
{
    public int FloorCount;

    public string FileGuid = "";
    public string HouseGuid = "";
    public string Author = "";
    /// <summary>
    /// CombosGuid is not set by InitData, so it is emitted empty unless the caller assigns it
    /// before GetModelCombosJson.
    /// </summary>
    public string CombosGuid = "";

    public List<FloorInfo> m_lstFloorInfo = new List<FloorInfo>();

    public ModelCombos()
    {
        InitData();
    }

    /// <summary>
    /// m_lstFloorInfo is not cleared here, so calling InitData again after construction appends
    /// every floor a second time.
    /// </summary>
    public void InitData()
    {

        HouseInfo houseInfo = TSingleton<House>.Instance().HouseInfos;
        FileGuid = houseInfo.m_strFileGuid;
        HouseGuid = houseInfo.m_strHouseGuid;
        Author = houseInfo.m_strHouseAuthor;

        // FloorCount comes from GetFloorCount, independently of the list that GetFloors returns.
        FloorCount = TSingleton<House>.Instance().GetFloorCount();
        var lstFloor = TSingleton<House>.Instance().GetFloors();
        for (int i = 0; i < lstFloor.Count; i++)
        {

            FloorInfo floor = new FloorInfo(lstFloor[i]);
            m_lstFloorInfo.Add(floor);
        }
    }



    public LitJson.JsonData GetModelCombosJson()
    {
        var json = new LitJson.JsonData();
        json["fileGuid"] = FileGuid;
        json["houseGuid"] = HouseGuid;
        json["author"] = Author;
        json["comboGuid"] = CombosGuid;
        json["floorCount"] = FloorCount;

        if (m_lstFloorInfo.Count != 0)
        {
            json["floors"] = new LitJson.JsonData();
            foreach (var floor in m_lstFloorInfo)
            {
                json["floors"].Add(floor.GetFloorJson());
            }
        }

        return json;
    }

}
