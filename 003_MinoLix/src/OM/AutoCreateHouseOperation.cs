/*
 * Turns a floor-plan image, or JSON describing one, into walls, windows, doors and room names on a
 * Floor. RunHouseDataRequest uploads the image, polls the recognition job by task id once a second
 * until its file is ready, downloads that file to the user cache and passes its text to
 * CreateHouseByJson. That method parses it with AnalyzingHouseJson and, on success, clears the
 * floor and runs GenerateHouse. GenerateHouse adds wall lines to the floor's CppOperationLayer
 * before attaching windows and doors to them and naming rooms. Each failure ends in a one-button
 * tips box.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using LitJson;
using MinoLix.Tool;
using MinoLix.Network;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using MinoLix.Game;
using MinoLix.Impl;
using MinoLix.Core;
using MinoLix.Core.IO;
using System.Collections;
using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using MinoLix.CPPOPERATIONLAYER;
using System.IO;
using MinoLix.UI;
using System.Linq;

namespace MinoLix.OM
{
    public static class AutoCreateHouseOperation
    {
        /// <summary>
        /// Repeat polls allowed after the first one. The counter is tested before the response
        /// state, so after 30 one-second waits the loop ends with the timeout message, about 30
        /// seconds of waiting in all.
        /// </summary>
        private const Int32 MAX_REQUEST_COUNT = 30;
        /// <summary>
        /// Must run as a coroutine, since each network step yields an AsyncNetOp. A negative
        /// pixelPerMeter is passed on to CreateHouseByJson and makes the scale come from door
        /// lengths.
        /// </summary>
        public static IEnumerator RunHouseDataRequest(Floor floor, string imgPath, float pixelPerMeter)
        {
            // Paired with the pop at the end; each branch, including every break out of the poll
            // loop, falls through to that pop, so the waiting view is removed.
            TSingleton<WaitingViewMgr>.Instance().PushWaitingStack();

            HouseImgUpload imgUpload = HouseImgUpload.PostRequest(imgPath);
            yield return new AsyncNetOp(imgUpload);
            UploadState state = imgUpload.GetState();
            if (state == UploadState.Successful)
            {
                string taskID = imgUpload.TaskID;
                HouseImgTransformFileRequest fileUrlRequest = HouseImgTransformFileRequest.PostRequest(taskID);
                yield return new AsyncNetOp(fileUrlRequest);
                Int32 requestCnt = MAX_REQUEST_COUNT;
                while (true)
                {
                    state = fileUrlRequest.GetState();
                    if (state == UploadState.Timeout || requestCnt <= 0)
                    {
                        //超过规定时长，取消合成主体结构
                        ShowMsgBox("户型图识别超时，请重试或进行手工绘制。");
                        break;
                    }
                    else if (state == UploadState.Successful)
                    {
                        // IsGenerating means the file URL is not usable yet, so the code below
                        // waits a second, spends one poll and re-posts for the same task. Once it
                        // is false the file is downloaded and the loop ends whatever the outcome.
                        if (!fileUrlRequest.IsGenerating)
                        {
                            string savePath = GetHouseGenerateDataFilePath();
                            // Deleting the old cached file first makes the File.Exists check below
                            // a test of this download, not of a file left from an earlier run.
                            FileHelper.DeleteFile(savePath);
                            Downloader downloader = ThreadHelper.PostNormalDownload(fileUrlRequest.FileDownloadURL, savePath);
                            yield return new AsyncNetOp(downloader);
                            if (File.Exists(savePath))
                            {
                                // A failed read yields an empty string, which AnalyzingHouseJson
                                // turns into null, so the user sees the parse-error message.
                                string strjson = GetFileJson(savePath);
                                CreateHouseByJson(floor, strjson, pixelPerMeter);
                            }
                            else
                            {
                                ShowMsgBox("户型图数据文件下载出错，请重试或进行手工绘制。");
                            }
                            break;
                        }
                        yield return new WaitForSeconds(1f);
                        --requestCnt;
                        fileUrlRequest = HouseImgTransformFileRequest.PostRequest(taskID);
                        yield return new AsyncNetOp(fileUrlRequest);
                    }
                    else
                    {
                        ShowMsgBox("户型图识别出错，请重试或进行手工绘制。");
                        break;
                    }
                }
            }
            else if (state == UploadState.Timeout)
            {
                ShowMsgBox("户型图上传超时，请重试或进行手工绘制。");
            }
            else
            {
                ShowMsgBox("户型图上传出错，请重试或进行手工绘制。");
            }
            TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
        }

        /// <summary>
        /// Can be called directly with JSON text. The floor is cleared only after parsing succeeds,
        /// so bad JSON leaves the current drawing as it was. The default of -1 selects the
        /// door-based scale.
        /// </summary>
        public static void CreateHouseByJson(Floor floor, string json, float pixelPerMeter = -1)
        {
            HouseImgGenerateData data = AnalyzingHouseJson(json, pixelPerMeter);
            if (data != null)
            {
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearCurrentFloor();
                GenerateHouse(floor, data);
                TSingleton<UIController>.Instance().GetView<Draw2DView>().AdjustToCenter();
            }
            else
            {
                ShowMsgBox("户型图数据文件解析出错，请重试或进行手工绘制。");
            }
        }

        private static void ShowMsgBox(string msg)
        {
            TipsInfo kInfo = new TipsInfo("提示", msg);
            kInfo.AddButton(new TipsButtonInfo("确认"));
            TSingleton<UIHelper>.Instance().ShowTipsCavas(kInfo);
        }

        /// <summary>
        /// Fixed file name inside the cache directory, so each run overwrites the previous
        /// download.
        /// </summary>
        private static string GetHouseGenerateDataFilePath()
        {
            return Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), "HouseGenerateData.txt");
        }

        /// <summary>
        /// Read errors are logged and returned as an empty string rather than thrown.
        /// </summary>
        private static string GetFileJson(string filePath)
        {
            try
            {
                return File.ReadAllText(filePath);
            }
            catch(System.Exception e)
            {
                Debug.LogError("GetFileJson error :" + e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Expects the keys size, scale, wall, window, door and ocr. Each wall, window and door
        /// item is four numbers (x0, y0, x1, y1), and each ocr item is an object whose first key is
        /// a room name mapped to four numbers. A missing key or a bad number throws and yields
        /// null. Segments are gathered before the data object is built because its constructor
        /// needs the scale, which may come from door lengths.
        /// </summary>
        private static HouseImgGenerateData AnalyzingHouseJson(string strjson, float pixelPerMeter = -1)
        {
            if (string.IsNullOrEmpty(strjson))
                return null;

            try
            {
                JsonData obj = JsonMapper.ToObject(strjson);
                JsonData sizeData = obj["size"];
                // Size is stored height first: index 1 is the width and index 0 the height.
                float w = float.Parse(sizeData[1].ToString());
                float h = float.Parse(sizeData[0].ToString());

                JsonData scaleData = obj["scale"];
                float picpixelPerMeterX = float.Parse(scaleData[0].ToString());
                float picpixelPerMeterY = float.Parse(scaleData[1].ToString());
                float picpixelPerMeter = picpixelPerMeterX / picpixelPerMeterY;

                List<Segment2D> wallSegments = new List<Segment2D>();
                List<Segment2D> winSegments = new List<Segment2D>();
                List<Segment2D> doorSegments = new List<Segment2D>();

                JsonData walldatas = obj["wall"];
                for (int i = 0; i < walldatas.Count; ++i)
                {
                    JsonData walldata = walldatas[i];
                    // Parsed as a float, then truncated toward zero, so 12.7 becomes 12 and -3.5
                    // becomes -3.
                    int beginx = (int)float.Parse(walldata[0].ToString());
                    int beginy = (int)float.Parse(walldata[1].ToString());
                    int endx = (int)float.Parse(walldata[2].ToString());
                    int endy = (int)float.Parse(walldata[3].ToString());
                    wallSegments.Add(new Segment2D(new Vector2(beginx, beginy), new Vector2(endx, endy)));
                }

                JsonData winDatas = obj["window"];
                for (int i = 0; i < winDatas.Count; ++i)
                {
                    JsonData winData = winDatas[i];
                    int beginx = (int)float.Parse(winData[0].ToString());
                    int beginy = (int)float.Parse(winData[1].ToString());
                    int endx = (int)float.Parse(winData[2].ToString());
                    int endy = (int)float.Parse(winData[3].ToString());
                    winSegments.Add(new Segment2D(new Vector2(beginx, beginy), new Vector2(endx, endy)));
                }

                JsonData doorDatas = obj["door"];
                for (int i = 0; i < doorDatas.Count; ++i)
                {
                    JsonData doorData = doorDatas[i];
                    int beginx = (int)float.Parse(doorData[0].ToString());
                    int beginy = (int)float.Parse(doorData[1].ToString());
                    int endx = (int)float.Parse(doorData[2].ToString());
                    int endy = (int)float.Parse(doorData[3].ToString());
                    doorSegments.Add(new Segment2D(new Vector2(beginx, beginy), new Vector2(endx, endy)));
                }

                float unityPixelPerMeter = 50f;
                // Negative means derive the scale: the shortest door length over 1.1, so 88 gives
                // 80, or the fixed 50 when there are no doors. Any other value, zero included, is
                // divided by the scale ratio, so 100 with scale [2, 1] gives 50.
                if (pixelPerMeter < 0)
                {
                    if (doorSegments.Count > 0)
                        unityPixelPerMeter = doorSegments.Min(t => { return t.GetLength(); }) / 1.1f;
                }
                else
                    unityPixelPerMeter = pixelPerMeter / picpixelPerMeter;

                HouseImgGenerateData data = new HouseImgGenerateData(new Vector2(w, h), picpixelPerMeter, unityPixelPerMeter);

                for (int i = 0; i < wallSegments.Count; i++)
                {
                    Segment2D seg = wallSegments[i];
                    data.AddWall(seg.Start, seg.End);
                }

                for (int i = 0; i < winSegments.Count; i++)
                {
                    Segment2D seg = winSegments[i];
                    data.AddWindow(seg.Start, seg.End);
                }

                for (int i = 0; i < doorSegments.Count; i++)
                {
                    Segment2D seg = doorSegments[i];
                    data.AddDoor(seg.Start, seg.End);
                }

                // Only the first key/value pair of each ocr entry is read; the break skips the
                // rest.
                JsonData ocrDatas = obj["ocr"];
                for (int i = 0; i < ocrDatas.Count; ++i)
                {
                    JsonData ocrData = ocrDatas[i];
                    foreach (KeyValuePair<string, JsonData> roomData in ocrData.Inst_Object)
                    {
                        string roomName = roomData.Key;
                        int beginx = (int)float.Parse(roomData.Value[0].ToString());
                        int beginy = (int)float.Parse(roomData.Value[1].ToString());
                        int endx = (int)float.Parse(roomData.Value[2].ToString());
                        int endy = (int)float.Parse(roomData.Value[3].ToString());
                        data.AddRoomName(roomName, new Vector2(beginx, beginy), new Vector2(endx, endy));
                        break;
                    }
                }

                return data;
            }
            catch(System.Exception e)
            {
                Debug.LogError("AnalyzingHouseGenerateFile error :" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Walls must be in the operation layer before windows and doors, because those are placed
        /// by finding an overlapping wall segment there. Rooms are read only after the floor draw
        /// is finished.
        /// </summary>
        private static void GenerateHouse(Floor floor, HouseImgGenerateData data)
        {
            List<Segment2D> winSegments = data.GetWindowSegments();
            List<Segment2D> doorSegments = data.GetDoorSegments();
            List<Segment2D> wallSegments = data.GetWallSegments();
            CppOperationLayer opLayer = floor.OpLayer;
            for(int i = 0, max = wallSegments.Count; i < max; ++i)
            {
                Segment2D seg = wallSegments[i];
                opLayer.AddLine(seg.Start, seg.End);
            }
            TSingleton<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw();

            for (int i = 0, max = winSegments.Count; i < max; ++i)
            {
                // All windows become NormalWindow and all doors SingleDoor, with MeterEpsilon as
                // the tolerance for finding their wall.
                CreateWindoor(floor, winSegments[i], DragType.NormalWindow, data.MeterEpsilon);
            }

            for (int i = 0, max = doorSegments.Count; i < max; ++i)
            {
                CreateWindoor(floor, doorSegments[i], DragType.SingleDoor, data.MeterEpsilon);
            }

            // A named room is removed from this list so it cannot be renamed. If several name
            // points fall in one room, the first in RoomNameMap wins, and a point inside no room
            // is dropped.
            List<Room> rooms = floor.GetRooms();
            foreach(KeyValuePair<Vector2, string> roomName in data.RoomNameMap)
            {
                for(int i = 0, max = rooms.Count; i < max; ++i)
                {
                    Room room = rooms[i];
                    if(room.FloorPolygon.PointTest(roomName.Key, 0.001f))
                    {
                        room.RoomName = roomName.Value;
                        rooms.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates nothing when no wall segment overlaps within the tolerance. The opening anchors
        /// at its midpoint projected onto the wall line: wall (0,0)-(10,0) and segment (2,1)-(4,1)
        /// give centre (3,1) and anchor (3,0).
        /// </summary>
        private static void CreateWindoor(Floor floor, Segment2D seg, DragType type, float fAttachTolerance)
        {
            Vector2 start = seg.Start;
            Vector2 end = seg.End;
            CppSegment cppSeg = floor.OpLayer.GetOverlapSegment(start, end, fAttachTolerance);
            
            if (cppSeg != null)
            {
                Drag2DInfo info = new Drag2DInfo(type);
                Vector2 center = (start + end) * 0.5f;

                Vector2 segStart = floor.OpLayer.GetSegmentStartPoint(cppSeg);
                Vector2 segEnd = floor.OpLayer.GetSegmentEndPoint(cppSeg);
                Vector2 attachPos = CGMath.ProjectPointToLine(segStart, (segEnd - segStart).normalized, center);
                float len = seg.GetLength();
                // Only types ordered at or after SingleDoor are resized, and only when shorter
                // than 90% of the wall. The x scale is detected length over default width, so 0.8
                // over 1 gives 0.8.
                if(type >= DragType.SingleDoor  && len < Vector2.Distance(segStart, segEnd) * 0.9f)
                {
                    float width = GetDefaultWinDoorWidth(type);
                    Vector3 scale = new Vector3(len / width, 1f, 1f);
                    info.SetScale(scale);
                }

                info.AttachSegmentPure(cppSeg, attachPos);

                TSingleton<WinDoorOperation>.Instance().CreateNewWinDoor(floor, info);
            }
        }

        /// <summary>
        /// Other types fall back to a width of 1, so the scale equals the detected length.
        /// </summary>
        private static float GetDefaultWinDoorWidth(DragType dragType)
        {
            switch (dragType)
            {
                case DragType.SingleDoor: return DefaultProperty.SINGLE_DOOR_SIZE.x;
                case DragType.DoubleDoor: return DefaultProperty.DOUBLE_DOOR_SIZE.x;
                case DragType.MoveableDoor: return DefaultProperty.MOVE_DOOR_SIZE0.x;
                case DragType.NormalWindow: return DefaultProperty.WINDOW_SIZE.x;
            }
            return 1f;
        }
    }
}
