/*
 * Settings dialog that stages unit, auto-save, field-of-view, resolution, render level, shadow and
 * mesh-level choices and commits them to DefaultProperty when confirmed. PostInit binds the button
 * and toggle handlers and builds the resolution options once. OnShow runs on each opening and
 * reloads the controls and the pending fields m_Unit, m_defaultFov, m_startFov and m_RenderLevel
 * from stored values. Most handlers change only pending fields, while the FOV slider and the
 * model-shadow toggle act on the scene at once. OnClickCertainButton writes and applies the
 * choices; cancel and close restore only the FOV captured at show time.
 */
using System.Collections.Generic;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.RenderView;
using MinoLix.Tool;
using MinoLix.UIMgr;
using PritaDex.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 配置功能View
namespace MinoLix.Setting
{
    public class SettingView : ViewPresenter
    {
        [SerializeField] private Toggle m_tglMillimeter;
        [SerializeField] private Toggle m_tglMeter;
        [SerializeField] private GameObject m_btnCertain;
        [SerializeField] private GameObject m_btnCancel;
        [SerializeField] private GameObject m_btnClose;
        [SerializeField] private InputField m_txtAutoSaveInterval;
        [SerializeField] private Toggle m_tglAutoSave;
        [SerializeField] private Dropdown m_Resolution;
        [SerializeField] private Toggle m_tglLowRender;
        [SerializeField] private Toggle m_tglNormalRender;
        [SerializeField] private Toggle m_tglLightShadows;
        [SerializeField] private Toggle m_tglModelShadows;
        [SerializeField] private Slider m_FovSlider;
        [SerializeField] private InputField m_txtFov;
        [SerializeField] private Toggle m_tglCharatorController;
        [SerializeField] private Toggle m_tglLowMesh;
        [SerializeField] private Toggle m_tglMesh;
        [SerializeField] private Text m_txtMeshLevelTip;

        /// <summary>
        /// Returns the slider's live value, which can differ from the committed DEFAULT_FOV until
        /// the confirm button is pressed.
        /// </summary>
        public float RoamCameraFov
        {
            get { return m_FovSlider.value; }
        }

        /// <summary>
        /// The close button shares the cancel handler, so closing the dialog discards changes the
        /// same way as cancelling.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnCertain).onClick = OnClickCertainButton;
            UIEventListener.Get(m_btnCancel).onClick = OnClickCancelButton;
            UIEventListener.Get(m_btnClose).onClick = OnClickCancelButton;
            UIEventListener.Get(m_tglMillimeter.gameObject).onClick = OnClickMillimeterToggle;
            UIEventListener.Get(m_tglMeter.gameObject).onClick = OnClickMeterToggle;
            UIEventListener.Get(m_tglAutoSave.gameObject).onClick = OnClickAutoSaveToggle;
            UIEventListener.Get(m_tglLowRender.gameObject).onClick = OnClickLowRenderToggle;
            UIEventListener.Get(m_tglNormalRender.gameObject).onClick = OnClickNormalRenderToggle;
            UIEventListener.Get(m_tglLightShadows.gameObject).onClick = OnClickLightShadowsToggle;
            UIEventListener.Get(m_tglModelShadows.gameObject).onClick = OnClickModelShadowsToggle;

            InitResolutionDropDownData();
        }

        /// <summary>
        /// Reloading on every show drops any choices left unconfirmed at the last opening.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            InitUnit();
            InitAutoSave();
            InitDefaultFov();
            InitResolutionDropDownValue();
            m_tglCharatorController.isOn = DefaultProperty.IGNORELAYERCOLLISION;
            // The pending level is reset to the stored one so that confirming without touching the
            // render toggles keeps the stored level.
            m_RenderLevel = (PerformanceLevel)DefaultProperty.RENDERMODEL;
            switch ((PerformanceLevel)DefaultProperty.RENDERMODEL)
            {
                case PerformanceLevel.Low:
                    m_tglLowRender.isOn = true;
                    m_tglNormalRender.isOn = false;
                    // The parent of the model-shadow toggle is its row, which is hidden in the low
                    // level, where TriCount(1) turns model shadows off anyway.
                    m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(false);
                    break;
                case PerformanceLevel.Normal:
                    m_tglLowRender.isOn = false;
                    m_tglNormalRender.isOn = true;
                    m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(true);
                    break;
                // The high level leaves both render toggles and the shadow row as they were.
                case PerformanceLevel.High:
                    break;
            }

            // Level 0 means unchanged and touches neither mesh toggle.
            switch (DefaultProperty.PresetMeshLevel)
            {
                case 1:
                    m_tglLowMesh.isOn = true;
                    break;
                case 2:
                    m_tglMesh.isOn = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 由于不能保存分辨率设置，因此需要将分辨率的下拉表数据写在程序里
        /// </summary>
        private void InitResolutionDropDownData()
        {
           
            // Options are added in list order, so dropdown index i is RESOLUTION_LIST[i], which
            // UpdateResolution relies on.
            List<Vector2> list = DefaultProperty.RESOLUTION_LIST;

            Dropdown.OptionDataList optionDataList = new Dropdown.OptionDataList();


            for (int i = 0; i < list.Count; i++)
            {
                Vector2 v = list[i];
                // A negative width marks the full-screen entry; other entries show as
                // width*height, e.g. (1920, 1080) gives "1920*1080".
                if (v.x < 0)
                {
                    optionDataList.options.Add(new Dropdown.OptionData("全屏显示"));
                }
                else
                {
                    optionDataList.options.Add(new Dropdown.OptionData(string.Format("{0}*{1}", v.x, v.y)));
                }
            }
            m_Resolution.options = optionDataList.options;
        }

        /// <summary>
        /// 设定分辨率的下拉表数值
        /// </summary>
        private void InitResolutionDropDownValue()
        {
            // Stays 0 when the current resolution is not in the list; if it appears twice, the
            // last match wins.
            int index = 0;
            Vector2 current = DefaultProperty.VCURRENT_RESOLUTION;

            List<Vector2> list = DefaultProperty.RESOLUTION_LIST;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == current)
                {
                    index = i;
                }
            }

            m_Resolution.value = index;
        }

        // 点击确定按钮，设定单位
        private void OnClickCertainButton(GameObject obj)
        {
            // UpdateUnit listeners fire only when the unit actually changed.
            if (DefaultProperty.UNIT != m_Unit)
            {
                DefaultProperty.UNIT = m_Unit;
                SettingOperation.Instance().UpdateUnit();
            }
            // 更新角色碰撞层
            SystemSettings.OpenFurCollision(m_tglCharatorController.isOn);
            // 自动保存
            DefaultProperty.ISOPENAUTOSAVE = m_tglAutoSave.isOn;

            // The text holds minutes, already bounded to 1–60 by OnEndInputAutoSaveInterval;
            // AutoSaveTick multiplies it by 60.
            DefaultProperty.AUTOSAVEINTERVAL = float.Parse(m_txtAutoSaveInterval.text);
            // 默认视角设置
            if (DefaultProperty.DEFAULT_FOV != m_defaultFov)
            {
                DefaultProperty.DEFAULT_FOV = m_defaultFov;
                SettingOperation.Instance().UpdateCameraFov();
            }

            UpdateResolution();

            // Low calls TriCount(1) to swap actor shaders and drop shadows; Normal calls
            // TriCount(2) to put the Standard shader back. The level is stored as its integer
            // value in RENDERMODEL.
            switch (m_RenderLevel)
            {
                case PerformanceLevel.Low:
                    SystemManager.Instance().pfLevel = PerformanceLevel.Low;
                    DefaultProperty.RENDERMODEL = System.Convert.ToInt32(SystemManager.Instance().pfLevel);
                    TriCount(1);
                    break;
                case PerformanceLevel.Normal:
                    SystemManager.Instance().pfLevel = PerformanceLevel.Normal;
                    DefaultProperty.RENDERMODEL = System.Convert.ToInt32(SystemManager.Instance().pfLevel);
                    TriCount(2);
                    break;
                case PerformanceLevel.High:
                    SystemManager.Instance().pfLevel = PerformanceLevel.High;
                    DefaultProperty.RENDERMODEL = System.Convert.ToInt32(SystemManager.Instance().pfLevel);
                    break;
            }
            // Runs after TriCount, so in normal mode the light and model shadow toggles set the
            // final shadow state.
            if (m_tglNormalRender.isOn)
            {
                CloseLightsAndObjsShadows();
            }

            // 面数等级设定
            // 0 未变更，1 低，2 高
            int meshLevel = 0;
            // {0} is filled with the chosen toggle's label; with neither mesh toggle on, strMesh
            // stays null and is formatted as empty.
            string strDescribe = "(已设置为{0},重启后应用)";
            string strMesh = null;
            // Low is checked first, so it wins if both toggles are on.
            if (m_tglLowMesh.isOn)
            {
                meshLevel = 1;
                Text lbl = m_tglLowMesh.transform.GetComponentInChildren<Text>();
                if (lbl != null)
                {
                    strMesh = lbl.text;
                }
            }
            else if (m_tglMesh.isOn)
            {
                meshLevel = 2;
                Text lbl = m_tglMesh.transform.GetComponentInChildren<Text>();
                if (lbl != null)
                {
                    strMesh = lbl.text;
                }
            }
            m_txtMeshLevelTip.text = string.Format(strDescribe, strMesh);
            if (meshLevel != DefaultProperty.PresetMeshLevel)
            {
                DefaultProperty.PresetMeshLevel = meshLevel;
            }
            // The tip is shown only while the preset level differs from the level now in use,
            // because the tip says the change applies after a restart.
            bool active = DefaultProperty.PresetMeshLevel != DefaultProperty.MeshLevel;
            m_txtMeshLevelTip.gameObject.SetActive(active);

            UIHelper.Instance().ShowSettingView(false);
        }

        // 点击取消按钮
        private void OnClickCancelButton(GameObject obj)
        {
            // Slider moves change the camera live, so cancel puts back the FOV captured in
            // InitDefaultFov. DefaultProperty is not written, and the other staged choices are
            // reset at the next OnShow.
            CameraManager.Instance().UpdateRoamCameraFOV(m_startFov);
            UIController.Instance().GetView<RenderCameraSettingView>().UpdateRoamCameraFov(m_startFov);
            UIHelper.Instance().ShowSettingView(false);
        }

        // 单位
        Unit m_Unit = Unit.mm;
        
        /// <summary>
        /// m_defaultFov is the pending FOV that confirm compares with DEFAULT_FOV; m_startFov is
        /// the value cancel restores.
        /// </summary>
        int m_defaultFov = 80;
        int m_startFov = 80;

        /// <summary>
        /// Pending render level, written to SystemManager and RENDERMODEL only on confirm.
        /// </summary>
        PerformanceLevel m_RenderLevel = PerformanceLevel.Normal;

        // 点击毫米Toggle
        private void OnClickMillimeterToggle(GameObject obj)
        {
            m_Unit = Unit.mm;
        }

        // 米Toggle
        private void OnClickMeterToggle(GameObject obj)
        {
            m_Unit = Unit.m;
        }

        /// <summary>
        /// 点击自动保存打钩框
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickAutoSaveToggle(GameObject obj)
        {
            // The interval field is shown only while auto-save is ticked.
            m_txtAutoSaveInterval.gameObject.SetActive(m_tglAutoSave.isOn);
        }

        /// <summary>
        /// 结束自动保存时间输入
        /// </summary>
        /// <param name="value"></param>
        private void OnEndInputAutoSaveInterval(string value)
        {
            // Accepts 1 to 60 minutes inclusive. For example, "90" or "abc" puts back the stored
            // AUTOSAVEINTERVAL, not the last valid entry, and "2.50" is rewritten as "2.5".
            float time = 0;
            if (!float.TryParse(value, out time)||time>60||time<1)
            {
                float d = DefaultProperty.AUTOSAVEINTERVAL;
                m_txtAutoSaveInterval.text = d.ToString();
                UIHelper.Instance().LogMessage("自动保存时间设置范围为1分钟-60分钟", MessageColor.Black);
                return;
            }
            m_txtAutoSaveInterval.text = time.ToString();
        }

        /// <summary>
        /// 初始化单位选中
        /// </summary>
        private void InitUnit()
        {
            // Unit values other than mm and m leave both toggles as they were.
            m_Unit = DefaultProperty.UNIT;
            if (m_Unit == Unit.mm)
            {
                m_tglMillimeter.isOn = true;
                m_tglMeter.isOn = false;
            }
            else if (m_Unit == Unit.m)
            {
                m_tglMillimeter.isOn = false;
                m_tglMeter.isOn = true;
            }
        }

        /// <summary>
        /// 初始化默认视角
        /// </summary>
        private void InitDefaultFov()
        {
            // The handlers are attached only after slider and text hold the starting value, and
            // the same bracketing is used in UpdateCameraSliderFov.
            UIEventListener.AddInputOnEndEdit(m_txtFov.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_FovSlider.gameObject, null);
            // Truncated to int, e.g. a camera FOV of 75.6 gives 75.
            m_defaultFov = (int)CameraManager.Instance().RoamCameraFov;
            m_startFov = m_defaultFov;
            m_FovSlider.value = m_defaultFov;
            m_txtFov.text = m_defaultFov.ToString();
            UIEventListener.AddInputOnEndEdit(m_txtFov.gameObject, OnEndInputDefaultFov);
            UIEventListener.AddSliderOnValueChanged(m_FovSlider.gameObject, OnDefaultFovSliderValueChanged);
        }

        /// <summary>
        /// 默认视角滑动条值改变
        /// </summary>
        /// <param name="value"></param>
        private void OnDefaultFovSliderValueChanged(float value)
        {
            // Each slider change applies at once to the roam camera and to
            // RenderCameraSettingView, which receives the untruncated float.
            m_defaultFov = (int)value;
            m_txtFov.text = m_defaultFov.ToString();
            CameraManager.Instance().UpdateRoamCameraFOV(m_defaultFov);
            //设置中的设置改变视角
            UIController.Instance().GetView<RenderCameraSettingView>().UpdateRoamCameraFov(value);
        }

        /// <summary>
        /// 结束默认视角输入
        /// </summary>
        /// <param name="value"></param>
        private void OnEndInputDefaultFov(string value)
        {
            int fov = 0;
            // Valid range is the slider's own min and max, inclusive; invalid input shows the
            // committed DEFAULT_FOV again.
            if (!int.TryParse(value, out fov) || fov > m_FovSlider.maxValue || fov < m_FovSlider.minValue)
            {
                m_txtFov.text = DefaultProperty.DEFAULT_FOV.ToString();
                UIHelper.Instance().LogMessage("视角设置范围为" + m_FovSlider.minValue + " - " + m_FovSlider.maxValue, MessageColor.Black);
                return;
            }
            // m_defaultFov is not written here; only OnDefaultFovSliderValueChanged changes it.
            m_FovSlider.value = fov;
            UIController.Instance().GetView<RenderCameraSettingView>().UpdateRoamCameraFov(fov);
        }

        /// <summary>
        /// 初始化自动保存
        /// </summary>
        private void InitAutoSave()
        {
            // Same attach-after-setting order as InitDefaultFov, so loading the stored interval is
            // done before the validation handler is attached.
            UIEventListener.AddInputOnEndEdit(m_txtAutoSaveInterval.gameObject, null);

            m_tglAutoSave.isOn = DefaultProperty.ISOPENAUTOSAVE;
            m_txtAutoSaveInterval.text = DefaultProperty.AUTOSAVEINTERVAL.ToString();
            m_txtAutoSaveInterval.gameObject.SetActive(m_tglAutoSave.isOn);
            UIEventListener.AddInputOnEndEdit(m_txtAutoSaveInterval.gameObject, OnEndInputAutoSaveInterval);
        }

        private void UpdateResolution()
        {
            // The dropdown index selects from RESOLUTION_LIST because InitResolutionDropDownData
            // built the options in list order; the resolution is set only when it differs from the
            // current one.
            Vector2 value = DefaultProperty.RESOLUTION_LIST[m_Resolution.value];

            if (value != DefaultProperty.VCURRENT_RESOLUTION)
            {
                UIHelper.Instance().SetResolution(value);
            }
        }

        #region 渲染等级

        //流畅模式
        private void OnClickLowRenderToggle(GameObject obj)
        {
            // Only the pending level changes; the model-shadow row is hidden to match the low
            // level.
            m_RenderLevel = PerformanceLevel.Low;
            m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(false);
        }
        //正常模式
        private void OnClickNormalRenderToggle(GameObject obj)
        {
            m_RenderLevel = PerformanceLevel.Normal;
            m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(true);
        }

        //OnClickLightShadowsToggle
        private void OnClickLightShadowsToggle(GameObject obj)
        {
        }

        ////正常模式，关闭阴影
        private void CloseLightsAndObjsShadows()
        {
            // Sets shadows from the toggles: directional, spot and point lights get soft or no
            // shadows, and other light types are untouched.
            Light[] lights = GameObject.FindObjectsOfType<Light>();
            for (int i = 0; i < lights.Length; ++i)
            {
                var light = lights[i];
                switch (light.type)
                {
                    case LightType.Directional:
                    case LightType.Spot:
                    case LightType.Point:
                        if (m_tglLightShadows.isOn)
                        {
                            light.shadows = LightShadows.Soft;
                        }
                        else
                        {
                            light.shadows = LightShadows.None;
                        }

                        break;
                }
            }

            MeshRenderer[] meshRenderers = UnityEngine.Object.FindObjectsOfType<MeshRenderer>();

            for (int i = 0; i < meshRenderers.Length; i++)
            {
                // Only renderers on or under a MonoActor are changed, since GetComponentInParent
                // also checks the renderer's own object.
                if (meshRenderers[i].gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    if (m_tglModelShadows.isOn)
                    {
                        meshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                    else
                    {
                        meshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
            }
        }

        ////物体阴影
        private void OnClickModelShadowsToggle(GameObject obj)
        {
            // Acts on the scene at once rather than on confirm, and the cancel handler does not
            // undo it.
            MeshRenderer[] meshRenderers = UnityEngine.Object.FindObjectsOfType<MeshRenderer>();

            for (int i = 0; i < meshRenderers.Length; i++)
            {
                if (meshRenderers[i].gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    if (m_tglModelShadows.isOn)
                    {
                        meshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                    else
                    {
                        meshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
            }
        }


        /// <summary>
        /// Lets another view move this slider and text box; it writes neither m_defaultFov nor the
        /// camera.
        /// </summary>
        public void UpdateCameraSliderFov(float fov)
        {
            UIEventListener.AddInputOnEndEdit(m_txtFov.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_FovSlider.gameObject, null);
            m_FovSlider.value = fov;
            m_txtFov.text = fov.ToString();
            UIEventListener.AddInputOnEndEdit(m_txtFov.gameObject, OnEndInputDefaultFov);
            UIEventListener.AddSliderOnValueChanged(m_FovSlider.gameObject, OnDefaultFovSliderValueChanged);

        }

        #endregion


        /// <summary>
        /// With nChangeMat 0 no renderer or light is changed. With 1, MonoActor renderers stop
        /// casting shadows and get the Custom/TextureColor shader, and directional, spot and point
        /// light shadows are turned off. With 2, they get the Standard shader back and shadows are
        /// left to CloseLightsAndObjsShadows.
        /// </summary>
        public static void TriCount(int nChangeMat = 0)
        {
            MeshRenderer[] r = GameObject.FindObjectsOfType<MeshRenderer>();
            List<Material> allMats = new List<Material>();

            foreach (MeshRenderer t in r)
            {
                foreach (Material m in t.materials)
                {
                    StaticFuncs.ListAddUnique(ref allMats, m);
                }

                if (t.gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    if (nChangeMat == 1)
                    {
                        t.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        Material[] mats = t.materials;
                        foreach (Material mat in mats)
                        {
                           // Each material's render queue is read before the shader swap and
                           // written back after it, so draw order is kept.
                           int queueOrder = mat.renderQueue;
                            mat.shader = Shader.Find("Custom/TextureColor");
                            mat.renderQueue = queueOrder;
                        }
                        // The edited array is assigned back to the renderer after its shaders are
                        // swapped.
                        t.materials = mats;
                    }
                    else if (nChangeMat == 2)
                    {
                        Material[] mats = t.materials;
                        foreach (Material mat in mats)
                        {
                            int queueOrder = mat.renderQueue;
                            mat.shader = Shader.Find("Standard");
                            mat.renderQueue = queueOrder;
                        }

                        t.materials = mats;
                    }
                }
            }

            Light[] lights = GameObject.FindObjectsOfType<Light>();

            // Lights are changed only in mode 1; in mode 2 the confirm handler sets light shadows
            // afterwards.
            if (nChangeMat == 1)
            {
                for (int i = 0; i < lights.Length; ++i)
                {
                    switch (lights[i].type)
                    {
                        case LightType.Directional:
                            lights[i].shadows = LightShadows.None;
                            break;
                        case LightType.Spot:
                            lights[i].shadows = LightShadows.None;
                            break;
                        case LightType.Point:
                            lights[i].shadows = LightShadows.None;
                            break;
                    }
                }
            }
        }
    }
}
