// Server stand-in: plan recognition (HouseModel/HouseImgUploadUrl, then HouseModel/HouseImgTransformFileRequestUrl
// polled with the task id). A plain stand-in: it recognises nothing, and the plan of an uploaded picture is one room
// as large as the picture, in the form the program reads: {"size":[h,w],"scale":[x,y],"wall":[[x0,y0,x1,y1],…],
// "window":[],"door":[],"ocr":[]}, in the picture's pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    internal sealed class PlanRecognition
    {
        private const string kKind = "house_img";

        private readonly ServerHost m_Host;

        public PlanRecognition(ServerHost host)
        {
            m_Host = host;
        }

        // The picture (field img) is kept with its task id and, when its size can be read, its plan; data is the task id.
        public Reply Upload(Account account, Request request)
        {
            UploadedFile img = request.Files.Find(f => f.Field == "img");
            if (img == null)
            {
                return Reply.Error("40000", "没有户型图");
            }
            List<UploadedFile> files = new List<UploadedFile> { img };
            int w, h;
            bool png;
            if (UnityEngine.ImageHeader.Size(img.Data, out w, out h, out png) && w > 0 && h > 0)
            {
                JsonArray walls = new JsonArray(Wall(0, 0, w, 0), Wall(w, 0, w, h), Wall(w, h, 0, h), Wall(0, h, 0, 0));
                JsonObject plan = new JsonObject
                {
                    ["size"] = new JsonArray(h, w),
                    ["scale"] = new JsonArray(1, 1),
                    ["wall"] = walls,
                    ["window"] = new JsonArray(),
                    ["door"] = new JsonArray(),
                    ["ocr"] = new JsonArray()
                };
                files.Add(new UploadedFile { Field = "plan", FileName = "HouseGenerateData.txt", ContentType = "text/plain", Data = Encoding.UTF8.GetBytes(plan.ToJsonString()) });
            }
            string task = Guid.NewGuid().ToString("N");
            m_Host.Store.Add(account.Uid, kKind, new Dictionary<string, string> { ["task"] = task }, files);
            return Reply.Ok(task);
        }

        // id: the task. data is the url of the plan; 40000 when the picture gave none.
        public Reply Result(Account account, Request request)
        {
            Dictionary<string, string> record = m_Host.Store.Records(account.Uid, kKind).Find(r => r["task"] == request.Get("id"));
            string plan;
            if (record == null || !record.TryGetValue("plan", out plan))
            {
                return Reply.Error("40000", "户型图识别失败");
            }
            return Reply.Ok(m_Host.Prefix + "?r=Store/" + Path.GetRelativePath(m_Host.StoreDir, plan).Replace(Path.DirectorySeparatorChar, '/'));
        }

        private static JsonArray Wall(int x0, int y0, int x1, int y1)
        {
            return new JsonArray(x0, y0, x1, y1);
        }
    }
}
