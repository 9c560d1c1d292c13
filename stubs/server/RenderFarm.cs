// Server stand-in: the render farm, a plain stand-in for a renderer. It accepts a render job (its fields,
// scene file and pictures), keeps it and lists it in the house's queue; nothing is rendered, so a job is
// finished at once and its picture is the preview shot the job carried.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Server
{
    internal sealed class RenderFarm
    {
        private const string kKind = "render";

        private readonly ServerHost m_Host;
        private readonly Func<string, string> m_StoreUrl;

        public RenderFarm(ServerHost host, Func<string, string> storeUrl)
        {
            m_Host = host;
            m_StoreUrl = storeUrl;
        }

        /// <summary>
        /// Render/NormalPostUrl and Render/Cube360PostUrl: the job kept under a new guid, with the
        /// route it came by.
        /// </summary>
        public Reply Submit(Account account, Request request)
        {
            if (request.Get("home_guid") == "" || !request.Files.Exists(f => f.Field == "file"))
            {
                return Reply.Error("40001", "缺少方案或场景文件");
            }
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Fields);
            fields["guid"] = Guid.NewGuid().ToString();
            fields["route"] = request.Route;
            m_Host.Store.Add(account.Uid, kKind, fields, request.Files);
            return Reply.Ok(fields["guid"]);
        }

        /// <summary>
        /// The queue of a house (home_guid), as its queue page asks for it: each job finished, its
        /// picture the preview it carried.
        /// </summary>
        public Reply Queue(Account account, Request request)
        {
            JsonArray jobs = new JsonArray();
            foreach (Dictionary<string, string> job in m_Host.Store.Records(account.Uid, kKind))
            {
                if (job["home_guid"] != request.Get("home_guid"))
                {
                    continue;
                }
                string preview;
                jobs.Add(new JsonObject
                {
                    ["guid"] = job["guid"],
                    ["home_guid"] = job["home_guid"],
                    ["route"] = job["route"],
                    ["title"] = job.GetValueOrDefault("title", ""),
                    ["level"] = job.GetValueOrDefault("level", ""),
                    ["engine"] = job.GetValueOrDefault("engine", ""),
                    ["state"] = 1,
                    ["img"] = job.TryGetValue("preview", out preview) ? m_StoreUrl(preview) : ""
                });
            }
            return Reply.Ok(jobs);
        }
    }
}
