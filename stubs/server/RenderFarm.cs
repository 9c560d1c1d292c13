// Server stand-in: the render farm, a plain stand-in for a renderer. It accepts a render job (its fields,
// scene file and pictures) and keeps it; nothing is rendered.
using System;
using System.Collections.Generic;

namespace Server
{
    internal sealed class RenderFarm
    {
        private const string kKind = "render";

        private readonly ServerHost m_Host;

        public RenderFarm(ServerHost host)
        {
            m_Host = host;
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
    }
}
