/*
 * Part of the 2D floor-plan editing view: it binds the drawing toolbar, menu and layout-panel
 * buttons to their handlers, frames the current floor in the camera, and keeps one right-hand edit
 * panel open according to the kind of object being edited. The view keeps shared state with the
 * other parts of this partial class: the selected toggle, the edit-panel flag, a backup of the pan
 * and zoom, the rotating tip text and the colours used for drawing. PostInit must run before any
 * of the handlers, because it caches the RectTransforms and fills the tip list. The static console
 * commands find this view through UIController, or hand work to the state manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;

using MinoLix.Game;
using MinoLix.Manager;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Win32;
using MinoLix.UIMgr;
using MinoLix.Core.IO;
using MinoLix.Utility;
using PritaDex.Utility;
using HouseManager = MinoLix.Game.HouseManager;
using WinDoor = MinoLix.Game.WinDoor;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        #region Button setting

        /// <summary>
        /// Records which kind of object's edit panel is open, so RightMenuCtrl knows which panel to
        /// hide when the flag changes and RightMenuShow knows which panel to show.
        /// </summary>
        View2DFlag m_canvasViewFlag;
       
        [SerializeField ] GameObject m_DrawBG;
        [SerializeField ] GameObject m_InfoBG;
        [SerializeField ] GameObject m_ToolBG;

        /// <summary>
        /// 左侧列表控件
        /// </summary>
        [SerializeField] GameObject m_tglDrawWall;          //绘制墙体按钮 
        [SerializeField] GameObject m_tglDrawRoom;          //绘制房间轮廓按钮 
        [SerializeField] GameObject m_tglAddDoor;          //添加门按钮 
        [SerializeField] GameObject m_tglAddDoubleDoor;   //添加双开门按钮 
        [SerializeField] GameObject m_tglAddMoveDoor;   //添加移门按钮 
        [SerializeField] GameObject m_tglAddWindow;        //添加窗户按钮 
        [SerializeField] GameObject m_tglAddBayWindow;  //添加飘窗按钮 
        [SerializeField] GameObject m_tglAddFrenchWindow;//添加法式窗按钮 
        [SerializeField] GameObject m_tglAddWallOpening;  //添加墙垛按钮
        [SerializeField] GameObject m_tglAddPillar;          //添加柱子按钮 
        [SerializeField] GameObject m_tglAddFlue;          //添加管道按钮 
        [SerializeField] GameObject m_tglAddRailing;      //添加栏杆按钮

        [SerializeField] GameObject m_tglAddLinearStair;   //添加直行梯按钮
        [SerializeField] GameObject m_tglAddLStyleStair;     //添加L型梯按钮
        [SerializeField] GameObject m_tglAddUStyleStair;     //添加U型梯按钮
        [SerializeField] GameObject m_tglAddThreeTurnStair; //添加三折梯按钮
        [SerializeField] GameObject m_tglAddSteleSpiStair;  //添加矩形旋转梯按钮
        [SerializeField] GameObject m_tglAddCavitySpiStair; //添加空心旋转梯按钮

        /// <summary>
        ///菜单列表控件
        /// </summary>
        [SerializeField] GameObject m_CreateBtn;   //新建按钮
        [SerializeField] GameObject m_SaveBtn;          //保存按钮
        [SerializeField] GameObject m_MeasureBtn;
        [SerializeField] GameObject m_ParameterBtn; //整体参数按钮
        [SerializeField] GameObject m_DoorModelBtn;
        [SerializeField] GameObject m_UndoBtn;            //撤销按钮
        [SerializeField] GameObject m_RecoverBtn;       //回退按钮
        [SerializeField] GameObject m_ClearBtn;         //一键清除按钮
        [SerializeField] GameObject m_ContentPanel;
        [SerializeField] GameObject m_SubPanel;
        [SerializeField] GameObject m_lineRuleItem;
        [SerializeField] GameObject m_FinishBtn;
        [SerializeField] GameObject m_btnHouseModelSub;
        [SerializeField] GameObject m_btnHouseModelVertical;
        [SerializeField] GameObject m_btnHouseModelHorizontal;
        [SerializeField] GameObject m_HouseModelPic;

        RectTransform m_rcDrawBg;
        RectTransform m_rcToolBg;
        RectTransform m_rcInfoBg;
        

        Toggle m_EnableToggle; 
        /// <summary>
        /// 存储当前被选toggle
        /// </summary>
        GameObject m_CurrentSelectToggle; 
		
		#endregion
		
		
		#region Edit_House_Img_related
        [SerializeField] GameObject m_btnCenterWall;
        [SerializeField] GameObject m_tglCenter;
        [SerializeField] GameObject m_btnInterWall;
        [SerializeField] GameObject m_tglInter;
        [SerializeField] GameObject m_btnDivideWall;
        [SerializeField] GameObject m_tglDivide;
        [SerializeField] GameObject m_btnShowLine;
        [SerializeField] GameObject m_tglShowLine;
        [SerializeField] GameObject m_btnProportion;
        [SerializeField] GameObject m_tglProportion;
        [SerializeField] GameObject m_btnName;
        [SerializeField] GameObject m_tglName;
        [SerializeField] GameObject m_btnShowStair;
        [SerializeField] GameObject m_tglShowStair;
        [SerializeField] GameObject m_panelEditHouseImgTip;
        [SerializeField] GameObject m_HouseImgPanelBtn;   //户型调整面板
        [SerializeField] GameObject m_HouseImgPanel;        //户型调整面板
        [SerializeField] GameObject m_MaskPanel;                    //二次拓扑遮罩

        [SerializeField]
        RectTransform[] m_ListPanelItems;
        [SerializeField]
        RectTransform[] m_MenuItemsOriginal;
        [SerializeField]
        RectTransform[] m_MenuItemsNew;

        [SerializeField] Text m_textTip;                               //操作提示
        [SerializeField] GameObject m_HouseInfoBtn;

        [SerializeField]
        RectTransform m_MainMenu;
        [SerializeField]
        RectTransform m_ToolBar;

		#endregion
		
		
		
        const int LINECOUNT = 50;
        
        bool m_bGridInited = false;

        /// <summary>
        /// Holds the pixel origin and pixel scale saved by AdjustToCenter(true), so RecoverBackup
        /// can restore the pan and zoom from before the view was re-centred.
        /// </summary>
        class BackupData
        {
            public Vector2 m_vCenter;
            public float m_fPixelScale;
        }
        /// <summary>
        /// This is null when there is nothing to restore; AdjustToCenter(false) and RecoverBackup
        /// both set it back to null.
        /// </summary>
        BackupData m_BackupData;
        public bool InScreenShoot { get; set; }

        bool m_IsPressShift;
        bool m_IsPressControl;
        float m_fTransparency;
        float m_fFloorTransparency;
        
        bool m_bFirstCreatedHouse = false;                      //战局第一次创建户型图片，为了判断不显示初始提示信息
        int m_TipsCalledCount = 0;                  //记录函数调用的次数，判断出现次数比较平均的提示，防止重复出现一句提示
        float m_fWallTransparentValue = 0f;
        float m_TipsShowTime;
        string m_strTip;
        List<string> m_lstTips;
        bool m_bIsMultipleSelected;
        Draggable2DItem m_copyItem;
        float m_timerEditAuto;
        bool m_bAltBtnDown;
        bool m_bMouseMoved;
        bool m_bLeftPressed;
        bool m_bRightPressed;
        DragMode m_eDragMode;
        bool m_bMiddlePressed;
        bool m_IsDragBgImage;
        Draw2DModel m_Draw2DModel;

        /// <summary>
        /// On first read the getter casts the base model to Draw2DModel and caches the result; a
        /// value assigned through the setter replaces that cache.
        /// </summary>
        public Draw2DModel Draw2DModel
        {
            get
            {
                if (m_Draw2DModel == null)
                    m_Draw2DModel = m_Model.Cast<Draw2DModel>();

                return m_Draw2DModel;
            }
            set
            {
                this.m_Draw2DModel = value;
            }
        }

        /// <summary>
        /// The menu items must have the same count and order in m_ListPanelItems, m_MenuItemsNew
        /// and m_MenuItemsOriginal, because one index reads all three arrays; if a template array
        /// is shorter, indexing throws.
        /// </summary>
        public void ChangeMenuSpacing(bool isWide)
        {
                for (int index = 0; index < m_ListPanelItems.Length; index++)
                {
                    if (isWide)
                    {
                        m_ListPanelItems[index].anchoredPosition = m_MenuItemsNew[index].anchoredPosition;
                    }
                    else
                    {
                        m_ListPanelItems[index].anchoredPosition = m_MenuItemsOriginal[index].anchoredPosition;
                    }
                }

                // The layout only re-frames the floor while the 2D drawing state is active, using
                // a wider extent of 7 instead of the default 2 so the plan leaves room for the
                // changed menu.
                var c_state = StateManager.Instance().GetCurState();
                if (c_state is Game.States.Draw2DState)
                {
                    AdjustToCenter(false,7f);
                }
        }

        /// <summary>
        /// Fits the current floor's bounding rectangle, plus fExtent of margin, into the camera and
        /// centres it; with bBackup set, the old origin and scale are saved first so RecoverBackup
        /// can undo the change.
        /// </summary>
        public void AdjustToCenter(bool bBackup = false, float fExtent = 2f)
        {
                var curFloor = House.Instance().GetCurrentFloor();

                // The backup is taken before the scale and centre below are changed; otherwise it
                // would store the new framing.
                if (bBackup)
                {
                    m_BackupData = new BackupData();
                    m_BackupData.m_vCenter = Draw2DModel.GetPixelOrigin();
                    m_BackupData.m_fPixelScale = Draw2DModel.GetPixelScale();
                }
                else
                {
                    m_BackupData = null;
                }

                Rect rc = curFloor.GetBound();

                // The scale is chosen by the axis that needs the most shrinking. Example: bound 10
                // high and 8 wide, extent 2, camera 1200x800: ScaleY = 12/800 = 0.015, ScaleX =
                // 10/1200 ≈ 0.0083, so Scale = 1/0.015 ≈ 66.7 pixels per bound unit, and the
                // height fills the screen.
                float ScaleY = (rc.height + fExtent) / this.CameraInUse.pixelHeight;
                float ScaleX = (rc.width + fExtent) / this.CameraInUse.pixelWidth;
                float Scale = (ScaleY > ScaleX) ? 1 / ScaleY : 1 / ScaleX;

                // The scale has to be set before MeterToScreen is called below, because that
                // mapping depends on the current scale; if the order is reversed, the house centre
                // would be found at the old zoom.
                Draw2DModel.SetPixelScale(Scale / DefaultProperty.PIXEL_PER_METER);

                Vector2 houseCenter = CGMath.Vector3ToVector2(curFloor.GetCenter()); //房间的中点


                // The view is panned by the gap between where the house centre is drawn now and
                // the viewport centre (0.5, 0.5), so the house centre lands in the middle of the
                // screen.
                Vector2 vOldScreenCenter = MeterToScreen(houseCenter);
                Vector2 vNewScreenCenter = ViewportToScreen(new Vector2(0.5f, 0.5f));

                Vector2 vOffset = vNewScreenCenter - vOldScreenCenter;

                Draw2DModel.SetCenter(Draw2DModel.GetPixelOrigin() + vOffset);

                // The scale slider is synced only in the drawing state, so it shows the zoom
                // chosen here.
                var c_state = StateManager.Instance().GetCurState();
                if (c_state is Game.States.Draw2DState)
                {
                    UIController.Instance().GetView<Draw2DGlobalView>().InitScaleSlider();
                }
        }

        /// <summary>
        /// Undoes the last AdjustToCenter(true): it restores the saved scale by passing ScalePixel
        /// the difference between the saved and current scale, then restores the saved origin and
        /// refreshes the slider and the length labels.
        /// </summary>
        public void RecoverBackup()
        {
                // Nothing happens when no backup exists, so calling this twice, or after
                // AdjustToCenter(false), does nothing.
                if (m_BackupData == null)
                    return;

                float offset = m_BackupData.m_fPixelScale - Draw2DModel.GetPixelScale();
                Draw2DModel.ScalePixel(offset);
                Draw2DModel.SetCenter(m_BackupData.m_vCenter);
                UIController.Instance().GetView<Draw2DGlobalView>().InitScaleSlider();
                OpVertexManager.Instance().RefreshLengthView();
                // The backup is used only once.
                m_BackupData = null;
        }

        /// <summary>
        /// Switches the edit-panel flag: the panel for the old flag is hidden before the new flag
        /// is stored. Passing the same flag again does nothing, and it does not re-hide the menu.
        /// </summary>
        public void RightMenuCtrl(View2DFlag curFlag)
        {
            if (m_canvasViewFlag != curFlag)
            {
                switch (m_canvasViewFlag)
                {
                    case View2DFlag.Wall:
                        UIHelper.Instance().ShowWallEditBox(false);
                        break;
                    case View2DFlag.WinDoor:
                        UIHelper.Instance().ShowWinDoorEditBox(false);
                        break;
                    case View2DFlag.WallHole:
                        UIHelper.Instance().ShowWallHoleBox(false);
                        break;
                    case View2DFlag.Rail:
                        UIHelper.Instance().ShowRailEditBox(false);
                        break;
                    // The room flag has two panels, the house settings and the fast material view,
                    // and both must be hidden.
                    case View2DFlag.Room:
                        UIHelper.Instance().ShowHouseSettingPanel(false);
                        UIHelper.Instance().ShowFastMatWebView(false);
                        break;
                    case View2DFlag.Pillar:
                        UIHelper.Instance().ShowPillarEditBox(false);
                        break;
                    case View2DFlag.Flue:
                        UIHelper.Instance().ShowFlueEditBox(false);
                        break;
                    case View2DFlag.StairBase:
                        UIHelper.Instance().ShowStairBaseEditBox(false);
                        break;
                    default:
                        break;
                }
                // Only the flag is stored here; the panel for the new flag stays hidden until
                // RightMenuShow is called.
                m_canvasViewFlag = curFlag;
                UIHelper.Instance().ShowDraw2DMenuView(false);
            }
        }

        /// <summary>
        /// Shows or hides only the panel for the current flag; for None or any flag not listed, no
        /// panel is touched.
        /// </summary>
        public void RightMenuShow(bool isShow)
        {
            switch (m_canvasViewFlag)
            {
                case View2DFlag.Room:
                    UIHelper.Instance().ShowHouseSettingPanel(isShow);
                    UIHelper.Instance().ShowFastMatWebView(isShow);
                    break;
                case View2DFlag.Wall:
                    UIHelper.Instance().ShowWallEditBox(isShow);
                    break;
                case View2DFlag.WinDoor:
                    UIHelper.Instance().ShowWinDoorEditBox(isShow);
                    break;
                case View2DFlag.WallHole:
                    UIHelper.Instance().ShowWallHoleBox(isShow);
                    break;
                case View2DFlag.Rail:
                    UIHelper.Instance().ShowRailEditBox(isShow);
                    break;
                case View2DFlag.Pillar:
                    UIHelper.Instance().ShowPillarEditBox(isShow);
                    break;
                case View2DFlag.Flue:
                    UIHelper.Instance().ShowFlueEditBox(isShow);
                    break;
                case View2DFlag.StairBase:
                    UIHelper.Instance().ShowStairBaseEditBox(isShow);
                    break;
                default:
                    break;
            }
        }
        #region Controller
        /// <summary>
        /// Runs once after the base setup. It wires every button, caches the background
        /// RectTransforms, sets the default floor transparency, and builds the tip list that
        /// TipsCarousel cycles through.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            #region 按钮绑定
            // Each tool toggle gets a click handler here, which starts its drawing or placing
            // mode; a second listener below changes its look.
            UIEventListener.Get(m_tglDrawWall).onClick = OnDrawWallClick;
            UIEventListener.Get(m_tglDrawRoom).onClick = OnDrawRoomClick;
            UIEventListener.Get(m_tglAddDoor).onClick = OnAddDoor;
            UIEventListener.Get(m_tglAddDoubleDoor).onClick = OnAddDoubleDoor;
            UIEventListener.Get(m_tglAddMoveDoor).onClick = OnAddMoveDoor;
            UIEventListener.Get(m_tglAddWindow).onClick = OnAddWindow;
            UIEventListener.Get(m_tglAddBayWindow).onClick = OnAddBayWindow;
            UIEventListener.Get(m_tglAddFrenchWindow).onClick = OnAddFrenchWindow;
            UIEventListener.Get(m_tglAddWallOpening).onClick = OnAddWallOpening;
            UIEventListener.Get(m_tglAddPillar).onClick = OnAddPillar;
            UIEventListener.Get(m_tglAddFlue).onClick = OnAddFlue;
            UIEventListener.Get(m_tglAddRailing).onClick = OnAddRail;
            UIEventListener.Get(m_tglAddLinearStair).onClick = OnAddLinearStair;
            UIEventListener.Get(m_tglAddLStyleStair).onClick = OnAddLStyleStair;
            UIEventListener.Get(m_tglAddUStyleStair).onClick = OnAddUStyleStair;
            UIEventListener.Get(m_tglAddThreeTurnStair).onClick = OnAddThreeTurnStair;
            UIEventListener.Get(m_tglAddSteleSpiStair).onClick = OnAddSteleSpiStair;
            UIEventListener.Get(m_tglAddCavitySpiStair).onClick = OnAddCavitySpiStair;

            // The undo, redo, clear, save and create buttons share OnEnterAlert and OnExitAlert
            // for hover feedback, while their click handlers differ.
            UIEventListener.Get(m_DoorModelBtn).onEnter = EnterDoorModelBtn;
            UIEventListener.Get(m_DoorModelBtn).onExit = ExitDoorModelBtn;
            UIEventListener.Get(m_btnHouseModelVertical).onClick = OnClickTurnOverVertical;
            UIEventListener.Get(m_btnHouseModelHorizontal).onClick = OnClickTurnOverHorizontal;
            UIEventListener.Get(m_FinishBtn).onClick = ClickFinishBtn;
            UIEventListener.Get(m_ClearBtn).onClick = OnClearCanvas;
            UIEventListener.Get(m_ClearBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_ClearBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_SaveBtn).onClick = OnSaveBtn;
            UIEventListener.Get(m_SaveBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_SaveBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_CreateBtn).onClick = ClickCreateBtn;
            UIEventListener.Get(m_CreateBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_CreateBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_HouseModelPic).onClick = ClickHouseModelPic;
            UIEventListener.Get(m_ParameterBtn).onEnter = EnterParameterBtn;
            UIEventListener.Get(m_ParameterBtn).onExit = ExitParameterBtn;
            UIEventListener.Get(m_MeasureBtn).onClick = OnMeasureClick;
            UIEventListener.Get(m_UndoBtn).onClick = OnClickUndoBtn;
            UIEventListener.Get(m_RecoverBtn).onClick = OnClickRecoverBtn;
            UIEventListener.Get(m_UndoBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_RecoverBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_UndoBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_RecoverBtn).onExit = OnExitAlert;

            
            UIEventListener.Get(m_btnCenterWall).onClick = OnClickCenterWallLine;
            UIEventListener.Get(m_btnInterWall).onClick = OnClickInterWallLine;
            UIEventListener.Get(m_btnDivideWall).onClick = OnClickDivideWallLine;
            UIEventListener.Get(m_btnShowLine).onClick = OnClickShowLine;
            UIEventListener.Get(m_btnProportion).onClick = OnClickProportion;
            UIEventListener.Get(m_btnName).onClick = OnClickName;
            UIEventListener.Get(m_btnShowStair).onClick = OnClickShowStair;
            UIEventListener.Get(m_HouseInfoBtn).onClick = OnClickHouseInfoBtn;
            UIEventListener.Get(m_lineRuleItem).onEnter = EnterLineRuleItem;
            UIEventListener.Get(m_lineRuleItem).onExit = ExitLineRuleItem;
            #endregion

            // The three background RectTransforms are cached once here, so later layout code need
            // not call GetComponent again.
            m_rcDrawBg = m_DrawBG.GetComponent<RectTransform>();
            m_rcInfoBg = m_InfoBG.GetComponent<RectTransform>();
            m_rcToolBg = m_ToolBG.GetComponent<RectTransform>();
            m_fFloorTransparency = DefaultProperty.NORMAL_FLOOR_TRANS;

            #region toggle 辅助
            // These listeners only change the look: while a toggle is on, its "Background" child
            // image is hidden.
            m_tglDrawWall.GetComponent<Toggle>().onValueChanged.AddListener(OnDrawWallToggleValueChange);
            m_tglDrawRoom.GetComponent<Toggle>().onValueChanged.AddListener(OnDrawRoomToggleValueChange);
            m_tglAddDoor.GetComponent<Toggle>().onValueChanged.AddListener(OnAddDoorToggleValueChange);
            m_tglAddDoubleDoor.GetComponent<Toggle>().onValueChanged.AddListener(OnAddDoubleDoorToggleValueChange);
            m_tglAddMoveDoor.GetComponent<Toggle>().onValueChanged.AddListener(OnAddMoveDoorToggleValueChange);
            m_tglAddWindow.GetComponent<Toggle>().onValueChanged.AddListener(OnAddWindowToggleValueChange);
            m_tglAddBayWindow.GetComponent<Toggle>().onValueChanged.AddListener(OnAddBayWindowToggleValueChange);
            m_tglAddFrenchWindow.GetComponent<Toggle>().onValueChanged.AddListener(OnAddFrenchWindowToggleValueChange);
            m_tglAddWallOpening.GetComponent<Toggle>().onValueChanged.AddListener(OnAddWallOpeningToggleValueChange);
            m_tglAddPillar.GetComponent<Toggle>().onValueChanged.AddListener(OnAddPillarToggleValueChange);
            m_tglAddFlue.GetComponent<Toggle>().onValueChanged.AddListener(OnAddFlueToggleValueChange);
            m_tglAddRailing.GetComponent<Toggle>().onValueChanged.AddListener(OnAddRailingToggleValueChange);
            m_tglAddLinearStair.GetComponent<Toggle>().onValueChanged.AddListener(OnAddLinearStairToggleValueChange);
            m_tglAddLStyleStair.GetComponent<Toggle>().onValueChanged.AddListener(OnAddLStyleStairToggleValueChange);
            m_tglAddUStyleStair.GetComponent<Toggle>().onValueChanged.AddListener(OnAddUStyleStairToggleValueChange);
            m_tglAddThreeTurnStair.GetComponent<Toggle>().onValueChanged.AddListener(OnAddThreeTurnStairToggleValueChange);
            m_tglAddSteleSpiStair.GetComponent<Toggle>().onValueChanged.AddListener(OnAddSteleSpiStairToggleValueChange);
            m_tglAddCavitySpiStair.GetComponent<Toggle>().onValueChanged.AddListener(OnAddCavitySpiStairToggleValueChange);

            #endregion

            #region 户型列表
            // The layout-adjustment panel and its tip start hidden; SetEditCopyingPanelOpen shows
            // them.
            UIEventListener.Get(m_HouseImgPanelBtn).onEnter = OnEnterCopyingPanelBtn;

            m_panelEditHouseImgTip.SetActive(false);
            m_HouseImgPanelBtn.SetActive(false);
            m_HouseImgPanel.SetActive(false);
            #endregion

            #region 整体提示相关

            // The tips come from the "Tips" section of the TipsConfig file, in the order its
            // dictionary gives.
            m_lstTips = new List<string>();
            foreach (string str in ConfigFileMgr.Instance().GetValues("TipsConfig", "Tips").Values)
            {
                m_lstTips.Add(str);
            }
            // The config must hold at least one tip; with an empty list, indexing 0 throws.
            m_strTip = m_lstTips[0];
            m_textTip.text = m_strTip;
            #endregion
        }
        #endregion
        #region 户型调整面板相关
        
        /// <summary>
        /// A flag other code can set or read through IsWindoorTurnOver; nothing in this file reads
        /// it.
        /// </summary>
        bool m_bWindoorTurnOver=false;

        public bool IsWindoorTurnOver
        {
            get { return m_bWindoorTurnOver; }
            set {m_bWindoorTurnOver=value; }
        }

     /// <summary>
     /// Flips the floor plan top to bottom through TurnOver.
     /// </summary>
     public void OnClickTurnOverVertical(GameObject obj)
        {
            //这里做个判断，户型室内为空，传入OM方法的参数为空，返回空引用
         if (!House.Instance().GetCurrentFloor().IsEmpty())
            {
            TurnOver(TurnOverType.Vertical);
            }
        }	
#endregion
        #region toggle辅助相关按钮
        /// <summary>
        /// The same image pattern is repeated for the room, door, double door and sliding door
        /// toggles below; each finds its own "Background" child on every call.
        /// </summary>
        void OnDrawWallToggleValueChange(bool isChanged)
        {
            Image img = m_tglDrawWall.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                img.enabled = false;
            }
            else
            {
                img.enabled = true;
            }
        }

        private void OnDrawRoomToggleValueChange(bool isChanged)
        {
            Image img = m_tglDrawRoom.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                img.enabled = false;
            }
            else
            {
                img.enabled = true;
            }
        }

        void OnAddDoorToggleValueChange(bool isChanged)
        {
            Image img = m_tglAddDoor.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                img.enabled = false;
            }
            else
            {
                img.enabled = true;
            }
        }
        void OnAddDoubleDoorToggleValueChange(bool isChanged)
        {
            Image img = m_tglAddDoubleDoor.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                img.enabled = false;
            }
            else
            {
                img.enabled = true;
            }
        }
        void OnAddMoveDoorToggleValueChange(bool isChanged)
        {
            Image img = m_tglAddMoveDoor.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                img.enabled = false;
            }
            else
            {
                img.enabled = true;
            }
        }
#endregion

        /// <summary>
        /// Buffer of coloured 2D segments kept for the grid and line drawing; its size is fixed
        /// when the view is built.
        /// </summary>
        private ColorSegment2D[] m_DrawLines = new ColorSegment2D[202];
        /// <summary>
        /// Default drawing colours. m_cNormalWallColor is overwritten from the house info by
        /// SetWallColor, so this value holds only until that call.
        /// </summary>
        private Color m_cGridColor = new Color32(210, 210, 210, 255);
        private Color m_cMidGridColor = new Color32(102, 102, 102, 255);
        private Color m_cWallLineColor = new Color32(102, 102, 102, 255);
        private Color m_cAdsorbLineColor = Color.green;
        private Color m_cNormalWallColor = new Color32(188, 188, 188, 255);
        private Color m_cMainWallColor = Color.black;
        private Color m_cSpecialWallColor = Color.white;
        private Color m_cHoverWallColor = new Color32(68, 136, 225, 255);
        private Color m_cNormalPointColor = new Color32(153, 153, 153, 127);
        private Color m_cHoverPointColor = new Color32(68, 136, 225, 255);
        private Color m_cDraggingLineNormalColor = new Color(0.2f, 0.2f, 0.2f, 1f);
        private Color m_cDraggingLineErrorColor = Color.red;
        private Color m_cInnerLineColor = new Color32(122, 228, 255, 136);
        private Color32 col = new Color32(127, 127, 127, 255);

        private Vector2 m_vClick = Vector2.zero;

        private Vector2 m_vCanvasCenter = Vector2.zero;

        private bool m_bRoomState = true;

        private bool m_bShowRoom = true;
        /// <summary>
        /// Seconds between tip changes, compared against Time.time in TipsCarousel.
        /// </summary>
        private float m_TipsIntervalTime = 13;
        private Vector2 m_vBgImageOffset = Vector2.zero;

        private Color m_IsSelectedColor = new Color32(6, 152, 255, 100);
        private List<Vector2> m_lstBgImgRect = new List<Vector2>();

        /// <summary>
        /// Both flags start on, so room names and proportions are shown until a toggle turns them
        /// off.
        /// </summary>
        public bool ShowName { get; set; } = true;

        public bool ShowProportion { get; set; } = true;

        /// <summary>
        /// Re-runs the click handler of the last selected tool, so the user goes back to the tool
        /// they had before a one-off action.
        /// </summary>
        private void GoBackPreToggle()
        {
            if (null == m_CurrentSelectToggle) return;
            // Nothing is restored while a vertex, flue, stair, pillar or window/door operation is
            // running, so the current drag is not interrupted.
            if (TSingleton<OpVertexManager>.Instance().IsOperating()) return;
            if (TSingleton<FlueOperation>.Instance().IsOperating()) return;
            if (TSingleton<StairOperation>.Instance().IsOperating()) return;

            if (TSingleton<PillarOperation>.Instance().IsOperating()) return;
            if (TSingleton<WinDoor.WinDoorOperation>.Instance().IsOperating()) return;

            // Only these ten toggles are restored; any other stored toggle, such as a stair or
            // railing tool, leaves the state unchanged.
            if (m_tglDrawWall == m_CurrentSelectToggle) { ClickDrawWall(m_tglDrawWall); return; }
            if (m_tglDrawRoom == m_CurrentSelectToggle) { ClickDrawRoom(m_tglDrawRoom); return; }
            if (m_tglAddBayWindow == m_CurrentSelectToggle) { ClickAddBayWindow(m_tglAddBayWindow); return; }
            if (m_tglAddDoor == m_CurrentSelectToggle) { ClickAddDoor(m_tglAddDoor); return; }
            if (m_tglAddDoubleDoor == m_CurrentSelectToggle) { ClickAddDoubleDoor(m_tglAddDoubleDoor); return; }
            if (m_tglAddFrenchWindow == m_CurrentSelectToggle) { ClickAddFrenchWindow(m_tglAddFrenchWindow); return; }
            if (m_tglAddMoveDoor == m_CurrentSelectToggle) { ClickAddMoveDoor(m_tglAddMoveDoor); return; }
            if (m_tglAddPillar == m_CurrentSelectToggle) { ClickAddPillar(m_tglAddPillar); return; }
            if (m_tglAddWallOpening == m_CurrentSelectToggle) { ClickAddWallOpening(m_tglAddWallOpening); return; }
            if (m_tglAddWindow == m_CurrentSelectToggle) { ClickAddWindow(m_tglAddWindow); return; }
        }

        /// <summary>
        /// Returns the hit radius for a window or door handle: the larger of the standard vertex
        /// radius and half the extent of the segment it sits on, or 0 when the item is not
        /// attached.
        /// </summary>
        private float GetWinDoorPointRadius(WinDoor.Drag2DInfo info)
        {
            if (null == info || null == info.AttachedSeg) return 0.0f;


            HouseManager.Floor floor = TSingleton<HouseManager.House>.Instance().GetCurrentFloor();


            float fRadius = OpVertexManager.POINT_RADIUS;
            // Example: a segment extent of 0.3 gives 0.15, which is used only if it exceeds
            // OpVertexManager.POINT_RADIUS; otherwise the standard radius is kept so small handles
            // can still be picked.
            float fRad = floor.GetSegmentExtent(info.AttachedSeg) * 0.5f;
            if (fRad > fRadius) fRadius = fRad;

            return fRadius;
        }

        /// <summary>
        /// The counter goes up on every call, but only the first call logs the tip; nothing here
        /// resets it, so later calls show nothing.
        /// </summary>
        private void TipsOnlyOnce(string tip)
        {
            m_TipsCalledCount++;
            if (m_TipsCalledCount == 1)
            {
                TSingleton<UIHelper>.Instance().LogMessage(tip, HUD.MessageColor.Black);
            }
        }

        /// <summary>
        /// Moves the bottom tip text on to the next configured tip once m_TipsIntervalTime seconds
        /// have passed since the last change, starting again after the last one.
        /// </summary>
        private void TipsCarousel()
        {
            // Example: with the last change at 10 s and an interval of 13, the tip changes on the
            // first call after Time.time passes 23.
            if (m_TipsShowTime + m_TipsIntervalTime < Time.time)
            {
                m_TipsShowTime = Time.time;
                // If the current tip is no longer in the list, the first tip is chosen but the
                // label is not updated until the next interval.
                if (!m_lstTips.Contains(m_strTip))
                {
                    m_strTip = m_lstTips[0];
                    return;
                }
                else
                {
                    // Wrap-around example: with 3 tips and the current one at index 2, the next
                    // tip is index 0.
                    int index = m_lstTips.IndexOf(m_strTip);
                    if (index == m_lstTips.Count - 1)
                    {
                        m_strTip = m_lstTips[0];
                    }
                    else
                    {
                        m_strTip = m_lstTips[index + 1];
                    }
                }

                this.m_textTip.text = m_strTip;
            }
        }

        /// <summary>
        /// Renames the house by editing a copy of the house info and writing it back; a field
        /// changed on the copy alone has no effect until SetHouseInfo is called.
        /// </summary>
        private void HouseModelNameChanged(string name)
        {
            HouseManager.HouseInfo houseInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            // A null name is stored as an empty string, so the field is never null.
            if (name == null)
                name = "";
            houseInfo.m_strName = name;
            TSingleton<MinoLix.Game.HouseManager.House>.Instance().SetHouseInfo(houseInfo, true);
        }

        /// <summary>
        /// Converts the percentage from the slider to a fraction: 50 gives 0.5.
        /// </summary>
        public void OnTransparentsWall(float tranValue)
        {
            m_fWallTransparentValue = tranValue * 0.01f;
        }

        /// <summary>
        /// Drops every selection and hover: the model's, the pillar, flue and stair operations',
        /// and the multi-select flag. It then resets the panel flag to None.
        /// </summary>
        public void ClearSelectState()
        {
            this.Draw2DModel.ClearSelected();
            this.Draw2DModel.ClearHover();
            TSingleton<PillarOperation>.Instance().ClearSelected();
            TSingleton<FlueOperation>.Instance().ClearSelected();
            TSingleton<StairOperation>.Instance().ClearSelected();
            m_bIsMultipleSelected = false;
            this.RightMenuCtrl(View2DFlag.None);
            // RightMenuCtrl hides the menu only when the flag changes, so the menu is hidden again
            // here to cover the case where the flag was already None.
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(false);
        }

        /// <summary>
        /// Pulls the 2D wall colour from the house info into the drawing colour and the global
        /// view's colour panel, so both agree.
        /// </summary>
        private void SetWallColor()
        {
            HouseManager.HouseInfo houseInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            m_cNormalWallColor = houseInfo.m_cWall2DColor;
            TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().SetColorPanel(m_cNormalWallColor);
        }

        /// <summary>
        /// 若当前楼层没有客厅，则将面积最大的房间设为客厅
        /// </summary>
        private void SetDefaultLivingRoom()
        {
            // An empty floor is left alone; otherwise the rooms are scanned once and the largest
            // one is named only after the scan finds no existing living room.
            List<HouseManager.Room> rooms = TSingleton<HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            if (rooms.Count < 1) return;

            int biggestIndex = 0;
            float maxAcreage = 0;
            for (int i = 0; i < rooms.Count; i++)
            {
                HouseManager.Room room = rooms[i];
                // One room already named "客厅" ends the method, so an existing choice is never
                // moved.
                if (room.RoomName == "客厅")
                {
                    return;
                }
                else
                {
                    float acreage = room.FloorAcreage;
                    // The comparison is strict, so of two rooms with equal area the earlier one
                    // wins; if no area exceeds 0, room 0 gets the name.
                    if (acreage > maxAcreage)
                    {
                        maxAcreage = acreage;
                        biggestIndex = i;
                    }
                }
            }

            rooms[biggestIndex].RoomName = "客厅";

        }

        /// <summary>
        /// While a box selection is active and Control is not held, it draws the rectangle from the
        /// press point to the current mouse position and selects the items inside it.
        /// </summary>
        private void MultipleOperation()
        {
            if (m_bIsMultipleSelected && !m_IsPressControl)
            {
                // The rectangle is built from the press point stored in m_vClick and the live
                // mouse position, so it follows the cursor on each call.
                Rect rect = TSingleton<Draw2DMultipleSelectedOperation>.Instance().GetRectData(m_vClick, Input.mousePosition);
                // The rectangle is drawn as a filled 2D shape in translucent blue before the
                // selection test runs on the same rectangle.
                GLDraw.DrawTritrip2D(TSingleton<Draw2DMultipleSelectedOperation>.Instance().GetRectPoints(rect), new Color32(6, 152, 255, LINECOUNT));
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().MultipleSelectOperation(rect);
            }
        }

        /// <summary>
        /// Only the toolbar and the main menu are tested; a point over any other UI panel returns
        /// false.
        /// </summary>
        private bool IsMousePointOnUI(Vector3 vPos)
        {

            if (ViewPresenter.ScreenPointTest(m_ToolBar, vPos) || ViewPresenter.ScreenPointTest(m_MainMenu, vPos))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Open and Close show or hide the layout panel, its button and its tip together, so the
        /// three are always visible or hidden as a group.
        /// </summary>
        public void SetEditCopyingPanelOpen()
        {
            m_HouseImgPanel.SetActive(true);
            m_HouseImgPanelBtn.SetActive(true);
            m_panelEditHouseImgTip.SetActive(true);
        }
        public void SetEditCopyingPanelClose()
        {
            m_HouseImgPanel.SetActive(false);
            m_HouseImgPanelBtn.SetActive(false);
            m_panelEditHouseImgTip.SetActive(false);
        }

        /// <summary>
        /// Console command that re-frames the current floor without keeping a backup.
        /// </summary>
        [ConsoleAttribute]
        static void CenterHouse()
        {
            TSingleton<UIController>.Instance().GetView<Draw2DView>().AdjustToCenter(false);
        }

        /// <summary>
        /// Console command that tags the house with the given loupan value and saves it to the
        /// user's cache path, reached through the asynchronous save state.
        /// </summary>
        [ConsoleAttribute]
        static private void Save(string loupan)
        {
            // An empty floor is refused with a message, and neither the house info nor any file is
            // touched.
            if (TSingleton<HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<UIHelper>.Instance().LogMessage("空户型不能保存.", HUD.MessageColor.Black);
                return;
            }

            HouseManager.HouseInfo pInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            pInfo.m_strLoupan = loupan;
            TSingleton<HouseManager.House>.Instance().SetHouseInfo(pInfo, true);
            // When the cache path is empty, the loupan tag is still written to the house info but
            // no save starts.
            string fullFileName = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
            if (!string.IsNullOrEmpty(fullFileName))
            {
                // Any old file at that path is deleted first, so the save state writes a fresh
                // file.
                FileHelper.DeleteFile(fullFileName);
                // The save options ask to return to the 2D drawing state afterwards, using the 2D
                // house type and the cache path.
                TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Draw2DState), HouseManager.HouseType.e_2DType, fullFileName, false));
            }
        }

        /// <summary>
        /// Console command that asks for a .hpack file and loads it through the loading state.
        /// </summary>
        [ConsoleAttribute]
        static private void LoadPure()
        {
            string path = null;
            // A return of 0 from the file dialog ends the command; an empty path also loads
            // nothing.
            if (0 == StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "打开户型文件", "hpack文件(*.hpack)|*.hpack||", ref path))
                return;
            if (!string.IsNullOrEmpty(path))
            {
                TSingleton<Game.HouseManager.House>.Instance().SetLoadingPath(path);
                // The path is stored on the house before the state change, so the loading state
                // can read it; if the switch is refused, a failure message is logged.
                if (!TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState)))
                    TSingleton<UIHelper>.Instance().LogMessage("打开文件失败！", HUD.MessageColor.Black);
            }
        }
    }
}
