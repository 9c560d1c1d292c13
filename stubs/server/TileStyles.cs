// Server stand-in: the floor tool's tile styles — the brand and colour-series lists and the styles of
// catalogue/tilestyles.json in the data dir, and the styles users upload (kept in the store).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    internal sealed class TileStyles
    {
        private readonly ServerHost m_Host;

        public TileStyles(ServerHost host)
        {
            m_Host = host;
        }

        /// <summary>
        /// Read afresh each time, as the catalogue is.
        /// </summary>
        private JsonObject Data()
        {
            string path = Path.Combine(m_Host.DataDir, "catalogue", "tilestyles.json");
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
        }

        // FloorTool/TileStyleBrandUrl and FloorTool/TileStyleStyleUrl: data is {id: name}.
        public Reply Brands(Request request)
        {
            return Reply.Ok(Data()["brands"]?.DeepClone() ?? new JsonObject());
        }

        public Reply Styles(Request request)
        {
            return Reply.Ok(Data()["styles"]?.DeepClone() ?? new JsonObject());
        }

        // FloorTool/UploadTileStyle: the style (title, type, style, brand, width, height, ext and its
        // picture img) kept under a new guid, the reply's data.
        public Reply Upload(Account account, Request request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Fields);
            fields["guid"] = Guid.NewGuid().ToString("N");
            m_Host.Store.Add(account.Uid, "tilestyle", fields, request.Files);
            return Reply.Ok(fields["guid"]);
        }

        // FloorTool/TileStyleDetailUrl (guid): a style of the file, or one the user uploaded.
        public Reply Detail(Account account, Request request)
        {
            string guid = request.Get("guid");
            JsonNode style = (Data()["tilestyles"] as JsonArray)?.FirstOrDefault(s => (string)s["guid"] == guid);
            Dictionary<string, string> uploaded = m_Host.Store.Records(account.Uid, "tilestyle").Find(r => r["guid"] == guid);
            if (style == null && uploaded == null)
            {
                return Reply.Error("40001", "数据不存在");
            }
            Func<string, string> field = name => style != null ? (string)style[name] : uploaded.GetValueOrDefault(name, "");
            return Reply.Ok(new JsonObject
            {
                ["guid"] = guid,
                ["title"] = field("title"),
                ["type"] = field("type"),
                ["style"] = field("style"),
                ["brand"] = field("brand"),
                ["ext"] = field("ext")
            });
        }
    }
}
