// Server stand-in: the catalogue — the resources of catalogue/catalogue.json in the data dir, their
// details in the replies the program parses, and the files the stand-in holds (asset bundles as text
// files in the prefab files' form, pictures, users' avatars) served from catalogue/ under
// <prefix>resource/<file>.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    /// <summary>
    /// One resource. Placement is the program's PlaceType (0 floor, 1 wall, 2 ceiling, 6 door or
    /// window, 12 a material); X, Y, Z its size in metres; Index its map id; Gid its company.
    /// </summary>
    public sealed class CatalogueEntry
    {
        public string Guid { get; set; } = "";
        public string Title { get; set; } = "";
        public string Mesh { get; set; } = "";
        public string Gid { get; set; } = "";
        public string Cid0 { get; set; } = "";
        public string Cid1 { get; set; } = "";
        public string Cid2 { get; set; } = "";
        public string GoodsId { get; set; } = "";
        public string Index { get; set; } = "";
        public int Placement { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public string File { get; set; } = "";
        public string Img { get; set; } = "";
        public int AddTime { get; set; }
        public int MdyTime { get; set; }
        public string Price { get; set; } = "";
        public string Brand { get; set; } = "";
    }

    internal sealed class Catalogue
    {
        public const string FilePath = "/resource/";

        private readonly ServerHost m_Host;

        public Catalogue(ServerHost host)
        {
            m_Host = host;
        }

        private string Dir
        {
            get { return Path.Combine(m_Host.DataDir, "catalogue"); }
        }

        /// <summary>
        /// Read afresh each time, as users.json is.
        /// </summary>
        public List<CatalogueEntry> Entries()
        {
            string path = Path.Combine(Dir, "catalogue.json");
            return System.IO.File.Exists(path) ? JsonSerializer.Deserialize<List<CatalogueEntry>>(System.IO.File.ReadAllText(path), Store.Json) : new List<CatalogueEntry>();
        }

        // Resources/ResourceDetails (guid) and Resources/ResourcesInfoById (goods_id), read by DownloadResInfo.
        public Reply Details(Request request)
        {
            return Answer(Entries().Find(e => e.Guid == request.Get("guid")), Details);
        }

        public Reply DetailsByGoodsId(Request request)
        {
            string goodsId = request.Get("goods_id");
            return Answer(Entries().Find(e => e.GoodsId != "" && e.GoodsId == goodsId), Details);
        }

        // MapId/MapIdUrl: the catalogue page of the resources with that map id (index).
        public Reply MapIdUrl(Request request)
        {
            string index = request.Get("index");
            return Answer(Entries().Find(e => e.Index == index), e => JsonValue.Create(m_Host.Prefix + "?r=Page/resource_url&mapid=" + e.Index));
        }

        // GoodsInfo/GoodsInfoDetail: the product card of a resource (guid), read by GoodsInfoRequest.
        public Reply GoodsInfo(Request request)
        {
            return Answer(Entries().Find(e => e.GoodsId != "" && e.Guid == request.Get("guid")), e => new JsonObject
            {
                ["id"] = e.GoodsId,
                ["name"] = e.Title,
                ["price"] = e.Price,
                ["linkurl"] = m_Host.Prefix + "?r=Page/goods&id=" + e.GoodsId,
                ["imgurl"] = Url(e.Img),
                ["brand"] = e.Brand
            });
        }

        /// <summary>
        /// A file of the catalogue folder, by its name after /resource/; null for any other path.
        /// </summary>
        public Reply File(Request request)
        {
            if (!request.UrlPath.StartsWith(FilePath))
            {
                return null;
            }
            string name = Path.GetFileName(request.UrlPath.Substring(FilePath.Length));
            string path = Path.Combine(Dir, name);
            if (name == "" || name == "catalogue.json" || !System.IO.File.Exists(path))
            {
                return Reply.Error("404", "no such file: " + request.UrlPath, 404);
            }
            Reply reply = new Reply();
            reply.ContentType = name.EndsWith(".png") ? "image/png" : "application/octet-stream";
            reply.Data = System.IO.File.ReadAllBytes(path);
            return reply;
        }

        private static Reply Answer(CatalogueEntry entry, System.Func<CatalogueEntry, JsonNode> data)
        {
            return entry == null ? Reply.Error("40001", "数据不存在") : Reply.Ok(data(entry));
        }

        public string Url(string file)
        {
            return m_Host.Prefix + FilePath.Substring(1) + file;
        }

        private JsonNode Details(CatalogueEntry e)
        {
            return new JsonObject
            {
                ["guid"] = e.Guid,
                ["title"] = e.Title,
                ["mesh"] = e.Mesh,
                ["gid"] = e.Gid,
                ["img"] = Url(e.Img),
                ["add_time"] = e.AddTime,
                ["mdy_time"] = e.MdyTime,
                ["goods_id"] = e.GoodsId,
                ["index"] = e.Index,
                ["3d_ext"] = new JsonObject { ["Placement"] = e.Placement, ["X"] = e.X, ["Y"] = e.Y, ["Z"] = e.Z },
                ["asset_file"] = Url(e.File),
                ["low_asset_file"] = Url(e.File),
                ["cid0"] = e.Cid0,
                ["cid1"] = e.Cid1,
                ["cid2"] = e.Cid2
            };
        }
    }
}
