/*
 * One test with the export view built by hand: once its browser has loaded a page, a registered
 * page function is called by name through Browser.HostCall, and the view's mask panel is checked
 * after each call.
 */
using MinoLix;
using MinoLix.Edit3D;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Security.Tests
{
    public class BrowserTests
    {
        // GlobalJSFunctions registers the page functions; MH_GetExportTaskState reaches the export
        // view above the calling page and shows its mask as the page's bool argument says.
        [Fact]
        public void APageFunctionRunsWithTheArgumentsThePageSends()
        {
            EngineHost.Reset();
            GlobalJSFunctions.Init();
            GameObject viewObj = EngineHost.CreatePlaceholder("Export3DmaxView");
            var view = viewObj.AddComponent<Export3DmaxWebView>();
            var page = viewObj.transform.Find("m_BrowserImgPanel/BrowserImg").gameObject.AddComponent<Browser>();
            EngineHost.RunFrames(1);
            view.LoadUrl("http://127.0.0.1/export");
            EngineHost.RunFrames(1);
            Assert.True(page.IsLoaded);
            GameObject mask = viewObj.transform.Find("m_MaskPanel").gameObject;

            // The arguments go as a JSON array, as the page sends them. HostCall gives true for a
            // registered function, and the mask follows the single bool.
            Assert.True(Browser.HostCall("MH_GetExportTaskState", "[false]"));
            Assert.False(mask.activeSelf);
            Assert.True(Browser.HostCall("MH_GetExportTaskState", "[true]"));
            Assert.True(mask.activeSelf);
            // A name that nothing registered gives false.
            Assert.False(Browser.HostCall("MH_NoSuchFunction", "[]"));
        }
    }
}
