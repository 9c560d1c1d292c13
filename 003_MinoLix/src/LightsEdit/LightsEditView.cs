/*
 * Runs the lighting-edit panel of the house editor and connects its buttons and toggles to the
 * rest of the editor. Those controls cover light creation, preset layouts, saved custom light
 * groups, the outdoor sky, camera states, and saving or leaving the mode. PostInit binds the
 * handlers, and OnShow clears the AMT_Light2D undo history, refreshes the widgets and reads the
 * current floor; UpdateUIByFloor repeats that refresh and moves the sun when another floor becomes
 * current. Every change that replaces the floor's lights sits between OnClearBeginAction and
 * OnClearEndAction, so it becomes one LightResetAction whose callback restores the preset toggles
 * on undo or redo. The flag m_bIsClickAmblientLight tracks whether the lights still match a
 * preset, and TempSaveInitLights takes the snapshot that declining to save restores.
 */
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.MessageBox;
using MinoLix.Game.State;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.HSAction;
using MinoLix.Core;
using MinoLix.Main;
using MinoLix.Tool;
using System;
using MinoLix.Core.IO;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.Main;
using System.Collections.Generic;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Receives light and sun change events through OnNotify, which turns any edit into a Custom
    /// layout, and detaches itself from them in RemoveSelectedLightObserver.
    /// </summary>
    internal class LightsEditView : ViewPresenter, IObserver
    {
        /// <summary>
        /// Template row for the custom light group list. AddCustomeLightUIItem clones it under the
        /// same parent, and ClearAllCutomItems destroys only active children, so the template must
        /// stay inactive to survive a rebuild.
        /// </summary>
        [SerializeField]
        private GameObject m_CustomItem;
        [SerializeField]
        private Text m_LigthTypeText;

        /// <summary>
        /// Shares OnClickOutDoorToggle with m_VrayOutDoorToggle. The handler fades this toggle's
        /// graphics but reads the sky state from the V-ray toggle.
        /// </summary>
        [SerializeField]
        private Toggle m_OutDoorToggle;  // 室外光开关
        /// <summary>
        /// Light creation buttons. MakeEnableCreateLightBtn enables their Button components only
        /// when switching into the top view state and disables them for roam and overlook.
        /// </summary>
        [SerializeField]
        private GameObject m_PointLight;
        [SerializeField]
        private GameObject m_AreaLight;
        [SerializeField]
        private GameObject m_SpotLight;
        [SerializeField]
        private GameObject m_ResetLight;
        /// <summary>
        /// UpdateRedoUndo sets these interactable from the AMT_Light2D undo and redo counts, and
        /// the click handlers check that flag before acting.
        /// </summary>
        [SerializeField]
        private GameObject m_UnDoBtn;
        [SerializeField]
        private GameObject m_ReDoBtn;
        [SerializeField]
        private GameObject m_SaveBtn;
        [SerializeField]
        private GameObject m_ExitBtn;
        [SerializeField]
        private GameObject m_EnterRenderViewBtn;

        /// <summary>
        /// Hovering onto or off this button flips m_ShowSubPanel, because both onEnter and onExit
        /// are bound to EnterShowBtn.
        /// </summary>
        [SerializeField]
        private GameObject m_ShowBtn;
        [SerializeField]
        private GameObject m_ShowSubPanel;
        /// <summary>
        /// Visibility toggles for furniture, ceiling lighting and drop-ceiling contents. Each one
        /// is mirrored into a House flag by the matching Show... method.
        /// </summary>
        [SerializeField]
        private Toggle m_ShowFurnitureToggle;
        [SerializeField]
        private Toggle m_ShowDecorativeLightingToggle;
        [SerializeField]
        private Toggle m_ShowDropCellingToggle;
        [SerializeField]
        private Toggle m_ShowLightModelToggle;

        /// <summary>
        /// Camera state buttons. SetStateBtnSpriteState marks the clicked one highlighted and greys
        /// the other two.
        /// </summary>
        [SerializeField]
        private GameObject m_RoamBtn;
        [SerializeField]
        private GameObject m_OverLookBtn;
        [SerializeField]
        private GameObject m_TopViewBtn;

        /// <summary>
        /// Render mode toggles. Clicking the inactive mode first flips the visible choice back to
        /// the current mode, and the switch only happens after the confirmation box returns YesBtn.
        /// </summary>
        [SerializeField]
        private Toggle m_ServerToggle;
        [SerializeField]
        private Toggle m_VrayToggle;

        /// <summary>
        /// Controls for the native custom-group panel and the web group list; ClickShowCustomList
        /// and ClickShowLightGroupList show one and hide the other.
        /// </summary>
        [SerializeField]
        private GameObject m_ShowCustomList;
        [SerializeField]
        private GameObject m_CustomListPanel;
        [SerializeField]
        private GameObject m_CustomListCloseBtn;
        [SerializeField]
        private GameObject m_SaveCustomLightsBtn;
        [SerializeField]
        private GameObject m_ShowLightGroupList;
        /// <summary>
        /// Sprites swapped onto a toggle's "Background" child by OnOutSideValueChange and
        /// OnModelLightValueChange.
        /// </summary>
        [SerializeField]
        private Sprite m_OutSideSprite;
        [SerializeField]
        private Sprite m_NoOutSideSprite;

        [SerializeField]
        private Sprite m_LightModelSprite;
        [SerializeField]
        private Sprite m_NoLightModelSprite;

        /// <summary>
        /// The source of truth for the outdoor sky. InitOutDoorUI, OnClickOutDoorToggle,
        /// SwitchVrayOutDoorByDay and UpdateOutDoorByDay all read this toggle rather than
        /// m_OutDoorToggle.
        /// </summary>
        [SerializeField]
        private Toggle m_VrayOutDoorToggle;  // V-ray渲染方式下的室外光开关
        [SerializeField]
        private GameObject m_VrayPointLight;
        [SerializeField]
        private GameObject m_VrayAreaLight;
        [SerializeField]
        private GameObject m_VraySpotLight;

        /// <summary>
        /// Preset layout toggles. UpdateToggle leaves exactly one of these seven on for a known
        /// layout type.
        /// </summary>
        [SerializeField]
        private Toggle m_VrayMorningToggle;
        [SerializeField]
        private Toggle m_VrayNooningToggle;
        [SerializeField]
        private Toggle m_VrayDuskToggle;
        [SerializeField]
        private Toggle m_VrayColdToggle;
        [SerializeField]
        private Toggle m_VrayNeutralToggle;
        [SerializeField]
        private Toggle m_VrayWarmToggle;
        [SerializeField]
        private Toggle m_VrayCusToggle;

        /// <summary>
        /// State to return to on exit or save; GetPreStateType falls back to RoamState while this
        /// is null.
        /// </summary>
        private BaseState m_PreState;
        /// <summary>
        /// True while the floor's lights are an untouched preset layout. Creating a light, editing
        /// one, or editing the sun sets it false, and a false value lets a preset toggle re-run
        /// even when that preset is already current.
        /// </summary>
        private bool m_bIsClickAmblientLight = false;
        /// <summary>
        /// The action begun by the most recent preset toggle; its end flag and end layout are
        /// filled in after OnClearEndAction.
        /// </summary>
        private LightResetAction m_ResetAction;
        private List<EmLight> m_InitLights = new List<EmLight>();
        /// <summary>
        /// The custom group most recently applied. IsApplideCustomLights compares against it so
        /// that re-applying the same group does nothing; presets and RecoverBeforLights reset it to
        /// null.
        /// </summary>
        private LightLogicGroup m_CurrenterGroup;
        /// <summary>
        /// The value m_CurrenterGroup held before the latest apply attempt; it is updated even when
        /// the attempt is rejected.
        /// </summary>
        private LightLogicGroup m_LastGroup;
        /// <summary>
        /// Layout type handed to UpdateOutDoorByDay when the user declines to save before entering
        /// the render view.
        /// </summary>
        private LightsAutoLayout.LightsLayoutType m_TempLightOptype;

        /// <summary>
        /// Copy of the floor's light group taken by TempSaveInitLights. The NoBtn path of
        /// OnConfirmSuccess dereferences it, so TempSaveInitLights must have run before the user
        /// can exit.
        /// </summary>
        private LightLogicGroup m_OldLightGroup = null;
        /// <summary>
        /// Outdoor type snapshot from TempSaveInitLights; UpdateOutDoorByDay restores it when the
        /// layout is Custom.
        /// </summary>
        private OutDoorType m_OldOutDoorType = OutDoorType.Hide;

        /// <summary>
        /// 2D centre of the previously shown floor's bound. Its x and y map to world x and z in
        /// UpdateSunPos.
        /// </summary>
        private Vector2 m_vLastFloorCenter = Vector2.zero;

        /// <summary>
        /// The getter hands out the result of Copy() instead of the stored group, while the setter
        /// stores the given reference as is.
        /// </summary>
        public LightLogicGroup CurrentLightGroup
        {
            get
            {
                if (m_CurrenterGroup != null)
                {
                    return m_CurrenterGroup.Copy();
                }
                return null;
            }
            set
            {
                m_CurrenterGroup = value;
            }
        }

        /// <summary>
        /// Returns a Copy() of the previous custom group, or null when none was recorded.
        /// </summary>
        public LightLogicGroup GetOldLightGroup()
        {
            if (m_LastGroup != null)
            {
                return m_LastGroup.Copy();
            }

            return null;
        }

        /// <summary>
        /// Binds every UI callback once. Both outdoor toggles share OnClickOutDoorToggle, and the
        /// save, undo and redo buttons also get hover handlers that show or hide an image tip.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_VrayOutDoorToggle.gameObject).onClick = OnClickOutDoorToggle;

            UIEventListener.Get(m_ShowLightModelToggle.gameObject).onClick = OnClickLightModelToggle;

            UIEventListener.Get(m_VrayAreaLight).onClick = OnClickAreaLightBtn;
            UIEventListener.Get(m_VrayPointLight).onClick = OnClickPointLightBtn;
            UIEventListener.Get(m_VraySpotLight).onClick = OnClickSpotLightBtn;

            UIEventListener.Get(m_VrayMorningToggle.gameObject).onClick = OnClickMorningToggle;
            UIEventListener.Get(m_VrayNooningToggle.gameObject).onClick = OnClickNooningToggle;
            UIEventListener.Get(m_VrayDuskToggle.gameObject).onClick = OnClickDuskToggle;
            UIEventListener.Get(m_VrayColdToggle.gameObject).onClick = OnClickColdToggle;
            UIEventListener.Get(m_VrayNeutralToggle.gameObject).onClick = OnClickNeutralToggle;
            UIEventListener.Get(m_VrayWarmToggle.gameObject).onClick = OnClickWarmToggle;
            UIEventListener.Get(m_VrayCusToggle.gameObject).onClick = OnClickCustomToggle;

            // 灯光和操作面部分
            UIEventListener.Get(m_UnDoBtn).onClick = OnClickUndoBtn;
            UIEventListener.Get(m_ReDoBtn).onClick = OnClickRedoBtn;

            UIEventListener.Get(m_EnterRenderViewBtn).onClick = OnClickEnterRenderViewBtn;

            UIEventListener.Get(m_ExitBtn).onClick = OnClickExitBtn;
            UIEventListener.Get(m_SaveBtn).onClick = OnClickSaveBtn;
            UIEventListener.Get(m_SaveBtn).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_SaveBtn).onExit = OnExitDoSave;
            UIEventListener.Get(m_UnDoBtn).onEnter = OnEnterUndo;
            UIEventListener.Get(m_UnDoBtn).onExit = OnExitUndo;
            UIEventListener.Get(m_ReDoBtn).onEnter = OnEnterReDoBtn;
            UIEventListener.Get(m_ReDoBtn).onExit = OnExitReDoBtn;

            // 状态相关
            UIEventListener.Get(m_RoamBtn).onClick = OnClickRoamBtn;
            UIEventListener.Get(m_OverLookBtn).onClick = OnClickOverLookBtn;
            UIEventListener.Get(m_TopViewBtn).onClick = OnClickTopViewBtn;

            // Both enter and exit call the same flip, so the sub panel opens on the way in and
            // closes on the way out.
            UIEventListener.Get(m_ShowBtn).onEnter = EnterShowBtn;
            UIEventListener.Get(m_ShowBtn).onExit = EnterShowBtn;
            UIEventListener.Get(m_OutDoorToggle.gameObject).onClick = OnClickOutDoorToggle;


            UIEventListener.Get(m_ServerToggle.gameObject).onClick = OnClickServerToggle;
            UIEventListener.Get(m_VrayToggle.gameObject).onClick = OnClickVrayToggle;

            UIEventListener.Get(m_ShowFurnitureToggle.gameObject).onClick = ClickShowFurnitureToggle;
            UIEventListener.Get(m_ShowDecorativeLightingToggle.gameObject).onClick = ClickShowDecorativeLightingToggle;
            UIEventListener.Get(m_ShowDropCellingToggle.gameObject).onClick = ClickShowDropCellingToggle;
            UIEventListener.Get(m_ShowCustomList).onClick = ClickShowCustomList;
            UIEventListener.Get(m_CustomListCloseBtn).onClick = ClickCustomListCloseBtn;
            UIEventListener.Get(m_SaveCustomLightsBtn).onClick = ClickSaveCustomLightsBtn;
            UIEventListener.Get(m_ShowLightGroupList).onClick = ClickShowLightGroupList;
        }

        /// <summary>
        /// Clears the 2D light undo history first, so actions from an earlier visit cannot be
        /// undone into this session. The floor centre is stored before the floor refresh, and the
        /// sun is not moved because the floor has not changed.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            ActionManager.Get(ActionType.AMT_Light2D).Clear();

            // 1-灯光编辑UI的初始化
            InitUI();
            // 2-初始化太阳与地板的初始角度
            Floor currentFloor = TSingleton<House>.Instance().GetCurrentFloor();
            // Recorded so that a later UpdateUIByFloor can place the sun relative to this floor.
            m_vLastFloorCenter = currentFloor.GetBound().center;
            UpdateUIByFloorPure(currentFloor);
        }

        /// <summary>
        /// Order matters here: UpdateSunPos reads m_vLastFloorCenter as the old floor's centre, so
        /// the field is overwritten only afterwards.
        /// </summary>
        public void UpdateUIByFloor(Floor floor)
        {
            UpdateUIByFloorPure(floor);
            UpdateSunPos(floor);
            m_vLastFloorCenter = floor.GetBound().center;
        }

        /// <summary>
        /// Re-derives every widget from the floor's state. Any layout type other than Custom counts
        /// as a preset, so the flag starts true for preset floors and false for custom ones.
        /// </summary>
        private void UpdateUIByFloorPure(Floor floor)
        {
            m_bIsClickAmblientLight = IsPrefabLightOperationType(floor);

            if (floor.CurrentLightAppliedType == LightAppliedType.AppliedRenderServer)
            {
                m_LigthTypeText.text = "H-ray渲染";
            }
            else if (floor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
            {
                m_LigthTypeText.text = "V-ray渲染";
            }
            InitRenderModeToggle(floor);
            // Rebuilds the custom group rows from the list that belongs to the floor's current
            // render mode.
            AddInitCustomItem(floor);
            SwitchUIToggleState(floor);
            MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
        }


        /// <summary>
        /// Keeps the sun's horizontal direction from the old floor's centre and re-anchors it on
        /// the new floor's centre at the same height. The offset is scaled by the new bound's
        /// height or width. Example: sun at (10,20,0) with old centre (0,0) gives direction
        /// (1,0,0); since |x| 1 &gt; |y| 0, it is scaled by rect.height. With a new rect centre of
        /// (5,5) and height 8, the sun goes to (13,20,5).
        /// </summary>
        private void UpdateSunPos(Floor newFloor)
        {
            Vector3 oldSunPos = TSingleton<House>.Instance().UnrealSun.Postion;
            // Both centre points take the sun's own y, so the direction vector lies in the
            // horizontal plane.
            Vector3 oldFloorCenterPos = new Vector3(m_vLastFloorCenter.x, oldSunPos.y, m_vLastFloorCenter.y);
            Rect rect = newFloor.GetBound();
            Vector3 newFloorCenterPos = new Vector3(rect.center.x, oldSunPos.y, rect.center.y);

            Vector3 dirRet = (oldSunPos - oldFloorCenterPos).normalized;
            if (Mathf.Abs(dirRet.x) > Mathf.Abs(dirRet.y))
            {
                dirRet = dirRet * rect.height;
            }
            else
            {
                dirRet = dirRet * rect.width;
            }

            TSingleton<House>.Instance().UnrealSun.Postion = newFloorCenterPos + dirRet;
        }

        // 灯光编辑UI的初始化
        private void InitUI()
        {
            InitOutDoorUI();
            UpdateRedoUndo();
            m_ShowLightModelToggle.isOn = SpawnManager.GlobalShowLight;
            ChangeToggleAlpha(m_ShowLightModelToggle);
        }

        /// <summary>
        /// Turns the V-ray outdoor toggle on only when the house's outdoor type is Day or Night and
        /// the sky is not force-hidden. Hide or a forced hide leaves it off, and the undo buttons
        /// are refreshed afterwards.
        /// </summary>
        private void InitOutDoorUI()
        {
            // Vray
            m_VrayOutDoorToggle.isOn = false;
            var type = TSingleton<House>.Instance().GetOutDoorType();
            if (type == OutDoorType.Day && !TSingleton<LevelManager>.Instance().ForceHideOutDoorSky)
            {
                m_VrayOutDoorToggle.isOn = true;
            }
            else if (type == OutDoorType.Night && !TSingleton<LevelManager>.Instance().ForceHideOutDoorSky)
            {
                m_VrayOutDoorToggle.isOn = true;
            }
            ChangeToggleAlpha(m_VrayOutDoorToggle);
            UpdateRedoUndo();
        }

        /// <summary>
        /// SpawnManager.GlobalShowLight can change outside this view, so each tick re-syncs the
        /// toggle and its alpha only when the two disagree.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            if (m_ShowLightModelToggle.isOn != SpawnManager.GlobalShowLight)
            {
                m_ShowLightModelToggle.isOn = SpawnManager.GlobalShowLight;
                ChangeToggleAlpha(m_ShowLightModelToggle);
            }
        }

        /// <summary>
        /// Sets exactly one preset toggle on for each of the seven listed layouts and leaves the
        /// toggles unchanged for any other value.
        /// </summary>
        private void UpdateToggle(LightsAutoLayout.LightsLayoutType layoutType)
        {
            switch (layoutType)
            {
                case LightsAutoLayout.LightsLayoutType.EarlyMorning:
                    m_VrayMorningToggle.isOn = true;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.Noontime:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = true;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.Dusk:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = true;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightCold:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = true;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightMiddle:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = true;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightWarmth:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = true;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.Custom:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = true;
                    break;
                default:
                    break;
            }

            // Runs even when no case matched, so the current floor's layout type always becomes
            // the argument. This is also how undo and redo restore the layout through
            // UpdateLogicState.
            TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType = layoutType;
        }

        /// <summary>
        /// Shows the floor's stored layout on the toggles without writing it back, unlike
        /// UpdateToggle.
        /// </summary>
        private void SwitchUIToggleState(Floor floor)
        {
            m_VrayMorningToggle.isOn = false;
            m_VrayNooningToggle.isOn = false;
            m_VrayDuskToggle.isOn = false;
            m_VrayColdToggle.isOn = false;
            m_VrayNeutralToggle.isOn = false;
            m_VrayWarmToggle.isOn = false;

            switch (floor.CurrentHSLightGroupMgr.CurrentLightOperationType)
            {
                case LightsAutoLayout.LightsLayoutType.EarlyMorning:
                    m_VrayMorningToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.Noontime:
                    m_VrayNooningToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.Dusk:
                    m_VrayDuskToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightCold:
                    m_VrayColdToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightMiddle:
                    m_VrayNeutralToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightWarmth:
                    m_VrayWarmToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.Custom:
                    m_VrayCusToggle.isOn = true;
                    break;
                default:
                    break;
            }
        }

        // 自定义新灯光管理
        private void AddCustomItem()
        {
            // 1-初始化变量
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            var allLites = floor.GetAllLights();
            // The parent's child count includes the inactive template, so it serves as the number
            // suffix. For example, the template plus two rows gives 3, producing a name ending in
            // 灯光3.
            int count = m_CustomItem.transform.parent.childCount;
            string prefix = "";
            LightLogicGroup newGroup = new LightLogicGroup();
            var allObjGroups = floor.GetAllLightsObjGroups();

            // 复制不属于组合的灯光
            List<EmLight> copyLights = new List<EmLight>();
            for (int i = 0; i < allLites.Count; ++i)
            {
                // Lights that belong to an object group are skipped here because they are captured
                // through the group copies below, so a grouped light is stored only through its
                // group.
                if (!ObjectGroupTemplate.IsObjectGroupItem(allLites[i]))
                {
                    EmLight copyLight = EmLight.CopyLights(allLites[i]);
                    copyLights.Add(copyLight);
                    copyLight.DeleteMe();
                }
            }

            // 复制灯光组合
            List<ObjectGroup> copyObjGroups = new List<ObjectGroup>();
            for (int i = 0; i < allObjGroups.Count; ++i)
            {
                ObjectGroup copyGroup = ObjectGroup.CopyObjectGroup(allObjGroups[i]);
                // A group that CopyObjectGroup cannot copy returns null and is left out of the
                // snapshot.
                if (copyGroup != null)
                {
                    copyGroup.DeleteMe();
                    copyObjGroups.Add(copyGroup);
                }
            }

            // 2-区分渲染类型
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    prefix = "Hray";
                    floor.CurrentHSLightGroupMgr.GetHrayLightGroupLst().Add(newGroup);
                    newGroup.OperationType = TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType;
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    prefix = "Vray";
                    floor.CurrentHSLightGroupMgr.GetVrayLightGroupLst().Add(newGroup);
                    newGroup.OperationType = TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType;
                    break;
                default:
                    break;
            }

            // 3-创建设置信息
            string cTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            var lightItemName = "自定义" + prefix + "灯光" + count++;
            {
                newGroup.GroupName = lightItemName;
                newGroup.GroupCreateTime = cTime;
                newGroup.HSLights.AddRange(copyLights);
                newGroup.HSLightObjectGroup.AddRange(copyObjGroups);
                // The sun parameters are saved with the group, so applying it later can restore
                // lighting and sun together.
                newGroup.UnrealSun = floor.GetCurrentUnrealSunParameters();
            }
            AddCustomeLightUIItem(newGroup, cTime);
        }

        /// <summary>
        /// Destroys the existing rows and adds one row per group, in list order. An applied type
        /// with no list leaves the panel empty.
        /// </summary>
        private void AddInitCustomItem(Floor floor)
        {
            ClearAllCutomItems();
            List<LightLogicGroup> lstLightLogicGroup = null;
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    lstLightLogicGroup = floor.CurrentHSLightGroupMgr.GetHrayLightGroupLst();
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    lstLightLogicGroup = floor.CurrentHSLightGroupMgr.GetVrayLightGroupLst();
                    break;
                default:
                    break;
            }

            if (lstLightLogicGroup != null)
            {
                for (int i = 0; i < lstLightLogicGroup.Count; ++i)
                {
                    AddCustomeLightUIItem(lstLightLogicGroup[i], lstLightLogicGroup[i].GroupCreateTime);
                }
            }
        }

        /// <summary>
        /// Each row refers to the group object itself: renaming edits it in place, and the delete
        /// and apply buttons carry it in m_UserData. The template must have an InputField and
        /// direct children named DeleteBtn, ApplyBtn and TimeText, or the lookups return null and
        /// the next member access throws.
        /// </summary>
        private void AddCustomeLightUIItem(LightLogicGroup lightGroup, string time)
        {
            GameObject tmpItem = Instantiate(m_CustomItem);
            tmpItem.transform.SetParent(m_CustomItem.transform.parent);
            tmpItem.SetActive(true);
            InputField inputField = tmpItem.GetComponentInChildren<InputField>();
            inputField.text = lightGroup.GroupName;
            UIEventListener.AddInputOnEndEditWithData(inputField.gameObject, OnGroupNameInputField, lightGroup);
            UIEventListener deleteBtn = UIEventListener.Get(tmpItem.transform.Find("DeleteBtn").gameObject);
            deleteBtn.onClick = OnClickDeleteCustomItem;
            deleteBtn.m_UserData = lightGroup;
            UIEventListener applyBtn = UIEventListener.Get(tmpItem.transform.Find("ApplyBtn").gameObject);
            applyBtn.onClick = OnClickApplyCustomItem;
            applyBtn.m_UserData = lightGroup;
            tmpItem.transform.Find("TimeText").GetComponent<Text>().text = time;
        }

        /// <summary>
        /// Detaches from all lights and the sun, deselects the current light, and closes the custom
        /// list, the web group list and any hover tip.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            RemoveSelectedLightObserver();
            TSingleton<LightsEditOperation>.Instance().SelectLight(null);   // 保证灯光编辑面板消失
            m_CustomListPanel.SetActive(false);
            TSingleton<UIHelper>.Instance().ShowHSLightGroupListWebView(false);

            // 隐藏提示
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        /// <summary>
        /// The sender is cast as a light or as the sun. An unselect event only clears a light's
        /// IsSelected. Any of the listed edit events from a light or the sun drops the preset flag
        /// and switches the layout to Custom. Every other sender or event is ignored.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight light = sender as EmLight;
            UnrealSun unrealSun = sender as UnrealSun;
            if (e is Spawn3DUnselected)
            {
                if (light != null)
                {
                    light.IsSelected = false;
                    return;
                }
            }
            else if (e is Spawn3DInstantiate
                || e is Spawn3DMoved
                || e is Spawn3DRotated
                || e is Spawn3DScaled
                || e is ObjDeleteEvent
                || e is LightIntensity
                || e is LightWidth
                || e is LightLength
                || e is LightColor
                || e is LightRange
                || e is LightHeight
                || e is LightAngle
                || e is UnrealSunAngleXEvent
                || e is UnrealSunIntensityEvent
                || e is UnrealSunColorEvent
                || e is UnrealSunAngleYEvent
                || e is LightTemperature     // vray灯光色温
                || e is LightShadowBias
                || e is LightCutoff
                || e is LightSubdivs
                || e is LightUnits
                || e is LightColorMode
                || e is LightIsCastShadows
                || e is LightIsDoubleSided
                || e is LightIsInvisible
                || e is LightIsSkylightPortal
                || e is LightIsNoDecay
                || e is LightIsStoreWithIrradianceMap
                || e is LightIsAffectDiffuse
                || e is LightIsAffectSpecular
                || e is LightIsAffectReflections
                || e is LightIntensityAt
                || e is LightEmitLength
                || e is LightEmitWidth
                || e is LightEmitRadius
                || e is LightContrast
                || e is LightSoftenDiffuseEdge
                || e is LightShadowGenerator
                || e is LightVrayShadowsParams
                || e is LightIntensityType
                || e is LightEmitLightType
                || e is HSLightIsAmbientOnly
                || e is LightExecludeNameList
                || e is LightExecludeIndexList)
            {
                // Both casts can be null, for example when another observed object sends an event;
                // such events leave the layout untouched.
                if (light != null || unrealSun != null)
                {
                    m_bIsClickAmblientLight = false;
                    UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
                }
            }
        }

        /// <summary>
        /// These three report false, while OnMouseScroll can report true.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return false;
        }

        /// <summary>
        /// Reports the scroll as handled, without calling the base, while the cursor is over the
        /// custom list panel; otherwise it defers to the base view.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            if (ViewPresenter.ScreenPointTest(m_CustomListPanel.GetComponent<RectTransform>(), Input.mousePosition))
            {
                return true;
            }
            return base.OnMouseScroll(delta);
        }

        /// <summary>
        /// Creates an area light at the centre of the floor bound, 0.1 below the ceiling, rotated
        /// 90 degrees about x. Example: start height 3.0 and floor height 2.8 give y = 5.7. A
        /// created light is added to the top view list and selected. The layout becomes Custom
        /// whether or not creation succeeded.
        /// </summary>
        private void OnClickAreaLightBtn(GameObject obj)
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            Vector3 pos = CGMath.Vector2ToVector3(floor.GetBound().center, 0);
            LightInfo lightInfo = new LightInfo(LightType.Area);
            pos = new Vector3(pos.x, floor.GetHeight() - 0.1f + floor.GetStartHeight(), pos.z);
            EmLight light = TSingleton<LightsEditOperation>.Instance().CreateLight("", Vector3.zero, pos, Quaternion.Euler(90, 0, 0), Vector3.one, lightInfo, PlaceType.Floor);

            if (light != null)
            {
                TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(light);
                SetectedLight(light);
            }

            m_bIsClickAmblientLight = false;
            UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
        }

        /// <summary>
        /// Same placement as the area light, but with LightType.Spot.
        /// </summary>
        private void OnClickSpotLightBtn(GameObject obj)
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();

            Vector3 pos = CGMath.Vector2ToVector3(floor.GetBound().center, 0);
            LightInfo lightInfo = new LightInfo(LightType.Spot);
            pos = new Vector3(pos.x, floor.GetHeight() + floor.GetStartHeight() - 0.1f, pos.z);

            EmLight light = TSingleton<LightsEditOperation>.Instance().CreateLight("", Vector3.zero, pos, Quaternion.Euler(90, 0, 0), Vector3.one, lightInfo, PlaceType.Floor);
            if (light != null)
            {
                TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(light);
                SetectedLight(light);
            }

            m_bIsClickAmblientLight = false;
            UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
        }

        /// <summary>
        /// Called before a preset replaces the lights. It deselects any selected light, removes
        /// this view as an observer from every light on the floor, and removes it from the sun.
        /// </summary>
        private void RemoveSelectedLightObserver()
        {
            var tmpLight = TSingleton<House>.Instance().GetCurrentFloor().GetAllLights();
            for (int i = 0; i < tmpLight.Count; ++i)
            {
                if (tmpLight[i].IsSelected)
                {
                    tmpLight[i].SelectMe(false);
                }
                tmpLight[i].RemoveObserver(this);
            }
            TSingleton<House>.Instance().UnrealSun.RemoveObserver(this);
        }

        /// <summary>
        /// Same placement as the other creation buttons, but the point light is added to
        /// SpotAndPointLayer rather than through AddLightToList.
        /// </summary>
        private void OnClickPointLightBtn(GameObject obj)
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();

            Vector3 pos = CGMath.Vector2ToVector3(floor.GetBound().center, 0);
            LightInfo lightInfo = new LightInfo(LightType.Point);
            pos = new Vector3(pos.x, floor.GetHeight() + floor.GetStartHeight() - 0.1f, pos.z);

            EmLight light = TSingleton<LightsEditOperation>.Instance().CreateLight("", Vector3.zero, pos, Quaternion.Euler(90, 0, 0), Vector3.one, lightInfo, PlaceType.Floor);
            if (light != null)
            {
                TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer.AddLight(light);
                SetectedLight(light);
            }
            m_bIsClickAmblientLight = false;
            UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
        }

        /// <summary>
        /// LightsEditOperation is told about the light only if SelectionManager accepted the
        /// selection.
        /// </summary>
        private void SetectedLight(EmLight light)
        {
            if (TSingleton<SelectionManager>.Instance().Select(light))
            {
                TSingleton<LightsEditOperation>.Instance().SelectLight(light);
            }
        }

        /// <summary>
        /// Swaps between the outdoor sprites on the toggle's Background child, and does nothing if
        /// that child is missing.
        /// </summary>
        private void OnOutSideValueChange(bool isOn)
        {
            var back = m_OutDoorToggle.transform.Find("Background");
            if (back != null)
            {
                if (isOn)
                {
                    back.GetComponent<Image>().sprite = m_OutSideSprite;
                }
                else
                {
                    back.GetComponent<Image>().sprite = m_NoOutSideSprite;
                }
            }
        }

        /// <summary>
        /// Swaps between the light-model sprites on the Background child of m_OutDoorToggle.
        /// </summary>
        private void OnModelLightValueChange(bool isOn)
        {
            var back = m_OutDoorToggle.transform.Find("Background");
            if (back != null)
            {
                if (isOn)
                {
                    back.GetComponent<Image>().sprite = m_LightModelSprite;
                }
                else
                {
                    back.GetComponent<Image>().sprite = m_NoLightModelSprite;
                }
            }
        }

        /// <summary>
        /// Only alpha changes, and RGB is kept. When the toggle is on, the background graphic is
        /// transparent and the check graphic opaque; when it is off, the reverse.
        /// </summary>
        private void ChangeToggleAlpha(Toggle tgl)
        {
            if (tgl.isOn)
            {
                var clr = tgl.targetGraphic.color;
                clr.a = 0.0f;
                tgl.targetGraphic.color = clr;
                clr = tgl.graphic.color;
                clr.a = 1.0f;
                tgl.graphic.color = clr;
            }
            else
            {
                var clr = tgl.targetGraphic.color;
                clr.a = 1.0f;
                tgl.targetGraphic.color = clr;
                clr = tgl.graphic.color;
                clr.a = 0.0f;
                tgl.graphic.color = clr;
            }
        }

        /// <summary>
        /// Serves both outdoor toggles. The forced-hide flag is the inverse of the V-ray toggle,
        /// and the level is shown only when that toggle is on in the roam state, so overlook and
        /// top view always hide it. The house's OutDoorType is not changed here.
        /// </summary>
        private void OnClickOutDoorToggle(GameObject obj)
        {
            ChangeToggleAlpha(m_OutDoorToggle);
            TSingleton<LevelManager>.Instance().ForceHideOutDoorSky = !m_VrayOutDoorToggle.isOn;

            var state = TSingleton<StateManager>.Instance().GetCurState();
            if (m_VrayOutDoorToggle.isOn && state is LightsEditRoamState)
            {
                TSingleton<LevelManager>.Instance().ShowLevel(true, true);
            }
            else
            {
                TSingleton<LevelManager>.Instance().ShowLevel(false, true);
            }
        }

        /// <summary>
        /// Writes the global flag that Tick later compares against, so the toggle and the flag stay
        /// in step.
        /// </summary>
        private void OnClickLightModelToggle(GameObject obj)
        {
            SpawnManager.GlobalShowLight = m_ShowLightModelToggle.isOn;
            ChangeToggleAlpha(m_ShowLightModelToggle);
        }

        /// <summary>
        /// Turns on the toggle that matches the floor's render mode; any other applied type leaves
        /// both toggles as they were.
        /// </summary>
        private void InitRenderModeToggle(Floor floor)
        {
            if (floor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
            {
                m_VrayToggle.isOn = true;
            }
            else if (floor.CurrentLightAppliedType == LightAppliedType.AppliedRenderServer)
            {
                m_ServerToggle.isOn = true;
            }
        }

        /// <summary>
        /// The toggle for the current mode is set back on before the confirmation box, so the
        /// display keeps the old mode until YesBtn is pressed. Clicking the mode that is already
        /// active does nothing.
        /// </summary>
        private void OnClickServerToggle(GameObject obj)
        {
            var apply = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
            if (apply != LightAppliedType.AppliedRenderServer)
            {
                m_VrayToggle.isOn = true;
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "该操作会重置当前灯光，是否继续?", MessageBoxStyle.MB_YESNO, OnServerModeChanged, true);
            }
        }

        private void OnClickVrayToggle(GameObject obj)
        {
            var apply = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
            if (apply != LightAppliedType.Applied3dMaxVary)
            {
                m_ServerToggle.isOn = true;
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "该操作会重置当前灯光，是否继续?", MessageBoxStyle.MB_YESNO, OnVrayModeChanged, true);
            }
        }

        /// <summary>
        /// The message box passes the clicked button, and only YesBtn switches modes. The flag is
        /// set true before the undo action begins, so the action records true at both its start and
        /// its end.
        /// </summary>
        private void OnServerModeChanged(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();

            string name = obj.name;
            if (name == "YesBtn")
            {
                m_bIsClickAmblientLight = true;

                SetAutoLightsByRenderMode(LightAppliedType.AppliedRenderServer);
            }
        }

        /// <summary>
        /// Mirror of OnServerModeChanged for the V-ray mode.
        /// </summary>
        private void OnVrayModeChanged(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
                m_bIsClickAmblientLight = true;

                SetAutoLightsByRenderMode(LightAppliedType.Applied3dMaxVary);
            }
        }

        /// <summary>
        /// A dirty house gets a save prompt first; otherwise it goes straight to the render roam
        /// state and drops the 2D light undo history.
        /// </summary>
        private void OnClickEnterRenderViewBtn(GameObject obj)
        {
            if (TSingleton<House>.Instance().IsDirty())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否保存当前设置？", MessageBoxStyle.MB_YESNO, OnConfirmSuccessToRender, true);
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(Render_RoamState), null);
                ActionManager.Get(ActionType.AMT_Light2D).Clear();
            }
        }

        /// <summary>
        /// Sets Day or Hide from the V-ray toggle alone; unlike UpdateOutDoorByDay it does not read
        /// ForceHideOutDoorSky.
        /// </summary>
        private void SwitchVrayOutDoorByDay()
        {
            if (m_VrayOutDoorToggle.isOn)
            {
                TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Day);
            }
            else
            {
                TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Hide);
            }
        }

        private void SwitchVrayOutDoorByNight()
        {
            if (m_VrayOutDoorToggle.isOn)
            {
                TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Night);
            }
            else
            {
                TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Hide);
            }
        }

        /// <summary>
        /// obj is the row's DeleteBtn. The button and its group are packed into an array, which
        /// OnDeleteCustomItem reads back from the clicked message box button's m_UserData.
        /// </summary>
        private void OnClickDeleteCustomItem(GameObject obj)
        {
            var lightGroup = obj.GetComponent<UIEventListener>().m_UserData as LightLogicGroup;
            object[] data = { obj, lightGroup };
            TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "确定要删除此组灯光吗？", MessageBoxStyle.MB_YESNO, OnDeleteCustomItem, data, true);
        }

        /// <summary>
        /// Applies a saved group only when it differs from the last applied one, wrapped in one
        /// undo action. This handler does not change the preset flag, so the action's end record
        /// takes whatever value the flag already had. The layout becomes Custom, and selection and
        /// the sun panels are closed.
        /// </summary>
        private void OnClickApplyCustomItem(GameObject obj)
        {

            var lightGroup = obj.GetComponent<UIEventListener>().m_UserData as LightLogicGroup;
            if (IsApplideCustomLights(lightGroup))
            {
                // 清理并开始做UnDo和Redo的信息
                var action = OnClearBeginAction();
                var floor = TSingleton<House>.Instance().GetCurrentFloor();
                floor.CurrentHSLightGroupMgr.ApplyCopyLights(floor, lightGroup);
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                action.m_EndIsOp = m_bIsClickAmblientLight;
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
                TSingleton<LightsEditOperation>.Instance().SelectLight(null);
                TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(false);
                TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(false, null);
            }
        }

        /// <summary>
        /// YesBtn destroys the row and removes the group from the list for the current render mode.
        /// The message box is hidden for every button.
        /// </summary>
        private void OnDeleteCustomItem(GameObject obj)
        {
            string name = obj.name;

            switch (name)
            {
                case "YesBtn":
                    {
                        var data = obj.GetComponent<UIEventListener>().m_UserData as object[];
                        var go = data[0] as GameObject;
                        var group = data[1] as LightLogicGroup;
                        if (go != null)
                        {
                            // transform.Find with a plain name matches a direct child, so the
                            // button's parent is the cloned row.
                            Destroy(go.transform.parent.gameObject);
                            var floor = TSingleton<House>.Instance().GetCurrentFloor();
                            switch (floor.CurrentLightAppliedType)
                            {
                                case LightAppliedType.AppliedRenderServer:
                                    floor.CurrentHSLightGroupMgr.GetHrayLightGroupLst().Remove(group);
                                    break;
                                case LightAppliedType.Applied3dMaxVary:
                                    floor.CurrentHSLightGroupMgr.GetVrayLightGroupLst().Remove(group);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    }
                case "NoBtn":
                    break;
                default:
                    break;
            }

            TSingleton<UIHelper>.Instance().HideMessageBox();
        }

        /// <summary>
        /// The group is the same object that sits in the floor's list, so the new name takes effect
        /// there without a copy.
        /// </summary>
        private void OnGroupNameInputField(string value, object userData)
        {
            var group = userData as LightLogicGroup;
            group.GroupName = value;
        }

        /// <summary>
        /// Runs when the chosen layout differs from the floor's current one or the lights no longer
        /// match a preset. Clicking the active preset with untouched lights does nothing. The auto
        /// layout sits inside one undo action, and the end record stores the flag and layout that
        /// UpdateLogicState restores on undo or redo.
        /// </summary>
        private void OnClickMorningToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.EarlyMorning) || !m_bIsClickAmblientLight)
            {
                HideLightEditPanel();
                RemoveSelectedLightObserver();
                // Drop-ceiling contents are shown for the layout step and hidden again afterwards,
                // but only when the user's drop-ceiling toggle is off.
                DropCellingController(true);
                TSingleton<SelectionManager>.Instance().Clear();

                // 清理并开始做UnDo和Redo的信息
                m_ResetAction = OnClearBeginAction();

                // Any applied type other than AppliedRenderServer uses the V-ray layout.
                var rType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (rType == LightAppliedType.AppliedRenderServer)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.EarlyMorning;
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                // A morning layout sets the outdoor type to Day, or Hide when the sky is off.
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.EarlyMorning);

                // Clearing this lets the next apply of any saved group go through, even the one
                // applied last.
                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Switches the floor's render mode and lays out the EarlyMorning preset inside one undo
        /// action. Unlike the preset handlers, it records no end layout, does not clear the
        /// selection, and sets the outdoor type through SwitchVrayOutDoorByDay.
        /// </summary>
        private void SetAutoLightsByRenderMode(LightAppliedType lightAppliedType)
        {
            // 清理并开始做UnDo和Redo的信息
            var action = OnClearBeginAction();

            TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType = lightAppliedType;
            if (lightAppliedType == LightAppliedType.AppliedRenderServer)
            {
                TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.AppliedRenderServer);
            }
            else
            {
                TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.Applied3dMaxVary);
            }

            // 清理并结束做UnDo和Redo的信息
            OnClearEndAction();
            action.m_EndIsOp = m_bIsClickAmblientLight;
            HideLightEditPanel();
            MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
            SwitchVrayOutDoorByDay();
        }

        /// <summary>
        /// Same sequence as OnClickMorningToggle for Noontime, except that the edit panels are
        /// hidden after the action ends and the selection is cleared after Begin.
        /// </summary>
        private void OnClickNooningToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.Noontime) || !m_bIsClickAmblientLight)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                // 清理并开始做UnDo和Redo的信息
                m_ResetAction = OnClearBeginAction();
                TSingleton<SelectionManager>.Instance().Clear();
                var rType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (rType == LightAppliedType.AppliedRenderServer)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Noontime, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Noontime, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.Noontime;
                HideLightEditPanel();
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                // Noontime counts as daytime, so the outdoor type becomes Day or Hide.
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.Noontime);

                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Same sequence as OnClickNooningToggle for the Dusk layout.
        /// </summary>
        private void OnClickDuskToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.Dusk) || !m_bIsClickAmblientLight)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                // 清理并开始做UnDo和Redo的信息
                m_ResetAction = OnClearBeginAction();
                TSingleton<SelectionManager>.Instance().Clear();
                var rType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (rType == LightAppliedType.AppliedRenderServer)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Dusk, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Dusk, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.Dusk;
                HideLightEditPanel();
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                // Dusk is grouped with the daytime layouts, so the outdoor type becomes Day or
                // Hide.
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.Dusk);

                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Same sequence as OnClickNooningToggle for the NightCold layout.
        /// </summary>
        private void OnClickColdToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.NightCold) || !m_bIsClickAmblientLight)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                // 清理并开始做UnDo和Redo的信息
                m_ResetAction = OnClearBeginAction();
                TSingleton<SelectionManager>.Instance().Clear();
                var rType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (rType == LightAppliedType.AppliedRenderServer)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightCold, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightCold, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.NightCold;
                HideLightEditPanel();
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                // A night layout sets the outdoor type to Night, or Hide when the sky is off.
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.NightCold);

                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Same sequence as OnClickNooningToggle for the NightWarmth layout.
        /// </summary>
        private void OnClickWarmToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.NightWarmth) || !m_bIsClickAmblientLight)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                // 清理并开始做UnDo和Redo的信息
                m_ResetAction = OnClearBeginAction();
                TSingleton<SelectionManager>.Instance().Clear();
                var rType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (rType == LightAppliedType.AppliedRenderServer)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightWarmth, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightWarmth, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.NightWarmth;
                HideLightEditPanel();
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.NightWarmth);

                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Same sequence as OnClickNooningToggle for the NightMiddle layout.
        /// </summary>
        private void OnClickNeutralToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.NightMiddle) || !m_bIsClickAmblientLight)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                // 清理并开始做UnDo和Redo的信息
                m_ResetAction = OnClearBeginAction();
                TSingleton<SelectionManager>.Instance().Clear();
                var rType = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (rType == LightAppliedType.AppliedRenderServer)
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightMiddle, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    TSingleton<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightMiddle, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;
                // 清理并结束做UnDo和Redo的信息
                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.NightMiddle;
                HideLightEditPanel();
                MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.NightMiddle);

                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Only relabels the state: it marks the house dirty, clears the selection and sets the
        /// layout to Custom. The lights, the undo stack and the preset flag are left unchanged.
        /// </summary>
        private void OnClickCustomToggle(GameObject obj)
        {
            TSingleton<House>.Instance().MarkDirty(true);
            var fr = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<SelectionManager>.Instance().Clear();
            fr.CurrentHSLightGroupMgr.CurrentLightOperationType = LightsAutoLayout.LightsLayoutType.Custom;
            TSingleton<UIHelper>.Instance().LogMessage("当前灯光状态已设为自定义", HUD.MessageColor.Black);
        }

        private void HideLightEditPanel()
        {
            TSingleton<LightsEditOperation>.Instance().SelectLight(null);   // 保证灯光编辑面板消失
            TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(false);
            TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(false, null);
        }

        public void SetPreState(BaseState state)
        {
            m_PreState = state;
        }

        /// <summary>
        /// Falls back to RoamState when no previous state was recorded.
        /// </summary>
        public Type GetPreStateType()
        {
            if (m_PreState == null)
            {
                return typeof(RoamState);
            }

            return m_PreState.GetType();
        }

        /// <summary>
        /// A dirty house gets a save prompt. Otherwise the view returns to the previous state and
        /// drops the 2D light undo history.
        /// </summary>
        private void OnClickExitBtn(GameObject obj)
        {
            if (TSingleton<House>.Instance().IsDirty())
            {
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否保存当前设置？", MessageBoxStyle.MB_YESNO, OnConfirmSuccess, true);
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(GetPreStateType(), null);
                ActionManager.Get(ActionType.AMT_Light2D).Clear();
            }
        }

        /// <summary>
        /// YesBtn deletes the cached file, when a path is given, and saves, then returns to the
        /// previous state; the path is passed even when empty. NoBtn restores the snapshot from
        /// TempSaveInitLights, rebuilds the light layers, and resets the outdoor sky and toggles to
        /// the snapshot's layout before leaving.
        /// </summary>
        private void OnConfirmSuccess(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();

            string name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    {
                        var filePath = TSingleton<UserHelper>.Instance().GenerateCacheFilePath() as string;
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            FileHelper.DeleteFile(filePath);
                        }
                        ActionManager.Get(ActionType.AMT_Light2D).Clear();
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(GetPreStateType(), HouseType.e_3DType, filePath, false));

                    }
                    break;
                case "NoBtn":
                    {
                        ActionManager.Get(ActionType.AMT_Light2D).Clear();
                        RecoverBeforLights();
                        MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                        // For a Custom snapshot this restores m_OldOutDoorType; for a preset it
                        // derives Day or Night from the layout.
                        UpdateOutDoorByDay(m_OldLightGroup.OperationType);
                        UpdateToggle(m_OldLightGroup.OperationType);
                        TSingleton<StateManager>.Instance().GotoStateAsync(GetPreStateType(), null);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same choices as OnConfirmSuccess, but both branches end in the render roam state. NoBtn
        /// takes the outdoor layout from m_TempLightOptype and does not reset the preset toggles.
        /// </summary>
        private void OnConfirmSuccessToRender(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();

            string name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    {
                        var filePath = TSingleton<UserHelper>.Instance().GenerateCacheFilePath() as string;
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            FileHelper.DeleteFile(filePath);
                        }
                        ActionManager.Get(ActionType.AMT_Light2D).Clear();

                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Render_RoamState), HouseType.e_3DType, filePath, false));

                    }
                    break;
                case "NoBtn":
                    {
                        ActionManager.Get(ActionType.AMT_Light2D).Clear();
                        RecoverBeforLights();
                        MinoLix.Core.TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                        UpdateOutDoorByDay(m_TempLightOptype);

                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(Render_RoamState), null);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A dirty house with a cache path is saved and returns to the previous state. A dirty
        /// house with an empty path does nothing, and a clean one logs a message and leaves. This
        /// path does not clear the undo history.
        /// </summary>
        private void OnClickSaveBtn(GameObject obj)
        {
            if (TSingleton<House>.Instance().IsDirty())
            {
                var filePath = TSingleton<UserHelper>.Instance().GenerateCacheFilePath() as string;
                if (!string.IsNullOrEmpty(filePath))
                {
                    FileHelper.DeleteFile(filePath);
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(GetPreStateType(), HouseType.e_3DType, filePath, false));
                }
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("灯光已保存~", HUD.MessageColor.Black);
                TSingleton<StateManager>.Instance().GotoStateAsync(GetPreStateType(), null);
            }
        }

        private void OnClickRoamBtn(GameObject obj)
        {
            SetStateBtnSpriteState(obj);
            SwitchToPerspective();
        }

        private void OnClickOverLookBtn(GameObject obj)
        {
            SetStateBtnSpriteState(obj);
            SwitchToOverLook();
        }

        private void OnClickTopViewBtn(GameObject obj)
        {
            SetStateBtnSpriteState(obj);
            SwitchToTopView();
        }

        /// <summary>
        /// Sets the Image sprite directly from the Button's sprite state: highlighted for the
        /// clicked button and disabled for the other two. Any other object only gets its own sprite
        /// changed.
        /// </summary>
        private void SetStateBtnSpriteState(GameObject obj)
        {
            var state = obj.GetComponent<Button>().spriteState;
            obj.GetComponent<Image>().sprite = state.highlightedSprite;

            if (obj == m_RoamBtn)
            {
                var ov = m_OverLookBtn.GetComponent<Button>();
                var top = m_TopViewBtn.GetComponent<Button>();
                var ovImg = m_OverLookBtn.GetComponent<Image>();
                var topImg = m_TopViewBtn.GetComponent<Image>();
                var ovState = ov.spriteState;
                var topState = top.spriteState;
                ovImg.sprite = ovState.disabledSprite;
                topImg.sprite = topState.disabledSprite;
            }
            else if (obj == m_OverLookBtn)
            {
                var roam = m_RoamBtn.GetComponent<Button>();
                var top = m_TopViewBtn.GetComponent<Button>();
                var roamImg = m_RoamBtn.GetComponent<Image>();
                var topImg = m_TopViewBtn.GetComponent<Image>();
                var roamState = roam.spriteState;
                var topState = top.spriteState;
                roamImg.sprite = roamState.disabledSprite;
                topImg.sprite = topState.disabledSprite;
            }
            else if (obj == m_TopViewBtn)
            {
                var ov = m_OverLookBtn.GetComponent<Button>();
                var roam = m_RoamBtn.GetComponent<Button>();
                var ovImg = m_OverLookBtn.GetComponent<Image>();
                var roamImg = m_RoamBtn.GetComponent<Image>();
                var roamState = roam.spriteState;
                var ovState = ov.spriteState;
                ovImg.sprite = ovState.disabledSprite;
                roamImg.sprite = roamState.disabledSprite;

            }
        }

        /// <summary>
        /// A state change happens only when the camera is not already in that state. The creation
        /// buttons are enabled for top view and disabled for the other two states.
        /// </summary>
        public void SwitchToOverLook()
        {
            if (!(TSingleton<StateManager>.Instance().GetCurState() is LightsEditOverlookState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LightsEditOverlookState), null);
                MakeEnableCreateLightBtn(false);
            }
        }

        public void SwitchToPerspective()
        {
            if (!(TSingleton<StateManager>.Instance().GetCurState() is LightsEditRoamState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LightsEditRoamState), null);
                MakeEnableCreateLightBtn(false);
            }
        }

        public void SwitchToTopView()
        {
            if (!(TSingleton<StateManager>.Instance().GetCurState() is LightsEditTopViewState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LightsEditTopViewState), null);
                MakeEnableCreateLightBtn(true);
            }
        }

        /// <summary>
        /// Toggles only the Button components, so the objects stay visible.
        /// </summary>
        private void MakeEnableCreateLightBtn(bool bEnable)
        {
            m_PointLight.GetComponent<Button>().enabled = bEnable;
            m_AreaLight.GetComponent<Button>().enabled = bEnable;
            m_SpotLight.GetComponent<Button>().enabled = bEnable;
            m_ResetLight.GetComponent<Button>().enabled = bEnable;
        }

        /// <summary>
        /// Flips on every call, so the panel's state depends on how many enter and exit events have
        /// arrived.
        /// </summary>
        private void EnterShowBtn(GameObject obj)
        {
            m_ShowSubPanel.SetActive(!m_ShowSubPanel.activeSelf);
        }

        private void ClickShowFurnitureToggle(GameObject obj)
        {
            ShowFurnitures(m_ShowFurnitureToggle.isOn);
        }

        private void ClickShowDecorativeLightingToggle(GameObject obj)
        {
            ShowDecorativeLighting(m_ShowDecorativeLightingToggle.isOn);
        }

        private void ClickShowDropCellingToggle(GameObject obj)
        {
            ShowDropCelling(m_ShowDropCellingToggle.isOn);
        }

        /// <summary>
        /// The native list and the web list are shown one at a time.
        /// </summary>
        private void ClickShowCustomList(GameObject obj)
        {
            m_CustomListPanel.SetActive(true);
            TSingleton<UIHelper>.Instance().ShowHSLightGroupListWebView(false);
        }

        private void ClickCustomListCloseBtn(GameObject obj)
        {
            m_CustomListPanel.SetActive(false);
        }

        private void ClickSaveCustomLightsBtn(GameObject obj)
        {
            AddCustomItem();
        }

        private void ClickShowLightGroupList(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowHSLightGroupListWebView(true);
            m_CustomListPanel.SetActive(false);
        }

        /// <summary>
        /// The inactive template is skipped. Unity's Object.Destroy takes effect at the end of the
        /// frame, so indexing up to the original child count stays valid during the loop.
        /// </summary>
        private void ClearAllCutomItems()
        {
            var count = m_CustomItem.transform.parent.childCount;
            for (int i = 0; i < count; ++i)
            {
                var child = m_CustomItem.transform.parent.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Public entry points also set the toggle, so state changes started elsewhere stay in sync
        /// with the UI. Furniture visibility includes object groups.
        /// </summary>
        public void ShowFurnitures(bool bShow)
        {
            m_ShowFurnitureToggle.isOn = bShow;
            TSingleton<House>.Instance().ShowFurnitures(bShow);
            TSingleton<House>.Instance().ShowObjGroup(bShow);
            TSingleton<House>.Instance().IsShowFurniture = bShow;
        }

        /// <summary>
        /// 是否显示吊顶内物体
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowDropCelling(bool bShow)
        {
            m_ShowDropCellingToggle.isOn = bShow;
            TSingleton<House>.Instance().ShowDropCellingFurnitures(bShow);
            TSingleton<House>.Instance().IsShowDropCeiling = bShow;
        }

        /// <summary>
        /// 吊顶内物体未勾选显示时，临时切换其显示状态
        /// </summary>
        /// <param name="isShow"></param>
        private void DropCellingController(bool isShow)
        {
            if (!m_ShowDropCellingToggle.isOn)
            {
                TSingleton<House>.Instance().ShowDropCellingFurnitures(isShow);
                TSingleton<House>.Instance().IsShowDropCeiling = isShow;
            }
        }

        public void ShowDecorativeLighting(bool bShow)
        {
            m_ShowDecorativeLightingToggle.isOn = bShow;
            TSingleton<House>.Instance().ShowCeilingFurnitures(bShow);
            TSingleton<House>.Instance().IsShowCeiling = bShow;
        }

        /// <summary>
        /// Sets the three toggles and three House flags to true. None of the Show... methods are
        /// called, so only flags and toggles change here.
        /// </summary>
        public void ShowInRoamState()
        {
            TSingleton<House>.Instance().IsShowFurniture = m_ShowFurnitureToggle.isOn = true;
            TSingleton<House>.Instance().IsShowDropCeiling = m_ShowDecorativeLightingToggle.isOn = true;
            TSingleton<House>.Instance().IsShowCeiling = m_ShowDropCellingToggle.isOn = true;
        }

        /// <summary>
        /// Overlook keeps furniture on and turns both ceiling options off; only flags and toggles
        /// change.
        /// </summary>
        public void ShowInOverlookState()
        {
            TSingleton<House>.Instance().IsShowFurniture = m_ShowFurnitureToggle.isOn = true;
            TSingleton<House>.Instance().IsShowCeiling = m_ShowDecorativeLightingToggle.isOn = false;
            TSingleton<House>.Instance().IsShowDropCeiling = m_ShowDropCellingToggle.isOn = false;
        }

        /// <summary>
        /// Same flags and toggles as the overlook state.
        /// </summary>
        public void ShowInTopViewState()
        {
            TSingleton<House>.Instance().IsShowFurniture = m_ShowFurnitureToggle.isOn = true;
            TSingleton<House>.Instance().IsShowCeiling = m_ShowDecorativeLightingToggle.isOn = false;
            TSingleton<House>.Instance().IsShowDropCeiling = m_ShowDropCellingToggle.isOn = false;
        }

        /// <summary>
        /// Passes the floor's current light list and object-group list, not copies made here, to
        /// Begin as one object array.
        /// </summary>
        private LightResetAction OnClearBeginAction()
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            var lightList = floor.GetAllLights();
            var objGpList = floor.GetAllLightsObjGroups();
            object obj = new object[] { lightList, objGpList };
            return OnClearLightsBeginAction(obj);
        }

        private void OnClearEndAction()
        {
            OnClearLightsEndAction();
        }

        /// <summary>
        /// End takes UpdateRedoUndo as its callback, so the undo and redo buttons reflect the new
        /// stack.
        /// </summary>
        private void OnClearLightsEndAction()
        {
            ActionManager.Get(ActionType.AMT_Light2D).End(UpdateRedoUndo);
        }

        private LightResetAction OnClearLightsBeginAction(object obj)
        {
            // The as-cast gives null if Begin returns something else; only a non-null action gets
            // the callback and the initial flag.
            var action = ActionManager.Get(ActionType.AMT_Light2D).Begin<LightResetAction>(obj) as LightResetAction;
            if (action != null)
            {
                // UpdateLogicState takes a flag and a layout type, matching the IsOp and
                // LayoutType fields recorded on the action.
                action.StateCall = UpdateLogicState;
                action.m_InitIsOp = m_bIsClickAmblientLight;  // 不设置的话，真正不使用环境光就进入不了undo栈
            }
            return action;
        }

        /// <summary>
        /// The interactable check keeps a click from reaching a stack that UpdateRedoUndo last
        /// found empty.
        /// </summary>
        private void OnClickUndoBtn(GameObject obj)
        {
            if (m_UnDoBtn.GetComponent<Button>().interactable)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Undo(UpdateRedoUndo);
            }
        }

        private void OnClickRedoBtn(GameObject obj)
        {
            if (m_ReDoBtn.GetComponent<Button>().interactable)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Redo(UpdateRedoUndo);
            }
        }

        private void OnEnterDoSave(GameObject obj)
        {
            ShowTips(obj);
        }

        private void OnExitDoSave(GameObject obj)
        {
            HideTips(obj);
        }

        private void OnEnterUndo(GameObject obj)
        {
            ShowTips(obj);
        }

        private void OnExitUndo(GameObject obj)
        {
            HideTips(obj);
        }

        private void OnEnterReDoBtn(GameObject obj)
        {
            ShowTips(obj);
        }

        private void OnExitReDoBtn(GameObject obj)
        {
            HideTips(obj);
        }

        /// <summary>
        /// Callback for the reset actions: restores the preset flag and sets the toggles and the
        /// floor's layout type.
        /// </summary>
        private void UpdateLogicState(bool IsClickAmblientLight, LightsAutoLayout.LightsLayoutType layoutType)
        {
            m_bIsClickAmblientLight = IsClickAmblientLight;
            UpdateToggle(layoutType);
        }

        /// <summary>
        /// Returns true when the requested layout differs from the floor's current one. For
        /// example, current Noontime with EarlyMorning requested gives true, and EarlyMorning
        /// requested again gives false.
        /// </summary>
        private bool IsUndoRedo(LightsAutoLayout.LightsLayoutType optype)
        {
            if (TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType == optype)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true for every layout except Custom.
        /// </summary>
        private bool IsPrefabLightOperationType(Floor floor)
        {
            if (floor.CurrentHSLightGroupMgr.CurrentLightOperationType == LightsAutoLayout.LightsLayoutType.Custom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The three daytime layouts choose Day and the three night layouts choose Night, but only
        /// when the sky is not force-hidden and the V-ray outdoor toggle is on; otherwise they
        /// choose Hide. Custom restores the snapshot from TempSaveInitLights, and any other value
        /// changes nothing.
        /// </summary>
        private void UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType layout)
        {
            switch (layout)
            {
                case LightsAutoLayout.LightsLayoutType.EarlyMorning:
                case LightsAutoLayout.LightsLayoutType.Noontime:
                case LightsAutoLayout.LightsLayoutType.Dusk:
                    if (!TSingleton<LevelManager>.Instance().ForceHideOutDoorSky && m_VrayOutDoorToggle.isOn)
                    {
                        TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Day);
                    }
                    else
                    {
                        TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Hide);
                    }
                    break;
                case LightsAutoLayout.LightsLayoutType.NightCold:
                case LightsAutoLayout.LightsLayoutType.NightMiddle:
                case LightsAutoLayout.LightsLayoutType.NightWarmth:
                    if (!TSingleton<LevelManager>.Instance().ForceHideOutDoorSky && m_VrayOutDoorToggle.isOn)
                    {
                        TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Night);
                    }
                    else
                    {
                        TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Hide);
                    }
                    break;
                case LightsAutoLayout.LightsLayoutType.Custom:
                    switch (m_OldOutDoorType)
                    {
                        case OutDoorType.Day:
                            TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Day);
                            break;
                        case OutDoorType.Night:
                            TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Night);
                            break;
                        case OutDoorType.Hide:
                            TSingleton<House>.Instance().SetOutDoorType(OutDoorType.Hide);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decides whether a group should be applied and records it as current. m_LastGroup always
        /// takes the previous value, even when the answer is false. Example: current A and click A
        /// gives false; click B gives true, with current B and last A.
        /// </summary>
        private bool IsApplideCustomLights(LightLogicGroup lightGroup)
        {
            m_LastGroup = m_CurrenterGroup;
            if (m_CurrenterGroup == null)
            {
                m_CurrenterGroup = lightGroup;
                return true;
            }

            if (!m_CurrenterGroup.Equals(lightGroup))
            {
                m_CurrenterGroup = lightGroup;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes the snapshot the floor's current logic group and re-applies it through the routine
        /// for the current render mode. An unknown mode only sets the group. Afterwards no custom
        /// group counts as applied.
        /// </summary>
        private void RecoverBeforLights()
        {
            var floor = TSingleton<House>.Instance().GetCurrentFloor();
            {
                floor.CurrentHSLightGroupMgr.SetCurrenterLightLogicGroup(m_OldLightGroup, floor);
                switch (floor.CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        floor.CurrentHSLightGroupMgr.ApplideHrayLightGroup(floor);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        floor.CurrentHSLightGroupMgr.ApplideVrayLightGroup(floor);
                        break;
                    default:
                        break;
                }
                m_CurrenterGroup = null;
            }
        }

        /// <summary>
        /// Enables each button only while its stack is non-empty; zero undo steps leaves undo
        /// disabled.
        /// </summary>
        public void UpdateRedoUndo()
        {
            var redo = m_ReDoBtn.GetComponent<Button>();
            var undo = m_UnDoBtn.GetComponent<Button>();

            ActionManager action = ActionManager.Get(ActionType.AMT_Light2D);
            if (action.RedoCount > 0)
            {
                redo.interactable = true;
            }
            else
            {
                redo.interactable = false;
            }
            if (action.UndoCount > 0)
            {
                undo.interactable = true;
            }
            else
            {
                undo.interactable = false;
            }
        }

        /// <summary>
        /// Must run while the floor still holds the lights that a declined save should bring back.
        /// The copy keeps later edits from changing the snapshot, and the outdoor type is saved
        /// next to it.
        /// </summary>
        public void TempSaveInitLights()
        {
            LightAppliedType type = TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
            LightLogicGroup lightLogicGroup = TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(type);
            m_OldLightGroup = lightLogicGroup.Copy();

            m_OldOutDoorType = TSingleton<House>.Instance().GetOutDoorType();
        }

        /// <summary>
        /// Needs a child named "Image" and shows that child's sprite at its position.
        /// </summary>
        private void ShowTips(GameObject obj)
        {
            var tr = obj.transform.Find("Image");
            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, tr.GetComponent<Image>().sprite, tr.position);
        }

        /// <summary>
        /// Ignores obj and hides the shared tip view.
        /// </summary>
        private void HideTips(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }
    }
}
