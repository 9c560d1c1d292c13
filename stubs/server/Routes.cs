// Server stand-in: the routes. A route is the "r" of the query, named "<Segment>/<Key>" after URLConfig.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace Server
{
    internal sealed class Routes
    {
        // Every page WebPageManager looks up (one missing name fails its whole update): name, width, height, title.
        private static readonly (string, int, int, string)[] s_Pages =
        {
            ("index_url", 1280, 720, "设计导航"), ("task_url", 1000, 640, "用户中心"),
            ("resource_url", 300, 800, "商品库"), ("resource_panel_url", 360, 600, "商品详情"),
            ("door_url", 300, 800, "门窗"), ("quickmat_url", 300, 800, "快速材质"),
            ("tool_floor_index", 300, 800, "地面铺贴"), ("wall_url", 300, 800, "墙面铺贴"),
            ("ceiling_url", 300, 800, "吊顶"), ("ceiling_preview_url", 300, 800, "吊顶预览"),
            ("huxing_url", 900, 600, "户型库"), ("show_list_url", 900, 600, "报价清单"),
            ("home_scene_url", 800, 600, "导出场景"), ("render_url", 1000, 640, "渲染图"),
            ("to_render_url", 800, 600, "渲染"), ("render_queue_url", 800, 600, "渲染队列"),
            ("vray_light_url", 360, 600, "灯光设置"), ("vray_render_url", 360, 600, "渲染设置"),
            ("add_resourcesets_url", 800, 600, "上传组合"), ("add_lightsets_url", 800, 600, "上传灯光组"),
            ("light_list_url", 300, 800, "灯光组"), ("wx_login_url", 400, 460, "微信登录"),
            ("register_url", 480, 560, "注册"), ("GeneralWebView", 800, 600, ""),
            ("combo_save_url", 800, 600, "保存套餐"), ("combo_manage_url", 800, 600, "套餐管理"),
            ("home_panorama_url", 1000, 640, "全景图"), ("user_guide_url", 1000, 640, "新手引导")
        };

        // The preset room names that the 2D plan's room panel offers.
        private static readonly string[] s_RoomNames = { "客厅", "餐厅", "卧室", "厨房", "卫生间", "书房", "阳台" };

        private readonly ServerHost m_Host;
        private readonly Dictionary<string, Func<Request, Reply>> m_Routes = new Dictionary<string, Func<Request, Reply>>();
        private readonly Catalogue m_Catalogue;
        private readonly RenderFarm m_Farm;

        public Routes(ServerHost host)
        {
            m_Host = host;
            m_Routes["VersionInfo/CheckVersionUrl"] = CheckVersion;
            m_Routes["VersionInfo/DownloadAPPUrl"] = r => Reply.Html("download");
            m_Routes["Login/LoginUrl"] = Login;
            m_Routes["Login/TokenLoginUrl"] = TokenLogin;
            m_Routes["Login/ServerTimeUrl"] = r => Reply.Ok(new JsonObject { ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            m_Routes["WebPage/WebPageConfigUrl"] = PageConfig;
            m_Routes["User/UserInfo"] = r => WithUser(r, UserInfo);
            m_Routes["User/ImageNumUrl"] = r => WithUser(r, a => Reply.Ok(m_Host.Store.Records(a.Uid, "render_image").Count));
            m_Routes["User/ShareNumUrl"] = r => WithUser(r, a => Reply.Ok(m_Host.Store.Records(a.Uid, "share").Count));
            m_Routes["User/Getssourl"] = r => WithUser(r, a => Reply.Ok(PageUrl("backstage")));
            m_Routes["User/UserLoginOutUrl"] = Logout;
            m_Routes["HouseModel/Home2DGuidUrl"] = r => WithUser(r, a => Reply.Ok(Guid.NewGuid().ToString()));
            m_Routes["HouseModel/Home3DGuidUrl"] = r => WithUser(r, a => Reply.Ok(Guid.NewGuid().ToString()));
            m_Catalogue = new Catalogue(host);
            m_Routes["Resources/ResourceDetails"] = m_Catalogue.Details;
            m_Routes["Resources/ResourcesInfoById"] = m_Catalogue.DetailsByGoodsId;
            m_Routes["MapId/MapIdUrl"] = m_Catalogue.MapIdUrl;
            m_Routes["GoodsInfo/GoodsInfoDetail"] = m_Catalogue.GoodsInfo;
            m_Routes["Address/AddressPidInfoUrl"] = Addresses;
            m_Routes["HouseModel/Upload2DImage"] = r => WithUser(r, a => Images(a, r, "image2d"));
            m_Routes["MyBluePrint/Upload3DImage"] = r => WithUser(r, a => Images(a, r, "image3d"));
            m_Routes["HouseModel/Upload2DHouse"] = r => WithUser(r, a => Design(a, r, "house2d"));
            m_Routes["HouseModel/Modify2DHouse"] = r => WithUser(r, a => Design(a, r, "house2d"));
            m_Routes["MyBluePrint/Upload3DHouse"] = r => WithUser(r, a => Design(a, r, "house3d"));
            m_Routes["MyBluePrint/Modify3DHouse"] = r => WithUser(r, a => Design(a, r, "house3d"));
            m_Routes["HouseModel/DetailsInfo"] = r => WithUser(r, a => Details(a, r.Get("guid"), "house2d"));
            TileStyles tileStyles = new TileStyles(host);
            m_Routes["FloorTool/TileStyleBrandUrl"] = tileStyles.Brands;
            m_Routes["FloorTool/TileStyleStyleUrl"] = tileStyles.Styles;
            m_Routes["FloorTool/UploadTileStyle"] = r => WithUser(r, a => tileStyles.Upload(a, r));
            m_Routes["FloorTool/TileStyleDetailUrl"] = r => WithUser(r, a => tileStyles.Detail(a, r));
            m_Routes["MyBluePrint/DetailsInfo"] = r => WithUser(r, a => Details(a, r.Get("guid"), "house3d"));
            m_Routes["ObjGroup/UploadObjGroupInfo"] = r => WithUser(r, a => ObjectGroup(a, r));
            m_Farm = new RenderFarm(host);
            m_Routes["Render/NormalPostUrl"] = r => WithUser(r, a => m_Farm.Submit(a, r));
            m_Routes["Render/Cube360PostUrl"] = r => WithUser(r, a => m_Farm.Submit(a, r));
            m_Routes["HSLightGroup/AddLightsGroupUrl"] = r => WithUser(r, a => LightGroup(a, r));
            PlanRecognition plans = new PlanRecognition(host);
            m_Routes["HouseModel/HouseImgUploadUrl"] = r => WithUser(r, a => plans.Upload(a, r));
            m_Routes["HouseModel/HouseImgTransformFileRequestUrl"] = r => WithUser(r, a => plans.Result(a, r));
            m_Routes["HouseModel/RoomTypeUrl"] = r => Reply.Ok(new JsonArray(Array.ConvertAll(s_RoomNames, n => (JsonNode)n)));
            m_Routes["Render/MaxScenePostUrl"] = r => WithUser(r, a => MaxScene(a, r));
        }

        public Reply Answer(Request request)
        {
            Func<Request, Reply> route;
            if (m_Routes.TryGetValue(request.Route, out route))
            {
                return route(request);
            }
            if (request.Route.StartsWith("Page/"))
            {
                return Reply.Html(request.Route.Substring("Page/".Length));
            }
            if (request.Route == "" && m_Catalogue.File(request) is Reply file)
            {
                return file;
            }
            if (request.Route.StartsWith("Store/"))
            {
                return StoredFile(request.Route.Substring("Store/".Length));
            }
            return Reply.Error("404", "no such route: r=" + request.Route, 404);
        }

        private string PageUrl(string name)
        {
            return m_Host.Prefix + "?r=Page/" + name;
        }

        private Reply WithUser(Request request, Func<Account, Reply> answer)
        {
            Session session = m_Host.Store.FindSession(request.Token);
            Account account = session == null ? null : m_Host.Store.FindAccount(session.Uid);
            if (account == null)
            {
                return Reply.Error("30002", "Authorization失效");
            }
            return answer(account);
        }

        // versions.json (optional, in the data dir): {"<version_type>": {"latest_version": "a.b.c.d",
        // "force_update": 0|1, "state": 1, "msg": "", "download_url": "", "soft_url": ""}}.
        // Without an entry nothing newer is on record.
        private Reply CheckVersion(Request request)
        {
            JsonObject entry = null;
            string path = Path.Combine(m_Host.DataDir, "versions.json");
            if (File.Exists(path))
            {
                entry = JsonNode.Parse(File.ReadAllText(path))?[request.Get("version_type")] as JsonObject;
            }
            entry = entry ?? new JsonObject();
            return Reply.Ok(new JsonObject
            {
                ["latest_version"] = (string)entry["latest_version"] ?? "0.0.0.0",
                ["force_update"] = (int?)entry["force_update"] ?? 0,
                ["state"] = (int?)entry["state"] ?? 1,
                ["msg"] = (string)entry["msg"] ?? "",
                ["download_url"] = (string)entry["download_url"] ?? m_Host.Prefix + "?r=VersionInfo/DownloadAPPUrl",
                ["soft_url"] = (string)entry["soft_url"] ?? m_Host.Prefix + "?r=VersionInfo/DownloadAPPUrl"
            });
        }

        // The client sends pwd RSA-encrypted (PKCS#1 v1.5, random padding) with a public key whose
        // private half only the real server has, so it can't be read or compared here.
        private Reply Login(Request request)
        {
            Account account = m_Host.Store.FindAccount(request.Get("user"));
            string pwd = request.Get("pwd");
            if (account == null || pwd == "" || (account.Password != null && account.Password != pwd))
            {
                return Reply.Error("30001", "用户名或密码错误");
            }
            return SignedIn(account);
        }

        private Reply TokenLogin(Request request)
        {
            Session session = m_Host.Store.FindSession(request.Token);
            Account account = session == null ? null : m_Host.Store.FindAccount(session.Uid);
            if (account == null)
            {
                // 30004 makes the client forget its saved sign-in.
                return Reply.Error("30004", "登录已失效，请重新登录");
            }
            return Reply.Ok(new JsonObject { ["uid"] = account.Uid, ["token"] = request.Token, ["token_key"] = session.TokenKey });
        }

        private Reply SignedIn(Account account)
        {
            string tokenKey;
            string token = m_Host.Store.SignIn(account, out tokenKey);
            return Reply.Ok(new JsonObject { ["uid"] = account.Uid, ["token"] = token, ["token_key"] = tokenKey });
        }

        private Reply Logout(Request request)
        {
            return WithUser(request, a =>
            {
                m_Host.Store.SignOut(request.Token);
                return Reply.Ok("");
            });
        }

        // company_id, admin and official go as text: the client reads them with Convert.ToInt32(ToString()).
        private Reply UserInfo(Account account)
        {
            return Reply.Ok(new JsonObject
            {
                ["uid"] = account.Uid,
                ["username"] = account.User,
                ["nickname"] = account.Nickname,
                ["company_name"] = account.CompanyName,
                ["company_id"] = account.CompanyId.ToString(),
                ["admin"] = account.Admin.ToString(),
                ["official"] = account.Official.ToString(),
                ["avatar"] = account.Avatar == "" ? "" : m_Catalogue.Url(account.Avatar),
                ["logo"] = account.Logo
            });
        }

        // Each image of img[] kept as its own record; data.url lists their urls in the order sent, and
        // data.data (handed back with the design as its img) the same list.
        private Reply Images(Account account, Request request, string kind)
        {
            JsonArray urls = new JsonArray();
            foreach (UploadedFile file in request.Files)
            {
                urls.Add(StoreUrl(m_Host.Store.Add(account.Uid, kind, new Dictionary<string, string>(), new List<UploadedFile> { file })[file.Field]));
            }
            return Reply.Ok(new JsonObject { ["url"] = urls, ["data"] = urls.DeepClone() });
        }

        // A design (its fields and its file) kept under its guid, a new version on each modify; data is the guid.
        private Reply Design(Account account, Request request, string kind)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Fields);
            fields["mdy_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            m_Host.Store.Add(account.Uid, kind, fields, request.Files);
            return Reply.Ok(request.Get("guid"));
        }

        // A light group uploaded from the lights editor (its fields, ext and picture), kept under a new
        // guid, which data answers.
        private Reply LightGroup(Account account, Request request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Fields);
            fields["guid"] = Guid.NewGuid().ToString();
            m_Host.Store.Add(account.Uid, "light_group", fields, request.Files);
            return Reply.Ok(fields["guid"]);
        }

        // A scene exported for 3ds Max, kept with its fields and file as a task of its own; data.guid is the task's.
        private Reply MaxScene(Account account, Request request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Fields);
            fields["task_guid"] = Guid.NewGuid().ToString();
            m_Host.Store.Add(account.Uid, "max_scene", fields, request.Files);
            return Reply.Ok(new JsonObject { ["guid"] = fields["task_guid"] });
        }

        // The latest version of the user's design of that guid, with the time of its first.
        private Reply Details(Account account, string guid, string kind)
        {
            List<Dictionary<string, string>> versions = m_Host.Store.Records(account.Uid, kind).FindAll(d => d.GetValueOrDefault("guid") == guid);
            if (versions.Count == 0)
            {
                return Reply.Error("40001", "数据不存在");
            }
            Dictionary<string, string> last = versions[versions.Count - 1];
            float area;
            float.TryParse(last.GetValueOrDefault("area"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out area);
            return Reply.Ok(new JsonObject
            {
                ["guid"] = guid,
                ["title"] = last.GetValueOrDefault("title", ""),
                ["city"] = last.GetValueOrDefault("city", ""),
                ["area"] = area,
                ["room"] = last.GetValueOrDefault("room", "0"),
                ["loupan_title"] = last.GetValueOrDefault("loupan_title", ""),
                ["desc"] = last.GetValueOrDefault("desc", ""),
                ["imgs"] = JsonNode.Parse(last.GetValueOrDefault("img", "[]")),
                ["file"] = last.ContainsKey("file") ? StoreUrl(last["file"]) : "",
                ["add_time"] = versions[0]["mdy_time"],
                ["mdy_time"] = last["mdy_time"]
            });
        }

        // A kept file's url: ?r=Store/<uid>/<kind>/<name>, so its last segment is its own name.
        private string StoreUrl(string path)
        {
            // Escaped: a design's file is named by its save time in Chinese, which a query carries only escaped.
            return m_Host.Prefix + "?r=Store/" + Uri.EscapeDataString(Path.GetRelativePath(m_Host.StoreDir, path).Replace(Path.DirectorySeparatorChar, '/')).Replace("%2F", "/");
        }

        private Reply StoredFile(string name)
        {
            string store = Path.GetFullPath(m_Host.StoreDir) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(store, name));
            if (!path.StartsWith(store) || !File.Exists(path))
            {
                return Reply.Error("404", "no such file: " + name, 404);
            }
            return Reply.File(File.ReadAllBytes(path));
        }

        // addresses.json (the data dir's, else the one beside the server): [{"id", "pid", "name"}],
        // pid "0" for a province. The reply lists the places under the asked pid.
        private Reply Addresses(Request request)
        {
            string path = Path.Combine(m_Host.DataDir, "addresses.json");
            if (!File.Exists(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "addresses.json");
            }
            JsonArray found = new JsonArray();
            foreach (JsonNode place in JsonNode.Parse(File.ReadAllText(path)).AsArray())
            {
                if ((string)place["pid"] == request.Get("pid"))
                {
                    found.Add(new JsonObject { ["id"] = (string)place["id"], ["name"] = (string)place["name"] });
                }
            }
            return Reply.Ok(found);
        }

        // An uploaded group of furniture (the page's fields, its ext and its picture) kept under a new
        // guid; data is the guid.
        private Reply ObjectGroup(Account account, Request request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Fields);
            fields["guid"] = Guid.NewGuid().ToString("N");
            m_Host.Store.Add(account.Uid, "objgroup", fields, request.Files);
            return Reply.Ok(fields["guid"]);
        }

        private Reply PageConfig(Request request)
        {
            JsonObject data = new JsonObject();
            foreach ((string name, int width, int height, string title) in s_Pages)
            {
                data[name] = new JsonObject { ["url"] = PageUrl(name), ["width"] = width, ["height"] = height, ["title"] = title };
            }
            return Reply.Ok(data);
        }
    }
}
