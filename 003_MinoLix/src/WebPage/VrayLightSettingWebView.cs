/*
 * Runs an embedded browser page that edits the lighting and shadow settings of either one scene
 * light or the sun, and writes the page's edits back into that object. A caller first picks a
 * target with SelectLight or SelectSun, which clears the other target, gives the page URL a type
 * suffix and marks the view dirty. Once the page loads, InitLightSetting turns the target's
 * current values and the furniture names into JSON and calls a page function with it. The page
 * then calls SetLightSetting or SetSunSetting with a name/value list, and each recognized name
 * updates one property before the house is marked dirty. Several values are converted in both
 * directions so page and object agree: lengths scaled by DefaultProperty.UNIT_RATIO, shadow
 * generator and cone shape indexes offset, and IES and furniture names stripped and restored.
 */
namespace MinoLix.WebPage
{
    using MinoLix.Core;
    using MinoLix.Game.HouseManager;
    using MinoLix.HUD;
    using MinoLix.Tool;
    using MinoLix.UIMgr;
    using System.Collections.Generic;
    using UnityEngine;
    using MinoLix.Game;
    /// <summary>
    /// Holds at most one target at a time: each Select method sets one field and nulls the other,
    /// and the handlers check which field is non-null before acting.
    /// </summary>
    public class VrayLightSettingWebView : WebView
    {
        /// <summary>
        /// 当前webview对应的光源
        /// </summary>
        EmLight m_SelectedLight;
        /// <summary>
        /// The sun being edited; it is non-null only after SelectSun, until SelectLight clears it.
        /// </summary>
        UnrealSun m_SelectedSun;
        /// <summary>
        /// Public, so it is assigned from outside this class; it has to be set before PostInit
        /// runs, because that is where the click handler is attached to it.
        /// </summary>
        public GameObject m_CloseBtn;

        /// <summary>
        /// Lights and the sun use the same name; only the URL suffix set by the Select methods
        /// differs.
        /// </summary>
        public override string WebName
        {
            get
            {
                return "vray_light_url";
            }
        }

        protected override void PostInit()
        {
            base.PostInit();
            // The assignment replaces any earlier onClick handler on the button rather than adding
            // to it.
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
        }

        /// <summary>
        /// Hides the view and puts the matching panel's button back to its off sprite; with no
        /// target selected, nothing happens, and the view is not hidden either.
        /// </summary>
        private void ClickCloseBtn(GameObject obj)
        {
            if (this.m_SelectedLight != null)
            {
                TSingleton<UIHelper>.Instance().ShowVrayLightSettingWebView(false);
                // The checks run in order and the first match wins: a light with an AreaLight
                // counts as an area light even if IsPointLight would also be true, and the spot
                // panel is reset only when neither earlier test matched.
                if (m_SelectedLight.AreaLight != null)
                {
                    TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.AreaLightPanelView>().ChangeBtnSprite(false);
                }
                else if (m_SelectedLight.IsPointLight())
                {
                    TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.PointLightPanelView>().ChangeBtnSprite(false);
                }
                else if (m_SelectedLight.SpotLight != null)
                {
                    TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.SpotLightPanelView>().ChangeBtnSprite(false);
                }
            }
            else if (this.m_SelectedSun != null)
            {
                // Reached only when no light is selected; the sun uses its own show call and its
                // own panel.
                TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(false);
                TSingleton<UIController>.Instance().GetView<MinoLix.LightsEdit.SunLightPanelView>().ChangeBtnSprite(false);
            }
        }

        /// <summary>
        /// Makes light the target and drops any sun, so later page calls reach SetLightSetting's
        /// object; light must be non-null because the URL is built from it.
        /// </summary>
        public void SelectLight(EmLight light)
        {
            m_SelectedLight = light;
            m_SelectedSun = null;
            // The suffix is built on m_pageInfo.Url and not on the current URL, so selecting
            // several lights in turn does not pile up suffixes; if GetLightTypeStr returns X, the
            // URL gains '&t=X2'.
            PageInfo.CurrentUrl = m_pageInfo.Url + "&t=" + m_SelectedLight.GetLightTypeStr() + "2";
            MarkDirty();
        }

        /// <summary>
        /// 选中太阳
        /// </summary>
        /// <param name="sun"></param>
        public void SelectSun(UnrealSun sun)
        {
            // Sun counterpart of SelectLight; sun must be non-null, since the URL is built from
            // it.
            m_SelectedSun = sun;
            m_SelectedLight = null;
            // The type part is the ToString of GetLightType's result, followed by the same '2'
            // that lights use.
            PageInfo.CurrentUrl = m_pageInfo.Url + "&t=" + m_SelectedSun.GetLightType().ToString() + "2";
            MarkDirty();
        }

        /// <summary>
        /// Pushes the target's values to the page each time the page reports a load.
        /// </summary>
        protected override void OnBrowserLoad(ZenFulcrum.EmbeddedBrowser.JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            InitLightSetting();
        }

        /// <summary>
        /// 设置太阳光
        /// </summary>
        /// <param name="args"></param>
        public void SetSunSetting(ZenFulcrum.EmbeddedBrowser.JSONNode args)
        {
            // Ignored when no sun is selected, for example when a light is the current target.
            if (m_SelectedSun == null)
            {
                return;
            }
            // args is a list: entry 0 holds the setting name and entry 1 the value, and Color uses
            // entries 1 to 3; with fewer than two entries the call does nothing and the house is
            // not marked dirty.
            if (args.Count >= 2)
            {
                // The name must match a case label exactly, including case; an unknown name passes
                // through the switch without changing anything.
                string settingName = args[0].Value.ToString();
                switch (settingName)
                {
                    case "On":
                        bool b = (bool)args[1].Value;
                        m_SelectedSun.IsLightOn = b;
                        break;

                    // Maps page index to stored value: 0 gives 3, 1 gives 5, 2 gives 6; any other
                    // index or non-integer text leaves the stored value as it was, and
                    // InitSunSettingData applies the reverse map.
                    case "ShadowGenerator":
                        int generatorIndex = 0;
                        if (int.TryParse(args[1].Value.ToString(), out generatorIndex))
                        {
                            switch (generatorIndex)
                            {
                                case 0:
                                    m_SelectedSun.ShadowGenerator = 3;
                                    break;
                                case 1:
                                    m_SelectedSun.ShadowGenerator = 5;
                                    break;
                                case 2:
                                    m_SelectedSun.ShadowGenerator = 6;
                                    break;
                            }
                        }
                        break;

                    #region 基本参数
                    // Numeric settings are parsed with float.TryParse, which uses the current
                    // culture; text that fails to parse is dropped and the old value stays.
                    case "Intensity":
                        float suInt = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out suInt))
                        {
                            m_SelectedSun.Intensity = suInt;
                        }
                        break;

                    case "FallOff":
                        float sufff = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out sufff))
                        {
                            m_SelectedSun.FallOff = sufff;
                        }
                        break;

                    case "Hotspot":
                        float suhst = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out suhst))
                        {
                            m_SelectedSun.Hotspot = suhst;
                        }
                        break;
                    case "ConeShape":
                        int conIndex = 0;
                        if (int.TryParse(args[1].Value.ToString(), out conIndex))
                        {
                            // The page counts cone shapes from 0 and the sun counts from 1, so
                            // page index 0 is stored as 1 and InitSunSettingData subtracts 1
                            // again.
                            m_SelectedSun.ConeShape = conIndex + 1;
                        }

                        break;

                    // Reads its components from entries 1, 2 and 3, so the page must send four
                    // entries; unlike the other cases it uses int.Parse, which throws on
                    // non-integer text instead of ignoring it.
                    case "Color":
                        int r = int.Parse(args[1].Value.ToString());
                        int g = int.Parse(args[2].Value.ToString());
                        int bColor = int.Parse(args[3].Value.ToString());
                        // Each component is cast to byte, which in an unchecked context keeps only
                        // the low 8 bits: 300 becomes 44 and -1 becomes 255; alpha is always 255.
                        Color32 col = new Color32((byte)r, (byte)g, (byte)bColor, 255);
                        m_SelectedSun.SunColor = col;
                        break;
                    #endregion

                    #region 渲染参数
                    // Stored as a byte flag, 1 for true and 0 for false, and InitSunSettingData
                    // sends that byte back rather than a bool.
                    case "IsCastShadows":
                        bool iscastshadow = (bool)args[1].Value;
                        m_SelectedSun.IsCastShadows = iscastshadow ? (byte)1 : (byte)0;
                        break;
                    #endregion

                    #region 玩家未选择的物体
                    // args[1] must hold a JSON array of short furniture names, in the form
                    // InitSunSettingData produces.
                    case "ExcludeList":
                        List<ZenFulcrum.EmbeddedBrowser.JSONNode> excluded = (List<ZenFulcrum.EmbeddedBrowser.JSONNode>)args[1].Value;
                        List<string> nameList = new List<string>();
                        for (int i = 0; i < excluded.Count; i++)
                        {
                            // Puts the 'MinoLix.Game.' prefix back on each short name and assigns
                            // a new list, so any name the page left out is no longer excluded.
                            nameList.Add("MinoLix.Game." + excluded[i].Value.ToString());
                        }
                        m_SelectedSun.ExecludeNameList = nameList;
                        break;
                    #endregion

                    #region vray阴影
                    case "VrayShadows_TransparentShadows":
                        bool tranparent = (bool)args[1].Value;
                        m_SelectedSun.VrayShadows_TransparentShadows = tranparent ? (byte)1 : (byte)0;
                        break;

                    case "VrayShadows_Bias":
                        float biasVal = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out biasVal))
                        {
                            m_SelectedSun.VrayShadows_Bias = biasVal;
                        }
                        break;

                    case "VrayShadows_AreaShadow":
                        // Uses the same 1/0 byte encoding as IsCastShadows, written inline.
                        m_SelectedSun.VrayShadows_AreaShadow = (byte)((bool)args[1].Value ? 1 : 0);
                        break;

                    case "VrayShadows_AreaShadowType":
                        int areashden = 0;
                        if (int.TryParse(args[1].Value.ToString(), out areashden))
                        {
                            m_SelectedSun.VrayShadows_AreaShadowType = areashden;
                        }
                        break;

                    case "VrayShadows_USize":
                        float usize = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out usize))
                        {
                            m_SelectedSun.VrayShadows_USize = usize;
                        }
                        break;

                    case "VrayShadows_VSize":
                        float vsize = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out vsize))
                        {
                            m_SelectedSun.VrayShadows_VSize = vsize;
                        }
                        break;

                    case "VrayShadows_WSize":
                        float wsize = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out wsize))
                        {
                            m_SelectedSun.VrayShadows_WSize = wsize;
                        }
                        break;

                    case "VrayShadows_Subdivs":
                        int subdivesVal = 0;
                        if (int.TryParse(args[1].Value.ToString(), out subdivesVal))
                        {
                            m_SelectedSun.VrayShadows_Subdivs = subdivesVal;
                        }
                        break;
                    #endregion
                }
                // Runs after every call that passed the count check, even when the name matched no
                // case or the value failed to parse.
                TSingleton<House>.Instance().MarkDirty(true);
            }
        }
        /// <summary>
        /// 设置灯光
        /// </summary>
        /// <param name="args"></param>
        public void SetLightSetting(ZenFulcrum.EmbeddedBrowser.JSONNode args)
        {
            // Ignored when no light is selected.
            if (m_SelectedLight == null)
            {
                return;
            }
            // Same argument layout as SetSunSetting, but a list that is too short is reported
            // through the message at the end.
            if (args.Count >= 2)
            {
                string settingName = args[0].Value.ToString();
                switch (settingName)
                {
                    #region 基本属性
                    // 是否亮灯
                    case "On":
                        bool b = (bool)args[1].Value;
                        // A light is switched on or off through ShowMe and not through a property,
                        // unlike the sun's IsLightOn.
                        m_SelectedLight.ShowMe(b);
                        break;

                    case "Units":
                        int unit = 0;
                        if (int.TryParse(args[1].Value.ToString(), out unit))
                        {
                            m_SelectedLight.Units = unit;
                        }
                        break;

                    // 光强
                    case "Intensity":
                        float intensity = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out intensity))
                        {
                            m_SelectedLight.SetIntensity(intensity);
                        }
                        break;

                    case "IntensityType":
                        int indextype = 0;
                        if (int.TryParse(args[1].Value.ToString(), out indextype))
                        {
                            m_SelectedLight.IntensityType = indextype;
                        }
                        break;
                    case "Width":
						float width = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out width))
                        {
                            // The page works in scaled units: the value is divided by
                            // DefaultProperty.UNIT_RATIO before it reaches the light, and
                            // InitLightSettingData multiplies by the same ratio, so a width w sent
                            // by the page comes back as w rounded to four decimals.
                            width /= DefaultProperty.UNIT_RATIO;
                            m_SelectedLight.SetWidth(width);
                        }
                    break;

                    case "Height":
                    		float height = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out height))
                        {
                            height /= DefaultProperty.UNIT_RATIO;
                            // Same unit conversion as Width.
                            m_SelectedLight.SetHeight(height);
                        }
                    break;
                    case "Subdivs":
                        int subdivs = 0;
                        if (int.TryParse(args[1].Value.ToString(), out subdivs))
                        {
                            m_SelectedLight.Subdivs = subdivs;
                        }
                        break;

                    case "ShadowBias":
                        float shadowbias = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out shadowbias))
                        {
                            m_SelectedLight.ShadowBias = shadowbias;
                        }
                        break;

                    case "Cutoff":
                        float cutoff = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out cutoff))
                        {
                            m_SelectedLight.Cutoff = cutoff;
                        }
                        break;
                    case "Radius":
                        float range = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out range))
                        {
                            // Radius sets the light's range with the same ratio;
                            // InitLightSettingData sends it back multiplied but unformatted, as a
                            // number instead of a string.
                            range /= DefaultProperty.UNIT_RATIO;
                            m_SelectedLight.SetRange(range);
                        }
                        break;
                    // 颜色
                    case "Color":
                        // Same three-entry layout and byte truncation as the sun's Color case, and
                        // int.Parse throws here too on non-integer text.
                        int r = int.Parse(args[1].Value.ToString());
                        int g = int.Parse(args[2].Value.ToString());
                        int bColor = int.Parse(args[3].Value.ToString());
                        Color32 col = new Color32((byte)r, (byte)g, (byte)bColor, 255);
                        m_SelectedLight.SetColor(col);
                        break;
                    #endregion

                    #region 渲染参数
                    // 是否投射阴影
                    case "IsCastShadows":
                        // Each flag in this region is stored as 1 or 0 and sent back to the page
                        // as that integer.
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsCastShadows = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsCastShadows = 0;
                        }
                        break;

                    // 是否双面
                    case "IsDoubleSided":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsDoubleSided = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsDoubleSided = 0;
                        }
                        break;

                    // 是否不可见
                    case "IsInvisible":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsInvisible = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsInvisible = 0;
                        }
                        break;

                    // 是否不衰减
                    case "IsNoDecay":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsNoDecay = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsNoDecay = 0;
                        }
                        break;

                    // 是否天空光接口
                    case "IsSkylightPortal":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsSkylightPortal = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsSkylightPortal = 0;
                        }
                        break;

                    // 是否储存光照图
                    case "IsStoreWithIrradianceMap":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsStoreWithIrradianceMap = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsStoreWithIrradianceMap = 0;
                        }
                        break;

                    // 影响漫反射
                    case "IsAffectDiffuse":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsAffectDiffuse = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsAffectDiffuse = 0;
                        }
                        break;

                    // 影响高光
                    case "IsAffectSpecular":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsAffectSpecular = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsAffectSpecular = 0;
                        }
                        break;

                    // 影响反射
                    case "IsAffectReflections":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsAffectReflections = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsAffectReflections = 0;
                        }
                        break;

                    // 只影响环境
                    case "IsAmbientOnly":
                        if ((bool)args[1].Value)
                        {
                            m_SelectedLight.IsAmbientOnly = 1;
                        }
                        else
                        {
                            m_SelectedLight.IsAmbientOnly = 0;
                        }
                        break;
                    #endregion

                    #region 光源特有属性
                    // Emit sizes are stored exactly as sent, with no UNIT_RATIO conversion, unlike
                    // Width, Height and Radius.
                    case "EmitLength":
						float elength = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out elength))
                        {
                           m_SelectedLight.EmitLength = elength;
                        }
                    break;

                    case "EmitWidth":
						float ewidth = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out ewidth))
                        {
                           m_SelectedLight.EmitWidth = ewidth;
                        }
                    break;

                    case "EmitRadius":
						float erRadius = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out erRadius))
                        {
                           m_SelectedLight.EmitRadius = erRadius;
                        }
                    break;

                    case "EmitLightType":
                        int emitType = 0;
                        if (int.TryParse(args[1].Value.ToString(), out emitType))
                        {
                            m_SelectedLight.EmitLightType = emitType;
                        }
                        break;

                    case "ShadowGenerator":
                        int settingsIndex = 0;
                        if (int.TryParse(args[1].Value.ToString(),out settingsIndex))
                        {
                            // Page indexes start at 0 and stored values at 5, so index 1 is stored
                            // as 6 and InitLightSettingData subtracts 5 to get 1 back; unlike the
                            // sun there is no lookup table, so any integer is accepted.
                            m_SelectedLight.ShadowGenerator = settingsIndex + 5;
                        }
                        break;

                    case "SoftenDiffuseEdge":
						float softenEdge = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out softenEdge))
                        {
							m_SelectedLight.SoftenDiffuseEdge = softenEdge;
                        }
                        break;

                    case "SpotAngle":
						float spotAngle = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out spotAngle))
                        {
                            m_SelectedLight.SetSpotAngle(spotAngle);
                        }
                        break;

                    case "IES":
                        // The page sends only the bare name, so 'Foo' is applied as 'Foo.IES'.
                        string iesName = args[1].Value.ToString() + ".IES";
                        m_SelectedLight.SetIES(iesName);
                        break;

					case "Contrast":
						float contrast = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out contrast))
                        {
							m_SelectedLight.Contrast = contrast;
                        }
                        break;
                    #endregion

                    #region 玩家未选择的物体
                    case "ExcludeList":
                        // args[1] must hold a JSON array of the short names that
                        // InitLightSettingData sent out.
                        List<ZenFulcrum.EmbeddedBrowser.JSONNode> excluded = (List<ZenFulcrum.EmbeddedBrowser.JSONNode>)args[1].Value;
                        List<string> nameList = new List<string>();
                        for (int i = 0; i < excluded.Count; i++)
                        {
                            // Restores the prefix that InitLightSettingData strips, so a page name
                            // "Sofa" is stored as "MinoLix.Game.Sofa". This replaces the whole
                            // list rather than merging with it.
                            nameList.Add("MinoLix.Game." + excluded[i].Value.ToString());
                        }
                        m_SelectedLight.ExecludeNameList = nameList;
                        break;
                    #endregion

                    #region vray阴影
                    case "VrayShadows_TransparentShadows":
						// Same byte flag encoding as the sun's shadow settings.
						bool tranparent = (bool)args[1].Value;
                        m_SelectedLight.VrayShadows_TransparentShadows = tranparent?(byte)1:(byte)0;
                    break;

                    case "VrayShadows_Bias":
						float vrayBias = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out vrayBias))
                        {
                           m_SelectedLight.VrayShadows_Bias = vrayBias;
                        }
                    break;

                    case "VrayShadows_AreaShadow":
                    		m_SelectedLight.VrayShadows_AreaShadow = (bool)args[1].Value?(byte)1:(byte)0;
                    break;

                    case "VrayShadows_AreaShadowType":
						int areaType = 0;
                        if (int.TryParse(args[1].Value.ToString(), out areaType))
                        {
                           m_SelectedLight.VrayShadows_AreaShadowType = areaType;
                        }
                    break;

                    case "VrayShadows_USize":
						float usize = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out usize))
                        {
                           m_SelectedLight.VrayShadows_USize = usize;
                        }
                    break;

                    case "VrayShadows_VSize":
						float vsize = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out vsize))
                        {
                           m_SelectedLight.VrayShadows_VSize = vsize;
                        }
                    break;

                    case "VrayShadows_WSize":
						float wsize = 0f;
                        if (float.TryParse(args[1].Value.ToString(), out wsize))
                        {
                           m_SelectedLight.VrayShadows_WSize = wsize;
                        }
                    break;

                    case "VrayShadows_Subdivs":
						int subdivesVal = 0;
                        if (int.TryParse(args[1].Value.ToString(), out subdivesVal))
                        {
							m_SelectedLight.VrayShadows_Subdivs = subdivesVal;
                        }
                    break;
                    #endregion
                }
                // Marks the house dirty for every argument list of two or more entries, then
                // returns, so the message below is reached only by shorter lists.
                TSingleton<House>.Instance().MarkDirty(true);
                return;
            }
            // Only a short or empty argument list leads here; a failed parse inside a case does
            // not.
            TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", MessageColor.Black);
        }

        /// <summary>
        /// Builds the JSON object the page reads at load time and passes it to the page's
        /// VrayLight_initLightSetting function; the sun is checked first, and with no target the
        /// page is not called at all.
        /// </summary>
        private void InitLightSetting()
        {
            LitJson.JsonData data = new LitJson.JsonData();
            if (m_SelectedSun != null)
            {
                InitSunSettingData(data);
            }
            else if (m_SelectedLight != null)
            {
                InitLightSettingData(data);
            }
            else
            {
                return;
            }

            //物体列表
            List<Furniture> furList = TSingleton<House>.Instance().GetAllFurnitures();
            data["ObjectList"] = new LitJson.JsonData();
            List<string> fursName = new List<string>();
            // Each furniture name is cut to the part after its last dot, so 'MinoLix.Game.Sofa'
            // becomes 'Sofa'; with no dot LastIndexOf gives -1 and the whole name is kept, and two
            // items with the same last part both appear.
            for (int i = 0; i < furList.Count; i++)
            {
                string furFullName = furList[i].GetName();
                int index = furFullName.LastIndexOf(".");
                string furName = furFullName.Substring(index + 1);
                fursName.Add(furName);
            }
            // Serializing the list and parsing it back turns the List<string> into a LitJson array
            // node that can be stored under a key.
            LitJson.JsonData furNameData = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(fursName));
            data["ObjectList"] = furNameData;

            string jsonStr = data.ToJson();

            // The whole settings object goes to the page as a single JSON string argument.
            CallFunction("VrayLight_initLightSetting", jsonStr);
        }

        /// <summary>
        /// Fills data with the sun's current values under the keys SetSunSetting accepts,
        /// converting stored values back to the page's form.
        /// </summary>
        private void InitSunSettingData(LitJson.JsonData data)
        {
            data["On"] = m_SelectedSun.IsLightOn;
            data["Intensity"] = m_SelectedSun.GetIntensity();
            data["Color"] = m_SelectedSun.GetColor().ToString();
            data["FallOff"] = m_SelectedSun.GetFallOff();
            data["Hotspot"] = m_SelectedSun.GetHotspot();
            // Undoes the +1 that SetSunSetting adds.
            data["ConeShape"] = m_SelectedSun.GetConeShape() - 1;
            int shader = 0;
            // Reverse of the map in SetSunSetting; any stored value other than 3, 5 or 6 is sent
            // as index 0.
            switch (m_SelectedSun.ShadowGenerator)
            {
                case 3:
                    shader = 0;
                    break;

                case 5:
                    shader = 1;
                    break;

                case 6:
                    shader = 2;
                    break;
            }
            data["ShadowGenerator"] = shader;

            data["IsCastShadows"] = m_SelectedSun.IsCastShadows;

            data["VrayShadows_TransparentShadows"] = m_SelectedSun.VrayShadows_TransparentShadows;
            // Sent as fixed-point strings formatted with the current culture: the bias with three
            // decimals (0.2 gives '0.200') and the U, V and W sizes with one (12.34 gives '12.3').
            data["VrayShadows_Bias"] = m_SelectedSun.VrayShadows_Bias.ToString("F3");
            data["VrayShadows_AreaShadow"] = m_SelectedSun.VrayShadows_AreaShadow;
            data["VrayShadows_AreaShadowType"] = m_SelectedSun.VrayShadows_AreaShadowType;
            data["VrayShadows_USize"] = m_SelectedSun.VrayShadows_USize.ToString("F1");
            data["VrayShadows_VSize"] = m_SelectedSun.VrayShadows_VSize.ToString("F1");
            data["VrayShadows_WSize"] = m_SelectedSun.VrayShadows_WSize.ToString("F1");
            data["VrayShadows_Subdivs"] = m_SelectedSun.VrayShadows_Subdivs;
            data["ExcludeList"] = new LitJson.JsonData();
            List<string> nameList = new List<string>();
            // Each stored name loses everything up to its last dot, the reverse of the prefixing
            // in SetSunSetting.
            for (int i = 0; i < m_SelectedSun.ExecludeNameList.Count; i++)
            {
                string furFullName = m_SelectedSun.ExecludeNameList[i];
                int index = furFullName.LastIndexOf(".");
                string furName = furFullName.Substring(index + 1);
                nameList.Add(furName);
            }
            LitJson.JsonData furNameData = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(nameList));
            data["ExcludeList"] = furNameData;
        }

        /// <summary>
        /// Light counterpart of InitSunSettingData; some keys are sent as four-decimal strings and
        /// others as raw numbers, so the page has to accept both forms.
        /// </summary>
        private void InitLightSettingData(LitJson.JsonData data)
        {
            data["On"] = m_SelectedLight.IsShow;
            data["Units"] = m_SelectedLight.GetUnits();
            // For lights the intensity is sent as a four-decimal string, while the sun sends its
            // intensity as a raw number.
            data["Intensity"] = m_SelectedLight.GetIntensity().ToString("F4");
            data["IntensityType"] = m_SelectedLight.GetIntensityType();
            // IntensityAt is sent, but SetLightSetting has no case for it, so the page cannot
            // change it through this view.
            data["IntensityAt"] = m_SelectedLight.GetIntensityAt();
            data["Color"] = m_SelectedLight.GetColor().ToString();
            // Width and Height are multiplied by UNIT_RATIO into page units, the reverse of the
            // division in SetLightSetting.
            data["Width"] = (m_SelectedLight.GetWidth() * DefaultProperty.UNIT_RATIO).ToString("F4");
            data["Height"] = (m_SelectedLight.GetHeight() * DefaultProperty.UNIT_RATIO).ToString("F4");
            // For spot lights the Subdivs key is left out altogether, so the page gets no value
            // for it.
            if (m_SelectedLight.LightType != LightType.Spot)
            {
                data["Subdivs"] = m_SelectedLight.GetSubdivs();
            }
            data["ShadowBias"] = m_SelectedLight.GetShadowBias().ToString("F4");
            data["Cutoff"] = m_SelectedLight.GetCutoff().ToString("F4");
            data["Radius"] = m_SelectedLight.GetRange() * DefaultProperty.UNIT_RATIO;

            data["Contrast"] = m_SelectedLight.GetContrast();
            data["EmitLength"] = m_SelectedLight.GetEmitLength();
            data["EmitWidth"] = m_SelectedLight.GetEmitWidth();
            data["EmitRadius"] = m_SelectedLight.GetEmitRadius();

            data["EmitLightType"] = m_SelectedLight.GetEmitLightType();
            // Undoes the +5 in SetLightSetting: a stored 6 is sent as 1.
            data["ShadowGenerator"] = m_SelectedLight.GetShadowGenerator() - 5;
            data["SoftenDiffuseEdge"] = m_SelectedLight.GetSoftenDiffuseEdge();
            data["SpotAngle"] = m_SelectedLight.GetSpotAngle();

            string iesName = m_SelectedLight.GetIES();
            // The extension is cut at the first dot so the page gets the bare name;
            // SetLightSetting appends ".IES" when the page sends it back. A name with no dot is
            // sent whole.
            int index = iesName.IndexOf(".");
            string sName = index >= 0 ? iesName.Substring(0, index) : iesName;
            data["IES"] = sName;

            // The flags go out as the stored integers, even though the page sends bools back.
            data["IsCastShadows"] = m_SelectedLight.IsCastShadows;
            data["IsDoubleSided"] = m_SelectedLight.IsDoubleSided;
            data["IsInvisible"] = m_SelectedLight.IsInvisible;
            data["IsNoDecay"] = m_SelectedLight.IsNoDecay;
            data["IsSkylightPortal"] = m_SelectedLight.IsSkylightPortal;
            data["IsStoreWithIrradianceMap"] = m_SelectedLight.IsStoreWithIrradianceMap;
            data["IsAffectDiffuse"] = m_SelectedLight.IsAffectDiffuse;
            data["IsAffectSpecular"] = m_SelectedLight.IsAffectSpecular;
            data["IsAffectReflections"] = m_SelectedLight.IsAffectReflections;
            data["IsAmbientOnly"] = m_SelectedLight.IsAmbientOnly;

            // vray 阴影图
            data["VrayShadows_TransparentShadows"] = m_SelectedLight.VrayShadows_TransparentShadows;
            // Same formatting as for the sun: three decimals for the bias and one for the sizes.
            data["VrayShadows_Bias"] = m_SelectedLight.VrayShadows_Bias.ToString("F3");
            data["VrayShadows_AreaShadow"] = m_SelectedLight.VrayShadows_AreaShadow;
            data["VrayShadows_AreaShadowType"] = m_SelectedLight.VrayShadows_AreaShadowType;
            data["VrayShadows_USize"] = m_SelectedLight.VrayShadows_USize.ToString("F1");
            data["VrayShadows_VSize"] = m_SelectedLight.VrayShadows_VSize.ToString("F1");
            data["VrayShadows_WSize"] = m_SelectedLight.VrayShadows_WSize.ToString("F1");
            data["VrayShadows_Subdivs"] = m_SelectedLight.VrayShadows_Subdivs;


            data["ExcludeList"] = new LitJson.JsonData();
            List<string> nameList = new List<string>();
            // Same prefix stripping as the sun's list; a name without a dot is sent whole.
            for (int i = 0; i < m_SelectedLight.ExecludeNameList.Count; i++)
            {
                string furFullName = m_SelectedLight.ExecludeNameList[i];
                int index1 = furFullName.LastIndexOf(".");
                string furName = furFullName.Substring(index1 + 1);
                nameList.Add(furName);
            }
            LitJson.JsonData furNameData = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(nameList));
            data["ExcludeList"] = furNameData;
        }
    }
}
