/*
 * Shows the V-Ray render settings page in an embedded browser and keeps it in step with the shared
 * VrayRenderSetting singleton. Each time the view is shown, the page is reloaded with a camera
 * flag in its URL. When the page finishes loading, all current settings are serialized to JSON and
 * pushed into it. The page then calls the public JSONNode methods to change one setting at a time,
 * to restore settings through HighVrayRenderSetting, or to close the view. Closing from the page
 * and from the close button both go through UIHelper rather than hiding the view directly.
 */
using MinoLix.HUD;
using MinoLix.Tool;
using LitJson;
using System;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Exporter;
using MinoLix.Core;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    public class VrayRendingSettingWebView : WebView
    {
        /// <summary>
        /// The close button wired up in PostInit; it must be assigned in the inspector for the
        /// click handler to be attached.
        /// </summary>
        [SerializeField]
        private GameObject m_CloseBtn;

        public override string WebName { get { return "vray_render_url"; } }

        protected override void PostInit()
        {
            base.PostInit();
            // Assigning with = replaces any earlier onClick handler on this button rather than
            // adding another, so the button has exactly this one click action.
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
        }

        void ClickCloseBtn(GameObject obj)
        {
            // Hides the view through UIHelper with false, the same route the page's close request
            // takes, so both ways of closing behave alike.
            TSingleton<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Reloading on every show rebuilds the URL from the current camera type, so a camera
            // change made while the view was hidden reaches the page. The settings themselves are
            // sent later, in OnBrowserLoad, once the new page has loaded.
            ReloadUrl();
        }

        /// <summary>
        /// 重新加载网页
        /// </summary>
        public void ReloadUrl()
        {
            // A top view maps to 1 and every other camera type maps to 0; this number becomes the
            // pano query parameter.
            int camType = (TSingleton<VrayRenderSetting>.Instance().CameraType == ECameraType.TopView) ? 1 : 0;
            // Built from the fixed Url rather than CurrentUrl, so the parameters never pile up
            // across reloads. The parts are joined with '&', so the base URL is expected to carry
            // a query string already; for example, a base of "page?id=5" with a top view becomes
            // "page?id=5&t=render2&pano=1".
            string CurrentUrl = m_pageInfo.Url + "&t=render2&pano=" + camType;
            LoadUrl(CurrentUrl);
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            // Base load handling runs first, then the values are pushed, so the page's init
            // function is called on the newly loaded document.
            base.OnBrowserLoad(obj);
            InitRendingSetting();
        }

        //调用js方法
        public void CloseUIFromWeb(JSONNode args)
        {
            // The args are ignored; the page's close request takes the same route as the close
            // button.
            TSingleton<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
        }

        //调用js方法
        public void ResetFromWeb(JSONNode args)
        {
            // Restores the shared settings, then resends all of them, because the page holds its
            // own copy of the values and would otherwise keep showing the old ones.
            TSingleton<VrayRenderSetting>.Instance().HighVrayRenderSetting();
            InitRendingSetting();
        }

        //调用js方法
        public void SetRendingSetting(JSONNode args)
        {
            Debug.Log("SetRendingSetting : args.Count = " + args.Count);
            // args[0] is the setting name and args[1] its new value; with fewer than two elements,
            // only a parse error message is shown and nothing changes. Any extra elements are
            // ignored.
            if (args.Count >= 2)
            {
                var vrayRenderSetting = TSingleton<VrayRenderSetting>.Instance();
                // Names are matched exactly, including case. An unknown name falls through the
                // switch with no effect and no message.
                switch (args[0].Value.ToString())
                {
                    case "ColorMappingBrightMult":
                        float fBrightMult;
                        // Numeric values are read from the value's string form with TryParse, so a
                        // value that fails to parse, such as "abc", leaves the setting unchanged
                        // without any message. The overload used parses with the current culture,
                        // so how a text such as "1.5" is read depends on that culture's decimal
                        // separator.
                        if (float.TryParse(args[1].Value.ToString(), out fBrightMult))
                        {
                            vrayRenderSetting.ColorMappingBrightMult = fBrightMult;
                        }
                        break;
                    case "ColorMappingDarkMult":
                        float fDarkMult;
                        if (float.TryParse(args[1].Value.ToString(), out fDarkMult))
                        {
                            vrayRenderSetting.ColorMappingDarkMult = fDarkMult;
                        }
                        break;
                    case "ColorMappingGamma":
                        float fGamma;
                        if (float.TryParse(args[1].Value.ToString(), out fGamma))
                        {
                            vrayRenderSetting.ColorMappingGamma = fGamma;
                        }
                        break;
                    case "ColorMappingType":
                        int nType;
                        // Integer settings use int.TryParse, so a fractional text such as "2.5" is
                        // rejected and the old value is kept.
                        if (int.TryParse(args[1].Value.ToString(), out nType))
                        {
                            vrayRenderSetting.ColorMappingType = nType;
                        }
                        break;
                    case "DmcEarlyTerminationAmount":
                        float fAmount;
                        if (float.TryParse(args[1].Value.ToString(), out fAmount))
                        {
                            vrayRenderSetting.DmcEarlyTerminationAmount = fAmount;
                        }
                        break;
                    case "DmcEarlyTerminationThreshold":
                        float fThreshold;
                        if (float.TryParse(args[1].Value.ToString(), out fThreshold))
                        {
                            vrayRenderSetting.DmcEarlyTerminationThreshold = fThreshold;
                        }
                        break;
                    case "DmcSubdivsMult":
                        float fMult;
                        if (float.TryParse(args[1].Value.ToString(), out fMult))
                        {
                            vrayRenderSetting.DmcSubdivsMult = fMult;
                        }
                        break;
                    case "DmcTimeDependent":
                        // Boolean settings are not parsed; the value is cast directly, so the page
                        // must send a real JSON boolean for these keys.
                        var bTimeDependent = (bool)args[1].Value;
                        vrayRenderSetting.DmcTimeDependent = bTimeDependent;
                        break;
                    case "DmcMinSamples":
                        int nSamples;
                        if (int.TryParse(args[1].Value.ToString(), out nSamples))
                        {
                            vrayRenderSetting.DmcMinSamples = nSamples;
                        }
                        break;
                    case "FilterKernel":
                        int nKernel;
                        if (int.TryParse(args[1].Value.ToString(), out nKernel))
                        {
                            vrayRenderSetting.FilterKernel = nKernel;
                        }
                        break;
                    case "FilterOn":
                        var bFilterOn = (bool)args[1].Value;
                        vrayRenderSetting.FilterOn = bFilterOn;
                        break;
                    case "FilterSize":
                        float fSize;
                        if (float.TryParse(args[1].Value.ToString(), out fSize))
                        {
                            vrayRenderSetting.FilterSize = fSize;
                        }
                        break;
                    case "FilterParamA":
                        float fParamA;
                        if (float.TryParse(args[1].Value.ToString(), out fParamA))
                        {
                            vrayRenderSetting.FilterParamA = fParamA;
                        }
                        break;
                    case "FilterParamB":
                        float fParamB;
                        if (float.TryParse(args[1].Value.ToString(), out fParamB))
                        {
                            vrayRenderSetting.FilterParamB = fParamB;
                        }
                        break;
                    case "FilterParamC":
                        float fParamC;
                        if (float.TryParse(args[1].Value.ToString(), out fParamC))
                        {
                            vrayRenderSetting.FilterParamC = fParamC;
                        }
                        break;
                    case "GIAoAmount":
                        float fAmount2;
                        if (float.TryParse(args[1].Value.ToString(), out fAmount2))
                        {
                            vrayRenderSetting.GIAoAmount = fAmount2;
                        }
                        break;
                    case "GIAoOn":
                        var bOn = (bool)args[1].Value;
                        vrayRenderSetting.GIAoOn = bOn;
                        break;
                    case "GIAoRadius":
                        float fRadius;
                        if (float.TryParse(args[1].Value.ToString(), out fRadius))
                        {
                            vrayRenderSetting.GIAoRadius = fRadius;
                        }
                        break;
                    case "GIAoSubdivs":
                        // GIAoSubdivs is read as a float, while the other subdivision settings in
                        // this switch are read as integers.
                        float fSubdivs;
                        if (float.TryParse(args[1].Value.ToString(), out fSubdivs))
                        {
                            vrayRenderSetting.GIAoSubdivs = fSubdivs;
                        }
                        break;
                    case "IrradmapInterpSamples":
                        int nSamples1;
                        if (int.TryParse(args[1].Value.ToString(), out nSamples1))
                        {
                            vrayRenderSetting.IrradmapInterpSamples = nSamples1;
                        }
                        break;
                    case "IrradmapPreset":
                        int nPreset;
                        if (int.TryParse(args[1].Value.ToString(), out nPreset))
                        {
                            vrayRenderSetting.IrradmapPreset = nPreset;
                        }
                        break;
                    case "IrradmapSubdivs":
                        int nSubdivs1;
                        if (int.TryParse(args[1].Value.ToString(), out nSubdivs1))
                        {
                            vrayRenderSetting.IrradmapSubdivs = nSubdivs1;
                        }
                        break;
                    case "IrradmapMinRate":
                        int nMinRate;
                        if (int.TryParse(args[1].Value.ToString(), out nMinRate))
                        {
                            vrayRenderSetting.IrradmapMinRate = nMinRate;
                        }
                        break;
                    case "IrradmapMaxRate":
                        int nMaxRate;
                        if (int.TryParse(args[1].Value.ToString(), out nMaxRate))
                        {
                            vrayRenderSetting.IrradmapMaxRate = nMaxRate;
                        }
                        break;
                    case "ImageSamplerShadingRate":
                        int nRate;
                        if (int.TryParse(args[1].Value.ToString(), out nRate))
                        {
                            vrayRenderSetting.ImageSamplerShadingRate = nRate;
                        }
                        break;
                    case "ImageSamplerType":
                        int nSamplerType;
                        if (int.TryParse(args[1].Value.ToString(), out nSamplerType))
                        {
                            vrayRenderSetting.ImageSamplerType = nSamplerType;
                        }
                        break;
                    case "LightcacheSampleSize":
                        float fSampleSize;
                        if (float.TryParse(args[1].Value.ToString(), out fSampleSize))
                        {
                            vrayRenderSetting.LightcacheSampleSize = fSampleSize;
                        }
                        break;
                    case "LightcacheSubdivs":
                        int nSubdivs2;
                        if (int.TryParse(args[1].Value.ToString(), out nSubdivs2))
                        {
                            vrayRenderSetting.LightcacheSubdivs = nSubdivs2;
                        }
                        break;
                    case "PixelsWidth":
                        int nPixelWidth;
                        if (int.TryParse(args[1].Value.ToString(), out nPixelWidth))
                        {
                            vrayRenderSetting.PixelsWidth = nPixelWidth;
                        }
                        break;
                    case "PixelsHeight":
                        int nPixelHeight;
                        if (int.TryParse(args[1].Value.ToString(), out nPixelHeight))
                        {
                            vrayRenderSetting.PixelsHeight = nPixelHeight;
                        }
                        break;
                }
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
            }
        }

        /// <summary>
        /// Sends every setting that SetRendingSetting can change, under the same key names, as one
        /// JSON object to the page's VrayRend_initRendingSetting function. It runs after each page
        /// load and after a reset.
        /// </summary>
        void InitRendingSetting()
        {
            var vrayRenderSetting = TSingleton<VrayRenderSetting>.Instance();
            JsonData args = new JsonData();
            args["ColorMappingBrightMult"] = vrayRenderSetting.ColorMappingBrightMult;
            args["ColorMappingDarkMult"] = vrayRenderSetting.ColorMappingDarkMult;
            args["ColorMappingGamma"] = vrayRenderSetting.ColorMappingGamma;
            args["ColorMappingType"] = vrayRenderSetting.ColorMappingType;
            // Some floats are sent as strings with four decimals while others go as plain JSON
            // numbers, so the page receives both forms. The f4 values are rounded: 0.005 becomes
            // "0.0050" and 0.00004 becomes "0.0000".
            args["DmcEarlyTerminationAmount"] = vrayRenderSetting.DmcEarlyTerminationAmount.ToString("f4");
            args["DmcEarlyTerminationThreshold"] = vrayRenderSetting.DmcEarlyTerminationThreshold.ToString("f4");
            args["DmcSubdivsMult"] = vrayRenderSetting.DmcSubdivsMult;
            args["DmcTimeDependent"] = vrayRenderSetting.DmcTimeDependent;
            args["DmcMinSamples"] = vrayRenderSetting.DmcMinSamples;
            args["FilterKernel"] = vrayRenderSetting.FilterKernel;
            args["FilterOn"] = vrayRenderSetting.FilterOn;
            args["FilterSize"] = vrayRenderSetting.FilterSize;
            args["FilterParamA"] = vrayRenderSetting.FilterParamA.ToString("f4");
            args["FilterParamB"] = vrayRenderSetting.FilterParamB.ToString("f4");
            args["FilterParamC"] = vrayRenderSetting.FilterParamC.ToString("f4");
            args["GIAoAmount"] = vrayRenderSetting.GIAoAmount.ToString("f4");
            args["GIAoOn"] = vrayRenderSetting.GIAoOn;
            args["GIAoRadius"] = vrayRenderSetting.GIAoRadius;
            args["GIAoSubdivs"] = vrayRenderSetting.GIAoSubdivs.ToString("f4");
            args["IrradmapInterpSamples"] = vrayRenderSetting.IrradmapInterpSamples;
            args["IrradmapPreset"] = vrayRenderSetting.IrradmapPreset;
            args["IrradmapSubdivs"] = vrayRenderSetting.IrradmapSubdivs;
            args["IrradmapMinRate"] = vrayRenderSetting.IrradmapMinRate;
            args["IrradmapMaxRate"] = vrayRenderSetting.IrradmapMaxRate;
            args["ImageSamplerShadingRate"] = vrayRenderSetting.ImageSamplerShadingRate;
            args["ImageSamplerType"] = vrayRenderSetting.ImageSamplerType;
            args["LightcacheSampleSize"] = vrayRenderSetting.LightcacheSampleSize.ToString("f4");
            args["LightcacheSubdivs"] = vrayRenderSetting.LightcacheSubdivs;
            args["PixelsWidth"] = vrayRenderSetting.PixelsWidth;
            args["PixelsHeight"] = vrayRenderSetting.PixelsHeight;
            // The object is serialized with LitJson and passed as a single string argument, so the
            // page receives JSON text rather than a structured value.
            string strJson = args.ToJson();
            this.CallFunction("VrayRend_initRendingSetting", new JSONNode[] { strJson });
        }

    }
}
