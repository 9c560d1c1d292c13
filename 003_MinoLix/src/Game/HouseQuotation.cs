/*
 * Collects a bill of quantities for a house design and serializes it to JSON. Callers add
 * furniture and floor or wall tile areas per room through FloorQuotation, which creates a
 * RoomQuotation on first use and sends a null room to a per-floor catch-all room. RoomQuotation
 * merges repeated entries that share a guid and size. HouseQuotation keeps floors in insertion
 * order, and ToJson joins them with the current house's metadata, turning tile areas into tile
 * counts.
 */
using System.Collections.Generic;
using MinoLix.UI;
using UnityEngine;
using MinoLix.Game.HouseManager;
using LitJson;
using ComponentAce.Compression.Libs.zlib;
using System.Linq.Expressions;
using MinoLix.Core;
using MinoLix.Core.IO;
using UnityEngine.SceneManagement;

namespace MinoLix.Game
{
    #region Base class
    /// <summary>
    /// 瓦片
    /// </summary>
    public class TileQuotation
    {
        /// <summary>
        /// fTileAcreage accumulates area across merged calls. vSize defaults to 1 by 1, which the
        /// Add tile methods also substitute for a zero size.
        /// </summary>
        public string guid = "";
        public Vector2 vSize = new Vector2( 1, 1 );
        public float fTileAcreage = 0;

        public int GetTileCnt()
        {
            // Rounds up so that partial tiles count as whole ones. Example: an area of 10 with 0.6
            // by 0.6 tiles gives 10 / 0.36 ≈ 27.8, so 28.
            return Mathf.CeilToInt( fTileAcreage / ( vSize.x*vSize.y ) );
        }
    }

    /// <summary>
    /// 家具
    /// </summary>
    public class FurnitureQuotation
    {
        /// <summary>
        /// Entries are identified by guid plus size, so one model placed at two sizes gives two
        /// rows. count is the number of placements.
        /// </summary>
        public string guid = "";
        public Vector3 vSize = Vector3.one;
        public int count = 0;
    }

    /// <summary>
    /// 每个房间的报价
    /// </summary>
    public class RoomQuotation
    {
        public List<TileQuotation> lstGuidToWallTileQuotation = new List<TileQuotation>();
        public List<TileQuotation> lstGuidToFloorTileQuotation = new List<TileQuotation>();
        public List<FurnitureQuotation> lstFurnituresToFurQuotation = new List<FurnitureQuotation>();

        public void AddFurniture(string guid, Vector3 vSize)
        {
            // Sizes are compared with CGMath.IsZeroVector on their difference rather than exact
            // equality. A match only increments count.
            FurnitureQuotation furniture = lstFurnituresToFurQuotation.Find( o => o.guid == guid && MinoLix.CGMath.IsZeroVector(o.vSize - vSize) );
            if (furniture != null)
            {
                furniture.count++;
                return;
            }
            
            FurnitureQuotation newFurniture = new FurnitureQuotation();
            newFurniture.guid = guid;
            newFurniture.vSize = vSize;
            newFurniture.count = 1;
            lstFurnituresToFurQuotation.Add( newFurniture );
        }

        public void AddFloorTileQuotation(string guid, float acreage, Vector2 vSize = new Vector2())
        {
            // A zero size, including the default parameter, is replaced with the default tile size
            // before matching. As a result, an omitted size merges with an explicit 1 by 1 entry
            // of the same guid. A matching entry accumulates area instead of adding a row.
            if (MinoLix.CGMath.IsZeroVector(vSize)) vSize = new TileQuotation().vSize;
            TileQuotation tile = lstGuidToFloorTileQuotation.Find(o => o.guid == guid && MinoLix.CGMath.IsZeroVector(o.vSize - vSize));
            if (tile != null)
            {
                tile.fTileAcreage += acreage;
                return;
            }

            TileQuotation newTile = new TileQuotation();
            newTile.guid = guid;
            newTile.fTileAcreage = acreage;
            newTile.vSize = vSize;
            lstGuidToFloorTileQuotation.Add( newTile );
        }

        public void AddWallTileQuotation(string guid, float acreage, Vector2 vSize = new Vector2())
        {
            // Follows the same merging rules as the floor variant, applied to the wall list.
            if (MinoLix.CGMath.IsZeroVector(vSize)) vSize = new TileQuotation().vSize;
            TileQuotation tile = lstGuidToWallTileQuotation.Find(o => o.guid == guid && MinoLix.CGMath.IsZeroVector(o.vSize - vSize));
            if (tile != null)
            {
                tile.fTileAcreage += acreage;
                return;
            }

            TileQuotation newTile = new TileQuotation();
            newTile.guid = guid;
            newTile.fTileAcreage = acreage;
            newTile.vSize = vSize;
            lstGuidToWallTileQuotation.Add( newTile );
        }
    }

    /// <summary>
    /// 每个楼层的报价
    /// </summary>
    public class FloorQuotation
    {
        /// <summary>
        /// A placeholder room built once per floor. Every null room passed in maps to this same
        /// instance, so its items merge together and appear under the name set in the constructor.
        /// </summary>
        private Room tempRoom;

        public string floorName = "";
        /// <summary>
        /// Keyed by Room, so lookups follow Room's equality. A room appears in the output only
        /// after something has been added for it.
        /// </summary>
        public Dictionary<Room, RoomQuotation> dictRoomQuotation = new Dictionary<Room, RoomQuotation>();
        public FloorQuotation(string floorName)
        {
            this.floorName = floorName;
            tempRoom = new Room(null);
            tempRoom.RoomName = "其他";
        }
        
        public void AddFurniture(Room room, string furGuid, Vector3 vSize)
        {
            // Each Add method resolves the room, then either forwards to the existing
            // RoomQuotation or creates one, adds to it and stores it.
            Room actualRoom = room != null ? room : this.tempRoom;
            if (dictRoomQuotation.ContainsKey( actualRoom ))
            {
                dictRoomQuotation[actualRoom].AddFurniture(furGuid, vSize);
                return;
            }

            RoomQuotation newRoomQuotation = new RoomQuotation();
            newRoomQuotation.AddFurniture(furGuid, vSize);
            dictRoomQuotation.Add(actualRoom, newRoomQuotation);
        }

        public void AddFloorTileQuotation(Room room, string guid, float acreage, Vector2 vSize = new Vector2())
        {
            Room actualRoom = room != null ? room : tempRoom;
            if (dictRoomQuotation.ContainsKey( actualRoom ))
            {
                dictRoomQuotation[actualRoom].AddFloorTileQuotation(guid, acreage, vSize);
                return;
            }

            RoomQuotation newRoomQuotation = new RoomQuotation();
            newRoomQuotation.AddFloorTileQuotation(guid, acreage, vSize);
            dictRoomQuotation.Add(actualRoom, newRoomQuotation);
        }

        public void AddWallTileQuotation(Room room, string guid, float acreage, Vector2 vSize = new Vector2())
        {
            Room actualRoom = room != null ? room : tempRoom;
            if (dictRoomQuotation.ContainsKey( actualRoom ))
            {
                dictRoomQuotation[actualRoom].AddWallTileQuotation(guid, acreage, vSize);
                return;
            }

            RoomQuotation newRoomQuotation = new RoomQuotation();
            newRoomQuotation.AddWallTileQuotation(guid, acreage, vSize);
            dictRoomQuotation.Add(actualRoom, newRoomQuotation);
        }
    }

    /// <summary>
    /// 方案报价
    /// </summary>
    public class HouseQuotation
    {
        List<FloorQuotation> lstFloorQuotation = new List<FloorQuotation>();
        public void AddFloorQuotation(FloorQuotation floorQuo)
        {
            this.lstFloorQuotation.Add(floorQuo);
        }

        #region Dump
        public string ToJson()
        {
            // Takes a copy of the current house info from the House singleton, so the JSON
            // reflects the house at call time rather than when the items were added.
            HouseInfo houseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
            JsonData quotationData = new JsonData();
            quotationData["guid"] = houseInfo.m_strFileGuid;
            quotationData["housename"] = houseInfo.m_strName;
            quotationData["community"] = houseInfo.m_strCommunity;
            // housestuct is a formatted room/hall/bath count string, and acreage is a two-decimal
            // string rather than a number.
            quotationData["housestuct"] = string.Format("{0}室{1}厅{2}卫", houseInfo.m_nRoomCount, houseInfo.m_nHallCount, houseInfo.m_nBathRoomCount);
            quotationData["acreage"] = houseInfo.m_fArea.ToString("f2");

            // The floors key, and each room's furniture, groundTile and wallTile keys, are only
            // present when they have entries, so consumers must treat them as optional.
            if (lstFloorQuotation.Count > 0)
            {
                quotationData["floors"] = new JsonData();
                for (int i = 0; i < lstFloorQuotation.Count; i++)
                {
                    JsonData floorJson = new JsonData();
                    FloorQuotation floorQuo = lstFloorQuotation[i];
                    floorJson["name"] = floorQuo.floorName;
                    floorJson["rooms"] = new JsonData();
                    // Rooms are emitted in dictionary enumeration order.
                    foreach (var keyValue in floorQuo.dictRoomQuotation)
                    {
                        JsonData roomJson = new JsonData();
                        roomJson["name"] = keyValue.Key.RoomName;
                        RoomQuotation roomQuotation = keyValue.Value;
                        if (roomQuotation.lstFurnituresToFurQuotation.Count > 0)
                        {
                            roomJson["furniture"] = new JsonData();
                            for (int j = 0; j < roomQuotation.lstFurnituresToFurQuotation.Count; j++)
                            {
                                FurnitureQuotation furnitureQuo = roomQuotation.lstFurnituresToFurQuotation[j];
                                JsonData furnitureItem = new JsonData();
                                furnitureItem["guid"] = furnitureQuo.guid;
                                // Sizes are scaled by 1000 and printed without decimals in x*z*y
                                // order, so (1.2, 0.6, 0.8) becomes "1200*800*600".
                                furnitureItem["size"] = (furnitureQuo.vSize.x * 1000).ToString("f0") + "*" + (furnitureQuo.vSize.z * 1000).ToString("f0") + "*" + (furnitureQuo.vSize.y * 1000).ToString("f0");
                                furnitureItem["count"] = furnitureQuo.count;
                                roomJson["furniture"].Add(furnitureItem);
                            }
                        }

                        if (roomQuotation.lstGuidToFloorTileQuotation.Count > 0)
                        {
                            roomJson["groundTile"] = new JsonData();
                            for (int j = 0; j < roomQuotation.lstGuidToFloorTileQuotation.Count; j++)
                            {
                                TileQuotation tile = roomQuotation.lstGuidToFloorTileQuotation[j];
                                JsonData _groundTile = new JsonData();
                                _groundTile["guid"] = tile.guid;
                                // Tile size prints as x*y scaled by 1000, and the count comes from
                                // GetTileCnt rather than the stored area.
                                _groundTile["size"] = (tile.vSize.x * 1000).ToString("f0") + "*" + (tile.vSize.y * 1000).ToString("f0");
                                _groundTile["count"] = tile.GetTileCnt();
                                roomJson["groundTile"].Add(_groundTile);
                            }
                        }

                        if (roomQuotation.lstGuidToWallTileQuotation.Count > 0)
                        {
                            roomJson["wallTile"] = new JsonData();
                            for (int j = 0; j < roomQuotation.lstGuidToWallTileQuotation.Count; j++)
                            {
                                TileQuotation tile = roomQuotation.lstGuidToWallTileQuotation[j];
                                JsonData _wallTile = new JsonData();
                                _wallTile["guid"] = tile.guid;
                                _wallTile["size"] = (tile.vSize.x * 1000).ToString("f0") + "*" + (tile.vSize.y * 1000).ToString("f0");
                                _wallTile["count"] = tile.GetTileCnt();
                                roomJson["wallTile"].Add(_wallTile);
                            }
                        }
                        floorJson["rooms"].Add(roomJson);
                    }

                    quotationData["floors"].Add(floorJson);
                }
            }

            Debug.Log("方案清单导出 guid : " + quotationData["guid"]);
            string result = quotationData.ToJson();
            return result;
        }
        #endregion Dump
    }
    #endregion Base class
}
