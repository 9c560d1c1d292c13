/*
 * Lets web pages in embedded browsers call native handlers by name and routes each call to the UI
 * view that hosts the calling browser. Init scans loaded assemblies whose full name starts with
 * "Assembly-CSharp" for non-public static methods marked with FuncNameAttribute, and registers
 * each one with JsFuncManager under its attribute name as a Browser.GlobalSubJsCallback. A handler
 * receives the calling browser's id and a JSON argument node. Most handlers find the enclosing
 * WebView by walking up the transform parents of that browser, test the view's concrete type with
 * as, and forward the node to a method of that view. A few handlers skip the lookup and act on
 * singletons directly. Two static fields carry state between calls: CombosGuid links
 * MH_ShowSaveCombo to MH_UploadCombosData, and m_lstGuidToUrl links MH_InitNormalRenderPicUrlList
 * to MH_ShowFullSceenNormalRenderPic.
 */
using System;
using MinoLix.Core;
using MinoLix.Core.IO;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Tool;
using MinoLix.Utility;
using PritaDex.Utility;
using System.Collections.Generic;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using LitJson;
using MinoLix.Impl;
using System.IO;
using MinoLix.Edit3D;
using MinoLix.RenderView;
using MinoLix.Game;
using MinoLix.WebPage;
using MinoLix.LoginUI;
using MinoLix.UIMgr;

namespace MinoLix
{
    /// <summary>
    /// 全局JS回调函数定义
    /// </summary>
    public static class GlobalJSFunctions
    {
        /// <summary>
        /// Guid of the combo being saved. MH_ShowSaveCombo stores its first argument here, and
        /// MH_UploadCombosData later reads it to build the ModelCombos it sends back to the page.
        /// Because it is static it keeps its value across calls and across browsers, and it is null
        /// until MH_ShowSaveCombo first runs.
        /// </summary>
        public static string CombosGuid { get; set; }

        /// <summary>
        /// 成员初始化
        /// </summary>
        public static void NewInit()
        {
        }

        /// <summary>
        /// 全局JS回调函数定义
        /// </summary>
        public static void Init()
        {
            // 判断是否是Assembly-CSharp程序集
            foreach (var assembliy in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only assemblies whose full name starts with "Assembly-CSharp" are scanned.
                // StartsWith also accepts any assembly whose name merely begins with that text.
                // Handlers declared in other assemblies are never registered.
                if (assembliy.FullName.StartsWith("Assembly-CSharp"))
                {
                    // 遍历程序集里面的所有类
                    foreach (var classType in assembliy.GetTypes())
                    {
                        // Only non-public static methods are collected, so a handler must be
                        // static and not public to be found. Public methods such as
                        // OpenDefaultBrowser(JSONNode) are skipped even if they carry the
                        // attribute, and instance methods are never picked up.
                        var nonPublicStaticMethods = classType.GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                        for (int i = 0; i < nonPublicStaticMethods.Length; ++i)
                        {
                            // IsDefined is a quick filter; the inner loop then fetches the
                            // attribute instance to read its name and delegate type.
                            if (Attribute.IsDefined(nonPublicStaticMethods[i], typeof(Game.FuncNameAttribute)))
                            {
                                string funcName = "";
                                Attribute[] attributes = Attribute.GetCustomAttributes(nonPublicStaticMethods[i]);
                                // Attributes are searched in declaration order. The break below
                                // stops at the first FuncNameAttribute, so a method gets at most
                                // one registration.
                                foreach (Attribute attr in attributes)
                                {
                                    Game.FuncNameAttribute nameAttr = attr as Game.FuncNameAttribute;
                                    if (nameAttr != null)
                                    {
                                        funcName = nameAttr.FuncName;
                                        // A method is registered only when its attribute names
                                        // GlobalSubJsCallback as the delegate type and gives a
                                        // non-empty name. Any other FuncNameAttribute is still
                                        // consumed by the break, with no registration.
                                        if (nameAttr.FuncType == typeof(Browser.GlobalSubJsCallback) && !string.IsNullOrEmpty(funcName))
                                        {
                                            // CreateDelegate binds the static method directly. It
                                            // throws ArgumentException if the method's parameters
                                            // or return type do not fit GlobalSubJsCallback, and
                                            // that exception stops Init partway through the scan.
                                            var jsDelegate = Delegate.CreateDelegate(typeof(Browser.GlobalSubJsCallback), nonPublicStaticMethods[i]) as Browser.GlobalSubJsCallback;
                                            // The registered string is the name page scripts call,
                                            // and it can differ from the C# method name. Every
                                            // handler below takes the browser id and the JSON
                                            // argument node.
                                            JsFuncManager.AddGlobalSubFunction(funcName, jsDelegate);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取右侧面板
        /// </summary>
        /// <returns></returns>
        private static MinoLix.WebPage.WebView GetDetailView(int browserId)
        {
            // The walk starts at the parent of the browser's own game object and climbs toward the
            // root, returning the first WebView component it meets. For example, a browser under A
            // (active, no view), which is under B (active, with a DesignNavWebView), yields B's
            // view.
            var itrans = ZenFulcrum.EmbeddedBrowser.Browser.GetBrowser(browserId).gameObject.transform.parent;
            // The walk ends with null at the root, or at the first ancestor whose activeSelf is
            // false. In the example above, if A were inactive the result would be null even though
            // B holds a view.
            while (itrans != null && itrans.gameObject.activeSelf)
            {
                WebPage.WebView[] coms = itrans.GetComponents<WebPage.WebView>();
                // GetComponents also matches subclasses of WebView, so the returned view can be
                // any derived type. The handlers then test its runtime type with as.
                if (coms.Length > 0)
                {
                    // When one object holds several WebView components, only the first in
                    // component order is used.
                    return coms[0];
                }
                itrans = itrans.parent;
            }
            // Callers treat null as "not called from inside a view" and ignore the request.
            return null;
        }

        /// <summary>
        /// Same upward walk as GetDetailView, but for WebPanel components. The two lookups are
        /// independent, so the panel and the view may be found on different ancestors. Handlers use
        /// this to tell whether a browser sits inside a ResourceInfoWebView panel.
        /// </summary>
        private static WebPage.WebPanel GetDeatailPanel(int browserId)
        {
            var itrans = ZenFulcrum.EmbeddedBrowser.Browser.GetBrowser(browserId).gameObject.transform.parent;
            while (itrans != null && itrans.gameObject.activeSelf)
            {
                WebPage.WebPanel[] coms = itrans.GetComponents<WebPage.WebPanel>();
                if (coms.Length > 0)
                {
                    return coms[0];
                }
                itrans = itrans.parent;
            }
            return null;
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_CreateHouseModel")]
        static void CreateHouseModel(int browserId, JSONNode node)
        {
            // Every routed handler starts with this lookup. A null view means the calling browser
            // has no active WebView above it, and the call is dropped.
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // as returns null for any view that is not a DesignNavWebView, so the node is
            // forwarded only to that view type. Calls from other views, and calls with a null
            // node, end here without error.
            if (null != detailView as MinoLix.WebPage.DesignNavWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DesignNavWebView).CreateHouseModel(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenBluePrint")]
        static void OpenBluePrint(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // The three type checks are separate ifs, not else-ifs. Each runs on its own, so which
            // OpenBluePrint receives the node depends only on the runtime type of the view found.
            if (null != detailView as MinoLix.WebPage.DesignNavWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DesignNavWebView).OpenBluePrint(node);
            }

            // CustomUrlWebView and UserCenterWebView each have their own OpenBluePrint, reached in
            // the same way.
            if (null != detailView as MinoLix.WebPage.CustomUrlWebView && null != node)
            {
                (detailView as MinoLix.WebPage.CustomUrlWebView).OpenBluePrint(node);
            }

            if (null != detailView as MinoLix.WebPage.UserCenterWebView && null != node)
            {
                (detailView as MinoLix.WebPage.UserCenterWebView).OpenBluePrint(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenHouseModel")]
        static void OpenHouseModel(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Uses the same three view types as MH_OpenBluePrint, each calling its own
            // OpenHouseModel.
            if (null != detailView as MinoLix.WebPage.DesignNavWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DesignNavWebView).OpenHouseModel(node);
            }
            if (null != detailView as MinoLix.WebPage.CustomUrlWebView && null != node)
            {
                (detailView as MinoLix.WebPage.CustomUrlWebView).OpenHouseModel(node);
            }
            if (null != detailView as MinoLix.WebPage.UserCenterWebView && null != node)
            {
                (detailView as MinoLix.WebPage.UserCenterWebView).OpenHouseModel(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_AutoCreateHouseModel")]
        static void AutoCreateHouseModel(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Only UserCenterWebView handles this name, through its AutoNewHouse method.
            if (null != detailView as MinoLix.WebPage.UserCenterWebView && null != node)
            {
                (detailView as MinoLix.WebPage.UserCenterWebView).AutoNewHouse(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenDefaultBrowser")]
        static void OpenDefaultBrowser(int browserId, JSONNode node)
        {
            // Either a WebView or a WebPanel above the browser is enough to let the call through.
            // Pages hosted in a panel that has no view can therefore still open links.
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            MinoLix.WebPage.WebPanel detailPlanel = GetDeatailPanel(browserId);
            if (null == detailView && null == detailPlanel)
                return;
            // Unlike the routed handlers, this one does not test node for null before indexing it.
            OpenDefaultBrowser(node);
        }

        /// <summary>
        /// Public so other C# code can open a link directly. Init registers only non-public
        /// methods, so this overload is not exposed to pages. The first element of node is taken as
        /// the URL, so node must hold at least one element.
        /// </summary>
        public static void OpenDefaultBrowser(JSONNode node)
        {
            string url = node[0].Value.ToString();
            TSingleton<WebBrowser>.Instance().Open(url);
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenUserCenter")]
        static void OpenUserCenter(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Only a DesignNavWebView opens the user center; other view types ignore the call.
            if (null != detailView as MinoLix.WebPage.DesignNavWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DesignNavWebView).OpenUserCenter(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenCustomUrlWebView")]
        static void OpenCustomUrlWebView(int browserId, JSONNode node)
        {
            // There is no view lookup, so any browser can open this window. Arguments are
            // positional: url, title, width, height and the operation-panel flag. Each argument
            // after the url is optional and read only when node has enough elements. For example,
            // ["u", "T", "800"] gives title "T", width 800, height 780 and a hidden panel.
            string url = node[0].Value.ToString();
            string desc = "";
            if (node.Count >= 2)
                desc = node[1].Value.ToString();
            // Defaults of 1200 by 780 apply when the page omits width or height.
            float width = 1200;
            float height = 780;
            if (node.Count >= 3)
                width = float.Parse(node[2].Value.ToString());
            if (node.Count >= 4)
                height = float.Parse(node[3].Value.ToString());
            UnityEngine.Vector2 vSize = new UnityEngine.Vector2(width, height);
            bool bShowOpePanel = false;
            if (node.Count >= 5)
                bShowOpePanel = (node[4].Value.ToString() == "1") ? true : false;
            OpenCustomUrlWebView(url, desc, bShowOpePanel, vSize);
        }

        /// <summary>
        /// Configures the single CustomUrlWebView held by UIController and then shows it. The view
        /// is shared, so each call overwrites the URL, size and title left by the previous call.
        /// </summary>
        static void OpenCustomUrlWebView(string url, string title, bool bShowOpePanel, UnityEngine.Vector2 vSize)
        {
            // Every field is assigned before ShowCustomUrlWebView(true) runs, so the window opens
            // with the values from this call.
            CustomUrlWebView customWebView = TSingleton<UIController>.Instance().GetView<CustomUrlWebView>();
            customWebView.PageInfo.CurrentUrl = url;
            customWebView.PageInfo.PageSize = vSize;
            customWebView.SetTitle(title);
            customWebView.SetOperationPanelVisible(bShowOpePanel);
            customWebView.MarkDirty();
            TSingleton<UIHelper>.Instance().ShowCustomUrlWebView(true);
        }

        //资源详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickResItem")]
        static void ClickResItem(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // GoodsWebView serves two layouts. When the enclosing panel is a ResourceInfoWebView,
            // the click goes to the sub-view variant; otherwise it goes to the main handler.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                var webPanel = GetDeatailPanel(browserId);

                var goodsWebView = detailView as GoodsWebView;
                if (webPanel as MinoLix.WebPage.ResourceInfoWebView != null)
                {
                    goodsWebView.ClickSubViewResItem(node);
                }
                else
                {
                    goodsWebView.ClickResItem(node);
                }
            }
            // DropCeilPreviewWebView and WallFaceLeftPanelWebView are also checked, each on its
            // own; the wall face view names its method OnClickResItem.
            if (null != detailView as MinoLix.WebPage.DropCeilPreviewWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilPreviewWebView).ClickResItem(node);
            }
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).OnClickResItem(node);
            }
        }

        //商品详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickGoodsItem")]
        static void ClickGoodsItem(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Goods item clicks reach only GoodsWebView.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).ClickGoodsItem(node);
            }
        }

        //构件详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_DownloadObjGroupItem")]
        static void DownloadObjGroupItem(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Downloading (this name) and placing (MH_PlaceObjGroupItem) ObjGroup items are
            // handled only by GoodsWebView.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).DownloadObjGroupItem(node);
            }
        }

        //构件详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_PlaceObjGroupItem")]
        static void PlaceObjGroupItem(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).PlaceObjGroupItem(node);
            }
        }

        //构件浏览器界面传数据
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateObjGroupInfo")]
        static void UpdateObjGroupInfo(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Passes the page's ObjGroup data to GoodsWebView; other views ignore it.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).UpdateObjGroupInfo(node);
            }
        }

        //资源百科
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateResInfo")]
        static void UpdateResInfo(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Mirrors MH_ClickResItem: for a GoodsWebView, the ResourceInfoWebView panel check
            // chooses UpdateSubViewResInfo over UpdateResInfo.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                var webPanel = GetDeatailPanel(browserId);
                var goodsWebView = detailView as GoodsWebView;
                if (webPanel as MinoLix.WebPage.ResourceInfoWebView != null)
                {
                    goodsWebView.UpdateSubViewResInfo(node);
                }
                else
                {
                    goodsWebView.UpdateResInfo(node);
                }
            }
            // The preview and wall face views take the same update without any panel check.
            if (null != detailView as MinoLix.WebPage.DropCeilPreviewWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilPreviewWebView).UpdateResInfo(node);
            }
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).UpdateResInfo(node);
            }
        }

        //商品详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateGoodsInfo")]
        static void UpdateGoodsInfo(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Goods info updates reach only GoodsWebView.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).UpdateGoodsInfo(node);
            }
        }

        //资源详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowBigImg")]
        static void ShowBigImg(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Four view types can show the large image. Each check is independent and receives the
            // same node.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).ShowBigImg(node);
            }
            if (null != detailView as MinoLix.WebPage.DropCeilPreviewWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilPreviewWebView).ShowBigImg(node);
            }
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ShowBigImg(node);
            }
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).ShowBigImg(node);
            }
        }

        //资源详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_HideBigImg")]
        static void HideBigImg(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Hiding mirrors MH_ShowBigImg over the same four view types, so any view that can
            // show the image can also hide it.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).HideBigImg(node);
            }
            if (null != detailView as MinoLix.WebPage.DropCeilPreviewWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilPreviewWebView).HideBigImg(node);
            }
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).HideBigImg(node);
            }
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).HideBigImg(node);
            }
        }

        //打开查看详情界面
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowGoodsDetail")]
        static void ShowGoodsDetail(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Opening the goods detail page is handled only by GoodsWebView.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                (detailView as MinoLix.WebPage.GoodsWebView).ShowGoodsDetail(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OneKeyVR")]
        static void OneKeyVR(int browserId, JSONNode node)
        {
            // The view lookup only gates the call. The work is done by the OneKeyVROperation
            // singleton, and node is passed on without a null check.
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            TSingleton<OneKeyVROperation>.Instance().OneKeyVR(node);
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OneKeyVR_Roam")]
        static void OneKeyVRRoam(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Uses the same gate as MH_OneKeyVR but calls the roam variant on the singleton.
            TSingleton<OneKeyVROperation>.Instance().OneKeyVRRoam(node);
        }

        //查看普通图
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickShowNormalPic")]
        static void ShowNormalPic(int browserId, JSONNode node)
        {
            // Both picture buttons reuse the MH_OpenCustomUrlWebView argument layout (url, title,
            // width, height, panel flag) and open the same shared window.
            OpenCustomUrlWebView(browserId, node);
        }

        //查看全景图
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickShowPanoramaPic")]
        static void ShowPanoramaPic(int browserId, JSONNode node)
        {
            // The panorama picture differs from the normal one only in the url the page sends.
            OpenCustomUrlWebView(browserId, node);
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawLine")]
        static void ClickDrawLine(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // Line drawing is offered only by DropCeilWebView.
            if (null != detailView as MinoLix.WebPage.DropCeilWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilWebView).ClickDrawLine(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawHoleLine")]
        static void ClickDrawHoleLine(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Hole drawing (line here; rectangle and ellipse in the next two handlers) is offered
            // only by FloorTileWebView.
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickDrawHoleLine(node);
            }
        }

        /// <summary>
        /// 洞口-矩形
        /// </summary>
        /// <param name="browserId"></param>
        /// <param name="node"></param>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawHoleRect")]
        static void ClickDrawHoleRect(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickDrawHoleRect(node);
            }
        }

        /// <summary>
        /// 洞口-椭圆
        /// </summary>
        /// <param name="browserId"></param>
        /// <param name="node"></param>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawHoleCircle")]
        static void ClickDrawHoleCircle(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickDrawHoleCircle(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawLineLamp")]
        static void ClickDrawLineLamp(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // The lamp variants of the drawing tools (line, rectangle and circle lamp) go to
            // DropCeilWebView only.
            if (null != detailView as MinoLix.WebPage.DropCeilWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilWebView).ClickDrawLineLamp(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawRect")]
        static void ClickDrawRect(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Rectangle drawing is shared: DropCeilWebView and FloorTileWebView both handle this
            // name, each in its own check.
            if (null != detailView as MinoLix.WebPage.DropCeilWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilWebView).ClickDrawRect(node);
            }
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickDrawRect(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawRectLamp")]
        static void ClickDrawRectLamp(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            if (null != detailView as MinoLix.WebPage.DropCeilWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilWebView).ClickDrawRectLamp(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawCircle")]
        static void ClickDrawCircle(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Circle drawing goes only to DropCeilWebView; FloorTileWebView uses
            // MH_ClickDrawHoleCircle instead.
            if (null != detailView as MinoLix.WebPage.DropCeilWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilWebView).ClickDrawCircle(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawCircleLamp")]
        static void ClickDrawCircleLamp(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.DropCeilWebView && null != node)
            {
                (detailView as MinoLix.WebPage.DropCeilWebView).ClickDrawCircleLamp(node);
            }
        }

        /// <summary>
        /// Scripts call MH_ClickFastMat, which maps to the C# method ClickMatItem. The registered
        /// string, not the method name, is what pages use.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickFastMat")]
        static void ClickMatItem(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.FastMatWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FastMatWebView).ClickMatItem(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateFastMat")]
        static void UpdateFastMat(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Both fast material names are routed only to FastMatWebView.
            if (null != detailView as MinoLix.WebPage.FastMatWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FastMatWebView).UpdateFastMat(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickCustomDesign")]
        static void ClickCustomDesign(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // FloorTileWebView alone handles this name and the three after it: floor resource
            // info, floor items and waveline material.
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickCustomDesign(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateFloorResInfo")]
        static void UpdateFloorResInfo(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).UpdateFloorResInfo(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickFloorItems")]
        static void ClickFloorItems(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickFloorItems(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickWavelineMatItem")]
        static void ClickWavelineMatItem(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.FloorTileWebView && null != node)
            {
                (detailView as MinoLix.WebPage.FloorTileWebView).ClickWavelineMatItem(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ChangeHouseModel")]
        static void ReplaceHouseModel(int browserId, JSONNode node)
        {
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Registered as MH_ChangeHouseModel but forwarded to
            // HouseModelWebView.ReplaceHouseModel.
            if (null != detailView as MinoLix.WebPage.HouseModelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.HouseModelWebView).ReplaceHouseModel(node);
            }
        }


        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowSaveCombo")]
        static void ShowSaveCombo(int browserId, JSONNode node)
        {
            // The view is only a gate. Its first element becomes CombosGuid for the later
            // MH_UploadCombosData call, and node is indexed without a null check.
            var detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            CombosGuid = node[0].Value.ToString();
            // The combos manage window is hidden before the combos window is shown.
            TSingleton<UIHelper>.Instance().ShowModelCombosManageWebView(false);
            // An empty file guid on the House singleton marks a scene with no file yet. In that
            // case the 3D state is saved first and the combos window opens from the save callback;
            // otherwise the window opens at once.
            if (string.IsNullOrEmpty(TSingleton<House>.Instance().HouseInfos.m_strFileGuid))
            {
                TSingleton<UIController>.Instance().GetView<Edit3DView>().SaveIn3DState(() =>
                {
                    TSingleton<UIHelper>.Instance().ShowModelCombosWebView(true);
                });
            }
            else
            {
                TSingleton<UIHelper>.Instance().ShowModelCombosWebView(true);
            }
           
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_CombosCancelBtn")]
        static void ClickCombosCancelBtn(int browserId, JSONNode node)
        {
            // A direct cast is used here instead of as. A found view of another type throws
            // InvalidCastException, while a null result passes the cast and reaches the return.
            GeneralWebView detailView = (GeneralWebView)GetDetailView(browserId);
            if (null == detailView)
                return;

            TSingleton<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_HideSaveCombo")]
        static void ClickCombosSaveBtn(int browserId, JSONNode node)
        {
            // Behaves like MH_CombosCancelBtn: both names only hide the general web view, passing
            // empty strings for its other two arguments.
            GeneralWebView detailView = (GeneralWebView)GetDetailView(browserId);
            if (null == detailView)
                return;

            TSingleton<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_GotoRender")]
        static void ClickGoRenderBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // The general web view is hidden before Edit3DView starts GotoHrayRender.
            TSingleton<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
            TSingleton<UIController>.Instance().GetView<Edit3DView>().GotoHrayRender();
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UploadCombosData")]
        static void UploadCombosData(int browserId, JSONNode node)
        {
            // No view lookup is done. The combo is built from the guid stored by MH_ShowSaveCombo,
            // so CombosGuid is null if that handler has not run yet.
            ModelCombos combos = new ModelCombos() { CombosGuid = GlobalJSFunctions.CombosGuid };
            string jsonStrRet = combos.GetModelCombosJson().ToJson();
            // The JSON text goes back to the same browser that made the call, through its page
            // function editorClient_setComboExt.
            Browser.GetBrowser(browserId).CallFunction("editorClient_setComboExt", jsonStrRet);
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_DownloadNormalRenderPic")]
        static void DownloadNormalRenderPic(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Exactly two arguments are required, the guid then the image url; any other count
            // does nothing. node itself is not null-checked.
            if (node.Count == 2)
            {
                string guid = node[0].Value.ToString();
                string url = node[1].Value.ToString();
                MinoLix.GlobalJSFunctions.DownloadImg(guid, url);
            }
        }
        /// <summary>
        /// Saves a rendered picture to a path the user chooses. A ScreenShotInfo row keyed by guid
        /// records a local copy. If that row exists and its file is still on disk, the file is
        /// copied at once; otherwise the image is downloaded to a new local file and the save
        /// dialog opens when the download event fires.
        /// </summary>
        static void DownloadImg(string guid, string imgUrl)
        {
            // info supplies the table name for the lookup and is reused as the new row when no
            // cached file is found.
            ScreenShotInfo info = new ScreenShotInfo();
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Guid", guid);
            ScreenShotInfo existInKDatabase = TSingleton<DatabaseHelper>.Instance().SelectDataOne<ScreenShotInfo>(info.GetTableName(), dict);
            // A row whose file has been deleted falls through to a fresh download, as if no row
            // existed.
            if (existInKDatabase != null && File.Exists(existInKDatabase.File))
            {
                string savePath = null;
                // A return value of 0, or an empty path, is treated as a cancelled dialog and
                // nothing is copied.
                int num = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "", "jpg", "图片文件(*.jpg *.png)| *.jpg; *.png||", ref savePath);
                if (0 == num)
                    return;
                if (String.IsNullOrEmpty(savePath))
                    return;
                FileHelper.CopyFile(existInKDatabase.File, savePath, true);
                return;
            }
            // A new Guid makes the local file name unique, so repeated downloads never write to
            // the same file.
            string filename = TSingleton<UserHelper>.Instance().GetScreenShotPath(Guid.NewGuid() + ".jpg");
            RenderPicDownLoadEvent evt = new RenderPicDownLoadEvent(filename);
            // The listener is registered before the download starts, so the event the download
            // raises is handled by ShowFileDialog.
            TSingleton<EventDispatcher>.Instance().RegistEventListener(evt, ShowFileDialog);
            ImageDownload.ImgDownload(imgUrl, filename, 0, evt);
            // The row maps the guid to the new local path. A later request for the same guid takes
            // the cached branch only if that file exists by then.
            info.Guid = guid;
            info.File = filename;
            TSingleton<DatabaseHelper>.Instance().ScreenShotDataOne(info);
        }
        /// <summary>
        /// Download event handler that copies from the ImgPath carried by the event. The cast
        /// relies on it being registered only for RenderPicDownLoadEvent, as DownloadImg does.
        /// </summary>
        static void ShowFileDialog(EventBase eb)
        {
            string savePath = null;
            // Same cancellation rules as the cached branch: a return of 0 or an empty path stops
            // before the copy.
            int num = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "", "jpg", "图片文件(*.jpg*.png)|*.jpg;*.png||", ref savePath);
            if (0 == num)
                return;
            if (String.IsNullOrEmpty(savePath))
                return;
            FileHelper.CopyFile((eb as RenderPicDownLoadEvent).ImgPath, savePath, true);
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_InitNormalRenderPicUrlList")]
        static void InitNormalRenderPicUrlList(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // node[0] is JSON text holding an array of pairs. The shared list is cleared only when
            // an argument is present, so a call with no arguments keeps the previous list. For
            // example, [["g1","u1"],["g2"]] leaves one entry, (g1, u1), because the second item
            // does not have exactly two elements.
            if (node.Count > 0)
            {
                m_lstGuidToUrl.Clear();
                var verificationJson = JsonMapper.ToObject(node[0].Value.ToString());
                for (int i = 0; i < verificationJson.Count; i++)
                {
                    JsonData data = verificationJson[i];
                    if (data.Count == 2)
                    {
                        // Both elements are expected to be strings; LitJson's ToString returns a
                        // string value's text.
                        string guid = data[0].ToString();
                        string url = data[1].ToString();
                        KeyValuePair<string, string> kv = new KeyValuePair<string, string>(guid, url);
                        m_lstGuidToUrl.Add(kv);
                    }
                }
            }
        }
        /// <summary>
        /// Ordered guid-to-url pairs for the full-screen viewer, filled by
        /// MH_InitNormalRenderPicUrlList and read by MH_ShowFullSceenNormalRenderPic. The list is
        /// static and shared by every browser, and duplicate guids are kept as separate entries.
        /// </summary>
        private static List<KeyValuePair<string, string>> m_lstGuidToUrl = new List<KeyValuePair<string, string>>();
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowFullSceenNormalRenderPic")]
        static void ShowFullSceenNormalRenderPic(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            // Unlike most handlers, this one also returns on a null node before indexing it.
            if (null == detailView || null == node)
                return;
            if (node.Count > 0)
            {
                string initGuid = node[0].Value.ToString();
                // The viewer opens only if a list was sent earlier; initGuid picks the starting
                // picture within that list.
                if (m_lstGuidToUrl.Count > 0)
                {
                    FullScreenImgCheckView checkView = TSingleton<UIController>.Instance().GetView<FullScreenImgCheckView>();
                    // Both init calls run before ShowFullScreenImgCheckView(true), so the view is
                    // set up by the time it appears.
                    checkView.InitGuidToUrlList(m_lstGuidToUrl);
                    checkView.InitStartPicGuid(initGuid);
                    TSingleton<UIHelper>.Instance().ShowFullScreenImgCheckView(true);
                }
            }

        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickClose")]
        static void ClickClose(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // RenderPriceWebView handles the close itself. For a GoodsWebView, the close goes to
            // the enclosing ResourceInfoWebView panel instead, and nothing happens if no such
            // panel is found.
            if (null != detailView as MinoLix.WebPage.RenderPriceWebView && null != node)
            {
                (detailView as MinoLix.WebPage.RenderPriceWebView).OnClickClose(node);
            }

            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                var webPanel = GetDeatailPanel(browserId);
                if (webPanel as MinoLix.WebPage.ResourceInfoWebView != null)
                {
                    (webPanel as MinoLix.WebPage.ResourceInfoWebView).OnClickClose(node);
                }
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickRender")]
        static void ClickRender(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // This name and MH_ClickRecharge reach only RenderPriceWebView.
            if (null != detailView as MinoLix.WebPage.RenderPriceWebView && null != node)
            {
                (detailView as MinoLix.WebPage.RenderPriceWebView).OnClickRender(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickRecharge")]
        static void ClickRecharge(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.RenderPriceWebView && null != node)
            {
                (detailView as MinoLix.WebPage.RenderPriceWebView).OnClickRecharge(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetLightSetting")]
        static void SetLightSetting(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Light settings (here) and sun settings (MH_SetSunSetting) go to
            // VrayLightSettingWebView.
            if (null != detailView as MinoLix.WebPage.VrayLightSettingWebView && null != node)
            {
                (detailView as MinoLix.WebPage.VrayLightSettingWebView).SetLightSetting(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetSunSetting")]
        static void SetSunSetting(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.VrayLightSettingWebView && null != node)
            {
                (detailView as MinoLix.WebPage.VrayLightSettingWebView).SetSunSetting(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetRendingSetting")]
        static void SetRendingSetting(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Rendering settings, plus the OK and default buttons below, all target
            // VrayRendingSettingWebView. OK maps to CloseUIFromWeb and default maps to
            // ResetFromWeb.
            if (null != detailView as MinoLix.WebPage.VrayRendingSettingWebView && null != node)
            {
                (detailView as MinoLix.WebPage.VrayRendingSettingWebView).SetRendingSetting(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickOK")]
        static void OnClickOK(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.VrayRendingSettingWebView && null != node)
            {
                (detailView as MinoLix.WebPage.VrayRendingSettingWebView).CloseUIFromWeb(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickDefault")]
        static void OnClickDefault(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.VrayRendingSettingWebView && null != node)
            {
                (detailView as MinoLix.WebPage.VrayRendingSettingWebView).ResetFromWeb(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawLineBtn")]
        static void ClickDrawLineBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // The three drawing buttons of the wall face panel (line, rectangle and waist line) go
            // to WallFaceLeftPanelWebView's OnClick methods.
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).OnClickDrawLineBtn(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawRectBtn")]
        static void ClickDrawRectBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).OnClickDrawRectBtn(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawWaistLineBtn")]
        static void ClickDrawWaistLineBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.WallFaceLeftPanelWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WallFaceLeftPanelWebView).OnClickDrawWaistLineBtn(node);
            }
        }

        //资源详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickWindoorItem")]
        static void ClickWindoorItem(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Door and window items use the same ClickResItem and UpdateResInfo method names as
            // the goods view, but on WindoorWebView.
            if (null != detailView as MinoLix.WebPage.WindoorWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WindoorWebView).ClickResItem(node);
            }
        }
        //资源详情
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateWindoorInfo")]
        static void UpdateWindoorInfo(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.WindoorWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WindoorWebView).UpdateResInfo(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetToken")]
        static void SetToken(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // The token is accepted only from a WxLoginWebView; the same call from any other view
            // is ignored.
            if (null != detailView as MinoLix.WebPage.WxLoginWebView && null != node)
            {
                (detailView as MinoLix.WebPage.WxLoginWebView).SetToken(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ReturnToLogin")]
        static void ReturnToLogin(int browserId, JSONNode node)
        {
            // No view lookup, so any browser may call this. The first argument, if present,
            // becomes the user name set on LoginView; with no arguments, null is passed. Count is
            // read without a check, so node must not be null.
            string userName = null;
            if (node.Count > 0)
            {
                userName = node[0].Value.ToString();
            }
            TSingleton<UIController>.Instance().GetView<LoginView>().SetUserName(userName);
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickOpenBtn")]
        static void ClickOpenBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // The four AutoSaveWebView button names (open, delete, delete all, ignore) and
            // MH_sendDataToMH all route only to methods of that view.
            if (null != detailView as MinoLix.WebPage.AutoSaveWebView && null != node)
            {
                (detailView as MinoLix.WebPage.AutoSaveWebView).ClickOpenBtn(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDeleteBtn")]
        static void ClickDeleteBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.AutoSaveWebView && null != node)
            {
                (detailView as MinoLix.WebPage.AutoSaveWebView).ClickDeleteBtn(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDeleteAllBtn")]
        static void ClickDeleteAllBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.AutoSaveWebView && null != node)
            {
                (detailView as MinoLix.WebPage.AutoSaveWebView).ClickDeleteAllBtn(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickIgnoreBtn")]
        static void ClickIgnoreBtn(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.AutoSaveWebView && null != node)
            {
                (detailView as MinoLix.WebPage.AutoSaveWebView).ClickIgnoreBtn(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_sendDataToMH")]
        static void SendData(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as MinoLix.WebPage.AutoSaveWebView && null != node)
            {
                (detailView as MinoLix.WebPage.AutoSaveWebView).SendData(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_Commit")]
        static void Commit(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // The returns ensure at most one upload view receives the commit.
            // ObjectGroupUploadWebView is checked before EmLightObjGroupUploadWebView.
            if (detailView as MinoLix.WebPage.ObjectGroupUploadWebView != null && null != node)
            {
                (detailView as MinoLix.WebPage.ObjectGroupUploadWebView).CommitObjGroup(node);
                return;
            }
            if (null != detailView as MinoLix.WebPage.EmLightObjGroupUploadWebView && null != node)
            {
                (detailView as MinoLix.WebPage.EmLightObjGroupUploadWebView).Commit(node);
                return;
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_Cancel")]
        static void Cancel(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Cancel uses the same order and early returns as MH_Commit, calling CancelUpload on
            // whichever upload view matches first.
            if (detailView as MinoLix.WebPage.ObjectGroupUploadWebView != null && null != node)
            {
                (detailView as MinoLix.WebPage.ObjectGroupUploadWebView).CancelUpload(node);
                return;
            }
            if (null != detailView as MinoLix.WebPage.EmLightObjGroupUploadWebView && null != node)
            {
                (detailView as MinoLix.WebPage.EmLightObjGroupUploadWebView).CancelUpload(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_Reload")]
        static void Reload(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // Reload is called through the base WebView, so every view type handles it, and node
            // is forwarded even when null.
            detailView.Reload(node);
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickRedirectGoodsView")]
        static void OnClickRedirectGoodsWebView(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // The call reaches the panel only when the view is a GoodsWebView and the enclosing
            // panel is a ResourceInfoWebView; in every other case nothing happens.
            if (null != detailView as MinoLix.WebPage.GoodsWebView && null != node)
            {
                var webPanel = GetDeatailPanel(browserId);
                if (webPanel as MinoLix.WebPage.ResourceInfoWebView != null)
                {
                    (webPanel as MinoLix.WebPage.ResourceInfoWebView).OnClickRedirectGoodsWebView(node);
                    return;
                }

            }
        }
        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickExport")]
        static void OnClickExport(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            // MH_OnClickExport, MH_GetExportTaskState and MH_GotoHrayRender go only to
            // Export3DmaxWebView. This differs from MH_GotoRender, which goes through Edit3DView.
            if (null != detailView as Export3DmaxWebView && null != node)
            {
                (detailView as Export3DmaxWebView).OnClickExport(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_GetExportTaskState")]
        static void GetExportTaskState(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as Export3DmaxWebView && null != node)
            {
                (detailView as Export3DmaxWebView).GetExportTaskState(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_GotoHrayRender")]
        static void GotoHrayRender(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;
            if (null != detailView as Export3DmaxWebView && null != node)
            {
                (detailView as Export3DmaxWebView).GotoHrayRender(node);
            }
        }

        /// <summary>
        /// 这儿可以定义相关JS函数，能被注册到浏览器中
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_LightGroupItem")]
        static void ClickLightGroupItem(int browserId, JSONNode node)
        {
            MinoLix.WebPage.WebView detailView = GetDetailView(browserId);
            if (null == detailView)
                return;

            // Light group item clicks reach only EmLightGroupListWebView.
            if (null != detailView as MinoLix.WebPage.EmLightGroupListWebView && null != node)
            {
                (detailView as MinoLix.WebPage.EmLightGroupListWebView).ClickLightGroupItem(node);
            }
        }
    }
}
