/*
 * Keeps a keyed collection of tile packs, each pairing a TileData with its LayoutData, and writes
 * or reads that collection as a plain text file beside a house file. SaveTileDataPacks writes one
 * four-line record per entry. LoadTileDataPacks clears the collection and reads the records back
 * through AddSaveTileDataPack. Two console commands import a tile definition from an XML file
 * picked in a dialog. They convert it through JSON into a TileData and hand it either to the floor
 * area code or to the wall face code, which builds a custom model.
 */
using System.Text;
using System.Xml;
using MinoLix.Core;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using MinoLix.Core.IO;
using PritaDex.Utility;
using MinoLix.Game.AreaOpe;
using Newtonsoft.Json;
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using MinoLix.WallFace;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// 砖数据包
    /// </summary>
    public class TileDataPack
    {
        /// <summary>
        /// SaveTileDataPacks calls Serialize on both fields without a null check, so every stored
        /// pack needs both set.
        /// </summary>
        public TileData TileData;
        public LayoutData LayoutData;
    }

    /// <summary>
    /// 砖管理数据类
    /// </summary>
    public class TileDataManager:TSingleton<TileDataManager>
    {
        /// <summary>
        /// Save and load share this name: save places the file in the directory of the house file
        /// path, load places it in the given folder.
        /// </summary>
        private string fileName = "TileDataPacks.txt";

        /// <summary>
        /// 保存时带过去的砖数据包存储字典
        /// </summary>
        public Dictionary<string, TileDataPack> m_dicSaveTDPack = new Dictionary<string, TileDataPack>();

        /// <summary>
        /// 添加一个保存时带过去的砖数据包
        /// </summary>
        public void AddSaveTileDataPack(string key , TileDataPack pack)
        {
            // A duplicate key replaces the stored pack, where Dictionary.Add would throw.
            if (m_dicSaveTDPack.ContainsKey(key))
            {
                m_dicSaveTDPack[key] = pack;
            }
            else
            {
                m_dicSaveTDPack.Add(key, pack);
            }
        }
        /// <summary>
        /// 移除一个保存时带过去的砖数据包
        /// </summary>
        public void RemoveSaveTileDataPack(string key)
        {
            if (m_dicSaveTDPack.ContainsKey(key))
            {
                m_dicSaveTDPack.Remove(key);
            }
        }

        /// <summary>
        /// 清除全部
        /// </summary>
        public void ClearAll()
        {
            m_dicSaveTDPack.Clear();
        }

        public TileDataPack GetTileDataPack(string key)
        {
            if (m_dicSaveTDPack.ContainsKey(key))
                return m_dicSaveTDPack[key];
            return null;
        }

        public string SaveTileDataPacks(string HousePath)
        {
            // HousePath is a file path and only its directory is used, so the text file sits next
            // to the house file.
            string path = Path.Combine(Path.GetDirectoryName(HousePath), fileName);
            StringBuilder str = new StringBuilder();
            var TilePacks = m_dicSaveTDPack;
            var pnt = TilePacks.GetEnumerator();
            while (pnt.MoveNext())
            {
                // Each record is the key, the tile data, the layout data and a blank line. The
                // loader reads fixed groups of four lines, so both Serialize results must be
                // single-line strings or later records are read from the wrong lines.
                str.AppendLine(pnt.Current.Key);
                str.AppendLine(pnt.Current.Value.TileData.Serialize());
                str.AppendLine(pnt.Current.Value.LayoutData.Serialize());
                str.AppendLine();   // 空行隔开
            }

            // Any entry adds at least a key line, so an empty builder means the dictionary was
            // empty; in that case the old file is deleted and an empty string is returned instead
            // of a path.
            if (str.Length > 0)
            {
                File.WriteAllText(path, str.ToString());
                return path;
            }
            else
            {
                FileHelper.DeleteFile(path);
                return "";
            }
        }

        public bool LoadTileDataPacks(string folderPath)
        {
            // Because the collection is cleared first, a missing file leaves it empty rather than
            // holding packs from an earlier load.
            ClearAll();
            string path = Path.Combine(folderPath, fileName);
            if (File.Exists(path))
            {
                try
                {
                    string[] lines = File.ReadAllLines(path);
                    // Records are counted by integer division: two records written by
                    // SaveTileDataPacks give eight lines, so 8 / 4 = 2 iterations. A trailing
                    // partial group of up to three lines is skipped.
                    for (int line = 0; line < lines.Length/4; line++)
                    {
                        string key = lines[line * 4].Trim();
                        string tileStr = lines[line*4+1].Trim();
                        string layoutStr = lines[line * 4 + 2].Trim();

                        TileData data = TileData.DeSerialize(tileStr);
                        LayoutData layout = LayoutData.DeSerialize(layoutStr);
                        AddSaveTileDataPack(key, new TileDataPack() { TileData = data, LayoutData = layout });
                    }
                }
                catch (Exception ex)
                {
                    // Packs added before the failing record stay in the collection; the error is
                    // only logged.
                    Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            }
            // Returns true in every case, including a missing file or a parse error.
            return true;
        }


        [Game.Console]
        static void ImportFloorTileData()
        {
            try
            {
                string mPath = null;
                // A zero result from the file dialog ends the command with nothing changed; mPath
                // receives the chosen path through ref.
                int result = StaticFuncs.DisplayFileSelect(MinoLix.Utility.PcWindowsSetting.ParentHandle,
                    "导入地砖文本数据"
                    , "xml文件|*.xml|", ref mPath);
                if (result == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(mPath))
                {
                    XmlDocument data = new XmlDocument();
                    // With no resolver set, XmlDocument does not fetch external DTDs or entities
                    // that the file references.
                    data.XmlResolver = null;
                    data.Load(mPath);
                    XmlNode tileNode = data.SelectSingleNode("tile");
                    if (tileNode == null)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("数据解析错误", HUD.MessageColor.Black);
                        return;
                    }

                    // Json.NET turns the node into an object keyed by the element name, so the
                    // payload sits under the tile key. Serializing that value again and
                    // deserializing it as TileData maps the child elements onto TileData members
                    // by name.
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                        JsonConvert.SerializeXmlNode(tileNode));
                    if (!dict.ContainsKey("tile"))
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("数据解析错误", HUD.MessageColor.Black);
                        return;
                    }

                    var tileObj = JsonConvert.DeserializeObject<TileData>(
                        JsonConvert.SerializeObject(dict["tile"]));
                    if (tileObj == null)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("数据解析错误", HUD.MessageColor.Black);
                        return;
                    }

                    TileStyleInfo tsi = new TileStyleInfo();
                    tsi.TileData = tileObj;
                    // TileParamsData is dereferenced directly, so an imported file without it ends
                    // in the catch block below.
                    tsi.TileType = tileObj.TileParamsData.Type;

                    TSingleton<AreaOperation>.Instance().CreateCustomModel(TSingleton<AreaOperation>.Instance().CurOperationArea, tsi);
                }
            }
            catch (Exception exc)
            {
                Debug.LogError(exc.Message + "\n" +exc.StackTrace);
            }
        }

        [Game.Console]
        static void ImportWallFaceTileData()
        {
            // Follows the same dialog, XML and JSON steps as ImportFloorTileData; only the target
            // of the created model differs.
            try
            {
                string mPath = null;
                int result = StaticFuncs.DisplayFileSelect(MinoLix.Utility.PcWindowsSetting.ParentHandle,
                    "导入墙砖文本数据"
                    , "xml文件|*.xml|", ref mPath);
                if (result == 0)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(mPath))
                {
                    XmlDocument data = new XmlDocument();
                    data.XmlResolver = null;
                    data.Load(mPath);
                    XmlNode tileNode = data.SelectSingleNode("tile");
                    if (tileNode == null)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("数据解析错误", HUD.MessageColor.Black);
                        return;
                    }

                    var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    JsonConvert.SerializeXmlNode(tileNode));
                    if (!dict.ContainsKey("tile"))
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("数据解析错误", HUD.MessageColor.Black);
                        return;
                    }

                    var tileObj = JsonConvert.DeserializeObject<TileData>(
                        JsonConvert.SerializeObject(dict["tile"]));
                    if (tileObj == null)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("数据解析错误", HUD.MessageColor.Black);
                        return;
                    }

                    TileStyleInfo tsi = new TileStyleInfo();
                    tsi.TileData = tileObj;
                    tsi.TileType = tileObj.TileParamsData.Type;
                    // A selected waist line takes priority; without one, the model is built in the
                    // currently selected wall face area.
                    var mapBase = WallFaceOperation.Instance().SelectedWaistLine;
                    if (mapBase != null)
                    {
                        TSingleton<WallFaceAreaMgr>.Instance().CreateCustomModel(mapBase, tsi, false);
                    }
                    else
                    {
                        TSingleton<WallFaceAreaMgr>.Instance().CreateCustomModelByTileStyleInfo(WallFaceOperation.Instance().SelectedArea, tsi);
                    }
                }
            }
            catch (Exception exc)
            {
                Debug.LogError(exc.Message + "\n" + exc.StackTrace);
            }
        }
    }
}
