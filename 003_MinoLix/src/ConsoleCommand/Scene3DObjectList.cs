/*
 * Lets a console user export the resource IDs and names used in the current scene to a chosen text
 * file. ExportObjectList asks for a save path, then walks every MonoActor in the scene, then the
 * current floor's wall faces, room floors and room ceilings, adding one line per resource to a
 * shared StringBuilder. A single textIds list is kept across all four passes, so each material
 * asset ID is looked up and written at most once. WriteTxt then writes the whole text in one go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.Utility;
using PritaDex.Utility;

namespace MinoLix.ConsoleCommand
{
    class Scene3DObjectList
    {
        [Console]
        private static void ExportObjectList()
        {
            string fileName = null;
            // A return of 0 from the save dialog ends the command before anything is gathered.
            if (StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "",
                "txt", "txt文件|*.txt", ref fileName) == 0)
                return;

            if(string.IsNullOrEmpty(fileName))
            {
                UIHelper.Instance().LogMessage("选择路径错误");
                return;
            }
            MonoActor[] monos = UnityEngine.Object.FindObjectsOfType<MonoActor>();

            StringBuilder resStr = new StringBuilder(2048);
            Resource res = null;
            List<Spawn3DMaterialInfo> infos = null;
            List<string> textIds = new List<string>();
            // Each actor's own resource line is written without the textIds check, so two actors
            // sharing one resource give two identical lines; only their changed-material textures
            // are deduplicated.
            for (int i = 0; i < monos.Length; i++)
            {
                Spawn3D spawn = monos[i].GetObject3D();
                res = spawn.GetSpawnInfo().GetUserData() as Resource;
                if (res != null)
                    resStr.AppendLine(string.Format("ResID : {0}   ResName : {1} ", res.Guid, res.Name));

                infos = spawn.GetChangeMaterialInfos();
                if (infos.Count > 0)
                {
                    for (int j = 0; j < infos.Count; j++)
                    {
                        // Example: if three actors use texture ID A, only the first adds A to
                        // textIds and writes its line.
                        var textId = infos[j].Material.AssetID;
                        if(!textIds.Contains(textId))
                        {
                            textIds.Add(textId);
                            var texture = ResourceManager.Instance().GetResourcesByGuid(textId);
                            // An ID with no matching resource still stays in textIds, so later
                            // passes do not look it up again.
                            if(texture != null)
                                resStr.AppendLine(string.Format("ResID : {0}   ResName : {1} ", texture.Guid, texture.Name));
                        }
                    }
                }
            }
            var floor = House.Instance().GetCurrentFloor();

            //墙
            var walls = floor.GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                var faces = walls[i].Faces;
                for (int j = 0; j < faces.Count; j++)
                {
                    EmMaterial mat = faces[j].m_Material;
                    if (!textIds.Contains(mat.AssetID))
                    {
                        textIds.Add(mat.AssetID);
                        var texture = ResourceManager.Instance().GetResourcesByGuid(mat.AssetID);
                        if (texture != null)
                            resStr.AppendLine(string.Format("ResID : {0}   ResName : {1} ", texture.Guid, texture.Name));
                    }
                }
            }


            //地台
            var rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                EmMaterial mat = rooms[i].FloorMaterial;
                if (!textIds.Contains(mat.AssetID))
                {
                    textIds.Add(mat.AssetID);
                    var texture = ResourceManager.Instance().GetResourcesByGuid(mat.AssetID);
                    if (texture != null)
                        resStr.AppendLine(string.Format("ResID : {0}   ResName : {1} ", texture.Guid, texture.Name));
                }
            }

            //天花板
            for (int i = 0; i < rooms.Count; i++)
            {
                EmMaterial mat = rooms[i].CeilingMaterial;
                if (!textIds.Contains(mat.AssetID))
                {
                    textIds.Add(mat.AssetID);
                    var texture = ResourceManager.Instance().GetResourcesByGuid(mat.AssetID);
                    if (texture != null)
                        resStr.AppendLine(string.Format("ResID : {0}   ResName : {1} ", texture.Guid, texture.Name));
                }
            }


            WriteTxt(fileName, resStr.ToString());
            UIHelper.Instance().LogMessage("导出成功");
        }

        private static void WriteTxt(string path, string content)
        {
            // FileMode.Create replaces any existing file at the path, so a repeated export
            // overwrites it rather than appending.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(content);
                }
            }
        }
    }
}
