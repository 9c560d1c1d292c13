/*
 * Edits the currently selected stair from a 2D side panel. It reads per-type slider limits from
 * the StairParameter config section once, then shows either the straight-flight panel (linear, L,
 * U and three-flight U types) or the spiral panel (central-column or hollow), and loads every
 * control from the stair model. Each numeric property is a slider paired with an input field and
 * plus/minus buttons. Typed text and button clicks are validated and turned into slider
 * assignments, and the slider's value-changed handler writes to the stair and refreshes dependent
 * values such as step count, step height and landing positions. Every edit runs between
 * BeginAction and EndAction, which record an undoable 2D stair action and detach this panel from
 * the stair's observers while it is open, so OnNotify reloads the controls only for changes
 * announced while the panel is attached. InitData must run before any handler, because all of them
 * read m_StairBase and m_StairType.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Game.Stair;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.UIMgr;
using MinoLix.HSAction;
using Component = UnityEngine.Component;
using System;
using MinoLix.HUD;
using MinoLix.SidePanel;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Besides the side-panel presenter base, it implements IObserver so the edited stair can push
    /// StairPropertyChanged, StepNumberChanged and StepHeightChanged events to OnNotify.
    /// </summary>
    public class StairBaseEditView : AbstractSidePanelViewPresenter, IObserver
    {
        #region UI变量区域
        // 面板UI
        [SerializeField]
        private GameObject m_defaultPanel;
        [SerializeField]
        private GameObject m_spiralStairPanel;

        // 总UI
        [SerializeField]
        private GameObject m_inputStairwayPath;
        [SerializeField]
        private GameObject m_inputStairwayWidth;
        [SerializeField]
        private GameObject m_inputStepLength;
        [SerializeField]
        private GameObject m_inputStepWidth;
        /// <summary>
        /// Read-only labels refreshed by InitStepNumber and InitStepHeight. The count is shown as
        /// the model returns it, the height multiplied by UNIT_RATIO.
        /// </summary>
        [SerializeField]
        private Text m_textStepNum;
        [SerializeField]
        private Text m_textStepHeight;
        /// <summary>
        /// Plain integer fields for a landing's step position and the number of steps it spans.
        /// They have no slider; their OnSet handlers check them against the stair's step count and
        /// against each other.
        /// </summary>
        [SerializeField]
        private InputField m_inputPlatformStep;
        [SerializeField]
        private InputField m_inputPlatformStepNum;
        [SerializeField]
        private InputField m_inputSecondPlatformStep;
        [SerializeField]
        private InputField m_inputSecondPlatformStepNum;

        // 直线相关UI
        [SerializeField]
        private GameObject m_inputRotate;
        /// <summary>
        /// Straight-stair sliders hold model units. Rotation is fixed at 0 to 360, and the other
        /// ranges come from the per-type limits read in InitSliderLimitInfo.
        /// </summary>
        [SerializeField]
        private Slider m_sliderRotate;
        [SerializeField]
        private Slider m_sliderStairwayPath;
        [SerializeField]
        private Slider m_sliderStairwayWidth;
        [SerializeField]
        private Slider m_sliderStepLength;
        [SerializeField]
        private Slider m_sliderStepWidth;
        /// <summary>
        /// Plus/minus buttons. PostInit wires them to nudge their slider by 1 for rotation, or by
        /// 0.001 model units for lengths.
        /// </summary>
        [SerializeField]
        private GameObject m_btnRotateAdd;
        [SerializeField]
        private GameObject m_btnRotateDown;
        [SerializeField]
        private GameObject m_btnStairwayPathAdd;
        [SerializeField]
        private GameObject m_btnStairwayPathDown;
        [SerializeField]
        private GameObject m_btnStairwayWidthAdd;
        [SerializeField]
        private GameObject m_btnStairwayWidthDown;
        [SerializeField]
        private GameObject m_btnStepLengthAdd;
        [SerializeField]
        private GameObject m_btnStepLengthDown;
        [SerializeField]
        private GameObject m_btnStepWidthAdd;
        [SerializeField]
        private GameObject m_btnStepWidthDown;
        /// <summary>
        /// Each pair of toggles acts as a two-way choice. The click handlers set both isOn values
        /// by hand so that one of the pair is on and the other off.
        /// </summary>
        [SerializeField]
        private Toggle m_tglStairHollow;
        [SerializeField]
        private Toggle m_tglStairSolid;
        [SerializeField]
        private Toggle m_tglTurnLeft;
        [SerializeField]
        private Toggle m_tglTurnRight;
        /// <summary>
        /// Sub-panels switched per stair type in InitCurrentUI. The stairway width panel is shown
        /// only for the U type, and the second-landing panels only for the three-flight U type.
        /// </summary>
        [SerializeField]
        private GameObject m_panelSetPlatformStep;
        [SerializeField]
        private GameObject m_panelStairwayWidth;
        [SerializeField]
        private GameObject m_panelSecondPlatformStepPos;
        [SerializeField]
        private GameObject m_panelSecondPlatformStepNum;
        [SerializeField]
        private GameObject m_panelTurnDir;
        /// <summary>
        /// Captions in front of the landing fields. InitCurrentUI relabels them as a platform, a
        /// corner or a first corner depending on the stair type.
        /// </summary>
        [SerializeField]
        private Text m_txtPlatformPos;
        [SerializeField]
        private Text m_txtPlatformStepNum;

        // 旋梯相关UI
        [SerializeField]
        private GameObject m_inputSpiRotate;
        [SerializeField]
        private GameObject m_iptInnerRadius;
        [SerializeField]
        private GameObject m_iptTotalAngle;
        [SerializeField]
        private GameObject m_iptStepAngle;
        [SerializeField]
        private GameObject m_iptSpiStepLength;
        [SerializeField]
        private Text m_txtRadiusName;
        [SerializeField]
        private Text m_txtSpiStepNumber;
        [SerializeField]
        private Text m_txtSpiStepHeight;
        [SerializeField]
        private Slider m_sliderSpiRotate;
        [SerializeField]
        private Slider m_sldInnerRadius;
        [SerializeField]
        private Slider m_sldTotalAngle;
        [SerializeField]
        private Slider m_sldStepAngle;
        [SerializeField]
        private Slider m_sldSpiStepLength;
        [SerializeField]
        private Toggle m_tglSpiTurnLeft;
        [SerializeField]
        private Toggle m_tglSpiTurnRight;
        [SerializeField]
        private GameObject m_btnSpiRotateAdd;
        [SerializeField]
        private GameObject m_btnSpiRotateDown;
        [SerializeField]
        private GameObject m_btnRadiusAdd;
        [SerializeField]
        private GameObject m_btnRadiusDown;
        [SerializeField]
        private GameObject m_btnTotalAngleAdd;
        [SerializeField]
        private GameObject m_btnTotalAngleDown;
        [SerializeField]
        private GameObject m_btnStepAngleAdd;
        [SerializeField]
        private GameObject m_btnStepAngleDown;
        [SerializeField]
        private GameObject m_btnSpiStepLengthAdd;
        [SerializeField]
        private GameObject m_btnSpiStepLengthDown;
        #endregion

        #region LinearStair
        /// <summary>
        /// Per-type slider limits in model units, read from config once by InitSliderLimitInfo.
        /// Each min/max pair is handed to the matching range helper when a control is loaded.
        /// </summary>
        private float m_LinearMinTotalPath;
        private float m_LinearMaxTotalPath;
        private float m_LinearMinStepLength;
        private float m_LinearMaxStepLength;
        private float m_LinearMinStepWidth;
        private float m_LinearMaxStepWidth;
        #endregion

        #region LTypeStair
        private float m_LTypeMinTotalPath;
        private float m_LTypeMaxTotalPath;
        private float m_LTypeMinStepLength;
        private float m_LTypeMaxStepLength;
        private float m_LTypeMinStepWidth;
        private float m_LTypeMaxStepWidth;
        #endregion

        #region UTypeStair
        /// <summary>
        /// Only the U-type section carries stairway width limits, and InitStairwayWidthSlider
        /// applies them whatever type it is given.
        /// </summary>
        private float m_UTypeMinTotalPath;
        private float m_UTypeMaxTotalPath;
        private float m_UTypeMinStairwayWidth;
        private float m_UTypeMaxStairwayWidth;
        private float m_UTypeMinStepLength;
        private float m_UTypeMaxStepLength;
        private float m_UTypeMinStepWidth;
        private float m_UTypeMaxStepWidth;
        #endregion

        #region U3TypeStair
        private float m_U3TypeMinTotalPath;
        private float m_U3TypeMaxTotalPath;
        private float m_U3TypeMinStepLength;
        private float m_U3TypeMaxStepLength;
        private float m_U3TypeMinStepWidth;
        private float m_U3TypeMaxStepWidth;
        #endregion

        #region SteleSpiStair
        /// <summary>
        /// Spiral limits. Radius and step length are model units and are compared with typed text
        /// via UNIT_RATIO. Total angle and step angle are compared with typed text unscaled.
        /// </summary>
        private float m_SteleSpiMinRadius;
        private float m_SteleSpiMaxRadius;
        private float m_SteleSpiMinTotalAngle;
        private float m_SteleSpiMaxTotalAngle;
        private float m_SteleSpiMinStepAngle;
        private float m_SteleSpiMaxStepAngle;
        private float m_SteleSpiMinStepLength;
        private float m_SteleSpiMaxStepLength;
        #endregion

        #region CavitySpiStair
        private float m_CavitySpiMinRadius;
        private float m_CavitySpiMaxRadius;
        private float m_CavitySpiMinTotalAngle;
        private float m_CavitySpiMaxTotalAngle;
        private float m_CavitySpiMinStepAngle;
        private float m_CavitySpiMaxStepAngle;
        private float m_CavitySpiMinStepLength;
        private float m_CavitySpiMaxStepLength;
        #endregion

        #region 变量区域
        /// <summary>
        /// Type of m_StairBase, cached in InitData. Every switch that picks ranges, panels, landing
        /// rules or casts reads it, and it is not re-read when the stair's properties change.
        /// </summary>
        private StairType m_StairType;
        /// <summary>
        /// Stair being edited, fetched from StairOperation in InitData. Handlers cast it with "as"
        /// to StairDefaultBase, UTypeStair, U3TypeStair, LTypeStair or StairSpiralBase according to
        /// m_StairType, so each cast relies on m_StairType matching the object's actual class.
        /// </summary>
        private StairBase m_StairBase;

        /// <summary>
        /// True for a central-column spiral and false for a hollow one; set in InitCurrentUI. Only
        /// when it is false do the radius and spiral step-length sliders constrain each other
        /// through m_MinRadius.
        /// </summary>
        private bool m_bStele = true;
        /// <summary>
        /// Guards InitSliderLimitInfo so the config limits are parsed on the first InitData call
        /// only and reused afterwards.
        /// </summary>
        private bool m_FirstIn = true;

        /// <summary>
        /// Lower bound, in display units, on inner radius plus spiral step length for the hollow
        /// spiral. Both slider values are multiplied by UNIT_RATIO before they are compared with
        /// it.
        /// </summary>
        private const float m_MinRadius = 1900;
        #endregion

        #region 界面初始化区域
        /// <summary>
        /// Each limit is read with float.Parse from a (section, stair type, key) triple through
        /// ConfigFileMgr. A missing or non-numeric entry throws here, and because InitData calls
        /// this first, it does so before any stair is loaded into the panel.
        /// </summary>
        private void InitSliderLimitInfo()
        {
            #region LinearStair
            m_LinearMinTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LinearStair", "MinTotalPath"));
            m_LinearMaxTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LinearStair", "MaxTotalPath"));
            m_LinearMinStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LinearStair", "MinStepLength"));
            m_LinearMaxStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LinearStair", "MaxStepLength"));
            m_LinearMinStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LinearStair", "MinStepWidth"));
            m_LinearMaxStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LinearStair", "MaxStepWidth"));
            #endregion

            #region LTypeStair
            m_LTypeMinTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LTypeStair", "MinTotalPath"));
            m_LTypeMaxTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LTypeStair", "MaxTotalPath"));
            m_LTypeMinStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LTypeStair", "MinStepLength"));
            m_LTypeMaxStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LTypeStair", "MaxStepLength"));
            m_LTypeMinStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LTypeStair", "MinStepWidth"));
            m_LTypeMaxStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "LTypeStair", "MaxStepWidth"));
            #endregion

            #region UTypeStair
            m_UTypeMinTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MinTotalPath"));
            m_UTypeMaxTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MaxTotalPath"));
            m_UTypeMinStairwayWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MinStairwayWidth"));
            m_UTypeMaxStairwayWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MaxStairwayWidth"));
            m_UTypeMinStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MinStepLength"));
            m_UTypeMaxStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MaxStepLength"));
            m_UTypeMinStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MinStepWidth"));
            m_UTypeMaxStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "UTypeStair", "MaxStepWidth"));
            #endregion

            #region U3TypeStair
            m_U3TypeMinTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "U3TypeStair", "MinTotalPath"));
            m_U3TypeMaxTotalPath = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "U3TypeStair", "MaxTotalPath"));
            m_U3TypeMinStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "U3TypeStair", "MinStepLength"));
            m_U3TypeMaxStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "U3TypeStair", "MaxStepLength"));
            m_U3TypeMinStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "U3TypeStair", "MinStepWidth"));
            m_U3TypeMaxStepWidth = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "U3TypeStair", "MaxStepWidth"));
            #endregion

            #region SteleSpiStair
            m_SteleSpiMinRadius = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MinRadius"));
            m_SteleSpiMaxRadius = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MaxRadius"));
            m_SteleSpiMinTotalAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MinTotalAngle"));
            m_SteleSpiMaxTotalAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MaxTotalAngle"));
            m_SteleSpiMinStepAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MinStepAngle"));
            m_SteleSpiMaxStepAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MaxStepAngle"));
            m_SteleSpiMinStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MinStepLength"));
            m_SteleSpiMaxStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "SteleSpiStair", "MaxStepLength"));
            #endregion

            #region CavitySpiStair
            m_CavitySpiMinRadius = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MinRadius"));
            m_CavitySpiMaxRadius = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MaxRadius"));
            m_CavitySpiMinTotalAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MinTotalAngle"));
            m_CavitySpiMaxTotalAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MaxTotalAngle"));
            m_CavitySpiMinStepAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MinStepAngle"));
            m_CavitySpiMaxStepAngle = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MaxStepAngle"));
            m_CavitySpiMinStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MinStepLength"));
            m_CavitySpiMaxStepLength = float.Parse(MinoLix.Core.TSingleton<MinoLix.Manager.ConfigMgr.ConfigFileMgr>.Instance().GetValue("StairParameter", "CavitySpiStair", "MaxStepLength"));
            #endregion
        }

        /// <summary>
        /// 重写基类窗体初始化方法
        /// </summary>
        protected override void PostInit()
        {
            // Base initialisation runs first. The button, slider-press and toggle handlers below
            // are attached once per panel, whereas each control's value-change and end-edit
            // listeners are re-attached every time it is loaded.
            base.PostInit();

            // Each button click runs its own DoAction, so every click is a separate undo step.
            // Rotation and angles move by 1, lengths by 0.001 model units.
            UIEventListener.Get(m_btnRotateAdd).onClick = (GameObject obj) => { OnAddRotateBtn(1); };
            UIEventListener.Get(m_btnRotateDown).onClick = (GameObject obj) => { OnAddRotateBtn(-1); };
            UIEventListener.Get(m_btnStairwayPathAdd).onClick = (GameObject obj) => { OnAddTotalPathBtn(0.001f); };
            UIEventListener.Get(m_btnStairwayPathDown).onClick = (GameObject obj) => { OnAddTotalPathBtn(-0.001f); };
            UIEventListener.Get(m_btnStairwayWidthAdd).onClick = (GameObject obj) => { OnAddStairwayWidthBtn(0.001f); };
            UIEventListener.Get(m_btnStairwayWidthDown).onClick = (GameObject obj) => { OnAddStairwayWidthBtn(-0.001f); };
            UIEventListener.Get(m_btnStepLengthAdd).onClick = (GameObject obj) => { OnAddLengthBtn(0.001f); };
            UIEventListener.Get(m_btnStepLengthDown).onClick = (GameObject obj) => { OnAddLengthBtn(-0.001f); };
            UIEventListener.Get(m_btnStepWidthAdd).onClick = (GameObject obj) => { OnAddWidthBtn(0.001f); };
            UIEventListener.Get(m_btnStepWidthDown).onClick = (GameObject obj) => { OnAddWidthBtn(-0.001f); };
            UIEventListener.Get(m_btnSpiRotateAdd).onClick = (GameObject obj) => { OnAddSpiRotateBtn(1); };
            UIEventListener.Get(m_btnSpiRotateDown).onClick = (GameObject obj) => { OnAddSpiRotateBtn(-1); };
            UIEventListener.Get(m_btnRadiusAdd).onClick = (GameObject obj) => { OnAddRadiusBtn(0.001f); };
            UIEventListener.Get(m_btnRadiusDown).onClick = (GameObject obj) => { OnAddRadiusBtn(-0.001f); };
            UIEventListener.Get(m_btnTotalAngleAdd).onClick = (GameObject obj) => { OnAddTotalAngleBtn(1); };
            UIEventListener.Get(m_btnTotalAngleDown).onClick = (GameObject obj) => { OnAddTotalAngleBtn(-1); };
            UIEventListener.Get(m_btnStepAngleAdd).onClick = (GameObject obj) => { OnAddStepAngleBtn(1); };
            UIEventListener.Get(m_btnStepAngleDown).onClick = (GameObject obj) => { OnAddStepAngleBtn(-1); };
            UIEventListener.Get(m_btnSpiStepLengthAdd).onClick = (GameObject obj) => { OnAddSpiStepLengthBtn(0.001f); };
            UIEventListener.Get(m_btnSpiStepLengthDown).onClick = (GameObject obj) => { OnAddSpiStepLengthBtn(-0.001f); };

            // A slider drag becomes one undo step. Pressing begins the action, every value change
            // during the drag reaches the slider's value-changed handler, and releasing calls
            // EndAction through OnSliderButtonUp.
            UIEventListener.Get(m_sliderRotate.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sliderRotate.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderStairwayPath.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sliderStairwayPath.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderStairwayWidth.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sliderStairwayWidth.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderStepLength.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sliderStepLength.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderStepWidth.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sliderStepWidth.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderSpiRotate.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sliderSpiRotate.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sldInnerRadius.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sldInnerRadius.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sldTotalAngle.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sldTotalAngle.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sldStepAngle.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sldStepAngle.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sldSpiStepLength.gameObject).onDown = (GameObject obj) => { BeginAction<StairPropertyChangeAction>(); };
            UIEventListener.Get(m_sldSpiStepLength.gameObject).onUp = OnSliderButtonUp;

            // Toggles are driven by their onClick handlers, which set both toggles of the pair and
            // record the change as an action.
            UIEventListener.Get(m_tglStairHollow.gameObject).onClick = OnClickStairHollow;
            UIEventListener.Get(m_tglStairSolid.gameObject).onClick = OnClickStairSolid;
            UIEventListener.Get(m_tglTurnLeft.gameObject).onClick = OnClickTurnLeft;
            UIEventListener.Get(m_tglTurnRight.gameObject).onClick = OnClickTurnRight;
            UIEventListener.Get(m_tglSpiTurnLeft.gameObject).onClick = OnClickSpiTurnLeft;
            UIEventListener.Get(m_tglSpiTurnRight.gameObject).onClick = OnClickSpiTurnRight;
        }

        /// <summary>
        /// The rotation range is hard-coded to a full turn rather than read from config.
        /// </summary>
        private void InitRotateSlider()
        {
            m_sliderRotate.maxValue = 360f;
            m_sliderRotate.minValue = 0f;
        }

        /// <summary>
        /// Applies the total-path range for the four straight types. Spiral types fall to the
        /// default case and leave the range as it was.
        /// </summary>
        private void InitTotalPathSlider(StairType type)
        {
            switch (type)
            {
                case StairType.LinearStair:
                    SetSliderPathRange(m_LinearMinTotalPath, m_LinearMaxTotalPath);
                    break;
                case StairType.LTypeStair:
                    SetSliderPathRange(m_LTypeMinTotalPath, m_LTypeMaxTotalPath);
                    break;
                case StairType.UTypeStair:
                    SetSliderPathRange(m_UTypeMinTotalPath, m_UTypeMaxTotalPath);
                    break;
                case StairType.U3TypeStair:
                    SetSliderPathRange(m_U3TypeMinTotalPath, m_U3TypeMaxTotalPath);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The type argument is not consulted; the U-type limits are applied. InitUI and OnNotify
        /// call this through InitStairwayWidth only for U-type stairs.
        /// </summary>
        private void InitStairwayWidthSlider(StairType type)
        {
            SetSliderStairwayWidthRange(m_UTypeMinStairwayWidth, m_UTypeMaxStairwayWidth);
        }

        /// <summary>
        /// Same per-type selection as InitTotalPathSlider. For U-type stairs, InitStepLength later
        /// narrows the maximum to half the stairway width.
        /// </summary>
        private void InitLengthSlider(StairType type)
        {
            switch (type)
            {
                case StairType.LinearStair:
                    SetSliderLengthRange(m_LinearMinStepLength, m_LinearMaxStepLength);
                    break;
                case StairType.LTypeStair:
                    SetSliderLengthRange(m_LTypeMinStepLength, m_LTypeMaxStepLength);
                    break;
                case StairType.UTypeStair:
                    SetSliderLengthRange(m_UTypeMinStepLength, m_UTypeMaxStepLength);
                    break;
                case StairType.U3TypeStair:
                    SetSliderLengthRange(m_U3TypeMinStepLength, m_U3TypeMaxStepLength);
                    break;
                default:
                    break;
            }
        }

        private void InitWidthSlider(StairType type)
        {
            switch (type)
            {
                case StairType.LinearStair:
                    SetSliderWidthRange(m_LinearMinStepWidth, m_LinearMaxStepWidth);
                    break;
                case StairType.LTypeStair:
                    SetSliderWidthRange(m_LTypeMinStepWidth, m_LTypeMaxStepWidth);
                    break;
                case StairType.UTypeStair:
                    SetSliderWidthRange(m_UTypeMinStepWidth, m_UTypeMaxStepWidth);
                    break;
                case StairType.U3TypeStair:
                    SetSliderWidthRange(m_U3TypeMinStepWidth, m_U3TypeMaxStepWidth);
                    break;
                default:
                    break;
            }
        }

        private void InitSpiRotateSlider()
        {
            m_sliderSpiRotate.maxValue = 360f;
            m_sliderSpiRotate.minValue = 0f;
        }

        /// <summary>
        /// These helpers set only the range. Unity's Slider clamps its current value when a bound
        /// moves past it.
        /// </summary>
        private void InitRadiusSld(float minValue, float maxValue)
        {
            m_sldInnerRadius.maxValue = maxValue;
            m_sldInnerRadius.minValue = minValue;
        }

        private void InitTotalAngleSld(float minValue, float maxValue)
        {
            m_sldTotalAngle.maxValue = maxValue;
            m_sldTotalAngle.minValue = minValue;
        }

        private void InitStepAngleSld(float minValue, float maxValue)
        {
            m_sldStepAngle.maxValue = maxValue;
            m_sldStepAngle.minValue = minValue;
        }

        private void InitSpiStepLengthSld(float minValue, float maxValue)
        {
            m_sldSpiStepLength.maxValue = maxValue;
            m_sldSpiStepLength.minValue = minValue;
        }
        #endregion

        #region 数据滑条控件处理
        protected override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// Detaches from the stair so a hidden panel receives no further notifications. m_StairBase
        /// must already have been set by InitData.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            m_StairBase.RemoveObserver(this);
        }

        #region rotation控件处理
        /// <summary>
        /// Listeners are cleared before loading, so writing the stair's angle into the slider and
        /// field does not run RotateValueCheck. The field shows whole degrees with "f0", so 89.6
        /// appears as 90.
        /// </summary>
        private void InitRotate()
        {
            ClearRotateListener();

            InitRotateSlider();
            float rotation = m_StairBase.GetAngle();
            m_sliderRotate.value = rotation;
            m_inputRotate.GetComponent<InputField>().text = rotation.ToString("f0");

            AddRotateListener();
        }
        private void AddRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputRotate, new UIEventListener.InputOnEndEdit(OnSetRotateText));
            UIEventListener.AddSliderOnValueChanged(m_sliderRotate.gameObject, new UIEventListener.SliderValueChanged(RotateValueCheck));
        }

        /// <summary>
        /// Passing null removes the listener. Each Init* method calls its Clear* before loading
        /// values and its Add* afterwards.
        /// </summary>
        private void ClearRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputRotate, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderRotate.gameObject, null);
        }

        /// <summary>
        /// Slider value-changed handler. It writes the angle straight to the stair and echoes it
        /// unrounded, unlike the whole-number text shown by InitRotate.
        /// </summary>
        private void RotateValueCheck(float fValue)
        {
            m_StairBase.SetAngle(fValue);
            m_inputRotate.GetComponent<InputField>().text = fValue.ToString();
        }

        /// <summary>
        /// Non-numbers and values outside the slider's 0–360 range restore the stair's angle in the
        /// field. A valid value is applied by moving the slider inside DoAction, so
        /// RotateValueCheck performs the write under a single undo step.
        /// </summary>
        private void OnSetRotateText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_sliderRotate.maxValue || fNewValue < m_sliderRotate.minValue)
            {
                float newValue = m_StairBase.GetAngle();
                m_inputRotate.GetComponent<InputField>().text = newValue.ToString();
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sliderRotate.value = fNewValue; });
        }

        /// <summary>
        /// The slider clamps to its range, so pressing plus at 360 leaves the value at 360.
        /// </summary>
        private void OnAddRotateBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sliderRotate.value += fDelta; });
        }
        #endregion

        #region totalPath控件处理
        /// <summary>
        /// The range is set before the value, so the stair's path is clamped against this type's
        /// limits rather than those left by a previously shown stair.
        /// </summary>
        private void InitTotalPath()
        {
            ClearTotalPathListener();

            InitTotalPathSlider(m_StairType);
            // The cast to StairDefaultBase assumes a straight type; InitUI and OnNotify call this
            // only for those types.
            float fTotalPath = (m_StairBase as StairDefaultBase).GetTotalPath();
            m_sliderStairwayPath.value = fTotalPath;
            m_inputStairwayPath.GetComponent<EmInputField>().SetText(fTotalPath);

            AddTotalPathListener();
        }
        private void AddTotalPathListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStairwayPath, new UIEventListener.InputOnEndEdit(OnSetTotalPathText));
            UIEventListener.AddSliderOnValueChanged(m_sliderStairwayPath.gameObject, new UIEventListener.SliderValueChanged(TotalPathValueCheck));
        }

        private void ClearTotalPathListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStairwayPath, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderStairwayPath.gameObject, null);
        }

        /// <summary>
        /// The typed value is in display units. It is compared with the slider bounds times
        /// UNIT_RATIO, allowing 0.001 either side so that typing exactly the displayed bound still
        /// passes despite float rounding. It is divided back by UNIT_RATIO when assigned to the
        /// slider.
        /// </summary>
        private void OnSetTotalPathText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue - m_sliderStairwayPath.maxValue * DefaultProperty.UNIT_RATIO > 0.001f || m_sliderStairwayPath.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                float fNewStepNum = (m_StairBase as StairDefaultBase).GetTotalPath();
                m_inputStairwayPath.GetComponent<EmInputField>().SetText(fNewStepNum);
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sliderStairwayPath.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// Writes the new path to the stair first. For U-type stairs it then re-checks the stairway
        /// width: if the width now exceeds the path minus three step widths, the width is lowered
        /// to that limit in the stair and the field. The width slider is not moved by this step.
        /// </summary>
        private void TotalPathValueCheck(float fValue)
        {
            (m_StairBase as StairDefaultBase).SetTotalPath(fValue);
            m_inputStairwayPath.GetComponent<EmInputField>().SetText(fValue);

            if (m_StairBase is UTypeStair)
            {
                var stair = m_StairBase as UTypeStair;
                // StairWayWidthValid works in display units, hence the multiply here and the
                // divide when writing back.
                float stairwayWidth = stair.GetStairwayWidth() * DefaultProperty.UNIT_RATIO;
                if (!StairWayWidthValid(ref stairwayWidth))
                {
                    stair.SetStairwayWidth(stairwayWidth / DefaultProperty.UNIT_RATIO);
                    m_inputStairwayWidth.GetComponent<EmInputField>().SetText(stairwayWidth / DefaultProperty.UNIT_RATIO);
                }
            }

            // Both landing positions are re-derived from the new step count. Any position the user
            // typed earlier is overwritten.
            ResetStepNumber();
            AutoSetPlatformStep();
            if (m_StairType == StairType.U3TypeStair)
            {
                AutoSetSecondPlatformStep();
            }
        }

        private void OnAddTotalPathBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sliderStairwayPath.value += fDelta; });
        }
        #endregion

        #region StairwayWidth控件处理
        /// <summary>
        /// Used for U-type stairs only. It applies the U-type width limits and casts to UTypeStair.
        /// </summary>
        private void InitStairwayWidth()
        {
            ClearStairwayWidthListener();

            InitStairwayWidthSlider(m_StairType);
            float fStairwayWidth = (m_StairBase as UTypeStair).GetStairwayWidth();
            m_sliderStairwayWidth.value = fStairwayWidth;
            m_inputStairwayWidth.GetComponent<EmInputField>().SetText(fStairwayWidth);

            AddStairwayWidthListener();
        }
        private void AddStairwayWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStairwayWidth, new UIEventListener.InputOnEndEdit(OnSetStairwayWidthText));
            UIEventListener.AddSliderOnValueChanged(m_sliderStairwayWidth.gameObject, new UIEventListener.SliderValueChanged(StairwayWidthValueCheck));
        }

        private void ClearStairwayWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStairwayWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderStairwayWidth.gameObject, null);
        }

        /// <summary>
        /// Rejects non-numbers and values more than 0.001 below the slider minimum. The upper bound
        /// is not the slider maximum but the geometric limit from StairWayWidthValid. Any rejection
        /// restores the stair's current width in the field.
        /// </summary>
        private void OnSetStairwayWidthText(string strValue)
        {
            float fNewValue = 0;
            bool valid = true;
            if (!float.TryParse(strValue, out fNewValue) || m_sliderStairwayWidth.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                valid = false;
            }
            // Evaluated even when the first check has already failed. A value that is too large is
            // clamped, and the clamped maximum is reported in whole display units through
            // UIHelper.
            if (!StairWayWidthValid(ref fNewValue))
            {
                valid = false;
                TSingleton<UIHelper>.Instance().LogMessage("当前设置最大值为 ：" + fNewValue.ToString("f0"), MessageColor.Black);
            }

            if (valid == false)
            {
                float fNewStepNum = (m_StairBase as UTypeStair).GetStairwayWidth();
                m_inputStairwayWidth.GetComponent<EmInputField>().SetText(fNewStepNum);
                return;
            }

            // Inside one action, a value below the slider maximum simply moves the slider, whose
            // handler writes the stair. At or above the maximum, the slider is set to its maximum
            // (only if it is not already there), and StairwayWidthValueCheck is then called with
            // the typed value itself. This lets the stair hold a width above the slider range but
            // within the geometric limit.
            DoAction<StairPropertyChangeAction>(() => {
                if (m_sliderStairwayWidth.maxValue > fNewValue / DefaultProperty.UNIT_RATIO)
                {
                    m_sliderStairwayWidth.value = fNewValue / DefaultProperty.UNIT_RATIO;
                }
                else
                {
                    if (m_sliderStairwayWidth.value != m_sliderStairwayWidth.maxValue)
                    {
                        m_sliderStairwayWidth.value = m_sliderStairwayWidth.maxValue;
                    }
                    StairwayWidthValueCheck(fNewValue / DefaultProperty.UNIT_RATIO);
                }
                InitStepNumber();
            });
        }

        /// <summary>
        /// value is in display units and is compared with the total path minus three step widths,
        /// scaled by UNIT_RATIO. For example, a path of 4.0 with a step width of 0.3 gives a limit
        /// of 3.1 model units. A larger value is replaced by that limit and false is returned;
        /// otherwise value is untouched and true is returned. Casts to UTypeStair.
        /// </summary>
        private bool StairWayWidthValid(ref float value)
        {
            var stair = m_StairBase as UTypeStair;
            float validMaxValue = (stair.GetTotalPath() - 3 * stair.GetStepWidth());
            if (value > validMaxValue * DefaultProperty.UNIT_RATIO)
            {
                value = validMaxValue * DefaultProperty.UNIT_RATIO;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the width, then caps the step-length slider at half the width. This clamps a
        /// larger current step length on the slider. The step count and the first landing position
        /// are refreshed afterwards, but the height label is not.
        /// </summary>
        private void StairwayWidthValueCheck(float fValue)
        {
            var size = m_StairBase.GetSize();
            (m_StairBase as UTypeStair).SetStairwayWidth(fValue);
            m_inputStairwayWidth.GetComponent<EmInputField>().SetText(fValue);

            m_sliderStepLength.maxValue = fValue / 2;

            InitStepNumber();
            AutoSetPlatformStep();
        }

        private void OnAddStairwayWidthBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sliderStairwayWidth.value += fDelta; });
        }
        #endregion

        #region style控件处理
        /// <summary>
        /// Mirrors the hollow flag into the two toggles by setting isOn. The toggles' handlers are
        /// registered on click, and are not run by these assignments.
        /// </summary>
        private void InitStairwayStyle()
        {
            if ((m_StairBase as StairDefaultBase).GetIsHollow() == true)
            {
                m_tglStairHollow.isOn = true;
                m_tglStairSolid.isOn = false;
            }
            else
            {
                m_tglStairHollow.isOn = false;
                m_tglStairSolid.isOn = true;
            }
        }
        #endregion

        #region StepLength控件处理
        /// <summary>
        /// For the U type, the maximum is narrowed to half the stairway width after the value has
        /// been loaded. Because listeners are still cleared at this point, a stored length above
        /// that bound can be clamped on the slider without being written back to the stair.
        /// </summary>
        private void InitStepLength()
        {
            ClearLengthListener();

            InitLengthSlider(m_StairType);
            float fStepLength = (m_StairBase as StairDefaultBase).GetStepLength();
            m_sliderStepLength.value = fStepLength;
            m_inputStepLength.GetComponent<EmInputField>().SetText(fStepLength);
            if (m_StairType == StairType.UTypeStair)
            {
                m_sliderStepLength.maxValue = (m_StairBase as UTypeStair).GetStairwayWidth() / 2;
            }

            AddLengthListener();
        }
        private void AddLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStepLength, new UIEventListener.InputOnEndEdit(OnSetLengthText));
            UIEventListener.AddSliderOnValueChanged(m_sliderStepLength.gameObject, new UIEventListener.SliderValueChanged(LengthValueCheck));
        }

        private void ClearLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStepLength, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderStepLength.gameObject, null);
        }

        /// <summary>
        /// This check has no 0.001 tolerance, unlike the path and radius fields. The typed display
        /// value must lie within min and max times UNIT_RATIO exactly.
        /// </summary>
        private void OnSetLengthText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_sliderStepLength.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_sliderStepLength.minValue * DefaultProperty.UNIT_RATIO)
            {
                float fNewStepLength = (m_StairBase as StairDefaultBase).GetStepLength();
                m_inputStepLength.GetComponent<EmInputField>().SetText(fNewStepLength);
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sliderStepLength.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// Writes the step length, then refreshes the step count and height labels and re-derives
        /// the landing positions, the same sequence TotalPathValueCheck uses.
        /// </summary>
        private void LengthValueCheck(float fValue)
        {
            var size = m_StairBase.GetSize();
            (m_StairBase as StairDefaultBase).SetStepLength(fValue);
            m_inputStepLength.GetComponent<EmInputField>().SetText(fValue);

            ResetStepNumber();
            AutoSetPlatformStep();
            if (m_StairType == StairType.U3TypeStair)
            {
                AutoSetSecondPlatformStep();
            }
        }

        private void OnAddLengthBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sliderStepLength.value += fDelta; });
        }
        #endregion

        #region StepWidth控件处理
        /// <summary>
        /// The field is filled from the slider after the assignment, so it shows the value clamped
        /// to this type's range rather than the raw stair value.
        /// </summary>
        private void InitStepWidth()
        {
            ClearWidthListener();

            InitWidthSlider(m_StairType);
            m_sliderStepWidth.value = (m_StairBase as StairDefaultBase).GetStepWidth();
            m_inputStepWidth.GetComponent<EmInputField>().SetText(m_sliderStepWidth.value);

            AddWidthListener();
        }
        private void AddWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStepWidth, new UIEventListener.InputOnEndEdit(OnSetWidthText));
            UIEventListener.AddSliderOnValueChanged(m_sliderStepWidth.gameObject, new UIEventListener.SliderValueChanged(WidthValueCheck));
        }

        private void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputStepWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderStepWidth.gameObject, null);
        }

        private void OnSetWidthText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_sliderStepWidth.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_sliderStepWidth.minValue * DefaultProperty.UNIT_RATIO)
            {
                float fNewStepWidth = (m_StairBase as StairDefaultBase).GetStepWidth();
                m_inputStepWidth.GetComponent<EmInputField>().SetText(fNewStepWidth);
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sliderStepWidth.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// After the stair is written, the count and height labels and the landing positions are
        /// re-read and re-derived from it.
        /// </summary>
        private void WidthValueCheck(float fValue)
        {
            m_inputStepWidth.GetComponent<EmInputField>().SetText(fValue);
            (m_StairBase as StairDefaultBase).SetStepWidth(fValue);

            ResetStepNumber();
            AutoSetPlatformStep();
            if (m_StairType == StairType.U3TypeStair)
            {
                AutoSetSecondPlatformStep();
            }
        }

        private void OnAddWidthBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sliderStepWidth.value += fDelta; });
        }
        #endregion

        #region StepNumber控件处理
        /// <summary>
        /// Shows GetStepNum unformatted, through float.ToString.
        /// </summary>
        private void InitStepNumber()
        {
            float step = m_StairBase.GetStepNum();
            m_textStepNum.text = step.ToString();
        }

        /// <summary>
        /// Public, so both labels can be refreshed from outside. It runs after straight-stair edits
        /// that can change the count.
        /// </summary>
        public void ResetStepNumber()
        {
            InitStepNumber();
            InitStepHeight();
        }
        #endregion

        #region StepHeight控件处理
        /// <summary>
        /// Height is shown in display units, using DefaultProperty.UNIT_DECIMAL_DIGITS as the
        /// format string.
        /// </summary>
        private void InitStepHeight()
        {
            float height = m_StairBase.GetStepHeight();
            m_textStepHeight.text = (height * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
        }
        #endregion

        #region PlatformStep控件处理
        /// <summary>
        /// Loads the first landing's position without firing OnSetPlatformStep, by clearing its
        /// end-edit listener around the assignment.
        /// </summary>
        private void InitPlatformStep()
        {
            ClearStepListener();

            float fStepNum = (m_StairBase as StairDefaultBase).GetPlatformStep();
            m_inputPlatformStep.text = fStepNum.ToString();

            AddStepListener();
        }
        private void AddStepListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputPlatformStep.gameObject, new UIEventListener.InputOnEndEdit(OnSetPlatformStep));
        }

        private void ClearStepListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputPlatformStep.gameObject, null);
        }

        /// <summary>
        /// Places the first landing from the current step count. Linear stairs get 0. L and U types
        /// get the middle step rounded up, e.g. 15 steps give ceil(7.5) = 8. The three-flight U
        /// puts the landing after one third of the steps that are on neither landing, e.g. 20 steps
        /// with 2 and 2 landing steps give ceil(16/3 + 1) = ceil(6.33) = 7.
        /// </summary>
        private void AutoSetPlatformStep()
        {
            int step = 0;
            StairDefaultBase stair = m_StairBase as StairDefaultBase;
            switch (m_StairType)
            {
                case StairType.LinearStair:
                    step = 0;
                    break;
                case StairType.LTypeStair:
                    step = (int)System.Math.Ceiling((double)(stair.GetStepNum() / 2f));
                    break;
                case StairType.UTypeStair:
                    step = (int)System.Math.Ceiling((double)(stair.GetStepNum() / 2f));
                    break;
                case StairType.U3TypeStair:
                    U3TypeStair s = stair as U3TypeStair;
                    step = (int)System.Math.Ceiling((double)((s.GetStepNum() - s.GetPlatformStepNum() - s.GetSecondPlatformStepNum()) / 3f + 1f));
                    break;
            }

            // Written directly, with no DoAction of its own, so it becomes part of whatever action
            // the calling handler is inside.
            stair.SetPlatformStep(step);
            m_inputPlatformStep.text = step.ToString();
        }

        /// <summary>
        /// Accepts an integer position only if the landing and its steps end before the last step,
        /// i.e. value + landing count &lt; total. Linear stairs allow 0 upward; L and U types allow
        /// 2 upward. For the three-flight U, the first landing must instead end before the second
        /// begins; e.g. with the second landing at 14 and 2 landing steps, 11 is the largest
        /// position accepted.
        /// </summary>
        private void OnSetPlatformStep(string strValue)
        {
            // 判断数据是否有效
            int fNewValue = 0;
            StairDefaultBase stairDefault = m_StairBase as StairDefaultBase;
            if (m_StairType != StairType.U3TypeStair)
            {
                switch (m_StairType)
                {
                    case StairType.LinearStair:
                        if (!int.TryParse(strValue, out fNewValue) || fNewValue + stairDefault.GetPlatformStepNum() >= m_StairBase.GetStepNum() || fNewValue < 0)
                        {
                            m_inputPlatformStep.text = (stairDefault.GetPlatformStep()).ToString();
                            return;
                        }
                        break;
                    default:
                        if (!int.TryParse(strValue, out fNewValue) || fNewValue + stairDefault.GetPlatformStepNum() >= m_StairBase.GetStepNum() || fNewValue < 2)
                        {
                            m_inputPlatformStep.text = (stairDefault.GetPlatformStep()).ToString();
                            return;
                        }
                        break;
                }
            }
            else
            {
                U3TypeStair stair = m_StairBase as U3TypeStair;
                if (!int.TryParse(strValue, out fNewValue) || fNewValue + stair.GetPlatformStepNum() >= stair.GetSecondPlatformStep() || fNewValue < 2)
                {
                    m_inputPlatformStep.text = (stairDefault.GetPlatformStep()).ToString();
                    return;
                }
            }

            // Re-parses strValue, which has already passed int.TryParse above, and applies it in a
            // single action.
            DoAction<StairPropertyChangeAction>(() => { stairDefault.SetPlatformStep(int.Parse(strValue)); });
        }
        #endregion

        #region PlatformStepNumber控件处理
        private void InitPlatformStepNum()
        {
            ClearStepNumListener();

            float fStepNum = (m_StairBase as StairDefaultBase).GetPlatformStepNum();
            m_inputPlatformStepNum.text = fStepNum.ToString();

            AddStepNumListener();
        }
        private void AddStepNumListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputPlatformStepNum.gameObject, new UIEventListener.InputOnEndEdit(OnSetPlatformStepNum));
        }

        private void ClearStepNumListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputPlatformStepNum.gameObject, null);
        }

        /// <summary>
        /// For the three-flight U, the first landing must also end before the second landing
        /// starts. Every type then needs a non-negative count with position + count not above the
        /// total; e.g. a landing at 8 on a 15-step stair allows up to 7. This bound allows
        /// equality, whereas OnSetPlatformStep requires position + count to be strictly below the
        /// total.
        /// </summary>
        private void OnSetPlatformStepNum(string strValue)
        {
            // 判断数据是否有效
            int fNewValue = 0;
            StairDefaultBase stairDefault = m_StairBase as StairDefaultBase;
            if (stairDefault is U3TypeStair)
            {
                U3TypeStair stair = stairDefault as U3TypeStair;
                if (!int.TryParse(strValue, out fNewValue) || fNewValue + stairDefault.GetPlatformStep() >= stair.GetSecondPlatformStep() || fNewValue < 0)
                {
                    m_inputPlatformStepNum.text = (stairDefault.GetPlatformStepNum()).ToString();
                    return;
                }
            }

            if (!int.TryParse(strValue, out fNewValue) || fNewValue + stairDefault.GetPlatformStep() > m_StairBase.GetStepNum() || fNewValue < 0)
            {
                m_inputPlatformStepNum.text = (stairDefault.GetPlatformStepNum()).ToString();
                return;
            }

            // The field is set before the action. ResetStepNumber runs after EndAction, once the
            // panel is an observer again, and reads the count the stair reports after the change.
            m_inputPlatformStepNum.text = strValue;
            DoAction<StairPropertyChangeAction>(() => { stairDefault.SetPlatformStepNum(int.Parse(strValue)); });

            ResetStepNumber();
        }
        #endregion

        #region SecondPlatformStep控件处理
        /// <summary>
        /// Used for the three-flight U type only; casts to U3TypeStair.
        /// </summary>
        private void InitSecondPlatformStep()
        {
            ClearSecondStepListener();

            U3TypeStair stair = m_StairBase as U3TypeStair;
            float fStepNum = stair.GetSecondPlatformStep();
            m_inputSecondPlatformStep.text = fStepNum.ToString();

            AddSecondStepListener();
        }
        private void AddSecondStepListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputSecondPlatformStep.gameObject, new UIEventListener.InputOnEndEdit(OnSetSecondPlatformStep));
        }

        private void ClearSecondStepListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputSecondPlatformStep.gameObject, null);
        }

        /// <summary>
        /// Places the second landing two thirds of the way through the steps that are on neither
        /// landing, shifted past the first landing's steps plus one. Example: 20 steps with 2 and 2
        /// landing steps give ceil(16/3 × 2) = ceil(10.67) = 11, plus 2, plus 1, which is 14.
        /// </summary>
        private void AutoSetSecondPlatformStep()
        {
            int step = 0;
            U3TypeStair stair = m_StairBase as U3TypeStair;
            step = (int)System.Math.Ceiling((double)((stair.GetStepNum() - stair.GetPlatformStepNum() - stair.GetSecondPlatformStepNum()) / 3f * 2f)) + stair.GetPlatformStepNum() + 1;

            stair.SetSecondPlatformStep(step);
            m_inputSecondPlatformStep.text = step.ToString();
        }

        /// <summary>
        /// The second landing must start at or after the end of the first landing plus one, and its
        /// steps must fit within the total: value + second count ≤ total. Example: first landing at
        /// 7 with 2 steps, 20 steps in total and 2 second-landing steps accept positions 10 through
        /// 18.
        /// </summary>
        private void OnSetSecondPlatformStep(string strValue)
        {
            // 判断数据是否有效
            int fNewValue = 0;
            U3TypeStair stair = m_StairBase as U3TypeStair;
            if (!int.TryParse(strValue, out fNewValue) || fNewValue + stair.GetSecondPlatformStepNum() - 1 > stair.GetStepNum() - 1 || fNewValue < (stair.GetPlatformStep() + stair.GetPlatformStepNum() + 1))
            {
                m_inputSecondPlatformStep.text = (stair.GetSecondPlatformStep()).ToString();
                return;
            }

            // The field is updated before the action. Unlike the two count handlers, this one does
            // not call ResetStepNumber afterwards.
            m_inputSecondPlatformStep.text = strValue;
            DoAction<StairPropertyChangeAction>(() => { stair.SetSecondPlatformStep(int.Parse(strValue)); });
        }
        #endregion

        #region SecondPlatformStepNumber控件处理
        private void InitSecondPlatformStepNum()
        {
            ClearSecondStepNumListener();

            U3TypeStair stair = m_StairBase as U3TypeStair;
            float fStepNum = stair.GetSecondPlatformStepNum();
            m_inputSecondPlatformStepNum.text = fStepNum.ToString();

            AddSecondStepNumListener();
        }
        private void AddSecondStepNumListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputSecondPlatformStepNum.gameObject, new UIEventListener.InputOnEndEdit(OnSetSecondPlatformStepNum));
        }

        private void ClearSecondStepNumListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputSecondPlatformStepNum.gameObject, null);
        }

        /// <summary>
        /// Requires at least one step, and the second landing's position plus its count must stay
        /// below the total. For example, a second landing at 14 on a 20-step stair allows up to 5
        /// steps.
        /// </summary>
        private void OnSetSecondPlatformStepNum(string strValue)
        {
            // 判断数据是否有效
            int fNewValue = 0;
            U3TypeStair stair = m_StairBase as U3TypeStair;
            if (!int.TryParse(strValue, out fNewValue) || fNewValue + stair.GetSecondPlatformStep() >= m_StairBase.GetStepNum() || fNewValue < 1)
            {
                m_inputSecondPlatformStepNum.text = (stair.GetSecondPlatformStepNum()).ToString();
                return;
            }

            m_inputSecondPlatformStepNum.text = strValue;
            DoAction<StairPropertyChangeAction>(() => { stair.SetSecondPlatformStepNum(int.Parse(strValue)); });

            ResetStepNumber();
        }
        #endregion

        #region TurnDirection控件处理
        /// <summary>
        /// Starts from left so that a type without a turn direction leaves the toggles showing
        /// left. Each turning type exposes its own GetIsTurnLeft, so the cast follows m_StairType.
        /// </summary>
        private void InitTurnDir()
        {
            bool turnLeft = true;
            switch (m_StairType)
            {
                case StairType.LTypeStair:
                    turnLeft = (m_StairBase as LTypeStair).GetIsTurnLeft();
                    break;
                case StairType.UTypeStair:
                    turnLeft = (m_StairBase as UTypeStair).GetIsTurnLeft();
                    break;
                case StairType.U3TypeStair:
                    turnLeft = (m_StairBase as U3TypeStair).GetIsTurnLeft();
                    break;
            }

            if (turnLeft == true)
            {
                m_tglTurnLeft.isOn = true;
                m_tglTurnRight.isOn = false;
            }
            else
            {
                m_tglTurnLeft.isOn = false;
                m_tglTurnRight.isOn = true;
            }
        }
        #endregion
        #endregion

        #region 数据拉条旋梯控件处理
        #region SpiralStairRotate控件处理
        /// <summary>
        /// Same pattern as InitRotate, applied to the spiral panel's own slider and field. Both
        /// pairs read and write the same stair angle.
        /// </summary>
        private void InitSpiRotate()
        {
            ClearSpiRotateListener();

            InitSpiRotateSlider();
            float rotation = m_StairBase.GetAngle();
            m_sliderSpiRotate.value = rotation;
            m_inputSpiRotate.GetComponent<InputField>().text = rotation.ToString("f0");

            AddSpiRotateListener();
        }
        private void AddSpiRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputSpiRotate, new UIEventListener.InputOnEndEdit(OnSetSpiRotateText));
            UIEventListener.AddSliderOnValueChanged(m_sliderSpiRotate.gameObject, new UIEventListener.SliderValueChanged(SpiRotateValueCheck));
        }

        private void ClearSpiRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_inputSpiRotate, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderSpiRotate.gameObject, null);
        }

        /// <summary>
        /// Slider value-changed handler for the spiral rotation. It writes the angle and echoes it
        /// unrounded.
        /// </summary>
        private void SpiRotateValueCheck(float fValue)
        {
            m_StairBase.SetAngle(fValue);
            m_inputSpiRotate.GetComponent<InputField>().text = fValue.ToString();
        }

        /// <summary>
        /// Rejects non-numbers and values outside 0–360 by restoring the stored angle. A valid
        /// value moves the slider in one action.
        /// </summary>
        private void OnSetSpiRotateText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_sliderSpiRotate.maxValue || fNewValue < m_sliderSpiRotate.minValue)
            {
                float newValue = m_StairBase.GetAngle();
                m_inputSpiRotate.GetComponent<InputField>().text = newValue.ToString();
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sliderSpiRotate.value = fNewValue; });
        }

        private void OnAddSpiRotateBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sliderSpiRotate.value += fDelta; });
        }
        #endregion

        #region SpiralStairRadiu控件处理
        /// <summary>
        /// Resets the radius range to the configured limits before loading. Any minimum raised
        /// earlier by the hollow-spiral coupling is discarded until a later radius or step-length
        /// edit applies it again.
        /// </summary>
        private void InitRadius()
        {
            ClearRadiusListener();

            ResetSldRadiusRange();
            float radius = (m_StairBase as StairSpiralBase).GetRadius();
            m_sldInnerRadius.value = radius;
            m_iptInnerRadius.GetComponent<EmInputField>().SetText(radius);

            AddRadiusListener();
        }

        /// <summary>
        /// Spiral counterpart of the straight range helpers. Straight types leave the range as it
        /// was.
        /// </summary>
        private void ResetSldRadiusRange()
        {
            switch (m_StairType)
            {
                case StairType.SteleSpiStair:
                    InitRadiusSld(m_SteleSpiMinRadius, m_SteleSpiMaxRadius);
                    break;
                case StairType.CavitySpiStair:
                    InitRadiusSld(m_CavitySpiMinRadius, m_CavitySpiMaxRadius);
                    break;
                default:
                    break;
            }
        }

        private void AddRadiusListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptInnerRadius, new UIEventListener.InputOnEndEdit(OnSetRadiusText));
            UIEventListener.AddSliderOnValueChanged(m_sldInnerRadius.gameObject, new UIEventListener.SliderValueChanged(RadiusValueCheck));
        }

        private void ClearRadiusListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptInnerRadius, null);
            UIEventListener.AddSliderOnValueChanged(m_sldInnerRadius.gameObject, null);
        }

        /// <summary>
        /// For a hollow spiral, the radius minimum is first recomputed as m_MinRadius / UNIT_RATIO
        /// minus the current step length, so the check below enforces radius + step length ≥
        /// m_MinRadius in display units. This assignment can lower the minimum as well as raise it.
        /// Typed values are display units, checked with a 0.001 tolerance.
        /// </summary>
        private void OnSetRadiusText(string strValue)
        {
            if (!m_bStele)
            {
                m_sldInnerRadius.minValue = m_MinRadius / DefaultProperty.UNIT_RATIO - m_sldSpiStepLength.value;
            }

            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue - (m_sldInnerRadius.maxValue * DefaultProperty.UNIT_RATIO) > 0.001f || (m_sldInnerRadius.minValue * DefaultProperty.UNIT_RATIO) - fNewValue > 0.001f)
            {
                float fNewStepLength = (m_StairBase as StairSpiralBase).GetRadius();
                m_iptInnerRadius.GetComponent<EmInputField>().SetText(fNewStepLength);
                return;
            }
            // Within one action, moving the slider runs RadiusValueCheck, and the step-length
            // range is then recomputed from the typed radius.
            DoAction<StairPropertyChangeAction>(() => { m_sldInnerRadius.value = fNewValue / DefaultProperty.UNIT_RATIO; AutoSetSldStepLengthRange(fNewValue); });
        }

        /// <summary>
        /// For a hollow spiral, this only ever raises the radius minimum, to m_MinRadius minus the
        /// step length in display units, converted back to model units. The footprint is then set
        /// to a square of side 2 × (radius + step length), e.g. radius 0.5 and step length 0.9 give
        /// 2.8 × 2.8, before the radius itself is written.
        /// </summary>
        private void RadiusValueCheck(float fValue)
        {
            float num = (m_MinRadius - m_sldSpiStepLength.value * DefaultProperty.UNIT_RATIO) / DefaultProperty.UNIT_RATIO;
            if (!m_bStele && num > m_sldInnerRadius.minValue)
            {
                m_sldInnerRadius.minValue = num;
            }

            var RadiusStair = m_StairBase as StairSpiralBase;
            float fBaseLength = fValue + RadiusStair.GetSpiStepLength();
            m_StairBase.SetSize(new Vector2(fBaseLength * 2, fBaseLength * 2));
            (m_StairBase as StairSpiralBase).SetRadius(fValue);
            m_iptInnerRadius.GetComponent<EmInputField>().SetText(fValue);

            // The step-length range is recomputed from the new radius, passed in display units.
            AutoSetSldStepLengthRange(fValue * DefaultProperty.UNIT_RATIO);
        }

        private void OnAddRadiusBtn(float fDelta)
        {
            // The step-length range is recomputed from the slider's value after the slider has
            // clamped it.
            DoAction<StairPropertyChangeAction>(() => { m_sldInnerRadius.value += fDelta; AutoSetSldStepLengthRange(m_sldInnerRadius.value * DefaultProperty.UNIT_RATIO); });
        }

        /// <summary>
        /// value is the radius in display units. Does nothing for central-column spirals. Otherwise
        /// it restores the configured step-length range, raises the minimum to (m_MinRadius −
        /// radius) in model units when that is higher, widens the maximum to match if the two
        /// cross, and pulls the value down to the maximum. For example, a radius of 1500 display
        /// units lifts the minimum to the model equivalent of 400.
        /// </summary>
        private void AutoSetSldStepLengthRange(float value)
        {
            if (m_bStele)
            {
                return;
            }

            ResetSldStepLengthRange();
            if (m_sldSpiStepLength.minValue < (m_MinRadius - value) / DefaultProperty.UNIT_RATIO)
            {
                m_sldSpiStepLength.minValue = (m_MinRadius - value) / DefaultProperty.UNIT_RATIO;
            }
            if (m_sldSpiStepLength.minValue > m_sldSpiStepLength.maxValue)
            {
                m_sldSpiStepLength.maxValue = m_sldSpiStepLength.minValue;
            }
            if (m_sldSpiStepLength.value > m_sldSpiStepLength.maxValue)
            {
                m_sldSpiStepLength.value = m_sldSpiStepLength.maxValue;
            }
        }
        #endregion

        #region SpiralStairTotalAngle控件处理
        /// <summary>
        /// The upper bound is the smaller of the stair's CalcMaxTotalAngle and the configured
        /// maximum. It is recalculated on each load, so it follows the stair's current geometry.
        /// </summary>
        private void InitTotalAngle()
        {
            ClearTotalAngleListener();

            var stair = m_StairBase as StairSpiralBase;
            if (m_StairType == StairType.SteleSpiStair)
            {
                InitTotalAngleSld(m_SteleSpiMinTotalAngle, Mathf.Min(stair.CalcMaxTotalAngle(), m_SteleSpiMaxTotalAngle));
            }
            else if (m_StairType == StairType.CavitySpiStair)
            {
                InitTotalAngleSld(m_CavitySpiMinTotalAngle, Mathf.Min(stair.CalcMaxTotalAngle(), m_CavitySpiMaxTotalAngle));
            }

            var totalAngle = stair.GetTotalAngle();
            m_sldTotalAngle.value = totalAngle;
            m_iptTotalAngle.GetComponent<InputField>().text = totalAngle.ToString();

            AddTotalAngleListener();
        }
        private void AddTotalAngleListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptTotalAngle, new UIEventListener.InputOnEndEdit(OnSetTotalAngleText));
            UIEventListener.AddSliderOnValueChanged(m_sldTotalAngle.gameObject, new UIEventListener.SliderValueChanged(TotalAngleValueCheck));
        }

        private void ClearTotalAngleListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptTotalAngle, null);
            UIEventListener.AddSliderOnValueChanged(m_sldTotalAngle.gameObject, null);
        }

        /// <summary>
        /// Compared unscaled and without tolerance against the slider's current bounds, which
        /// include the CalcMaxTotalAngle cap.
        /// </summary>
        private void OnSetTotalAngleText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_sldTotalAngle.maxValue || fNewValue < m_sldTotalAngle.minValue)
            {
                float fNewStepLength = (m_StairBase as StairSpiralBase).GetTotalAngle();
                m_iptTotalAngle.GetComponent<InputField>().text = fNewStepLength.ToString();
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sldTotalAngle.value = fNewValue; });
        }

        /// <summary>
        /// Writes the total angle, then refreshes the spiral's step count and height labels.
        /// Landings do not apply to spirals.
        /// </summary>
        private void TotalAngleValueCheck(float fValue)
        {
            (m_StairBase as StairSpiralBase).SetTotalAngle(fValue);
            m_iptTotalAngle.GetComponent<InputField>().text = fValue.ToString();

            ResetSpiStepNumber();
        }

        private void OnAddTotalAngleBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sldTotalAngle.value += fDelta; });
        }
        #endregion

        #region SpiralStairStepAngle控件处理
        /// <summary>
        /// Loads the step-angle range from config for the spiral type, then the stored value, with
        /// listeners detached.
        /// </summary>
        private void InitStepAngle()
        {
            ClearStepAngleListener();

            if (m_StairType == StairType.SteleSpiStair)
            {
                InitStepAngleSld(m_SteleSpiMinStepAngle, m_SteleSpiMaxStepAngle);
            }
            else if (m_StairType == StairType.CavitySpiStair)
            {
                InitStepAngleSld(m_CavitySpiMinStepAngle, m_CavitySpiMaxStepAngle);
            }

            float stepAngle = (m_StairBase as StairSpiralBase).GetStepAngle();
            m_sldStepAngle.value = stepAngle;
            m_iptStepAngle.GetComponent<InputField>().text = stepAngle.ToString();

            AddStepAngleListener();
        }
        private void AddStepAngleListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptStepAngle, new UIEventListener.InputOnEndEdit(OnSetStepAngleText));
            UIEventListener.AddSliderOnValueChanged(m_sldStepAngle.gameObject, new UIEventListener.SliderValueChanged(StepAngleValueCheck));
        }

        private void ClearStepAngleListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptStepAngle, null);
            UIEventListener.AddSliderOnValueChanged(m_sldStepAngle.gameObject, null);
        }

        private void OnSetStepAngleText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_sldStepAngle.maxValue || fNewValue < m_sldStepAngle.minValue)
            {
                float fNewStepLength = (m_StairBase as StairSpiralBase).GetStepAngle();
                m_iptStepAngle.GetComponent<InputField>().text = fNewStepLength.ToString();
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sldStepAngle.value = fNewValue; });
        }

        /// <summary>
        /// Writes the step angle and refreshes the spiral's count and height labels. The
        /// total-angle range is not recomputed here.
        /// </summary>
        private void StepAngleValueCheck(float fValue)
        {
            (m_StairBase as StairSpiralBase).SetStepAngle(fValue);
            m_iptStepAngle.GetComponent<InputField>().text = fValue.ToString();

            ResetSpiStepNumber();
        }

        private void OnAddStepAngleBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sldStepAngle.value += fDelta; });
        }
        #endregion

        #region SpiralStairStepLength控件处理
        /// <summary>
        /// Resets to the configured range before loading, as InitRadius does, so no coupling
        /// minimum carries over.
        /// </summary>
        private void InitSpiStepLength()
        {
            ClearSpiStepLengthListener();

            ResetSldStepLengthRange();
            float stepLength = (m_StairBase as StairSpiralBase).GetSpiStepLength();
            m_sldSpiStepLength.value = stepLength;
            m_iptSpiStepLength.GetComponent<EmInputField>().SetText(stepLength);

            AddSpiStepLengthListener();
        }

        private void ResetSldStepLengthRange()
        {
            switch (m_StairType)
            {
                case StairType.SteleSpiStair:
                    InitSpiStepLengthSld(m_SteleSpiMinStepLength, m_SteleSpiMaxStepLength);
                    break;
                case StairType.CavitySpiStair:
                    InitSpiStepLengthSld(m_CavitySpiMinStepLength, m_CavitySpiMaxStepLength);
                    break;
                default:
                    break;
            }
        }

        private void AddSpiStepLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptSpiStepLength, new UIEventListener.InputOnEndEdit(OnSetSpiStepLengthText));
            UIEventListener.AddSliderOnValueChanged(m_sldSpiStepLength.gameObject, new UIEventListener.SliderValueChanged(SpiStepLengthValueCheck));
        }

        private void ClearSpiStepLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_iptSpiStepLength, null);
            UIEventListener.AddSliderOnValueChanged(m_sldSpiStepLength.gameObject, null);
        }

        /// <summary>
        /// Mirrors OnSetRadiusText for the step length, except that the minimum is not recomputed
        /// before validation. After the slider moves, the radius range is recomputed from the typed
        /// step length.
        /// </summary>
        private void OnSetSpiStepLengthText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue - (m_sldSpiStepLength.maxValue * DefaultProperty.UNIT_RATIO) > 0.001f || (m_sldSpiStepLength.minValue * DefaultProperty.UNIT_RATIO) - fNewValue > 0.001f)
            {
                float fNewStepLength = (m_StairBase as StairSpiralBase).GetSpiStepLength();
                m_iptSpiStepLength.GetComponent<EmInputField>().SetText(fNewStepLength);
                return;
            }
            DoAction<StairPropertyChangeAction>(() => { m_sldSpiStepLength.value = fNewValue / DefaultProperty.UNIT_RATIO; AutoSetSldRadiusRange(fNewValue); });
        }

        /// <summary>
        /// Mirrors RadiusValueCheck with the roles swapped. It raises the step-length minimum from
        /// the current radius, sets the square footprint from step length plus radius, writes the
        /// step length, then recomputes the radius range.
        /// </summary>
        private void SpiStepLengthValueCheck(float fValue)
        {
            float num = (m_MinRadius - m_sldInnerRadius.value * DefaultProperty.UNIT_RATIO) / DefaultProperty.UNIT_RATIO;
            if (!m_bStele && num > m_sldSpiStepLength.minValue)
            {
                m_sldSpiStepLength.minValue = num;
            }

            var RadiusStair = m_StairBase as StairSpiralBase;
            float fBaseLength = fValue + RadiusStair.GetRadius();
            m_StairBase.SetSize(new Vector2(fBaseLength * 2, fBaseLength * 2));
            (m_StairBase as StairSpiralBase).SetSpiStepLength(fValue);
            m_iptSpiStepLength.GetComponent<EmInputField>().SetText(fValue);

            AutoSetSldRadiusRange(fValue * DefaultProperty.UNIT_RATIO);
        }

        private void OnAddSpiStepLengthBtn(float fDelta)
        {
            DoAction<StairPropertyChangeAction>(() => { m_sldSpiStepLength.value += fDelta; AutoSetSldRadiusRange(m_sldSpiStepLength.value * DefaultProperty.UNIT_RATIO); });
        }

        /// <summary>
        /// value is the step length in display units. Applies the same steps as
        /// AutoSetSldStepLengthRange to the radius slider, so that for hollow spirals the radius
        /// minimum is at least m_MinRadius minus the step length.
        /// </summary>
        private void AutoSetSldRadiusRange(float value)
        {
            if (m_bStele)
            {
                return;
            }

            ResetSldRadiusRange();
            if (m_sldInnerRadius.minValue < (m_MinRadius - value) / DefaultProperty.UNIT_RATIO)
            {
                m_sldInnerRadius.minValue = (m_MinRadius - value) / DefaultProperty.UNIT_RATIO;
            }
            if (m_sldInnerRadius.minValue > m_sldInnerRadius.maxValue)
            {
                m_sldInnerRadius.maxValue = m_sldInnerRadius.minValue;
            }
            if (m_sldInnerRadius.value > m_sldInnerRadius.maxValue)
            {
                m_sldInnerRadius.value = m_sldInnerRadius.maxValue;
            }
        }
        #endregion

        #region SpiralStairStepNumber控件处理
        /// <summary>
        /// Spiral counterpart of InitStepNumber, writing to the spiral panel's own label.
        /// </summary>
        private void InitSpiStepNumber()
        {
            float step = m_StairBase.GetStepNum();
            m_txtSpiStepNumber.text = step.ToString();
        }

        /// <summary>
        /// Public refresh of the spiral count and height labels. It runs after total-angle and
        /// step-angle edits and on property notifications.
        /// </summary>
        public void ResetSpiStepNumber()
        {
            InitSpiStepNumber();
            InitSpiStepHeight();
        }
        #endregion

        #region SpiralStairStepHeight控件处理
        private void InitSpiStepHeight()
        {
            float height = m_StairBase.GetStepHeight();
            m_txtSpiStepHeight.text = (height * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
        }
        #endregion

        #region SpiralStairTurnDirection控件处理
        /// <summary>
        /// Sets both spiral direction toggles from the stair's turn flag, without recording an
        /// action.
        /// </summary>
        private void InitSpiTurnDir()
        {
            if ((m_StairBase as StairSpiralBase).GetIsTurnLeft() == true)
            {
                m_tglSpiTurnLeft.isOn = true;
                m_tglSpiTurnRight.isOn = false;
            }
            else
            {
                m_tglSpiTurnLeft.isOn = false;
                m_tglSpiTurnRight.isOn = true;
            }
        }
        #endregion
        #endregion

        #region 类型显示控制区域
        /// <summary>
        /// Passes the type-specific title to SidePanelMgr, keyed by this view's runtime type.
        /// </summary>
        private void InitTypeUI()
        {
            string title = GetTitle();
            TSingleton<SidePanelMgr>.Instance().Set2DSidePanelTitleName(this.GetType(), title);
        }

        /// <summary>
        /// Returns the generic stair title for any type not listed.
        /// </summary>
        private string GetTitle()
        {
            string title = "楼梯";
            switch (m_StairType)
            {
                case StairType.LinearStair:
                    title = "直梯";
                    break;
                case StairType.LTypeStair:
                    title = "L型梯";
                    break;
                case StairType.UTypeStair:
                    title = "U型梯";
                    break;
                case StairType.U3TypeStair:
                    title = "U型三跑梯";
                    break;
                case StairType.SteleSpiStair:
                    title = "中柱旋梯";
                    break;
                case StairType.CavitySpiStair:
                    title = "中空旋梯";
                    break;
            }
            return title;
        }

        /// <summary>
        /// 根据当前属性控件是否开放显示对应的界面；打开对应的窗口
        /// </summary>
        private void InitCurrentUI()
        {
            // The spiral cases toggle only the two root panels and leave the straight sub-panels
            // as they were. m_bStele is set only in the spiral cases, so it keeps its last value
            // while a straight stair is shown.
            switch (m_StairType)
            {
                case StairType.LinearStair:
                    m_defaultPanel.SetActive(true);
                    m_spiralStairPanel.SetActive(false);
                    m_panelSetPlatformStep.SetActive(false);
                    m_panelStairwayWidth.SetActive(false);
                    m_panelTurnDir.SetActive(false);
                    m_panelSecondPlatformStepPos.SetActive(false);
                    m_panelSecondPlatformStepNum.SetActive(false);

                    // Linear stairs keep the landing-size field visible but hide the position,
                    // width, turn and second-landing panels. Their captions name a platform rather
                    // than a corner.
                    m_txtPlatformPos.text = "平台位于";
                    m_txtPlatformStepNum.text = "平台有";
                    break;
                case StairType.LTypeStair:
                    m_defaultPanel.SetActive(true);
                    m_spiralStairPanel.SetActive(false);
                    m_panelSetPlatformStep.SetActive(true);
                    m_panelStairwayWidth.SetActive(false);
                    m_panelTurnDir.SetActive(true);
                    m_panelSecondPlatformStepPos.SetActive(false);
                    m_panelSecondPlatformStepNum.SetActive(false);

                    m_txtPlatformPos.text = "转角位于";
                    m_txtPlatformStepNum.text = "转角有";
                    break;
                case StairType.UTypeStair:
                    m_defaultPanel.SetActive(true);
                    m_spiralStairPanel.SetActive(false);
                    m_panelSetPlatformStep.SetActive(true);
                    m_panelStairwayWidth.SetActive(true);
                    m_panelTurnDir.SetActive(true);
                    m_panelSecondPlatformStepPos.SetActive(false);
                    m_panelSecondPlatformStepNum.SetActive(false);

                    m_txtPlatformPos.text = "转角位于";
                    m_txtPlatformStepNum.text = "转角有";
                    break;
                case StairType.U3TypeStair:
                    m_defaultPanel.SetActive(true);
                    m_spiralStairPanel.SetActive(false);
                    m_panelSetPlatformStep.SetActive(true);
                    m_panelStairwayWidth.SetActive(false);
                    m_panelTurnDir.SetActive(true);
                    m_panelSecondPlatformStepPos.SetActive(true);
                    m_panelSecondPlatformStepNum.SetActive(true);

                    m_txtPlatformPos.text = "第一转角位于";
                    m_txtPlatformStepNum.text = "第一转角有";
                    break;
                case StairType.SteleSpiStair:
                    m_defaultPanel.SetActive(false);
                    m_spiralStairPanel.SetActive(true);

                    m_txtRadiusName.text = "中柱半径";
                    m_bStele = true;
                    break;
                case StairType.CavitySpiStair:
                    m_defaultPanel.SetActive(false);
                    m_spiralStairPanel.SetActive(true);

                    m_txtRadiusName.text = "中空半径";
                    m_bStele = false;
                    break;
            }
        }
        #endregion

        #region 楼梯选项按钮控制区域
        /// <summary>
        /// Sets both toggles by hand, then records the hollow flag as one action through a cast to
        /// StairDefaultBase.
        /// </summary>
        private void OnClickStairHollow(GameObject obj)
        {
            m_tglStairHollow.isOn = true;
            m_tglStairSolid.isOn = false;

            DoAction<StairPropertyChangeAction>(() => { (m_StairBase as StairDefaultBase).SetIshollow(true); });
        }

        private void OnClickStairSolid(GameObject obj)
        {
            m_tglStairHollow.isOn = false;
            m_tglStairSolid.isOn = true;

            DoAction<StairPropertyChangeAction>(() => { (m_StairBase as StairDefaultBase).SetIshollow(false); });
        }

        /// <summary>
        /// Dispatches on m_StairType because each turning type has its own SetIsTurnLeft. A type
        /// with no case here records an action that changes nothing.
        /// </summary>
        private void OnClickTurnLeft(GameObject obj)
        {
            m_tglTurnLeft.isOn = true;
            m_tglTurnRight.isOn = false;

            DoAction<StairPropertyChangeAction>(() =>
            {
                switch (m_StairType)
                {
                    case StairType.LTypeStair:
                        (m_StairBase as LTypeStair).SetIsTurnLeft(true);
                        break;
                    case StairType.UTypeStair:
                        (m_StairBase as UTypeStair).SetIsTurnLeft(true);
                        break;
                    case StairType.U3TypeStair:
                        (m_StairBase as U3TypeStair).SetIsTurnLeft(true);
                        break;
                }
            });
        }

        private void OnClickTurnRight(GameObject obj)
        {
            m_tglTurnLeft.isOn = false;
            m_tglTurnRight.isOn = true;
            DoAction<StairPropertyChangeAction>(() =>
            {
                switch (m_StairType)
                {
                    case StairType.LTypeStair:
                        (m_StairBase as LTypeStair).SetIsTurnLeft(false);
                        break;
                    case StairType.UTypeStair:
                        (m_StairBase as UTypeStair).SetIsTurnLeft(false);
                        break;
                    case StairType.U3TypeStair:
                        (m_StairBase as U3TypeStair).SetIsTurnLeft(false);
                        break;
                }
            });
        }

        /// <summary>
        /// Spiral direction applies to both spiral types through StairSpiralBase, so no type switch
        /// is needed.
        /// </summary>
        private void OnClickSpiTurnLeft(GameObject obj)
        {
            m_tglSpiTurnLeft.isOn = true;
            m_tglSpiTurnRight.isOn = false;
            DoAction<StairPropertyChangeAction>(() => { (m_StairBase as StairSpiralBase).SetIsTurnLeft(true); });
        }

        private void OnClickSpiTurnRight(GameObject obj)
        {
            m_tglSpiTurnLeft.isOn = false;
            m_tglSpiTurnRight.isOn = true;
            DoAction<StairPropertyChangeAction>(() => { (m_StairBase as StairSpiralBase).SetIsTurnLeft(false); });
        }

        /// <summary>
        /// Pairs with the slider onDown handlers set in PostInit. Each press must be followed by
        /// this release to end the action and re-attach the panel as an observer.
        /// </summary>
        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }
        #endregion

        #region 旋梯的显示赋值区域
        /// <summary>
        /// Straight types load the shared controls first, then type-specific extras: width for U,
        /// the second landing for the three-flight U, and turn direction for every turning type.
        /// Spiral types load the spiral panel's controls.
        /// </summary>
        private void InitUI()
        {
            if ((m_StairType != StairType.SteleSpiStair) && (m_StairType != StairType.CavitySpiStair))
            {
                InitRotate();
                InitTotalPath();
                InitStairwayStyle();
                InitStepLength();
                InitStepWidth();
                InitPlatformStepNum();
                InitStepNumber();
                InitStepHeight();
                InitPlatformStep();

                if (m_StairType == StairType.LTypeStair)
                {
                    InitTurnDir();
                }
                else if (m_StairType == StairType.UTypeStair)
                {
                    InitStairwayWidth();
                    InitTurnDir();
                }
                else if (m_StairType == StairType.U3TypeStair)
                {
                    InitSecondPlatformStepNum();
                    InitSecondPlatformStep();
                    InitTurnDir();
                }
            }
            else
            {
                InitSpiRotate();
                InitRadius();
                InitTotalAngle();
                InitStepAngle();
                InitSpiStepLength();
                InitSpiStepNumber();
                InitSpiStepHeight();

                InitSpiTurnDir();
            }
        }

        /// <summary>
        /// Wraps one synchronous change in BeginAction and EndAction so it becomes a single undo
        /// step. Most lambdas here assign a slider, and the slider's handler performs the actual
        /// write.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // Detaching first keeps notifications raised while the action is open from reaching
            // OnNotify, which would reload every control in the middle of the edit.
            m_StairBase.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_StairBase);
        }

        private void EndAction()
        {
            // Closes the action, passing Draw2DView.UpdateUndoRedo as the callback, then
            // re-attaches the panel as an observer.
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_StairBase.AddObserver(this);
        }
        #endregion

        #region 事件通知和控制区域
        /// <summary>
        /// Entry point each time the panel is opened for a stair. If StairOperation has no current
        /// stair, m_StairBase becomes null, the controls keep their previous contents and no
        /// observer is attached. The type, title and panel visibility are set before InitUI,
        /// because InitUI and the handlers branch on m_StairType and m_bStele.
        /// </summary>
        public void InitData()
        {
            if (m_FirstIn)
            {
                InitSliderLimitInfo();
                m_FirstIn = false;
            }

            m_StairBase = TSingleton<StairOperation>.Instance().GetCurrentStairBase();
            if (null != m_StairBase)
            {
                m_StairType = m_StairBase.GetStairType();
                InitTypeUI();
                InitCurrentUI();

                InitUI();

                m_StairBase.AddObserver(this);
            }
        }

        /// <summary>
        /// Dispatches on the event's exact runtime type. A property change reloads every control of
        /// the current layout, while step-count and step-height changes refresh only their labels.
        /// The comparison uses Type equality, so subclasses of these event types do not match.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            Type type = e.GetType();
            if (type == typeof(StairPropertyChanged))
            {
                if ((m_StairType != StairType.SteleSpiStair) && (m_StairType != StairType.CavitySpiStair))
                {
                    InitRotate();
                    InitTotalPath();
                    InitStairwayStyle();
                    InitStepLength();
                    InitStepWidth();
                    InitPlatformStepNum();
                    InitPlatformStep();

                    if (m_StairType == StairType.LTypeStair)
                    {
                        InitTurnDir();
                    }
                    else if (m_StairType == StairType.UTypeStair)
                    {
                        InitStairwayWidth();
                        InitTurnDir();
                    }
                    else if (m_StairType == StairType.U3TypeStair)
                    {
                        InitSecondPlatformStepNum();
                        InitSecondPlatformStep();
                        InitTurnDir();
                    }
                }
                else
                {
                    InitSpiRotate();
                    InitRadius();
                    InitTotalAngle();
                    InitStepAngle();
                    InitSpiStepLength();
                    ResetSpiStepNumber();

                    InitSpiTurnDir();
                }
            }
            else if (type == typeof(StepNumberChanged))
            {
                InitStepNumber();
                InitStepHeight();
            }
            else if (type == typeof(StepHeightChanged))
            {
                InitStepHeight();
            }
        }

        /// <summary>
        /// Returns true only when ScreenPointTest passes for this panel's transform with the given
        /// position. The three other mouse handlers below follow the same rule.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete removes the edited stair, and Escape closes the edit box through UIHelper. The
        /// method returns false in every case, including these two.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete();
            }
            else if (KeyCode.Escape == key)
            {
                TSingleton<UIHelper>.Instance().ShowStairBaseEditBox(false);
            }
            return false;
        }

        /// <summary>
        /// Clears the 2D selection, deletes the stair through StairOperation, then records a
        /// StairDeleteAction for it, in that order. Nothing happens when no stair is loaded.
        /// </summary>
        private void OnDelete()
        {
            if (null != m_StairBase)
            {
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
                TSingleton<StairOperation>.Instance().DeleteStairBase(m_StairBase);
                StairDeleteAction.DoAction(m_StairBase);
            }
        }

        /// <summary>
        /// Range setters for the straight-stair sliders. Each assigns the maximum before the
        /// minimum, and the slider clamps its current value to the new bounds.
        /// </summary>
        private void SetSliderPathRange(float minValue, float maxValue)
        {
            m_sliderStairwayPath.maxValue = maxValue;
            m_sliderStairwayPath.minValue = minValue;
        }

        private void SetSliderStairwayWidthRange(float minValue, float maxValue)
        {
            m_sliderStairwayWidth.maxValue = maxValue;
            m_sliderStairwayWidth.minValue = minValue;
        }

        private void SetSliderLengthRange(float minValue, float maxValue)
        {
            m_sliderStepLength.maxValue = maxValue;
            m_sliderStepLength.minValue = minValue;
        }

        private void SetSliderWidthRange(float minValue, float maxValue)
        {
            m_sliderStepWidth.maxValue = maxValue;
            m_sliderStepWidth.minValue = minValue;
        }

        #endregion
    }
}
