/*
 * Runs the editor in which one room's floor is split into paved areas and floor holes. Each frame
 * it draws the room, walls, doors and windows, areas, holes and editing previews with
 * immediate-mode GL calls, and it turns mouse and key input into area and hole operations. It also
 * drives the side panels that edit a selected area's offset, scale, angle, gap, raise and tile
 * style. Coordinates pass through MeterToScreen and ScreenToMeter, which read the model's center
 * and pixels-per-meter; OnShow hands those two functions to the area, hole and distance
 * singletons. Most handlers branch three ways on the selected area: an area owned by another Area
 * (wave lines), an area with a TileZone, or a plain material area. The model's SelectedRoom must
 * be set before OnShow, and SetPreState must be called before the exit button is used, because
 * OnShow and the exit path read them without checks.
 */
using MinoLix.FloorTile;
using MinoLix.Network;
using MinoLix.Tool;
using PritaDex.Utility;
using System.Collections;
using System.Collections.Generic;
using System;

using MinoLix.CPPOPERATIONLAYER;
using MinoLix.UIMgr;
using MinoLix.MessageBox;
using MinoLix.TileSpace;
using MinoLix.Game.AreaOpe;
using MinoLix.HUD;
using MinoLix.Draw2D;
using MinoLix.OM;
using MinoLix.GPCWrapper;
using MinoLix.DescribeMgr;
using MinoLix.Game.WinDoor;
using MinoLix.Game.HouseManager;
using MinoLix.Utility;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Win32;
using MinoLix.Game.RightMenu;
using MinoLix.Main;
using MinoLix.Game.FloorHoleOpe;
using MinoLix.Game.States;
using MinoLix.Game.Stair;
using MinoLix.Impl;
using MinoLix.DatabaseTableObj;
using MinoLix.Manager.ConfigMgr;
using MinoLix.WebPage;
using MinoLix.CursorMgr;
using MinoLix.Game.State;
using MinoLix.MainBar;
using MinoLix.HSAction;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using CreateMode = MinoLix.OM.OpVertexManager.CreateMode;

namespace MinoLix.FloorTile
{
  /// <summary>
  /// Presenter for the tile editing state; holds the colors, UI references and transient mouse
  /// state that the render, tick and input overrides below share.
  /// </summary>
  public class FloorTileEditView : ViewPresenter
  {
    /// <summary>
    /// Wall edge lines are drawn in this gray, and DrawWalls fills each wall with the normal, main
    /// or special color below, main taking precedence over special.
    /// </summary>
    private Color m_cWallLineColor = new Color32( 102, 102, 102, 255 );

    private Color m_cNormalWallColor = new Color32( 188, 188, 188, 255 );

    private Color m_cMainWallColor = UnityEngine.Color.black;

    private Color m_cSpecialWallColor = UnityEngine.Color.white;

    /// <summary>
    /// Vertex dots of the selected area and of the selected hole use the normal color and switch to
    /// the hover color under the cursor; control vertices of holes use the green control color.
    /// </summary>
    private Color m_cNormalPointColor = new Color(0.71f, 0.71f, 0.71f);

    private Color m_cHoverPointColor = new Color(0.71f, 1f, 1f);

    private Color m_cNormalCtrlPointColor = UnityEngine.Color.green;

    /// <summary>
    /// Edge strips of the edited area and hole are drawn in this blue; the hovered, dragged or
    /// length-edited edge switches to the hover color.
    /// </summary>
    private Color32 m_cNormalLineColor = new Color32( 68, 136, 225, 255 );
    private Color m_cHoverLineColor = new Color(0.71f, 1f, 1f);
    /// <summary>
    /// Snapping guide lines span the whole screen in green, and outlines of shapes still being
    /// created are drawn in the dash color.
    /// </summary>
    private Color m_cAdsorptionCrossLineColor = UnityEngine.Color.green;
    private Color m_cDashColor = UnityEngine.Color.black;

    /// <summary>
    /// Radius in meters used both to draw vertex dots and to hit-test them. Hit tests compare
    /// squared distance with 0.03 * 0.03 = 0.0009, and drawing multiplies by pixels per meter, so
    /// at 100 pixels per meter a dot has a 3 pixel radius.
    /// </summary>
    private float fPointRadius = 0.03f;
    /// <summary>
    /// Last cursor position in meters. Operations may move it to a snapped point through ref
    /// parameters, and the crosshair and snapping guide lines are drawn from it.
    /// </summary>
    private Vector2 m_vMeterPosOnMouseMove = Vector2.zero;
    /// <summary>
    /// Canvas center captured at a left or middle press; DragCanvas adds the mouse offset to this
    /// value, so each frame's pan is measured from the press point rather than chained from the
    /// previous frame.
    /// </summary>
    private Vector2 m_vCanvasCenter = Vector2.zero;
    private Vector2 m_vLClick = Vector2.zero;
    private Vector2 m_vMClick = Vector2.zero;
    /// <summary>
    /// Compared with the squared pixel distance between press and release, so a release ends a drag
    /// only when the cursor moved more than 2 pixels: a move of (2,1) gives 5 and ends it, (1,1)
    /// gives 2 and does not.
    /// </summary>
    private float m_fMoveTolerance = 4f;

    /// <summary>
    /// Draw copies of source materials, keyed by the source material's hash code; recreated in
    /// OnShow, so the cache lasts for one visit of this view.
    /// </summary>
    private Dictionary<int, Material> m_dicDrawMats = new Dictionary<int, Material>();
    [SerializeField]
    private GameObject m_BtnUndo;
    [SerializeField]
    private GameObject m_BtnRecover;
    [SerializeField]
    private GameObject m_BtnClear;
    [SerializeField]
    private GameObject m_BtnSave;
    [SerializeField]
    private GameObject m_ShowBtn;
    [SerializeField]
    private GameObject m_ShowPanel;
    [SerializeField]
    private GameObject m_BtnGenerateList;
    [SerializeField]
		private GameObject m_BtnExit;
    [SerializeField]
		private GameObject m_BtnSelectArea;

    [SerializeField]
    private GameObject m_AreaEditPanel;
    [SerializeField]
		private GameObject m_WavelineAreaMaskPanel;
    [SerializeField]
		private GameObject m_BtnAreaSettingClose;
    [SerializeField]
		private GameObject m_BtnAreaNormalPave;
    [SerializeField]
		private GameObject m_BtnAreaGradientPave;
    [SerializeField]
    private GameObject m_GapColorBtn;
    [SerializeField]
		private GameObject m_AlignStyleBtn;
    [SerializeField]
		private GameObject m_AlignStylePanel;
    [SerializeField]
		private RectTransform m_AlignSelectedImg;
    [SerializeField]
		private GameObject m_GapPanel;
    [SerializeField]
		private Slider m_XAxisSlider;
    [SerializeField]
		private Slider m_YAxisSlider;
    [SerializeField]
		private Slider m_AngleSlider;
    [SerializeField]
		private Slider m_UScaleSlider;
    [SerializeField]
		private Slider m_VScaleSlider;
    [SerializeField]
    private Slider m_GapWidthSlider;

    [SerializeField]
    private GameObject m_XAxisUpBtn;
    [SerializeField]
		private GameObject m_XAxisDnBtn;
    [SerializeField]
		private GameObject m_YAxisUpBtn;
    [SerializeField]
		private GameObject m_YAxisDnBtn;
    [SerializeField]
		private GameObject m_UScaleUpBtn;
    [SerializeField]
		private GameObject m_UScaleDnBtn;
    [SerializeField]
		private GameObject m_VScaleUpBtn;
    [SerializeField]
		private GameObject m_VScaleDnBtn;
    [SerializeField]
		private GameObject m_AngleUpBtn;
    [SerializeField]
		private GameObject m_AngleDnBtn;
    [SerializeField]
		private GameObject m_GapWidthUpBtn;
    [SerializeField]
		private GameObject m_GapWidthDnBtn;

    [SerializeField]
		private GameObject m_txtXAxis;
    [SerializeField]
		private GameObject m_txtYAxis;
    [SerializeField]
		private GameObject m_txtUScale;
    [SerializeField]
		private GameObject m_txtVScale;
    [SerializeField]
		private GameObject m_txtAngle;
    [SerializeField]
		private GameObject m_txtGapWidth;
    [SerializeField]
    private GameObject m_UVPanel;

    [SerializeField]
		private GameObject m_AreaRaisePanel;
    [SerializeField]
		private GameObject m_txtAreaRaise;

    [SerializeField]
    private GameObject m_StyleSettingBtn;
    [SerializeField]
    private GameObject m_StyleSettingPanel;
    [SerializeField]
    private GameObject m_CloseStyleSettingBtn;
    [SerializeField]
    private RectTransform m_StyleSettingImgTrans;
    [SerializeField]
		private GameObject m_txtStyleLength;
    [SerializeField]
		private GameObject m_txtStyleWidth;
    [SerializeField]
    private Text m_TextStyleName;

    [SerializeField]
    private RectTransform m_StyleSaveImgTrans;

    [SerializeField]
    private GameObject m_StyleSaveBtn;
    [SerializeField]
    private GameObject m_StyleSavePanel;
    [SerializeField]
    private GameObject m_CloseStyleSaveBtn;
    [SerializeField]
    private GameObject m_CancelStyleSaveBtn;
    [SerializeField]
    private GameObject m_ConfirmStyleSaveBtn;

    [SerializeField]
    private GameObject m_DropDownBrand;
    [SerializeField]
    private GameObject m_DropDownStyle;
    [SerializeField]
    private GameObject m_txtTileStyleTitle;
    [SerializeField]
    private Text m_TileStyleSizeText;
    [SerializeField]
    private GameObject m_TileSpecTogglesPanel;
    [SerializeField]
    private GameObject m_WaveLineSpecSpecTogglesPanel;

    [SerializeField]
    private GameObject m_StyleSettingConfirmBtn;

    [SerializeField]
    private Toggle m_SideLengthToggle;
    [SerializeField]
    private Toggle m_SideDisToggle;
    [SerializeField]
    private Toggle m_RaiseToggle;
    /// <summary>
    /// The three display toggles are read on demand, so replacing the toggle objects through
    /// SetShow changes what these properties report.
    /// </summary>
    private bool ShowSideLength { get { return m_SideLengthToggle.isOn; } }
    private bool ShowSideDis { get { return m_SideDisToggle.isOn; } }
    private bool ShowRaise { get { return m_RaiseToggle.isOn; } }
    /// <summary>
    /// Rect of the area edit panel, taken in OnShow and used to keep clicks over the panel from
    /// reaching the canvas.
    /// </summary>
    private RectTransform m_AreaSettingPanel;
    private FloorTileEditModel m_FloorTileEditModel;
    /// <summary>
    /// Snap flags written back by the area and hole operations through ref parameters during mouse
    /// moves; they are cleared at the start of every move and drive the guide lines and crosshair
    /// position.
    /// </summary>
    private bool m_bAdsorbX;
    private bool m_bAdsorbY;
    /// <summary>
    /// Recomputed every Tick from the cursor; OnLButtonDown reads it to decide which drag or
    /// selection to start.
    /// </summary>
    private DragMode m_eDragMode;
    /// <summary>
    /// Set in OnShow and consumed by the first OnRender, which fits the room to the screen once per
    /// visit.
    /// </summary>
    private bool m_bAdjustToCenter;
    /// <summary>
    /// Button flags: a held right button blocks left presses and mouse moves, and a held left or
    /// middle button blocks right presses.
    /// </summary>
    private bool m_bLPress;
    private bool m_bRPress;
    private bool m_bMiddlePressed;
    /// <summary>
    /// Set through BeginDragMoveImg while an image is dragged in; the mouse handlers return early
    /// while it holds.
    /// </summary>
    private bool m_bIsDragMoveItem;
    private Floor m_Floor;
    private List<Wall> m_walls;
    private List<WinDoorBase> m_windoors;
    /// <summary>
    /// Fixed cache file name, so each upload overwrites the previously captured preview on disk.
    /// </summary>
    private const string SCREENSHOT_FILENAME = "TileStyleImg.jpg";
    private UploadTileStyle m_UploadTileStyleReq;
    /// <summary>
    /// True while a captured texture is shown over the style preview; OnRenderUI stops drawing the
    /// live preview during that time.
    /// </summary>
    private bool m_bShowTileRawImg = false;
    private Texture m_TileTex;
    /// <summary>
    /// Makes the dropdowns get their placeholder captions only the first time options are filled.
    /// </summary>
    private bool m_bHasInitDropDown;
    /// <summary>
    /// State type the exit button and its Yes and No answers return to.
    /// </summary>
    private BaseState m_PreState;
    /// <summary>
    /// Snapshot of the selected area's tile sizes and materials, taken when the style panel is
    /// filled, used to detect changes and to restore them when the user declines to keep them.
    /// </summary>
    private TileStyleSettingData m_tileStyleSettingTempData;
    /// <summary>
    /// Guards the snapshot so it is taken once per panel opening; ShowAreaSetting and
    /// HideStyleSettingPanel clear it.
    /// </summary>
    private bool m_bInitTileStyleSettingData;
    /// <summary>
    /// Wires every button, trim button, toggle and spec toggle to its handler once, then caches the
    /// cast model. Align buttons get their alignment by parsing each child's name as an int, so
    /// every child of the align list must have an integer name or int.Parse throws here.
    /// </summary>
    protected override void PostInit()
    {
      base.PostInit();

      UIEventListener.Get (m_BtnGenerateList).onClick = OnClickGenerateListBtn;
      UIEventListener.Get (m_BtnRecover).onClick = OnClickRecoverBtn;
      UIEventListener.Get (m_BtnClear).onClick = OnClickClearBtn;
      UIEventListener.Get (m_BtnSave).onClick = OnClickSaveBtn;
      UIEventListener.Get (m_BtnUndo).onClick = OnClickUndoBtn;
      UIEventListener.Get (m_BtnExit).onClick = OnClickExitBtn;

      UIEventListener.Get (m_ShowBtn).onEnter = OnEnterShowBtn;
      UIEventListener.Get (m_BtnRecover).onEnter = OnEnterRecoverBtn;
      UIEventListener.Get (m_BtnRecover).onExit = OnExitRecoverBtn;

      UIEventListener.Get (m_BtnClear).onEnter = OnEnterDoClear;
      UIEventListener.Get (m_BtnClear).onExit = OnExitDoClear;

      UIEventListener.Get (m_BtnSave).onEnter = OnEnterDoSave;
      UIEventListener.Get (m_BtnSave).onExit = OnExitDoSave;

      UIEventListener.Get (m_BtnUndo).onEnter = OnEnterUndo;
      UIEventListener.Get (m_BtnUndo).onExit = OnExitUndo;

      UIEventListener.Get (m_BtnSelectArea).onClick = OnClickSelectDrawArea;
      UIEventListener.Get (m_BtnAreaSettingClose).onClick = OnClickAreaSettingCloseBtn;

      UIEventListener.Get (m_BtnAreaNormalPave).onClick = OnClickAreaNormalPaveBtn;
      UIEventListener.Get (m_BtnAreaGradientPave).onClick = OnClickAreaGradientPaveBtn;

      UIEventListener.Get (m_AlignStyleBtn).onClick = OnClickAlignStyleBtn;
      UIEventListener.Get (m_StyleSaveBtn).onClick = OnClickStyleSaveBtn;
      UIEventListener.Get (m_CloseStyleSaveBtn).onClick = OnClickCloseStyleSaveBtn;
      UIEventListener.Get (m_CancelStyleSaveBtn).onClick = OnClickCloseStyleSaveBtn;
      UIEventListener.Get (m_ConfirmStyleSaveBtn).onClick = OnClickConfirmStyleSaveBtn;

      UIEventListener.Get (m_GapColorBtn).onClick = go =>
      {
        Image img = m_GapColorBtn.GetComponent<Image> ();
        OnClickGapColorBtn (img.color);
      };

      // The first child of the align panel holds one button per alignment.
      Transform alignStyleList = m_AlignStylePanel.transform.GetChild (0);
      for (int i = 0; i < alignStyleList.childCount; i++)
      {
        UIEventListener listener = UIEventListener.Get (alignStyleList.GetChild (i).gameObject);
        // The parsed name is kept as the listener's user data, which OnClickAlignBtn casts back to
        // AreaAlignment; InitAlignment selects child index alignment minus one, so child i must
        // carry the name i + 1.
        listener.m_UserData = int.Parse (alignStyleList.GetChild (i).name);
        listener.onClick = OnClickAlignBtn;
      }

      // Trim buttons nudge the sliders: offsets and scales by 0.01, angle and gap width by 1.
      // Setting Slider.value fires the slider's change handler, which applies the value to the
      // area.
      UIEventListener.Get (m_XAxisUpBtn).onClick = go => OnClickXAxisTrimBtn (0.01f);
      UIEventListener.Get (m_XAxisDnBtn).onClick = go => OnClickXAxisTrimBtn (-0.01f);
      UIEventListener.Get (m_YAxisUpBtn).onClick = go => OnClickYAxisTrimBtn (0.01f);
      UIEventListener.Get (m_YAxisDnBtn).onClick = go => OnClickYAxisTrimBtn (-0.01f);

      UIEventListener.Get (m_UScaleUpBtn).onClick = go => OnClickUScaleTrimBtn (0.01f);
      UIEventListener.Get (m_UScaleDnBtn).onClick = go => OnClickUScaleTrimBtn (-0.01f);
      UIEventListener.Get (m_VScaleUpBtn).onClick = go => OnClickVScaleTrimBtn (0.01f);
      UIEventListener.Get (m_VScaleDnBtn).onClick = go => OnClickVScaleTrimBtn (-0.01f);
      UIEventListener.Get (m_AngleUpBtn).onClick = go => OnClickAngleTrimBtn (1f);
      UIEventListener.Get (m_AngleDnBtn).onClick = go => OnClickAngleTrimBtn (-1f);
      UIEventListener.Get (m_GapWidthUpBtn).onClick = go => OnClickGapWidthBtn (1f);
      UIEventListener.Get (m_GapWidthDnBtn).onClick = go => OnClickGapWidthBtn (-1f);

      UIEventListener.Get (m_StyleSettingBtn).onClick = OnClickStyleSettingBtn;
      UIEventListener.Get (m_CloseStyleSettingBtn).onClick = OnClickCloseStyleSettingBtn;

      UIEventListener.Get (m_SideDisToggle.gameObject).onClick = OnClickSideDisToggle;
      UIEventListener.Get (m_SideLengthToggle.gameObject).onClick = OnClickSideLengthToggle;
      UIEventListener.Get (m_RaiseToggle.gameObject).onClick = OnClickRaiseToggle;

      UIEventListener.Get (m_StyleSettingConfirmBtn).onClick = OnClickStyleSettingOKBtn;

      // Both spec panels share OnClickSpecToggle; each toggle's name carries its length and width.
      RegistSpecToggles (m_TileSpecTogglesPanel);
      RegistSpecToggles (m_WaveLineSpecSpecTogglesPanel);

      // m_Model is cast once here; every other method reads the typed field.
      m_FloorTileEditModel = m_Model.Cast<FloorTileEditModel> ();
    }

    /// <summary>
    /// Resets per-visit state and binds the edit operations to the selected room. SelectedRoom must
    /// already be set: doors, windows, walls and the operation singletons are all taken from it
    /// here, and later draw calls read m_walls and m_windoors without rechecking.
    /// </summary>
    protected override void OnShow()
    {
      base.OnShow ();

      m_AreaSettingPanel = m_AreaEditPanel.GetComponent<RectTransform> ();

      // A fresh cache on each visit, so draw copies from a previous visit are not reused.
      m_dicDrawMats = new Dictionary<int, Material> ();
      m_bAdjustToCenter = true;

      m_Floor = House.Instance ().GetCurrentFloor ();
      m_windoors = GetDrawWindoors (m_FloorTileEditModel.SelectedRoom);
      m_walls = m_FloorTileEditModel.SelectedRoom.GetWalls ();

      // Brand and style lists are fetched in the background into the model; the save panel fills
      // its dropdowns from them when it opens.
      RequestBrandList ();
      RequestStyleList ();

      // The converters are passed in so the operations work in meters while their hit tests and
      // labels follow the current pan and zoom.
      AreaOperation.Instance ().Init (m_FloorTileEditModel.SelectedRoom, ScreenToMeter, MeterToScreen);
      FloorHoleAreaOperation.Instance ().Init (m_FloorTileEditModel.SelectedRoom, ScreenToMeter, MeterToScreen);
      TileDistanceManager.Instance ().Init (m_FloorTileEditModel.SelectedRoom, MeterToScreen);
    }

    /// <summary>
    /// Draws the live tile preview in the style setting panel, and in the save panel when that is
    /// open, unless a captured image is shown in its place.
    /// </summary>
    public override void OnRenderUI()
    {
      base.OnRenderUI ();
      // The preview needs an area with a tile zone or one owned by another area, since
      // DrawTileImgUI reads tile data for one of those two kinds.
      if (m_StyleSettingPanel.activeInHierarchy && !m_bShowTileRawImg)
      {
        Area area = m_FloorTileEditModel.SelectedArea;
        if (area != null && area.TileZone != null || area.GetOwner<Area> () != null)
        {
          DrawTileImgUI (m_StyleSettingImgTrans, area);
          if (m_StyleSavePanel.activeInHierarchy)
          {
            DrawTileImgUI (m_StyleSaveImgTrans, area);
          }
        }
      }
    }

    /// <summary>
    /// Draws the whole scene back to front: floor, areas, holes, walls, doors and windows, then
    /// edit overlays, selection outlines, snapping lines and shapes being created. Moving a call
    /// changes what is drawn over what.
    /// </summary>
    public override void OnRender()
    {
      base.OnRender ();

      // Fitting waits for the first render after OnShow; the flag makes it run once per visit.
      if (m_bAdjustToCenter)
      {
        AdjustToScreenCenter ();
        m_bAdjustToCenter = false;
      }
      if (m_FloorTileEditModel.SelectedRoom == null)
      {
        return;
      }
      DrawRoom ();
      DrawAreas ();
      DrawFloorHoleAreas ();
      DrawWalls ();
      DrawWinDoors ();
      DrawAreaInEdit ();
      DrawRightSelectedArea ();
      DrawSelectedFloorHoleArea ();
      DrawAdsorptionCrossLine ();
      DrawAreaNew ();
      DrawHoleAreaNew ();
    }

    /// <summary>
    /// Switches state asynchronously and passes the main bar true when the target is any state
    /// other than FloorToolEnterState.
    /// </summary>
    private void Exit(Type stateType)
    {
      StateManager.Instance ().GotoStateAsync (stateType);

      UIController.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(stateType!= typeof(FloorToolEnterState));
    }
    /// <summary>
    /// On leaving, lifts floor objects of the room onto raised areas, then closes panels, clears
    /// hole editing and model selections, and empties the tile undo stack.
    /// </summary>
    protected override void OnHide()
    {
      base.OnHide ();

      // Heights are adjusted only while a room is still selected, before ClearAll drops it.
      if (m_FloorTileEditModel.SelectedRoom != null)
      {
        AdjustRoomFurnitureHeight ();
        AdjustObjGroupsHeight ();
      }

      HideAreaSetting ();
      FloorHoleAreaOperation.Instance ().Clear ();
      FloorHoleAreaOperation.Instance ().HideAllLengthView ();
      m_FloorTileEditModel.ClearAll ();
      // Emptying the stack means undo steps do not carry into a later visit; UpdateUndoRedo then
      // disables both buttons.
      ActionManager.Get (ActionType.AMT_Tiles).Clear (UpdateUndoRedo);
    }

    /// <summary>
    /// Checks every furniture item of the room's floor; AdjustRoomMovableObjHeightByAreas skips
    /// items not placed on the floor or owned by another room.
    /// </summary>
    private void AdjustRoomFurnitureHeight()
    {
      Room room = m_FloorTileEditModel.SelectedRoom;
      Floor floor = room.GetOwner<Floor> ();
      List<Area> areas = room.GetAllArea ();

      List<Furniture> lstFur = floor.GetFurnitures ();
      for (int i = 0; i < lstFur.Count; i++)
      {
        Furniture fur = lstFur [i];
        AdjustRoomMovableObjHeightByAreas (fur, areas);
      }
    }
      
    /// <summary>
    /// Same pass as AdjustRoomFurnitureHeight for the floor's object groups.
    /// </summary>
    private void AdjustObjGroupsHeight()
    {
      Room room = m_FloorTileEditModel.SelectedRoom;
      Floor floor = room.GetOwner<Floor> ();
      List<Area> areas = room.GetAllArea ();

      List<ObjectGroup> lstGroups = floor.GetObjectGroups ();
      for (int i = 0; i < lstGroups.Count; i++)
      {
        ObjectGroup group = lstGroups [i];
        AdjustRoomMovableObjHeightByAreas (group, areas);
      }
    }

    /// <summary>
    /// Raises a floor object of the selected room so it rests on every area whose inner polygon
    /// contains its ground position. objHeight is updated inside the loop, so the object ends on
    /// the highest containing area: at height 0 over areas 0.01 and 0.02 thick with floor start 0,
    /// it ends at 0.02. Objects are only raised, never lowered.
    /// </summary>
    private void AdjustRoomMovableObjHeightByAreas(MovableObject obj, List<Area> areas)
    {
      Room room = m_FloorTileEditModel.SelectedRoom;
      Floor floor = room.GetOwner<Floor>();
      // Objects not placed on the floor, or owned by another room, keep their height.
      if (obj.GetSpawnInfo ().GetPlaceType () == PlaceType.Floor && obj.GetOwner<Room> () == room)
      {
        Vector3 objLoca = obj.GetPosition ();
        Vector2 objPos = CGMath.Vector3ToVector2 (objLoca);
        float objHeight = objLoca.y;

        for (int j = 0; j < areas.Count; j++)
        {
          Area area = areas [j];
          List<Vector2> polygon = area.GetInnerPoints ();
          // Top of the area in world height: its thickness added to the floor's start height.
          float areaRasie = area.Thinkness + floor.GetStartHeight();
          // The point test uses a tolerance of 0.001 against the area's inner polygon.
          if (CGMath.IsPointInPolygon (objPos, polygon,0.001f) && objHeight < areaRasie)
          {
            objHeight = areaRasie;
            objLoca.y = objHeight;
            obj.SetPosition (objLoca);
          }
        }
      }
    }
      
		/// <summary>
		/// Per-frame update: recomputes the hover drag mode, selects a tile area that
		/// TileDistanceManager has just rebuilt, and keeps the raise panel beside the selected
		/// area.
		/// </summary>
		public override void Tick (float deltaTime)
		{
			base.Tick (deltaTime);

      // The drag mode is refreshed here so the next button handler reads a mode for the current
      // cursor.
      UpdateDragMode ( Input.mousePosition);
      // update new tile
      if (TileDistanceManager.Instance ().HasRecreate)
			{
				// The flag is consumed at once; when the rebuild produced a new tile area its
				// inner area is selected and loaded into the panel, and NewTile is cleared so it
				// is handled once.
				TileDistanceManager.Instance ().HasRecreate = false;
        TileArea area = TileDistanceManager.Instance ().NewTile;
        if (area != null)
        {
          AreaOperation.Instance ().SelectedArea (area.InnerArea);
          UpdateAreaSetting (area.InnerArea);
          TileDistanceManager.Instance ().NewTile = null;
        }
      }

      // Runs every frame so the raise panel follows pan, zoom and shape changes.
      ResetRaisePanelPosition ();
		}

    private void OnClickUndoBtn(GameObject obj)
    {
      Undo ();
    }
    private void OnClickRecoverBtn(GameObject obj)
    {
      Redo ();
    }
    /// <summary>
    /// Undo and Redo check the buttons' interactable state, which UpdateUndoRedo keeps in step with
    /// the stack counts, so the keyboard shortcuts do nothing when the matching stack is empty.
    /// </summary>
    private void Undo()
    {
      if (m_BtnUndo.GetComponent<Button>().interactable)
      {
        ActionManager.Get (ActionType.AMT_Tiles).Undo (UpdateUndoRedo);
        RightMenuImplement.Instance ().HideMenu ();
      }
    }
    private void Redo()
    {
      if (m_BtnRecover.GetComponent<Button>().interactable)
      {
        ActionManager.Get (ActionType.AMT_Tiles).Redo (UpdateUndoRedo);
        RightMenuImplement.Instance ().HideMenu ();
      }
    }
    /// <summary>
    /// Asks for confirmation only when the room has tiles; with none the click does nothing.
    /// </summary>
    private void OnClickClearBtn(GameObject obj)
    {
      if (m_FloorTileEditModel.SelectedRoom.HasTiles ())
      {
        UIHelper.Instance ().ShowMessageBox ("提示", "确定要清空地板?", MessageBoxStyle.MB_YESNO, OnClearCallBack);
      }
    }

    /// <summary>
    /// On Yes, hides the menu and setting panel and ends editing, clears all tiles of the room,
    /// then calls TempSave. Any other button name just closes the box.
    /// </summary>
    private void OnClearCallBack(GameObject obj)
    {
      UIHelper.Instance ().HideMessageBox ();
      switch (obj.name)
      {
      case "YesBtn":
        {
          RightMenuImplement.Instance ().HideMenu ();
          HideAreaSetting ();
          AreaOperation.Instance ().EndEdit ();
          m_FloorTileEditModel.SelectedRoom.ClearAllTiles ();
          AreaOperation.Instance ().TempSave ();
          break; 
        }
      case "NoBtn":
        break;
      }
    }

    /// <summary>
    /// Leaving with changes asks Yes, No or Cancel; a change means the area operation is dirty or
    /// the tile undo stack is not empty. Without changes it returns straight to the previous state.
    /// </summary>
    private void OnClickExitBtn(GameObject obj)
    {
      if (AreaOperation.Instance ().IsDirty || ActionManager.Get (ActionType.AMT_Tiles).UndoCount > 0)
      {
        UIHelper.Instance().ShowMessageBox("提示","数据存在更新，是否保存?",MessageBoxStyle.MB_YESNOCANCEL,OnConfirmExit);
      }
      else
      {
        Exit(m_PreState.GetType());
      }
    }

    /// <summary>
    /// Yes marks the house dirty and for recreation and leaves; No restores areas and holes to
    /// their origin before leaving. Any other button, such as Cancel, matches no case, so the box
    /// closes and the editor stays open.
    /// </summary>
    void OnConfirmExit(GameObject obj)
    {
      UIHelper.Instance().HideMessageBox();
      switch(obj.name)
      {
      case "YesBtn":
      {
        House.Instance().MarkDirty(true);
        House.Instance ().MarkRecreate ();
        Exit(m_PreState.GetType());
      }
      break;
      case "NoBtn":
      {
        AreaOperation.Instance().RecoverToOrigin();
        FloorHoleAreaOperation.Instance ().RecoverToOrgin ();
        House.Instance().MarkRecreate();
        Exit(m_PreState.GetType());
      }
      break;
      }
    }
    /// <summary>
    /// Same Yes and No handling as OnConfirmExit, but both go to FloorToolEnterState instead of the
    /// previous state.
    /// </summary>
    void OnConfirmSelect(GameObject obj)
		{
			UIHelper.Instance ().HideMessageBox ();
			switch (obj.name)
			{
			case "YesBtn":
				{
          House.Instance().MarkDirty(true);
          House.Instance ().MarkRecreate ();
          Exit (typeof (FloorToolEnterState));
          break; 
				}
			case "NoBtn":
				{
          AreaOperation.Instance().RecoverToOrigin();
          FloorHoleAreaOperation.Instance ().RecoverToOrgin ();
          House.Instance().MarkRecreate();
          Exit (typeof (FloorToolEnterState));
				}
				break;
			}
		}
    /// <summary>
    /// Commits the session without leaving: replaces the temporary save with the current state,
    /// marks the house for saving and recreation, logs success and clears the dirty flag.
    /// </summary>
    private void OnClickSaveBtn(GameObject obj)
    {
      // Nothing happens when neither the dirty flag nor the undo count shows a change.
      if (AreaOperation.Instance().IsDirty || ActionManager.Get (ActionType.AMT_Tiles).UndoCount > 0)
      {
        // The previous temporary save is cleared before the current state is saved.
        AreaOperation.Instance().ClearTempSave(); 
        AreaOperation.Instance().TempSave ();
        House.Instance ().MarkDirty (true);
        House.Instance ().MarkRecreate ();
					UIHelper.Instance().LogMessage("保存成功！",MessageColor.Black);
        AreaOperation.Instance().IsDirty = false;
      }
    }
    private void OnClickGenerateListBtn(GameObject obj)
    {
      UIHelper.Instance().LogMessage("生成清单功能开发中",MessageColor.Black);
    }

    /// <summary>
    /// Hovering the show button opens the display options sub-panel anchored to m_ShowPanel.
    /// </summary>
    private void OnEnterShowBtn(GameObject obj)
		{
			UIHelper.Instance ().ShowAlertSubPanelView (true, AlertSubPanelView.SubPanelType.FloorTileShow, m_ShowPanel);
		}

		private void OnExitShowBtn(GameObject obj)
		{
		}

    /// <summary>
    /// Returns to area selection, asking to save first under the same change rule as the exit
    /// button.
    /// </summary>
    void OnClickSelectDrawArea(GameObject obj)
		{
      if (AreaOperation.Instance().IsDirty || ActionManager.Get (ActionType.AMT_Tiles).UndoCount > 0)
      {
        UIHelper.Instance().ShowMessageBox ("提示", "数据存在更新，是否保存?", MessageBoxStyle.MB_YESNOCANCEL, OnConfirmSelect);
      }
      else
      {
        Exit (typeof(FloorToolEnterState));
      }
      
		}

    /// <summary>
    /// Each toggle handler acts only while an area is selected; segment drawing in DrawAreaInEdit
    /// also reads the toggles every frame.
    /// </summary>
    public void OnClickSideDisToggle(GameObject obj)
    {
      if (m_FloorTileEditModel.SelectedArea != null)
      {
        if (m_SideDisToggle.isOn)
        {
          TileDistanceManager.Instance().OnShowOtherSeg();
        }
        else
        {
          TileDistanceManager.Instance().OnHideOtherSeg();
        }
      }
    }

    public void OnClickSideLengthToggle(GameObject obj)
    {
      if (m_FloorTileEditModel.SelectedArea != null)
      {
        if (m_SideLengthToggle.isOn)
        {
          TileDistanceManager.Instance().OnShowSelfSeg();
        }
        else
        {
          TileDistanceManager.Instance().OnHideSelfSeg();
        }
      }
    }

    /// <summary>
    /// Shows the raise panel filled from the selected area, or hides it.
    /// </summary>
    public void OnClickRaiseToggle(GameObject obj)
    {
      if (m_FloorTileEditModel.SelectedArea != null)
      {
        if (m_RaiseToggle.isOn)
        {
          ShowAndUpdateAreaRaisePanel();
        }
        else
        {
          HideAreaRaisePanel();
        }
      }
    }

    /// <summary>
    /// The hover handlers of save, undo, clear and redo show a tooltip image taken from the
    /// button's child named Image, at that child's position; their exit handlers hide it.
    /// </summary>
    private void OnEnterDoSave(GameObject obj)
    {
      Transform image = obj.transform.Find ("Image");
      UIHelper.Instance ().ShowAlertImgView (true, image.GetComponent<Image> ().sprite, image.position);
    }

    private void OnExitDoSave(GameObject obj)
    {
      UIHelper.Instance ().ShowAlertImgView (false, null, Vector2.zero);
    }

    private void OnEnterUndo(GameObject obj)
    {
      Transform image = obj.transform.Find ("Image");
      UIHelper.Instance ().ShowAlertImgView (true, image.GetComponent<Image> ().sprite, image.position);
    }
    private void OnExitUndo(GameObject obj)
    {
      UIHelper.Instance ().ShowAlertImgView (false, null, Vector2.zero);
    }

    private void OnEnterDoClear(GameObject obj)
    {
      Transform image = obj.transform.Find ("Image");
      UIHelper.Instance ().ShowAlertImgView (true, image.GetComponent<Image> ().sprite, image.position);
    }

    private void OnExitDoClear(GameObject obj)
    {
      UIHelper.Instance ().ShowAlertImgView (false, null, Vector2.zero);
    }

    private void OnEnterRecoverBtn(GameObject obj)
    {
      Transform image = obj.transform.Find ("Image");
      UIHelper.Instance ().ShowAlertImgView (true, image.GetComponent<Image> ().sprite, image.position);
    }

    private void OnExitRecoverBtn(GameObject obj)
    {
      UIHelper.Instance ().ShowAlertImgView (false, null, Vector2.zero);
    }

    /// <summary>
    /// Callback passed to every undo, redo and clear of the tile stack; it enables each button only
    /// when its stack is not empty.
    /// </summary>
    public void UpdateUndoRedo()
    {
      ActionManager am = ActionManager.Get (ActionType.AMT_Tiles);
      m_BtnUndo.GetComponent<Button>().interactable = am.UndoCount > 0;
      m_BtnRecover.GetComponent<Button>().interactable = am.RedoCount > 0;
    }
    #region 选择面积
    /// <summary>
    /// Starts a polygon area placed point by point; the next method starts a rectangle.
    /// </summary>
    public void OnClickDrawLineTgl()
    {
      OnBeforeNewArea ();
      AreaOperation.Instance ().BeginAddAreaByLine ();
    }

    public void OnClickDrawRectTgl()
    {
      OnBeforeNewArea ();
      AreaOperation.Instance ().BeginAddAreaByRect ();
    }
    //增加地洞处理
    public void OnClickDrawHoleLineTgl()
    {
      // Hole tools pass ResetAdsorbLine so the hole operation can clear the snap flags.
      OnBeforeNewArea ();
      FloorHoleAreaOperation.Instance ().BeginCreateArea (CreateMode.NewLine, ResetAdsorbLine);
    }

    public void OnClickDrawHoleRectTgl()
    {
      OnBeforeNewArea ();
      FloorHoleAreaOperation.Instance ().BeginCreateArea (CreateMode.NewRect, ResetAdsorbLine);
    }

    public void OnClickDrawHoleCircleTgl()
    {
      OnBeforeNewArea ();
      FloorHoleAreaOperation.Instance ().BeginCreateArea (CreateMode.NewCircle, ResetAdsorbLine);
    }
    /// <summary>
    /// Shared preparation for every draw tool: disables capture, closes the setting panel, ends
    /// hole editing and hides the right-click menu. Capture is switched back on in OnRButtonUp when
    /// a right click finishes the shape.
    /// </summary>
    private void OnBeforeNewArea()
    {
      EnableCapture (false);
      HideAreaSetting ();
      FloorHoleAreaOperation.Instance ().EndEdit ();
      RightMenuImplement.Instance ().HideMenu ();
    }
    #endregion
    #region tile area setting
    /// <summary>
    /// Opens the Win32 color dialog seeded with the button's color and applies the pick. Colors are
    /// packed as 0x00BBGGRR: r 0x10, g 0x20, b 0x30 give 0x302010, and the result is unpacked with
    /// the same byte masks. A cancelled dialog leaves the color as it was.
    /// </summary>
    private void OnClickGapColorBtn(Color initColor)
    {
      IntPtr hParentWnd = PcWindowsSetting.ParentHandle;
      Color32 col = (Color32)initColor;
      uint initVal = (uint)col.r + ((uint)col.g << 8) + ((uint)col.b << 16);
      uint retVal = 0;
      bool bRet = Win32Wrapper.ColorDialog (hParentWnd, initVal, ref retVal);
      if (bRet)
      {
        // Alpha is set to 255 because the packed value carries no alpha.
        Color32 c = new Color32 ((byte)(retVal & 0xFF), (byte)((retVal & 0xFF00) >> 8), (byte)((retVal & 0xFF0000) >> 16), 255);
        ChangeGapPanelColor (c);
      }
    }

    /// <summary>
    /// Normal paving sets a plain area's angle to 0 and moves the slider to match; gradient paving
    /// uses 45. The slider change runs OnAngleSliderValueChanged, which for a tile zone writes the
    /// rotation into its layout data.
    /// </summary>
    private void OnClickAreaNormalPaveBtn(GameObject obj)
    {
      Area selectedArea = m_FloorTileEditModel.SelectedArea;
      if (selectedArea != null)
      {
        selectedArea.Angle = 0f;
        m_AngleSlider.value = 0f;
        AreaOperation.Instance ().IsDirty = true;
      }
    }

    private void OnClickAreaGradientPaveBtn(GameObject obj)
    {
      Area selectedArea = m_FloorTileEditModel.SelectedArea;
      if (selectedArea != null)
      {
        selectedArea.Angle = 45f;
        m_AngleSlider.value = 45f;
        AreaOperation.Instance ().IsDirty = true;
      }
    }

    /// <summary>
    /// Toggles the alignment drop-down and flips the arrow vertically while it is open.
    /// </summary>
    private void OnClickAlignStyleBtn(GameObject obj)
    {
      bool openPanel = !m_AlignStylePanel.activeSelf;
      m_AlignStylePanel.SetActive (openPanel);

      if (openPanel)
      {
        m_AlignStyleBtn.transform.Find ("Arrow").localScale = new Vector3 (1f, -1f, 1);
      }
      else
      {
        m_AlignStyleBtn.transform.Find ("Arrow").localScale = Vector3.one;
      }
    }

    /// <summary>
    /// Applies the alignment carried by the clicked button: tile zones store it in their layout
    /// data and are rebuilt, other areas store it on the area. Then moves the selection marker
    /// under the clicked button and marks the edit dirty. SelectedArea must be non-null here.
    /// </summary>
    private void OnClickAlignBtn(GameObject obj)
    {
      // The inner cast unboxes the stored int before it is converted to the enum.
      AreaAlignment alignment = (AreaAlignment)(int)obj.GetComponent<UIEventListener> ().m_UserData;
      if (m_FloorTileEditModel.SelectedArea.TileZone != null)
      {
        m_FloorTileEditModel.SelectedArea.TileZone.LayoutData.Alignment = alignment;
        m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
      }
      else
      {
        m_FloorTileEditModel.SelectedArea.Alignment = alignment;
      }

      // The leading space is part of the button label.
      m_AlignStyleBtn.GetComponentInChildren<Text> ().text = " " + GetAlignmentName (alignment);
      m_AlignSelectedImg.SetParent (obj.transform);
      m_AlignSelectedImg.anchoredPosition = Vector2.zero;
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// Applies a raise typed in millimeters. Text that fails to parse or lies outside 4..1000
    /// resets the field from the area's thickness and shows the range. Valid input is stored in
    /// meters, so 20 becomes 0.02.
    /// </summary>
    private void OnSetAreaRaiseValue(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float lowerBound = 4f;
      float raise = 10f;
      if (!float.TryParse (strValue, out raise) || raise > 1000f || raise < lowerBound)
      {
        string value = (m_FloorTileEditModel.SelectedArea.Thinkness * 1000f).ToString ("f0");
        m_txtAreaRaise.GetComponent<InputField> ().text = value;
        UIHelper.Instance ().LogMessage ("输入数值范围为" + lowerBound + "mm-1000mm！", MessageColor.Black);
        return;
      }
      raise = raise / 1000f;

      // For a wave-line area every area of the tile's wave lines gets the same thickness.
      if (m_FloorTileEditModel.SelectedArea.GetOwner<Area> () != null)
      {
        List<Area> lstArea = AreaOperation.Instance ().GetTile (m_FloorTileEditModel.SelectedArea).WaveLines.GetAreas ();
        for (int i = 0; i < lstArea.Count; i++)
        {
          lstArea [i].Thinkness = raise;
        }
      }
      else
      {
        m_FloorTileEditModel.SelectedArea.Thinkness = raise;
      }
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// Slider values are in meters and the field shows them times UNIT_RATIO with
    /// UNIT_DECIMAL_DIGITS. Tile zones keep the offset in their layout data and must be rebuilt;
    /// other areas store it as UOffset. SelectedArea must be non-null.
    /// </summary>
    private void OnXAxisSliderValueChanged(float value)
    {
      InputField inputField = m_txtXAxis.GetComponent<InputField> ();
      if (inputField != null)
      {
        inputField.text = (value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
      }
      if (m_FloorTileEditModel.SelectedArea.TileZone != null)
      {
        // Offset is a Vector2 struct, so the copy is changed and then assigned back.
        Vector2 offset = m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset;
        offset.x = value;
        m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset = offset;
        m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
      }
      else
      {
        m_FloorTileEditModel.SelectedArea.UOffset = value;
      }
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// Vertical counterpart of the X handler, writing Offset.y or VOffset.
    /// </summary>
    private void OnYAxisSliderValueChanged(float value)
    {
      InputField inputField = m_txtYAxis.GetComponent<InputField> ();
      if (inputField != null)
      {
        inputField.text = (value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
      }

      if (m_FloorTileEditModel.SelectedArea.TileZone != null)
      {
        Vector2 offset = m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset;
        offset.y = value;
        m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset = offset;
        m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
      }
      else
      {
        m_FloorTileEditModel.SelectedArea.VOffset = value;
      }
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// The U slider is written into the area's VScale, and UpdateAreaSetting loads the U slider
    /// from VScale; the two must stay paired for a value to round-trip through the panel.
    /// </summary>
    private void OnUScaleSliderValueChanged(float value)
    {
      InputField inputField = m_txtUScale.GetComponent<InputField> ();
      if (inputField != null)
      {
        inputField.text = value.ToString ("f2");
      }
      m_FloorTileEditModel.SelectedArea.VScale = value;
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// The V slider is paired with UScale in the same way.
    /// </summary>
    private void OnVScaleSliderValueChanged(float value)
    {
      InputField inputField = m_txtVScale.GetComponent<InputField> ();
      if (inputField != null)
      {
        inputField.text = value.ToString ("f2");
      }

      m_FloorTileEditModel.SelectedArea.UScale = value;
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// Angle in degrees; tile zones store it as layout rotation and are rebuilt, other areas store
    /// it as Angle.
    /// </summary>
    private void OnAngleSliderValueChanged(float value)
    {
      InputField inputField = m_txtAngle.GetComponent<InputField> ();
      if (inputField != null)
      {
        inputField.text = value.ToString ();
      }
      if (m_FloorTileEditModel.SelectedArea.TileZone != null)
      {
        m_FloorTileEditModel.SelectedArea.TileLayoutData.RotationAngle = value;
        m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
      }
      else
      {
        m_FloorTileEditModel.SelectedArea.Angle = value;
      }
      AreaOperation.Instance ().IsDirty = true;
    }

    /// <summary>
    /// The slider holds whole millimeters and the gap data meters: slider 3 gives 0.003. Every
    /// change rebuilds the tile zone, so the area must have tile data with gap data.
    /// </summary>
    private void OnGapWidthSliderValueChanged(float value)
    {
      int intVal = (int)value;
      InputField inputField = m_txtGapWidth.GetComponent<InputField> ();
      if (inputField != null)
      {
        inputField.text = intVal.ToString ();
      }
      m_FloorTileEditModel.SelectedArea.TileData.GapData.Width = intVal * 0.001f;
      m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
      AreaOperation.Instance ().IsDirty = true;
    }

    private void OnClickXAxisTrimBtn(float delta)
    {
      m_XAxisSlider.value += delta;
    }

    private void OnClickYAxisTrimBtn(float delta)
    {
      m_YAxisSlider.value += delta;
    }

    private void OnClickUScaleTrimBtn(float delta)
    {
      m_UScaleSlider.value += delta;
    }

    private void OnClickVScaleTrimBtn(float delta)
    {
      m_VScaleSlider.value += delta;
    }

    private void OnClickAngleTrimBtn(float delta)
    {
      m_AngleSlider.value += delta;
    }

    private void OnClickGapWidthBtn(float delta)
    {
      m_GapWidthSlider.value += delta;
    }

    /// <summary>
    /// The typed number is in display units and is checked against the slider range times
    /// UNIT_RATIO, then divided back before setting the slider, which runs the slider handler. Text
    /// that fails or is out of range is replaced with the current slider value.
    /// </summary>
    private void OnSetXAxisValue(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float fValue = 0f;
      if (!float.TryParse (strValue, out fValue) || fValue > m_XAxisSlider.maxValue * DefaultProperty.UNIT_RATIO || fValue < m_XAxisSlider.minValue * DefaultProperty.UNIT_RATIO)
      {
        m_txtXAxis.GetComponent<InputField> ().text = (m_XAxisSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
        return;
      }
      m_XAxisSlider.value = fValue/DefaultProperty.UNIT_RATIO;
    }

    /// <summary>
    /// Same as the X entry for the Y slider.
    /// </summary>
    private void OnSetYAxisValue(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float fValue = 0f;
      if (!float.TryParse (strValue, out fValue) || fValue > m_YAxisSlider.maxValue * DefaultProperty.UNIT_RATIO || fValue < m_YAxisSlider.minValue * DefaultProperty.UNIT_RATIO)
      {
        m_txtYAxis.GetComponent<InputField> ().text = (m_YAxisSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
        return;
      }
      m_YAxisSlider.value = fValue/DefaultProperty.UNIT_RATIO;
    }

    /// <summary>
    /// Scale fields use raw slider units with no unit ratio and show two decimals.
    /// </summary>
    private void OnSetUScaleValue(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float fValue = 0f;
      if (!float.TryParse (strValue, out fValue) || fValue > m_UScaleSlider.maxValue || fValue < m_UScaleSlider.minValue)
      {
        m_txtUScale.GetComponent<InputField> ().text = m_UScaleSlider.value.ToString ("f2");
        return;
      }
      m_UScaleSlider.value = fValue;
    }

    private void OnSetVScaleValue(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float fValue = 0f;
      if (!float.TryParse (strValue, out fValue) || fValue > m_VScaleSlider.maxValue || fValue < m_VScaleSlider.minValue)
      {
        m_txtVScale.GetComponent<InputField> ().text = m_VScaleSlider.value.ToString ("f2");
        return;
      }
      m_VScaleSlider.value = fValue;
    }

    /// <summary>
    /// Angle entry accepts 0..360 whatever the slider's range; the slider then clamps the value to
    /// its own range.
    /// </summary>
    private void OnSetAngleValue(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float fValue = 0f;
      if (!float.TryParse (strValue, out fValue) || fValue > 360 || fValue < 0)
      {
        m_txtAngle.GetComponent<InputField> ().text = m_AngleSlider.value.ToString ("f0");
        return;
      }
      m_AngleSlider.value = fValue;
    }

    /// <summary>
    /// Gap entry is truncated to whole millimeters and written back, so typing 2.7 shows 2, then
    /// pushed to the slider.
    /// </summary>
    private void OnSetGapWidth(string strValue)
    {
      if (m_FloorTileEditModel.SelectedArea == null)
      {
        return;
      }
      float fValue = 0f;
      if (!float.TryParse (strValue, out fValue) || fValue > m_GapWidthSlider.maxValue || fValue < m_GapWidthSlider.minValue)
      {
        m_txtGapWidth.GetComponent<InputField> ().text = m_GapWidthSlider.value.ToString ("f0");
        return;
      }
      int intVal = (int)fValue;
      m_txtGapWidth.GetComponent<InputField> ().text = intVal.ToString ();
      m_GapWidthSlider.value = intVal;
    }

    /// <summary>
    /// The button shows the new color whatever is selected; only an area with a tile zone stores it
    /// as gap color and is rebuilt.
    /// </summary>
    private void ChangeGapPanelColor(Color32 col)
    {
      m_GapColorBtn.GetComponent<Image> ().color = col;
      Area selectedArea = m_FloorTileEditModel.SelectedArea;
      if (selectedArea == null)
      {
        return;
      }
      if (selectedArea.TileZone != null)
      {
        selectedArea.TileData.GapData.Color = col;
        selectedArea.RefreshTileZone ();
        AreaOperation.Instance ().IsDirty = true;
      }
    }
    #endregion
    #region 辅助方法
    /// <summary>
    /// Shows the alignment name on the button and moves the selection marker under the matching
    /// list child. Child index is alignment minus one, so the enum's first value must be 1 and the
    /// children must follow enum order.
    /// </summary>
    private void InitAlignment(AreaAlignment alignment)
    {
      m_AlignStyleBtn.GetComponentInChildren<Text> ().text = " " + GetAlignmentName (alignment);
      Transform alignStyleList = m_AlignStylePanel.transform.GetChild (0);
      Transform targetTran = alignStyleList.GetChild ((int)alignment - 1);
      m_AlignSelectedImg.SetParent (targetTran);
      m_AlignSelectedImg.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Maps each alignment to its display label; any other value yields an empty string.
    /// </summary>
    private string GetAlignmentName(AreaAlignment alignment)
    {
      switch (alignment)
      {
      case AreaAlignment.UpLeft:
        return "左上对齐";
      case AreaAlignment.Up:
        return "上对齐";
      case AreaAlignment.UpRight:
        return "右上对齐";
      case AreaAlignment.Left:
        return "左对齐";
      case AreaAlignment.Center:
        return "居中对齐";
      case AreaAlignment.Right:
        return "右对齐";
      case AreaAlignment.DownLeft:
        return "左下对齐";
      case AreaAlignment.Down:
        return "下对齐";
      case AreaAlignment.DownRight:
        return "右下对齐";
      }
      return "";
    }

    /// <summary>
    /// Opens the setting panel for a newly chosen area with the align list closed, and clears the
    /// snapshot guard so the style panel takes a fresh snapshot for this area.
    /// </summary>
    private void ShowAreaSetting(Area area)
    {
      m_AreaEditPanel.SetActive (true);
      m_AlignStylePanel.SetActive (false);
      m_AlignStyleBtn.transform.Find ("Arrow").localScale = Vector3.one;
      m_bInitTileStyleSettingData = false;
      UpdateAreaSetting (area);
    }

    /// <summary>
    /// Loads an area into every control of the setting panel and makes it the model's selection; a
    /// null area does nothing.
    /// </summary>
    public void UpdateAreaSetting(Area area)
    {
      if (area != null)
      {
        // Handlers are set to null first and set again at the end, so values written into sliders
        // and fields in between do not run the change handlers, which would write them back into
        // the area and mark the edit dirty.
        UIEventListener.AddSliderOnValueChanged (m_XAxisSlider.gameObject, null);
        UIEventListener.AddSliderOnValueChanged (m_YAxisSlider.gameObject, null);
        UIEventListener.AddSliderOnValueChanged (m_UScaleSlider.gameObject, null);
        UIEventListener.AddSliderOnValueChanged (m_VScaleSlider.gameObject, null);

        UIEventListener.AddSliderOnValueChanged (m_AngleSlider.gameObject, null);
        UIEventListener.AddSliderOnValueChanged (m_GapWidthSlider.gameObject, null);

        UIEventListener.AddInputOnEndEdit (m_txtXAxis, null);
        UIEventListener.AddInputOnEndEdit (m_txtYAxis, null);
        UIEventListener.AddInputOnEndEdit (m_txtUScale, null);
        UIEventListener.AddInputOnEndEdit (m_txtVScale, null);
        UIEventListener.AddInputOnEndEdit (m_txtAngle, null);
        UIEventListener.AddInputOnEndEdit (m_txtGapWidth, null);

        UIEventListener.AddInputOnEndEdit (m_txtStyleWidth, null);
        UIEventListener.AddInputOnEndEdit (m_txtStyleLength, null);

        // The previous selection's measurement description is removed before switching;
        // OnRefreshDes adds one for the new area at the end.
        Area oldArea = m_FloorTileEditModel.SelectedArea;
        if (oldArea != null)
        {
          DescribeManager.Instance ().RemoveAreaDescribe (oldArea);
        }

        // The selection is set before the controls are loaded because the raise panel and style
        // snapshot read SelectedArea rather than the parameter.
        m_FloorTileEditModel.SelectedArea = area;
        if (area.TileZone != null)
        {
          InitAlignment (area.TileLayoutData.Alignment);
        }
        else
        {
          InitAlignment (area.Alignment);
        }

        // Tile zones keep angle and offsets in layout data; other areas keep Angle, UOffset and
        // VOffset. The fields are then formatted from the sliders, which clamp to their range, so
        // an out-of-range value shows clamped.
        if (area.TileZone != null)
        {
          m_AngleSlider.value = area.TileLayoutData.RotationAngle;
          m_XAxisSlider.value = area.TileLayoutData.Offset.x;
          m_YAxisSlider.value = area.TileLayoutData.Offset.y;
        }
        else
        {
          m_AngleSlider.value = area.Angle;
          m_XAxisSlider.value = area.UOffset;
          m_YAxisSlider.value = area.VOffset;
        }
        m_txtAngle.GetComponent<InputField> ().text = m_AngleSlider.value.ToString ("f0");
        m_txtXAxis.GetComponent<InputField> ().text = (m_XAxisSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
        m_txtYAxis.GetComponent<InputField> ().text = (m_YAxisSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

        // U controls load from VScale and V controls from UScale, matching the slider handlers.
        m_UScaleSlider.value = area.VScale;
        m_txtUScale.GetComponent<InputField> ().text = m_UScaleSlider.value.ToString ("f2");

        m_VScaleSlider.value = area.UScale;
        m_txtVScale.GetComponent<InputField> ().text = m_VScaleSlider.value.ToString ("f2");
        // The mask panel is active only while a wave-line area is selected.
        m_WavelineAreaMaskPanel.SetActive (area.GetOwner<Area> () != null);
        UpdateStyleEditPanel (area);
        if (m_StyleSettingPanel.activeInHierarchy)
        {
          UpdateStyleSettingPanel (area);
        }
        ShowAndUpdateAreaRaisePanel ();

        // Reattaching last means only changes made by the user from here on reach the area.
        UIEventListener.AddSliderOnValueChanged (m_XAxisSlider.gameObject, OnXAxisSliderValueChanged);
        UIEventListener.AddSliderOnValueChanged (m_YAxisSlider.gameObject, OnYAxisSliderValueChanged);
        UIEventListener.AddSliderOnValueChanged (m_UScaleSlider.gameObject, OnUScaleSliderValueChanged);
        UIEventListener.AddSliderOnValueChanged (m_VScaleSlider.gameObject, OnVScaleSliderValueChanged);

        UIEventListener.AddSliderOnValueChanged (m_AngleSlider.gameObject, OnAngleSliderValueChanged);
        UIEventListener.AddSliderOnValueChanged (m_GapWidthSlider.gameObject, OnGapWidthSliderValueChanged);

        UIEventListener.AddInputOnEndEdit (m_txtXAxis, OnSetXAxisValue);
        UIEventListener.AddInputOnEndEdit (m_txtYAxis, OnSetYAxisValue);
        UIEventListener.AddInputOnEndEdit (m_txtUScale, OnSetUScaleValue);
        UIEventListener.AddInputOnEndEdit (m_txtVScale, OnSetVScaleValue);
        UIEventListener.AddInputOnEndEdit (m_txtAngle, OnSetAngleValue);
        UIEventListener.AddInputOnEndEdit (m_txtGapWidth, OnSetGapWidth);

        UIEventListener.AddInputOnEndEdit (m_txtStyleWidth, OnSetStyleWidthValue);
        UIEventListener.AddInputOnEndEdit (m_txtStyleLength, OnSetStyleLengthValue);

        // RefreshTileImage recaptures the preview only when a captured image is currently shown.
        OnRefreshDes (area);

        RefreshTileImage ();
      }
    }

    private void OnClickAreaSettingCloseBtn(GameObject obj)
    {
      HideAreaSetting ();
      AreaOperation.Instance ().EndEdit ();
    }

    /// <summary>
    /// Closes all area panels and drops the selection. The description is removed while
    /// SelectedArea still points at the old area, so clearing the selection has to come last.
    /// </summary>
    public void HideAreaSetting()
    {
      Area oldArea = m_FloorTileEditModel.SelectedArea;
      if (oldArea != null)
      {
        DescribeManager.Instance ().RemoveAreaDescribe (oldArea);
      }

      m_AreaEditPanel.SetActive (false);
      HideAreaRaisePanel ();
      // Called with null because that handler ignores its argument; it hides the captured image
      // and the save panel.
      OnClickCloseStyleSaveBtn (null);
      CloseStyleSettingPanel ();

      AreaOperation.Instance ().EndEdit ();
      m_FloorTileEditModel.SelectedArea = null;
    }

    /// <summary>
    /// Opens the style panel once; clicks while it is open do nothing. Filling the panel also takes
    /// the change snapshot.
    /// </summary>
    private void OnClickStyleSettingBtn(GameObject obj)
    {
      if (!m_StyleSettingPanel.activeInHierarchy)
      {
        m_StyleSettingPanel.SetActive (true);
        UpdateStyleSettingPanel (m_FloorTileEditModel.SelectedArea);
      }
    }
    /// <summary>
    /// Drops the snapshot, hides the style and save panels, and destroys the captured image if one
    /// is shown.
    /// </summary>
    private void CloseStyleSettingPanel()
    {
      m_tileStyleSettingTempData = null;
      HideStyleSettingPanel ();
      if (m_bShowTileRawImg)
      {
        HideTileRawImg ();
      }
    }

    /// <summary>
    /// Compares the selected area's tile sizes and materials with the snapshot. Returns false when
    /// there is no area or no snapshot, which covers plain areas. For wave lines it compares X and
    /// Y scale and the material id list in order; for tile zones the scales and material guids in
    /// order.
    /// </summary>
    private bool IsTileStyleDataChanged()
    {
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area != null && m_tileStyleSettingTempData != null)
      {
        // Wave-line areas are checked before tile zones, as in every other three-way branch here.
        if (area.GetOwner<Area> () != null)
        {
          WaveLines wls = AreaOperation.Instance ().GetTile (area).WaveLines;
          if (wls.XScale == m_tileStyleSettingTempData.TileData.XScale &&
            wls.YScale == m_tileStyleSettingTempData.TileData.YScale)
          {
            List<string> ids = wls.GetMatIdList ();
            if (ids.Count == m_tileStyleSettingTempData.LstMatId.Count)
            {
              for (int i = 0; i < ids.Count; i++)
              {
                if (!ids [i].Equals (m_tileStyleSettingTempData.LstMatId [i]))
                {
                  return true;
                }
              }
              return false;
            }
          }
        }
        else if (area.TileZone != null)
        {
          // Scales are compared exactly, so any float difference counts as a change.
          if (area.TileData.XScale == m_tileStyleSettingTempData.TileData.XScale &&
              area.TileData.YScale == m_tileStyleSettingTempData.TileData.YScale)
          {
            List<MatData.MatInfo> matTempInfInfos = m_tileStyleSettingTempData.MatData.MatInfos;
            List<MatData.MatInfo> matInfos = area.TileData.MatData.MatInfos;
            if (matTempInfInfos.Count == matInfos.Count)
            {
              for (int i = 0; i < matTempInfInfos.Count; i++)
              {
                if (!matTempInfInfos [i].Guid.Equals (matInfos [i].Guid))
                {
                  return true;
                }
              }
              return false;
            }
          }
        }
        // Reached when scales or counts differ, or when the area has neither wave lines nor a tile
        // zone.
        return true;
      }
      return false;
    }

    /// <summary>
    /// Asks whether to keep style changes only when the snapshot differs; otherwise closes
    /// directly.
    /// </summary>
    private void OnClickCloseStyleSettingBtn(GameObject obj)
    {
      if (IsTileStyleDataChanged ())
      {
        UIHelper.Instance ().ShowMessageBox ("提示", "当前样式发生改变，是否保存？", MessageBoxStyle.MB_YESNO, OnConfirmStyleSettingSave, false);
      }
      else
      {
        CloseStyleSettingPanel ();
      }
    }

    /// <summary>
    /// No restores the snapshot before closing; Yes keeps the current style. The panel closes
    /// either way.
    /// </summary>
    private void OnConfirmStyleSettingSave(GameObject obj)
    {
      UIHelper.Instance ().HideMessageBox ();
      switch (obj.name)
      {
      case "NoBtn":
        RecoverTileStyleSettingData ();
        break;
      }
      CloseStyleSettingPanel ();
    }

    /// <summary>
    /// Restores the snapshot. Wave lines are rebuilt from the saved Y scale, material ids and
    /// initial size, then get the saved X scale; tile zones get their scales back and each material
    /// slot reassigned by index from the saved guids.
    /// </summary>
    private void RecoverTileStyleSettingData()
    {
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area.GetOwner<Area> () != null)
      {
        TileArea tileArea = AreaOperation.Instance ().GetTile (area);
        PaveStyle style = tileArea.WaveLines.PaveStyle;
        AreaOperation.Instance ().CreateWaveLines (tileArea, style,
          m_tileStyleSettingTempData.TileData.YScale, m_tileStyleSettingTempData.LstMatId, m_tileStyleSettingTempData.TileData.InitWidth, m_tileStyleSettingTempData.TileData.InitLength);
        tileArea.WaveLines.XScale = m_tileStyleSettingTempData.TileData.XScale;
      }
      else if (area.TileZone != null)
      {
        TileZone zone = area.TileZone;
        zone.TileData.XScale = m_tileStyleSettingTempData.TileData.XScale;
        zone.TileData.YScale = m_tileStyleSettingTempData.TileData.YScale;

        List<MatData.MatInfo> matInfos = m_tileStyleSettingTempData.MatData.MatInfos;
        for (int i = 0; i < matInfos.Count; i++)
        {
          area.ChangeTileMaterial (new EmMaterial (matInfos [i].Guid), i);
        }
      }
    }
    
    /// <summary>
    /// Applies a typed tile width in millimeters. For wave lines the width must be at least 10 and
    /// below the length XScale * 1000: a length of 0.6 allows 10..599; the wave lines are then
    /// rebuilt at the new width. For tile zones the range is 80..2000 and only YScale changes
    /// before the zone is rebuilt. Any exception is caught and logged.
    /// </summary>
    private void OnSetStyleWidthValue(string strValue)
    {
      try
      {
        Area area = m_FloorTileEditModel.SelectedArea;
        if (area == null)
        {
          return;
        }
         
        float width = 0f;
        if (area.GetOwner<Area> () != null)
        {
          TileArea tileArea = AreaOperation.Instance ().GetTile (area);
          WaveLines wls = tileArea.WaveLines;

          if (!float.TryParse (strValue, out width) || width >= wls.XScale * 1000 || width < 10)
          {
            m_txtStyleWidth.GetComponent<InputField> ().text = (wls.YScale * 1000).ToString ("f0");
            UIHelper.Instance ().LogMessage ("输入数值范围为10mm-" + (int)(wls.XScale * 1000) + "mm！", MessageColor.Black);
            return;
          }

          List<string> matIds = wls.GetMatIdList ();
          PaveStyle style = wls.PaveStyle;
          // The current material ids and pave style are passed so only the width changes in the
          // rebuild.
          AreaOperation.Instance ().CreateWaveLines (tileArea, style, width / 1000f, matIds, wls.TileData.InitWidth, wls.TileData.InitLength);
          // When wls reports no wave lines after the rebuild, nothing is reselected and the dirty
          // flag is left as it was.
          if (wls.Exist)
          {
            // The first area from GetAreas becomes the selection and is loaded into the panel.
            area = wls.GetAreas () [0];
            AreaOperation.Instance ().SelectedArea (area);
            UpdateAreaSetting (area);
            InitSpecToggleState ((wls.XScale * 1000).ToString ("f0"), (wls.YScale * 1000).ToString ("f0"));
            TileStyleSizeChanged (wls.XScale, wls.YScale);

            AreaOperation.Instance ().IsDirty = true;
          }
        }
        else if (m_FloorTileEditModel.SelectedArea.TileZone != null)
        {
          TileZone zone = m_FloorTileEditModel.SelectedArea.TileZone;
          if (zone == null)
          {
            return;
          }
          if (!float.TryParse (strValue, out width) || width > 2000 || width < 80)
          {
            m_txtStyleWidth.GetComponent<InputField> ().text = (zone.TileData.YScale * 1000).ToString ("f0");
            UIHelper.Instance ().LogMessage ("输入数值范围为80mm-2000mm！", MessageColor.Black);
            return;
          }
          zone.TileData.YScale = width / 1000f;
          m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
          TileStyleSizeChanged (zone.TileData.XScale, zone.TileData.YScale);
          InitSpecToggleState ((zone.TileData.XScale * 1000).ToString ("f0"), strValue);
          AreaOperation.Instance ().IsDirty = true;
        }
      }
      catch (Exception ex)
      {
        UIHelper.Instance().LogMessage("宽度设置出现异常！"+ex,MessageColor.Black);
      }
    }

    /// <summary>
    /// Rebuilds the wave lines at a floor material item's width, using that width as initial width
    /// and its length as initial length, then selects the first area as a width change does.
    /// </summary>
    public void RecreateWavelines(TileArea tileArea,FloorMatItem matItem)
    {
      WaveLines wls = tileArea.WaveLines;
      List<string> matIds = wls.GetMatIdList ();
      PaveStyle style = wls.PaveStyle;
      AreaOperation.Instance ().CreateWaveLines (tileArea, style, matItem.Width, matIds, matItem.Width, matItem.Length);
      if (wls.Exist)
      {
        Area area = wls.GetAreas () [0];
        AreaOperation.Instance ().SelectedArea (area);
        UpdateAreaSetting (area);
        TileStyleSizeChanged (wls.XScale, wls.YScale);

        AreaOperation.Instance ().IsDirty = true;
      }
    }
    
    /// <summary>
    /// Applies a typed tile length in millimeters. Wave lines accept 10..2000, tile zones 80..2000;
    /// an invalid value restores the field from the current XScale.
    /// </summary>
    private void OnSetStyleLengthValue(string strValue)
    {
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area == null)
      {
        return;
      }
      
      float length = 0f;
      if (area.GetOwner<Area> () != null)
      {
        TileArea tileArea = AreaOperation.Instance ().GetTile (area);
        WaveLines wls = tileArea.WaveLines;
        
        if (!float.TryParse (strValue, out length) || length > 2000 || length < 10)
        {
          m_txtStyleLength.GetComponent<InputField> ().text = (wls.XScale * 1000).ToString ("f0");
          UIHelper.Instance ().LogMessage ("输入数值范围为10mm-2000mm！", MessageColor.Black);
          return;
        }

        // Wave-line length changes XScale in place with no rebuild, unlike width.
        wls.XScale = length / 1000;
        TileStyleSizeChanged (wls.XScale, wls.YScale);
        InitSpecToggleState (strValue, (wls.YScale * 1000).ToString ("f0"));
        AreaOperation.Instance ().IsDirty = true;
      }
      else if (area.TileZone != null)
      {
        TileZone zone = area.TileZone;
        if (zone == null)
        {
          return;
        }
        if (!float.TryParse (strValue, out length) || length > 2000 || length < 80)
        {
          m_txtStyleLength.GetComponent<InputField> ().text = (zone.TileData.XScale * 1000).ToString ("f0");
          UIHelper.Instance ().LogMessage ("输入数值范围为80mm-2000mm！", MessageColor.Black);
          return;
        }

        zone.TileData.XScale = length / 1000f;
        m_FloorTileEditModel.SelectedArea.RefreshTileZone ();
        TileStyleSizeChanged (zone.TileData.XScale, zone.TileData.YScale);
        InitSpecToggleState (strValue, (zone.TileData.YScale * 1000).ToString ("f0"));
        AreaOperation.Instance ().IsDirty = true;
      }
    }

    /// <summary>
    /// Schedules a capture of the preview for the end of this frame, fills the size text and
    /// dropdowns, then shows the save panel.
    /// </summary>
    private void OnClickStyleSaveBtn(GameObject obj)
    {
      StartCoroutine (ShowTileImage ());
      UpdateStyleSavePanel (m_FloorTileEditModel.SelectedArea);
      m_StyleSavePanel.SetActive (true);
    }
    private void OnClickCloseStyleSaveBtn(GameObject obj)
    {
      HideTileRawImg ();
      m_StyleSavePanel.SetActive (false);
    }

    /// <summary>
    /// Validates brand and style choices, builds the upload record from the selected area's tile
    /// data and starts the upload. Captions are mapped to ids by the model; an empty id stops with
    /// a prompt, and an empty title gets a default name.
    /// </summary>
    private void OnClickConfirmStyleSaveBtn(GameObject obj)
    {
      string brand = m_DropDownBrand.GetComponent<Dropdown> ().captionText.text;
      brand = m_FloorTileEditModel.GetBrandId (brand);

      string style = m_DropDownStyle.GetComponent<Dropdown> ().captionText.text;
      style = m_FloorTileEditModel.GetStyleId (style);

      // Brand is checked before style, so with both missing only the brand prompt appears.
      if (string.IsNullOrEmpty (brand))
      {
        UIHelper.Instance ().ShowMessageBox ("提示", "请选择品牌！", MessageBoxStyle.MB_OK, null);
        return;
      }
      if (string.IsNullOrEmpty (style))
      {
        UIHelper.Instance ().ShowMessageBox ("提示", "请选择样式！", MessageBoxStyle.MB_OK, null);
        return;
      }

      string title = m_txtTileStyleTitle.GetComponent<InputField> ().text;
      if (title == "")
      {
        title = "未命名的样式";
      }

      Area area = m_FloorTileEditModel.SelectedArea;
      TileData data = null;
      string type = "";
      // For wave lines the record uses the wave lines' tile data with its material data set from
      // the current materials.
      if (area.GetOwner<Area> () != null)
      {
        WaveLines wls = AreaOperation.Instance ().GetTile (area).WaveLines;
        data = wls.TileData;
        data.MatData = wls.GetMatData ();
        type = AreaOperation.Instance ().GetTile (area).WaveLines.PaveStyle.ToString ();
      }
      else
      {
        data = area.TileData;
        // TileType is the pave style's enum name; UploadTileStyle compares it with the two
        // wave-line style names to decide where to store the returned info.
        type = AreaOperation.Instance ().GetTile (m_FloorTileEditModel.SelectedArea).PaveStyle.ToString ();
      }

      // Width and Height carry the X and Y scales in meters, and Ext the serialized tile data.
      TileStyleInfo tileInfo = new TileStyleInfo ();
      tileInfo.Title = title;
      tileInfo.BrandId = brand;
      tileInfo.StyleId = style;
      tileInfo.TileType = type;
      tileInfo.Width = data.XScale;
      tileInfo.Height = data.YScale;
      tileInfo.Ext = data.Serialize ();
      StartCoroutine (UploadTileStyle (tileInfo));
    }
    #endregion
    #region 规格函数
    /// <summary>
    /// Gives every toggle under the panel the spec click handler.
    /// </summary>
    private void RegistSpecToggles(GameObject tglsPanel)
    {
      Toggle[] toggles = tglsPanel.GetComponentsInChildren<Toggle> ();
      for (int i = 0; i < toggles.Length; i++)
      {
        UIEventListener.Get (toggles [i].gameObject).onClick = OnClickSpecToggle;
      } 
    }

    /// <summary>
    /// Toggle names have the form length*width in millimeters, so a toggle named 600*300 sets width
    /// 300, then length 600, and writes both into the fields. Turning a toggle off changes nothing.
    /// </summary>
    private void OnClickSpecToggle(GameObject obj)
    {
      // The name must contain a star, or reading index 1 below throws.
      string[] wh = obj.name.Split (new char[] { '*' });
      Toggle tgl = obj.GetComponent<Toggle> ();
      if (tgl != null && tgl.isOn)
      {
        OnSetStyleWidthValue (wh [1]);
        OnSetStyleLengthValue (wh [0]);
        m_txtStyleLength.GetComponent<InputField> ().text = wh [0];
        m_txtStyleWidth.GetComponent<InputField> ().text = wh [1];
      }
    }

    /// <summary>
    /// Shows the spec panel for the selected area's kind and turns on only the toggle whose name
    /// matches the given length and width strings. Matching is textual, so 600 matches a 600*300
    /// toggle but 600.0 does not. Plain areas leave both panels as they are.
    /// </summary>
    private void InitSpecToggleState(string length, string width)
    {
      GameObject tglsPanel = null;
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area.GetOwner<Area> () != null)
      {
        tglsPanel = m_WaveLineSpecSpecTogglesPanel;
        m_WaveLineSpecSpecTogglesPanel.SetActive (true);
        m_TileSpecTogglesPanel.SetActive (false);
      }
      else if (area.TileZone != null)
      {
        tglsPanel = m_TileSpecTogglesPanel;
        m_TileSpecTogglesPanel.SetActive (true);
        m_WaveLineSpecSpecTogglesPanel.SetActive (false);
      }
      if (tglsPanel != null)
      {
        Toggle[] toggles = tglsPanel.GetComponentsInChildren<Toggle> ();
        for (int i = 0; i < toggles.Length; i++)
        {
          string[] wh = toggles [i].gameObject.name.Split (new char[] { '*' });
          toggles [i].isOn = length.Equals (wh [0]) && width.Equals (wh [1]);
        }
      } 
    }

    /// <summary>
    /// OK keeps the current style and closes without asking.
    /// </summary>
    private void OnClickStyleSettingOKBtn(GameObject obj)
    {
      CloseStyleSettingPanel ();
    }
    #endregion
    #region 样式面板+夹层面板
    /// <summary>
    /// Fills the raise field in millimeters and shows the panel, only when an area is selected and
    /// the raise toggle is on. Tile zones show their side height, other areas their thickness. The
    /// end-edit handler is detached while the text is set.
    /// </summary>
    public void ShowAndUpdateAreaRaisePanel()
    {
      if (m_FloorTileEditModel.SelectedArea == null || !ShowRaise)
      {
        return;
      }
      UIEventListener.AddInputOnEndEdit (m_txtAreaRaise, null);
      TileZone zone = m_FloorTileEditModel.SelectedArea.TileZone;
      if (zone != null)
      {
        m_txtAreaRaise.GetComponent<InputField> ().text = (zone.TileData.SideData.Height * 1000).ToString ("f0");
      }
      else
      {
        m_txtAreaRaise.GetComponent<InputField> ().text = (m_FloorTileEditModel.SelectedArea.Thinkness * 1000).ToString ("f0");
      }
      m_AreaRaisePanel.SetActive (true);
      UIEventListener.AddInputOnEndEdit (m_txtAreaRaise, OnSetAreaRaiseValue);
    }

    /// <summary>
    /// Keeps the raise panel by the top-right corner of the selected area's outer polygon, offset
    /// 30 pixels right and down, divided by the canvas scale factor because anchoredPosition is in
    /// canvas units: at scale 2 a screen point (800,600) becomes (415,285).
    /// </summary>
    private void ResetRaisePanelPosition()
    {
      if (!m_AreaRaisePanel.activeInHierarchy)
      {
        return;
      }
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area == null)
      {
        return;
      }
      // A null contour leaves the panel where it was.
      VertexList[] contour = AreaOperation.Instance ().GetTile (area).OuterPoly.Contour;
      List<Vertex> lstVertors = new List<Vertex> ();
      if (contour == null)
      {
        return;
      }
      for (int i = 0; i < contour.Length; i++)
      {
        // Each contour contributes its highest vertex, rightmost on ties, and the same rule then
        // picks one among those.
        lstVertors.Add (CalculatePosition (contour [i].arrVertex));
      }
      Vector2 pos = MeterToScreen (CalculatePosition (lstVertors).ToVector2 ()) + new Vector2 (30, -30);
      float scale = 1.0f / GetComponentInParent<Canvas> ().scaleFactor;
      (m_AreaRaisePanel.transform as RectTransform).anchoredPosition = pos * scale;
    }

    private void HideAreaRaisePanel()
    {
      m_AreaRaisePanel.SetActive (false);
    }
    #endregion

    #region 鼠标操作
    /// <summary>
    /// Left press: ignored while an image is dragged in or the right button is held, and returns
    /// false when over any open panel. Otherwise records the press and, unless a shape is being
    /// created, starts the action chosen by the current drag mode.
    /// </summary>
    public override bool OnLButtonDown (Vector3 pos)
		{
      if (m_bIsDragMoveItem || m_bRPress)
      {
        return false;
      }
      // The setting, style, save and raise panels are tested in turn, so clicks on them are left
      // to the UI.
      if (m_AreaSettingPanel.gameObject.activeInHierarchy && ScreenPointTest (m_AreaSettingPanel, pos))
      {
        return false;
      }
      if (m_StyleSettingPanel.activeInHierarchy && ScreenPointTest (m_StyleSettingPanel.GetComponent<RectTransform> (), pos))
      {
        return false;
      }
      if (m_StyleSavePanel.activeInHierarchy && ScreenPointTest (m_StyleSavePanel.GetComponent<RectTransform> (), pos))
      {
        return false;
      }
      if (m_AreaRaisePanel.activeInHierarchy && ScreenPointTest (m_AreaRaisePanel.GetComponent<RectTransform> (), pos))
      {
        return false;
      }
      // Press point and current center are stored before any branch, because DragCanvas and the
      // drag tolerance test in OnLButtonUp read them.
      m_bLPress = true;
      m_vLClick = pos;
      m_vCanvasCenter = m_FloorTileEditModel.GetCenter ();

      // While a shape is being created the press only records its position; OnLButtonUp finishes
      // the step.
      if (AreaOperation.Instance ().IsInNewAreaState () || FloorHoleAreaOperation.Instance ().IsInNewState ())
      {
        return true;
      }
      // Hole and area choices are two separate chains, both run on every press: pressing a hole
      // selects it and, since the mode is not an area mode, also closes the area setting panel;
      // pressing an area ends hole editing before selecting the area.
      if (m_eDragMode == DragMode.HoleAreaCorner)
      {
        FloorHoleAreaOperation.Instance ().BeginDragPoint (m_FloorTileEditModel.HoveFloorHoleAreaDragVertex);
      }
      else if (m_eDragMode == DragMode.HoleAreaBorder)
      {
        FloorHoleAreaOperation.Instance ().BeginDragLine (m_FloorTileEditModel.HoverFloorHoleAreaDragLine);
      }
      else if (m_eDragMode == DragMode.HoleArea)
      {
        FloorHoleAreaOperation.Instance ().SelectArea (m_FloorTileEditModel.HoverFloorHoleArea);
      }
      else
      {
        FloorHoleAreaOperation.Instance ().EndEdit ();
      }

			// Corner and border presses start a drag without changing the selection; a press on
			// empty canvas closes the setting panel.
			if (DragMode.AreaCorner == m_eDragMode)
			{
				AreaOperation.Instance ().BeginDragPoint (m_FloorTileEditModel.HoverPoint);
			} 
			else if(DragMode.AreaBorder == m_eDragMode)
			{
        AreaOperation.Instance ().BeginDragLine(m_FloorTileEditModel.HoverAreaLinePoint,m_FloorTileEditModel.HoverAreaLine.GetSegment());
			}
			else if (DragMode.Area == m_eDragMode)
      {
        Area hoverArea = m_FloorTileEditModel.HoverArea;
        if (hoverArea != null)
        {
          AreaOperation.Instance ().SelectedArea (hoverArea);
          ShowAreaSetting (hoverArea);
        }
        else
        {
          HideAreaSetting ();
        }
      }
      else
      {
        HideAreaSetting ();
      }
      return true;
    }

		/// <summary>
		/// Left release finishes a creation step or a hole or area drag. A drag ends only when the
		/// cursor moved past the tolerance; after an area drag the operation's current area becomes
		/// the selection and is reloaded, or the panel closes when there is none.
		/// </summary>
		public override bool OnLButtonUp (Vector3 pos)
		{
      m_bLPress = false;
      if (m_bIsDragMoveItem)
      {
        return true;
      }
      if (m_bRPress)
      {
        return true;
      }
			Vector2 vCurScreen = pos;

      if (FloorHoleAreaOperation.Instance ().IsInNewState ())
      {
        FloorHoleAreaOperation.Instance ().FinishCreatingStep ();
        return true;
      }
      if (FloorHoleAreaOperation.Instance ().IsInDragState () && Vector2.SqrMagnitude (m_vLClick - vCurScreen) > m_fMoveTolerance)
      {
        FloorHoleAreaOperation.Instance ().EndDrag ();
        return true;
      }
      
			if (AreaOperation.Instance().IsInNewAreaState ())
			{
				AreaOperation.Instance().FinishCreatingStep ();
				return true;
			}

			if (AreaOperation.Instance().IsInDragAreaState() && Vector2.SqrMagnitude (m_vLClick - vCurScreen) > m_fMoveTolerance)
			{
				AreaOperation.Instance().FinishDragging ();

        Area area = AreaOperation.Instance ().CurOperationArea;
        m_FloorTileEditModel.SelectedArea = area;
        if (area != null)
        {
          UpdateAreaSetting (area);
        }
        else
        {
          HideAreaSetting ();
        }
				return true;
			} 

		  return true;
    }

    /// <summary>
    /// The right press is recorded only when no panel, left or middle press or image drag is in the
    /// way; it then blocks left presses and move handling until release.
    /// </summary>
    public override bool OnRButtonDown(Vector3 pos)
    {
      if (m_bIsDragMoveItem)
      {
        return true;
      }
      if (m_AreaSettingPanel.gameObject.activeSelf && ScreenPointTest (m_AreaSettingPanel, pos))
      {
        return true;
      }
      if (m_bLPress || m_bMiddlePressed)
      {
        return true;
      }
      m_bRPress = true;
      return true;
    }

    /// <summary>
    /// Right release finishes a shape being created and restores capture, or opens a context menu
    /// for the hole edge, hole or area under the cursor, checked in that order, so a hole over an
    /// area gets the hole menu.
    /// </summary>
    public override bool OnRButtonUp(Vector3 pos)
    {
      m_bRPress = false;
      if (m_bIsDragMoveItem)
      {
        return true;
      }
      if (m_AreaSettingPanel.gameObject.activeSelf && ScreenPointTest (m_AreaSettingPanel, pos))
      {
        return true;
      }
      if (m_bLPress || m_bMiddlePressed)
      {
        return true;
      }

      // Menu hit tests use the release point converted to meters.
      Vector2 meterPos = ScreenToMeter(pos);

      if (FloorHoleAreaOperation.Instance ().IsInNewState ())
      {
        FloorHoleAreaOperation.Instance ().OnFinishCreate ();
        EnableCapture (true);
      }
      else if (IsHoverOnFloorHoleAreaDraggableLine (meterPos))
      {
        CppSegmentLine line = m_FloorTileEditModel.HoverFloorHoleAreaDragLine;
        if (line != null)
        {
          RightMenuParamter para = new RightMenuParamter ();
          para.userData = new object[] { line, meterPos };
          RightMenuImplement.Instance ().ShowMenu (ERightContentType.FloorHoleSide, para, "地洞边缘");
        }
      }
      else if (IsHoverOnFloorHoleArea (meterPos))
      {
        FloorHoleArea holeArea = m_FloorTileEditModel.HoverFloorHoleArea;
        if (holeArea != null)
        {
          FloorHoleAreaOperation.Instance ().SelectArea (holeArea);
          RightMenuParamter para = new RightMenuParamter ();
          para.userData = holeArea;
          RightMenuImplement.Instance ().ShowMenu (ERightContentType.FloorHole, para, "地洞");
        }
      }
      else
      {
        FloorHoleAreaOperation.Instance ().EndEdit ();

        if (AreaOperation.Instance ().IsInNewAreaState ())
        {
          AreaOperation.Instance ().OnFinishCreate ();
          EnableCapture (true);
        }
        else if (IsHoverOnArea(meterPos))
        {
          Area area = m_FloorTileEditModel.HoverArea;
          RightMenuParamter para = new RightMenuParamter ();
          para.userData = area;
          // Areas owned by another area get the wave-line title, all others the floor title.
          string title = area.GetOwner<Area> () == null ? "地板" : "波打线";
          RightMenuImplement.Instance ().ShowMenu (ERightContentType.FloorTile, para, title);
        }
      }
      // Any right release that leaves the operation reporting a selection closes the setting
      // panel.
      if (AreaOperation.Instance ().IsSelected ())
      {
        HideAreaSetting ();
      }
      return true;
    }
				

    /// <summary>
    /// Mouse move stores the cursor in meters and clears snap flags, then pans with the middle
    /// button, feeds the point to a creating operation, or during a left drag updates a hole drag,
    /// an area edit or canvas panning. Snapped position and flags come back through ref and are
    /// drawn in OnRender.
    /// </summary>
    public override bool OnMouseMove (Vector3 pos, PressedKey ePressedKey)
		{
			Vector2 vCurScreen = pos;
      m_vMeterPosOnMouseMove = ScreenToMeter (vCurScreen);
      // Flags are cleared on every move, so they hold only what the current operation reports for
      // this position.
      ResetAdsorbLine ();
      if (m_bIsDragMoveItem)
      {
        return true;
      }
      if (m_bRPress)
      {
        return true;
      }
			// Middle-button panning takes precedence over shape creation and dragging.
			if (m_bMiddlePressed)
			{
				DragCanvas(vCurScreen);
				return true;
			}					  

      // Creation modes consume every move; their ref arguments may snap the meter position and set
      // the flags.
      if (FloorHoleAreaOperation.Instance ().IsInNewState ())
      {
        FloorHoleAreaOperation.Instance ().UpdateNewPoint (ref m_vMeterPosOnMouseMove, ref m_bAdsorbX, ref m_bAdsorbY);
        return true;
      }
      if (AreaOperation.Instance ().IsInNewAreaState ())
			{
				AreaOperation.Instance ().Update (ref m_vMeterPosOnMouseMove, ref m_bAdsorbX, ref m_bAdsorbY);
				return true;
			}

			// Without a left press, a plain move changes only hover state, which Tick recomputes.
			if (m_bLPress)
			{
        if (FloorHoleAreaOperation.Instance ().IsInDragState ())
        {
          FloorHoleAreaOperation.Instance ().UpdateOnDrag (ref m_vMeterPosOnMouseMove, ref m_bAdsorbX, ref m_bAdsorbY);
          return true;
        }
        if (AreaOperation.Instance ().IsEdit ())
				{
					AreaOperation.Instance ().Update (ref m_vMeterPosOnMouseMove, ref m_bAdsorbX, ref m_bAdsorbY);
					return true;
				}
				else if (DragMode.Canvas == m_eDragMode)
				{
					DragCanvas(pos);
				}
			}
			return true;
		}

    /// <summary>
    /// Zoom is refused while panning. pixelScale is the model scale times 100, so zooming out stops
    /// at 50 or below and zooming in at 300 or above: a scale of 0.5 with a negative delta is
    /// refused. The accepted delta reaches ScalePixel multiplied by 0.8, and labels and hole
    /// descriptions are refreshed since their screen positions moved.
    /// </summary>
    public override bool OnMouseScroll(float delta)
    {
      if(m_bMiddlePressed)
			{
				return false;
			}
      float pixelScale = m_FloorTileEditModel.GetPixelScale () * 100;
      if (pixelScale <= 50 && delta < 0 || pixelScale >= 300 && delta > 0)
      {
        return false;
      }
      m_FloorTileEditModel.ScalePixel (delta * 0.8f);
      RefreshLengthView ();
      FloorHoleAreaOperation.Instance ().UpdateSegDes ();
      return true;
    }

    /// <summary>
    /// Snap flags are cleared together; the hole operations also call this through the callback
    /// passed at creation.
    /// </summary>
    private void ResetAdsorbLine()
    {
      m_bAdsorbX = m_bAdsorbY = false;
    }

    /// <summary>
    /// Refreshes the length input and length labels, each only when it is visible, after the view
    /// moves.
    /// </summary>
    private void RefreshLengthView()
    {
      LengthInputView lengthInputView = UIController.Instance ().GetView<LengthInputView> ();
      if (lengthInputView.IsVisible ())
      {
        lengthInputView.Refresh ();
      }

      LengthLabelView labelView = UIController.Instance().GetView<LengthLabelView>();
      if (labelView.IsVisible())
      {
        labelView.RefreshAllLengthLabel();
      }
    }

    /// <summary>
    /// Middle press starts panning from the current center; DragCanvas uses m_vMClick as origin
    /// while the middle button is held.
    /// </summary>
    public override bool OnMButtonDown(Vector3 pos)
    {
      m_bMiddlePressed = true;
      m_vMClick = pos;
      m_vCanvasCenter = m_FloorTileEditModel.GetCenter ();
      return true;
    }

    public override bool OnMButtonUp(Vector3 pos)
    {
      m_bMiddlePressed = false;
      return true;
    }

    /// <summary>
    /// Delete removes the selection; Ctrl or Alt with Z or Y undoes or redoes, and Undo and Redo
    /// check whether anything is available.
    /// </summary>
    public override bool OnKeyUp (KeyCode key, PressedKey eKeyStat)
    {
      if (KeyCode.Delete == key)
      {
        DeleteSelected ();
      }
      else if ( eKeyStat == PressedKey.eAltPressed || eKeyStat == PressedKey.eCtrlPressed )
			{
        if (KeyCode.Z == key)
        {
          Undo ();
        }
        else if (KeyCode.Y == key)
        {
          Redo ();
        }
      }
      return true;
    }

    /// <summary>
    /// Deletes the selected area if there is one, otherwise the selected hole. The area reference
    /// is taken before HideAreaSetting, which clears SelectedArea.
    /// </summary>
    private void DeleteSelected()
    {
      if (m_FloorTileEditModel.SelectedArea != null)
      {
        Area area = m_FloorTileEditModel.SelectedArea;
        HideAreaSetting ();
        AreaOperation.Instance ().EndEdit ();
        AreaOperation.Instance ().DeleteArea (area);
      }
      else 
      {
        FloorHoleArea holeArea = FloorHoleAreaOperation.Instance ().SelectedArea;
        if (holeArea != null)
        {
          // Holes owned by a stair are refused with a message and stay.
          StairBase stair = holeArea.GetOwner<StairBase> ();
          if (stair != null)
          {
            UIHelper.Instance ().ShowMessageBox ("提示", "该区域为楼梯洞,不允许删除！", MessageBoxStyle.MB_OK, null);
            return;
          }
          FloorHoleAreaDeleteAction.DoAction (holeArea);
          FloorHoleAreaOperation.Instance ().EndEdit ();
        }
      }
    }
    #endregion
    #region 操作面积
    /// <summary>
    /// Gathers the doors and windows of every wall of the room into one list through ListAddUnique.
    /// </summary>
    private List<WinDoorBase> GetDrawWindoors(Room room)
    {
      List<Wall> walls=room.GetWalls();
      List<WinDoorBase> lstDrawWindoors=new List<WinDoorBase>();
      for(int i=0;i<walls.Count;i++)
      {
        List<WinDoorBase> lWinDoorBase=GetWindoorsForWall(walls[i]);
        for(int j=0;j<lWinDoorBase.Count;j++)
        {
          StaticFuncs.ListAddUnique(ref lstDrawWindoors,lWinDoorBase[j]);
        }
      }
      return lstDrawWindoors;
    }

    private List<WinDoorBase> GetWindoorsForWall(Wall wall)
    {
      return	m_Floor.GetWinDoors (wall);
    }

    /// <summary>
    /// Fits the room to the screen and centers it. The target point is width/1.85, height/2.1,
    /// which on 1920x1080 is (1037, 514). SetScaleSize changes the zoom first, so MeterToScreen of
    /// the room center uses the new scale, and the difference is added to the center.
    /// </summary>
    private void AdjustToScreenCenter()
    {
      float fScreenWidth = Screen.width;
      float fScreenHeight = Screen.height;
      Vector2 vScreenCenter = new Vector2 ((int)(fScreenWidth / 1.85), (int)(fScreenHeight / 2.1));
      float fExtent = 3f;
      Rect rcObject = m_FloorTileEditModel.SelectedRoom.Bound;
      SetScaleSize (rcObject, fScreenWidth, fScreenHeight, fExtent);

      Vector2 vOldCenter = MeterToScreen (rcObject.center);
      Vector2 vOffset = vScreenCenter - vOldCenter;

      m_FloorTileEditModel.SetCenter (m_FloorTileEditModel.GetCenter () + vOffset);
    }
    #endregion
    #region 绘制面积
    /// <summary>
    /// Meters to screen pixels: y is negated, scaled by pixels per meter, and the screen-space
    /// center added. With 100 pixels per meter and center (500,400), the point (2,1) maps to
    /// (700,300).
    /// </summary>
    public Vector2 MeterToScreen(Vector2 ptInOpLayer)
    {
      ptInOpLayer.y = -ptInOpLayer.y;
      ptInOpLayer = ptInOpLayer * m_FloorTileEditModel.GetPixelPerMeter ();
      return ptInOpLayer + m_FloorTileEditModel.GetCenter ();
    }

    /// <summary>
    /// Inverse of MeterToScreen: with the same center and scale, (700,300) returns to (2,1).
    /// </summary>
    public Vector2 ScreenToMeter(Vector2 ptInScreen)
    {
      Vector2 vValue = ptInScreen - m_FloorTileEditModel.GetCenter ();
      vValue.y = -vValue.y;
      vValue /= m_FloorTileEditModel.GetPixelPerMeter ();
			return vValue;
    }

    /// <summary>
    /// Draws the floor with its material; a room without draw data draws nothing.
    /// </summary>
    private void DrawRoom()
    {
      Room room = m_FloorTileEditModel.SelectedRoom;
      Tristrip t = room.DrawData;
			if (null != t)
			{
        DrawMeterTristri (t, room.UvBase, room.FloorMaterial.material, MeterToScreen, Vector3.forward);
			} 
    }

    private void DrawWalls()
    {
      for (int i = 0; i < m_walls.Count; i++)
      {
        Wall wall = m_walls [i];
        // A wall that is both main and special is drawn in the main color.
        Color c = m_cNormalWallColor;
        if (wall.IsMain)
        {
          c = m_cMainWallColor;
        }
        else if (wall.IsSpecial)
        {
          c = m_cSpecialWallColor;
        }
        DrawMeterTristri (wall.DrawData, c);

        List<Segment2D> lines = wall.DrawLines;
        List<ColorSegment2D> lstcolorseg = new List<ColorSegment2D> ();
        for (int j = 0; j < lines.Count; j++)
        {
          ColorSegment2D colorseg = new ColorSegment2D (lines [j], m_cWallLineColor);
          colorseg.Start = MeterToScreen (colorseg.Start);
          colorseg.End = MeterToScreen (colorseg.End);
          lstcolorseg.Add (colorseg);
        } 
        GLDraw.DrawLine2Ds (lstcolorseg.ToArray ());
      }
    }

    /// <summary>
    /// Draws the crosshair texture as a 32 pixel quad, centered on the snapped point when either
    /// snap flag is set, otherwise on the raw mouse position.
    /// </summary>
    private void DrawCrossHair()
    {
      Vector2 vPos = m_bAdsorbX || m_bAdsorbY ? MeterToScreen (m_vMeterPosOnMouseMove) : (Vector2)Input.mousePosition;

      Vector2 vMousePos = new Vector2 (vPos.x,vPos.y );
      Vector2 v1 = new Vector2 (vMousePos.x - 16, vMousePos.y + 16);
      Vector2 v2 = new Vector2 (vMousePos.x + 16, vMousePos.y + 16);
      Vector2 v3 = new Vector2 (vMousePos.x - 16, vMousePos.y - 16);
      Vector2 v4 = new Vector2 (vMousePos.x + 16, vMousePos.y - 16);

      Vector2 vuv1 = new Vector2 (0, 0);
      Vector2 vuv2 = new Vector2 (0, 1);
      Vector2 vuv3 = new Vector2 (1, 1);
      Vector2 vuv4 = new Vector2 (1, 0);

      Texture2D crosshair = CursorManager.Instance ().GetCursorTexture (CursorType.Crosshair);
      // Vertices go bottom-left, top-left, top-right, bottom-right, with UVs in matching order.
      List<Vector2> vecs=new List<Vector2>();
      vecs.Add(v3);
      vecs.Add(v1);
      vecs.Add(v2);
      vecs.Add(v4);

      List<Vector2> uv=new List<Vector2>();
      uv.Add(vuv1);
      uv.Add(vuv2);
      uv.Add(vuv3);
      uv.Add(vuv4);
      GLDraw.DrawQuad2D (vecs, uv, crosshair);
    }

    /// <summary>
    /// Draws each door or window that has drag info and a quad, textured with its image.
    /// </summary>
    private void DrawWinDoors()
    {
      for (int win = 0; win < m_windoors.Count; win++)
      {
        Drag2DInfo drag = m_windoors [win].GetDragInfo ();
        if (drag != null)
        {
          Quad2D quad = drag.GetDrawQuad ();
          if (quad != null)
          {
            List<Vector2> points = null;
            List<Vector2> uvs = null;
            quad.GetRenderData (out points, out uvs, MeterToScreen);

            Texture2D tex = drag.GetImage ();
            GLDraw.DrawQuad2D (points, uvs, tex);
          }
        }
      }
    }

    /// <summary>
    /// Draws a tile zone's tiles and gaps. If any material is empty and not yet loaded, its async
    /// load starts and the whole zone is skipped this frame, so it appears on a later frame.
    /// Without a converter MeterToScreen is used.
    /// </summary>
    public void DrawTiles(TileZone zone, Func<Vector2, Vector2> toScreenFunc = null)
    {
      {
        List<Tile> tiles = zone.Tiles;
        List<EmMaterial> mats = zone.TileData.MatData.GetMaterials ();
        bool needLoadMat = false;
        for (int i = 0; i < mats.Count; i++)
        {
          EmMaterial curMat = mats [i];
          if (curMat.IsEmpty () && curMat.CurrentState < EmMaterial.LoadState.Loaded)
          {
            MaterialManager.Instance ().AsyncLoadMaterial (curMat, TSingletonComponent<SystemManager>.Instance (), null);
            needLoadMat = true;
          }
        }
        if (needLoadMat)
          return;

        // The gap color stays the zero Color, transparent black, when there is no gap data.
        Color gapColor = new Color ();
        if (zone.TileData.GapData != null)
        {
          gapColor = zone.TileData.GapData.Color;
        }

        if (null != tiles)
        {
          for (int i = 0; i < tiles.Count; i++)
          {
            List<TileCompose> comps = tiles [i].TileComposes;
            for (int j = 0; j < comps.Count; j++)
            {
              Tristrip comTris = comps [j].GetDrawData ();
              int compMatIdx = comps [j].MatIdx;
              // Parts whose material index is outside the list or whose material is null are
              // skipped.
              if (compMatIdx <= mats.Count - 1)
              {
                Material compMat = mats [compMatIdx].material;
                if (null != compMat)
                {
                  for (int strpIdx = 0; strpIdx < comTris.NofStrips; strpIdx++)
                  {
                    // Each strip of a part uses the matching entry of its 2D UV array.
                    DrawMeterTristriNoBSP (comTris.Strip [strpIdx], compMat, comps [j].TwoDUVs [strpIdx], toScreenFunc == null ? MeterToScreen : toScreenFunc);
                  }
                }
              }
            }

            // Gaps are filled with the flat gap color; their material is looked up only to require
            // that it exists.
            List<TileGap> gaps = tiles [i].TileGaps;
            for (int k = 0; k < gaps.Count; k++)
            {
              Tristrip gapTris = gaps [k].GetDrawData ();
              int gapMatIdx = gaps [k].MatIdx;
              if (gapMatIdx <= mats.Count - 1)
              {
                Material gapMat = mats [gapMatIdx].material;
                if (null != gapMat)
                {
                  DrawMeterTristri (gapTris, gapColor, toScreenFunc == null ? MeterToScreen : toScreenFunc);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws a non-tiled area with its material, UV base, direction V, UV rotation and U and V
    /// scale.
    /// </summary>
    public void DrawAreaMats(Area area,Func<Vector2, Vector2> toScreenFunc=null)
    {
      if (toScreenFunc==null)
      {
        toScreenFunc = MeterToScreen;
      }
      Tristrip dd = area.GetDrawData ();
      if (null != dd)
      {
        Vector2 convert = new Vector2 (area.UvBase.x, area.UvBase.y);
        DrawMeterTristri (dd, convert, area.AreaMaterial.material, toScreenFunc, area.V, area.UvRotateQua, new Vector2 (area.UScale, area.VScale));
      } 
    }

    /// <summary>
    /// Draws every area of the room in list order, each with a white outline; the modulo joins the
    /// last point back to the first.
    /// </summary>
    private void DrawAreas()
    {
      List<Area> areas = m_FloorTileEditModel.SelectedRoom.GetAllArea ();
      for (int i = 0; i < areas.Count; i++)
      {
        Area area = areas [i];
        if (area.TileZone != null)
        {
          TileZone zone = area.TileZone;
          DrawTiles (zone);
        }
        else
        {
          DrawAreaMats(area);
        }

        // Outlines are drawn after the fill so they stay visible over tiles.
        List<Vector2> innerPoints = area.GetInnerPoints ();
        for (int j = 0; j < innerPoints.Count; j++)
        {
          GLDraw.DrawLine2D (MeterToScreen (innerPoints [j]), MeterToScreen (innerPoints [(j + 1) % innerPoints.Count]), Color.white);
        }
      }
    }
			
    /// <summary>
    /// While an area is being edited, draws its drag line strips, highlighting the one being
    /// dragged, the one under length input and the hovered one in that priority, then vertex dots,
    /// a green outline for wave lines, optional segment overlays and refreshed descriptions.
    /// </summary>
    private void DrawAreaInEdit()
    {
      if (AreaOperation.Instance().IsEdit ())
      {
        List<Line> lines=AreaOperation.Instance().DragLines;
        Segment lengthInputseg = TileDistanceManager.Instance ().GetSelectedSeg ();
        Segment draggingLine= AreaOperation.Instance ().DraggingLine;
        for (int i = 0; i < lines.Count; i++)
        {
          Line l = lines [i];

          Tristrip tristrip = l.GetDrawData ();
          if (draggingLine != null && l.GetSegment () == draggingLine)
          {
            DrawMeterTristri (tristrip, m_cHoverLineColor);
          }
          else if (lengthInputseg != null && l.GetSegment () == lengthInputseg)
          {
            DrawMeterTristri (tristrip, m_cHoverLineColor);
          }
          else if (m_FloorTileEditModel.HoverAreaLine == l)
          {
            DrawMeterTristri (tristrip, m_cHoverLineColor);
          }
          else
          {
            DrawMeterTristri (tristrip, m_cNormalLineColor);
          }
        }

        DrawAreaDraggedPoints ();

        Area editArea = m_FloorTileEditModel.SelectedArea;
        if (editArea != null)
        {
          if (AreaOperation.Instance ().GetTile (editArea).WaveLines.Exist)
          {
            List<Vector2> innerPoints = editArea.GetInnerPoints ();
            for (int j = 0; j < innerPoints.Count; j++)
            {
              GLDraw.DrawLine2D (MeterToScreen (innerPoints [j]), MeterToScreen (innerPoints [(j + 1) % innerPoints.Count]), Color.green);
            }
          }
          // OnShowSelfSeg and OnShowOtherSeg run every frame before the segment lists are read.
          if (ShowSideLength)
          {
            DrawTileSelfColSeg2D ();
          }
          if (ShowSideDis)
          {
            DrawTileOtherColSeg2D ();
          }
          DescribeManager.Instance ().RefreshAreas ();
        }
      }
    }

    /// <summary>
    /// Outlines the area picked by right click in blue until it is deleted.
    /// </summary>
    private void DrawRightSelectedArea()
    {
      if (m_FloorTileEditModel.RightSelectedArea != null && !m_FloorTileEditModel.RightSelectedArea.IsDeleted() )
      {
        List<Vector2> innerPoints = m_FloorTileEditModel.RightSelectedArea.GetInnerPoints ();
        for (int j = 0; j < innerPoints.Count; j++)
        {
          GLDraw.DrawLine2D (MeterToScreen (innerPoints [j]), MeterToScreen (innerPoints [(j + 1) % innerPoints.Count]), Color.blue);
        }
      }
    }

    private void DrawTileSelfColSeg2D()
    {
      TileDistanceManager.Instance ().OnShowSelfSeg ();
      List<ColorSegment2D> lines= TileDistanceManager.Instance ().GetSelfColSeg2DList();
      DrawColorSegment2DList (lines);
    }

    private void DrawTileOtherColSeg2D()
    {
      TileDistanceManager.Instance ().OnShowOtherSeg ();
      List<ColorSegment2D> lines= TileDistanceManager.Instance ().GetOtherColSeg2DList();
      DrawColorSegment2DList (lines);
    }

    /// <summary>
    /// Each colored segment is copied into screen space, so the manager's meter segments are left
    /// as they are.
    /// </summary>
    private void DrawColorSegment2DList(List<ColorSegment2D> lines)
    {
      if (lines != null)
      {
        List<ColorSegment2D> lstcolorseg = new List<ColorSegment2D> ();
        for (int j = 0; j < lines.Count; j++)
        {
          ColorSegment2D colorseg1 = lines [j];
          ColorSegment2D colorseg = new ColorSegment2D(new Segment2D(colorseg1.Start,colorseg1.End), colorseg1.m_Color);
          colorseg.Start = MeterToScreen (colorseg.Start);
          colorseg.End = MeterToScreen (colorseg.End);
          lstcolorseg.Add (colorseg);
        } 
        GLDraw.DrawLine2Ds (lstcolorseg.ToArray ());
      }
    }

    /// <summary>
    /// Preview for an area being created: the crosshair, and after the first point either the four
    /// dashed sides of the rectangle between the first and second corners, or the placed polyline
    /// with dashed lines from the first and second points to the third.
    /// </summary>
    private void DrawAreaNew()
    {
      if (AreaOperation.Instance().IsInNewAreaState ())
			{
				DrawCrossHair ();

				if (!AreaOperation.Instance().IsFirstDrag ())
				{
          Vector2 firstPoint = MeterToScreen (AreaOperation.Instance().FirstPoint);
          Vector2 secondPoint = MeterToScreen (AreaOperation.Instance().SecondPoint);
          if (AreaOperation.Instance ().CurEditMode == MinoLix.Game.AreaOpe.EditMode.EM_NewRect)
          {
            Vector2 thirdPoint = new Vector2 (firstPoint.x, secondPoint.y);
            Vector2 fourPoint = new Vector2 (secondPoint.x, firstPoint.y);
            GLDraw.DrawDashLine2D (firstPoint, thirdPoint, m_cDashColor);
            GLDraw.DrawDashLine2D (thirdPoint, secondPoint, m_cDashColor);
            GLDraw.DrawDashLine2D (secondPoint, fourPoint, m_cDashColor);
            GLDraw.DrawDashLine2D (fourPoint, firstPoint, m_cDashColor);
          }
          else if (AreaOperation.Instance ().CurEditMode == MinoLix.Game.AreaOpe.EditMode.EM_NewLine)
					{
            Vector2 thirdPoint = MeterToScreen(AreaOperation.Instance().ThirdPoint);
						List<Vector2> lstPoints = AreaOperation.Instance ().NewPoints;
						for (int i = 0; i < lstPoints.Count - 1; i++)
						{
							GLDraw.DrawLine2D (MeterToScreen (lstPoints [i]), MeterToScreen (lstPoints [i + 1]), m_cDashColor);
						}
            GLDraw.DrawDashLine2D (firstPoint, thirdPoint, m_cDashColor);
            GLDraw.DrawDashLine2D (secondPoint, thirdPoint, m_cDashColor);
					}
				}
			}
		}

		/// <summary>
		/// Draws the vertex dots of the selected area when it can be dragged; the dot at the hover
		/// position is highlighted.
		/// </summary>
		private void DrawAreaDraggedPoints() 
		{
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area == null || !IsAreaCanDrag (area))
      {
        return;
      }

			float fPointRadiusScreen = fPointRadius * m_FloorTileEditModel.GetPixelPerMeter ();
      OperationVertex vHoverPoint = m_FloorTileEditModel.HoverPoint;
      List<OperationVertex> vetors = AreaOperation.Instance ().GetVertexList ();
      for (int i = 0; i < vetors.Count; i++)
      {
        Color c = m_cNormalPointColor;
        // Hover is matched by position, so any vertex at the same point as the hover vertex is
        // highlighted.
        if (vHoverPoint != null && CGMath.IsZeroVector2 (vHoverPoint.GetVector () - vetors [i].GetVector ()))
        {
          c = m_cHoverPointColor;
        }
        GLDraw.DrawRoundFace2D (MeterToScreen (vetors [i].GetVector ()), fPointRadiusScreen, c);
      }
		}

    /// <summary>
    /// Draws a full-screen vertical line for an x snap and a horizontal line for a y snap through
    /// the snapped point.
    /// </summary>
    private void DrawAdsorptionCrossLine()
    {
      Vector2 vScreenPos = MeterToScreen (m_vMeterPosOnMouseMove);
      if (m_bAdsorbX)
      {
        Vector2 v1 = new Vector2 (vScreenPos.x, 0);
        Vector2 v2 = new Vector2 (vScreenPos.x, Screen.height);
        GLDraw.DrawLine2D (v1, v2, m_cAdsorptionCrossLineColor);
      }
      if (m_bAdsorbY)
      {
        Vector2 v1 = new Vector2 (0, vScreenPos.y);
        Vector2 v2 = new Vector2 (Screen.width, vScreenPos.y);
        GLDraw.DrawLine2D (v1, v2, m_cAdsorptionCrossLineColor);
      }
    }

    /// <summary>
    /// Fills each strip of a meter-space tristrip with a flat color through the given converter;
    /// the next overload does the same with MeterToScreen.
    /// </summary>
    private void DrawMeterTristri(Tristrip tristrip, Color clor, Func<Vector2, Vector2> toScreenFunc)
    {
      for (int i = 0; i < tristrip.NofStrips; i++)
      {
        Vector2[] vecs=tristrip.Strip [i].ToPoints ();
        for (int j = 0; j < vecs.Length; j++)
        {
          vecs [j] = toScreenFunc.Invoke (vecs [j]);
        }
        GLDraw.DrawTritrip2D (vecs, clor);
      }
    }

    private void DrawMeterTristri(Tristrip tristrip, Color clor)
    {
      for (int i = 0; i < tristrip.NofStrips; i++)
      {
        Vector2[] vecs=tristrip.Strip [i].ToPoints ();
        for (int j = 0; j < vecs.Length; j++)
        {
          vecs [j] = MeterToScreen (vecs [j]);
        }
        GLDraw.DrawTritrip2D (vecs, clor);
      }
    }

    /// <summary>
    /// Draws a textured tristrip. One draw copy per source material is taken from the pool on first
    /// use and reused through the hash-code cache. Each vertex gets a UV from CalculateUV,
    /// multiplied by uvScale unless that is the zero vector, which is the default and means no
    /// scaling.
    /// </summary>
    private void DrawMeterTristri(Tristrip tristrip, Vector2 uvBase, Material mat, Func<Vector2, Vector2> toScreenFunc,Vector3 V, Quaternion quaternion=new Quaternion(), Vector2 uvScale=new Vector2())
    {
      if (null == mat)
			{
        return;
      }

      Material copyMat = null;
      int id = mat.GetHashCode ();
      if (m_dicDrawMats.ContainsKey (id))
      {
        if (m_dicDrawMats [id] != null)
        {
          copyMat = m_dicDrawMats [id];
        }
        else
        {
          copyMat = MaterialPool.Instance ().GetMaterial (DefaultProperty.DRAGUI_MATERIAL);
          m_dicDrawMats [id] = copyMat;
        }
      }
      else
      {
        copyMat = MaterialPool.Instance ().GetMaterial (DefaultProperty.DRAGUI_MATERIAL);
        m_dicDrawMats.Add (id, copyMat);
      }
      // The copy takes the source's texture, color and tiling on every call, so a shared copy
      // matches the material being drawn.
      copyMat.SetTexture ("_MainTex", mat.mainTexture);
      copyMat.SetColor ("_Color", mat.color);
      copyMat.mainTextureScale = mat.mainTextureScale;

      for (int i = 0; i < tristrip.NofStrips; i++)
      {
        Vector2[] vecs=tristrip.Strip [i].ToPoints ();
        Vector2[] uv1 = new Vector2[vecs.Length];
        Vector3[] v0 = new Vector3[vecs.Length];

        for (int j = 0; j < vecs.Length; j++)
        {
          Vector3 uvbase=new Vector3(uvBase.x,uvBase.y,0f);
          uv1[j] = CalculateUV(uvbase, vecs[j], V, quaternion);
          if (!uvScale.Equals (new Vector2 ()))
          {
            uv1 [j].x *= uvScale.x;
            uv1 [j].y *= uvScale.y;
          }
          vecs[j] = toScreenFunc.Invoke (vecs [j]);
          v0 [j] = vecs [j];
        }
        // The last argument to DrawTexture2D is 0 when the source has no texture and 1 when it has
        // one.
        if (null==mat.mainTexture)
        {
          GLDraw.DrawTexture2D (v0, uv1, copyMat,0);
        }
        else
        {
          GLDraw.DrawTexture2D (v0, uv1, copyMat,1);
        }
      }
    }

    /// <summary>
    /// Draws one vertex list with precomputed UVs. Without a converter the points are only mirrored
    /// in y, with no scale or center offset; DrawTileImgUI draws through this path.
    /// </summary>
    private void DrawMeterTristriNoBSP(VertexList vertexList, Material mat, Vector2[] uvs,Func<Vector2, Vector2> toScreenFunc=null)
    {
      if (null == mat)
      {
        return;
      }

      Material copyMat = null;
      int id = mat.GetHashCode ();
      if (m_dicDrawMats.ContainsKey (id))
      {
        if (m_dicDrawMats [id] != null)
        {
          copyMat = m_dicDrawMats [id];
        }
        else
        {
          copyMat = MaterialPool.Instance ().GetMaterial (DefaultProperty.DRAGUI_MATERIAL);
          m_dicDrawMats [id] = copyMat;
        }
      }
      else
      {
        copyMat = MaterialPool.Instance ().GetMaterial (DefaultProperty.DRAGUI_MATERIAL);
        m_dicDrawMats.Add (id, copyMat);
      }
      copyMat.SetTexture ("_MainTex", mat.mainTexture);
      copyMat.SetColor ("_Color", mat.color);
      copyMat.mainTextureScale = mat.mainTextureScale;

      Vector2[] vecs=vertexList.ToPoints();
      Vector3[] v0 = new Vector3[vecs.Length];

      for (int j = 0; j < vecs.Length; j++)
      {
        if (toScreenFunc!=null)
        {
          vecs [j] = toScreenFunc.Invoke (vecs [j]);
        }
        else
        {
          vecs [j] = new Vector2 (vecs [j].x, -vecs [j].y);
        }
        v0 [j] = vecs [j];
      }
      if (null==mat.mainTexture)
      {
        GLDraw.DrawTexture2D (v0, uvs, copyMat,0);
      }
      else
      {
        GLDraw.DrawTexture2D (v0, uvs, copyMat,1);
      }
    }

    /// <summary>
    /// Projects a point onto a surface's texture axes. V is rotated and normalized into one axis,
    /// the other axis is its cross product with down, and the offset from the base point is split
    /// along both, giving UV in the same units as the points.
    /// </summary>
    private Vector2 CalculateUV(Vector2 basePoint, Vector2 to, Vector3 V, Quaternion quaternion)
    {
      Vector3 nv = (quaternion * V).normalized;
      Vector2 toZ = CGMath.Vector3ToVector2 (nv);
      Vector3 temp = Vector3.down;//temp：因为材质贴图是顶点UV计算出来的，射线是矢量相交的，UV方向是（U->V->N），矢量方向是（U->N->V），UV方向的V要与矢量方向的N一致因此引入第三方矢量temp
      Vector2 toX = CGMath.Vector3ToVector2 (Vector3.Cross (nv, temp));
      // Distance times the dot product with the unit direction is the projection of the offset
      // onto each axis.
      float dis=Vector3.Distance ((Vector3)to, (Vector3)basePoint);
      Vector3 dNor = (to - basePoint).normalized;

      //求UV[x,y]
      Vector2 po = Vector2.zero;
      po.x = dis*Vector3.Dot (dNor, (Vector3)toX);
      po.y = dis * Vector3.Dot (dNor, (Vector3)toZ);
      return po;
    }
			
		/// <summary>
		/// Returns the vertex with the greatest Y, treating values within 0.01 as equal, and among
		/// those the greatest X.
		/// </summary>
		private Vertex CalculatePosition(List<Vertex> lstVer)
		{
			Vertex vPos = new Vertex (-100000000d, -100000000d);
      //获取列表里Y坐标最大的点
			List<Vertex> lstMaxY = new List<Vertex> ();
			double dMaxY = -100000000d;
			for (int i = 0; i < lstVer.Count; i++) 
			{
				if (lstVer [i].Y > dMaxY) 
				{
					dMaxY = lstVer [i].Y;
				}
			}
			for (int i = 0; i < lstVer.Count; i++)
			{
				if (Mathf.Abs ((float)(lstVer [i].Y - dMaxY)) < 0.01f)
				{
				 lstMaxY.Add(lstVer[i]);
				}
			}
      //比较获取的点列表中最大的点返回，如果不存在点则返回最初的一个点
			double dMaxX = -100000000d;
			for (int i = 0; i < lstMaxY.Count; i++) {
				if (dMaxX < lstMaxY [i].X) {
					vPos = lstMaxY [i];
					dMaxX = lstMaxY [i].X;
				}
			}
			return vPos;
		}
    #endregion
    #region 滑动画布
    /// <summary>
    /// Pans by setting the center to the press-time center plus the offset from the press point; an
    /// offset larger than the screen on either axis is ignored.
    /// </summary>
    private void DragCanvas(Vector2 vPos)
    {
      // The press point of whichever button is panning is the origin.
      Vector2 vOrigin = (m_bMiddlePressed ? m_vMClick : m_vLClick);
      Vector2 vOffset = vPos - vOrigin;
      if (Mathf.Abs (vOffset.x) > Screen.width || Mathf.Abs (vOffset.y) > Screen.height)
      {
        return;
      }
      m_FloorTileEditModel.SetCenter (m_vCanvasCenter + vOffset);
      RefreshLengthView ();
      FloorHoleAreaOperation.Instance ().UpdateSegDes ();
    }

    /// <summary>
    /// Replaces every area description with one for this area and shows it.
    /// </summary>
    private void OnRefreshDes(Area area)
    {
      if (area == null)
      {
        return;
      }

      DescribeManager.Instance ().ClearAreaDescribies ();
      AreaDescribe describe=new AreaDescribe(area,false, true, MeterToScreen);
      DescribeManager.Instance ().AddAreaDescribe (area, describe);
      DescribeManager.Instance ().ShowAreaDescribe (area, true);
    }

    /// <summary>
    /// Computes the zoom that fits the room plus fExtent meters into the container. The horizontal
    /// fit reduces to width/(room width + extent): a 1920x1080 screen and a 10x6 room give 147.7
    /// against 1080/9 = 120, and the smaller, 120, is divided by PIXEL_PER_METER. The current scale
    /// is subtracted, so ScalePixel receives the difference.
    /// </summary>
    private void SetScaleSize(Rect rcObject, float fContainerWidth, float fContainerHeight, float fExtent)
    {
      float fCamOrthoSize = 1;
      float fAspect = (float)fContainerWidth / (float)fContainerHeight;
      float fHorizontalScale = fContainerHeight * fAspect / (rcObject.width + fExtent);
      float fVerticalScale = fContainerHeight / (rcObject.height + fExtent);
      float fFitScale = (fHorizontalScale < fVerticalScale ? fHorizontalScale / fCamOrthoSize : fVerticalScale / fCamOrthoSize) / DefaultProperty.PIXEL_PER_METER;
      fFitScale -= m_FloorTileEditModel.GetPixelScale ();
      m_FloorTileEditModel.ScalePixel (fFitScale);
    }
			
		/// <summary>
		/// Decides what a left press would act on, in fixed priority: hole vertex, hole edge,
		/// selected area vertex, selected area edge, hole interior, any area, else the canvas.
		/// Hover objects are cleared first and each test stores its hit in the model. While a shape
		/// is being created the mode stays None.
		/// </summary>
		private void UpdateDragMode( Vector2 vPos)
		{
			m_eDragMode = DragMode.None;
      m_FloorTileEditModel.ClearHover ();
			if (AreaOperation.Instance ().IsInNewAreaState () || FloorHoleAreaOperation.Instance ().IsInNewState())
			{
				return;
			}

      // Hit tests below work in meters.
      vPos = ScreenToMeter (vPos);
      if (IsHoverOnFloorHoleAreaDraggablePoint (vPos))
      {
        m_eDragMode = DragMode.HoleAreaCorner;
        return;
      }
      if (IsHoverOnFloorHoleAreaDraggableLine (vPos))
      {
        m_eDragMode = DragMode.HoleAreaBorder;
        return;
      }
      if (IsHoverOnSelectedAreaPoint (vPos))
			{
				m_eDragMode = DragMode.AreaCorner;
				return;
			}
			if (IsHoverOnSelectedAreaBorder (vPos))
			{
				m_eDragMode = DragMode.AreaBorder;
				return;
			}
      if (IsHoverOnFloorHoleArea (vPos))
      {
        m_eDragMode = DragMode.HoleArea;
        return;
      } 
      if (IsHoverOnArea(vPos))
			{
				m_eDragMode = DragMode.Area;
				return;
			}
			m_eDragMode = DragMode.Canvas;
		}

		/// <summary>
		/// Hit-tests the selected area's vertices within fPointRadius; the first hit becomes the
		/// hover point.
		/// </summary>
		private bool IsHoverOnSelectedAreaPoint(Vector2 vMeterPos)
		{
      Area selectedArea = m_FloorTileEditModel.SelectedArea;
      if (selectedArea == null || !IsAreaCanDrag (selectedArea))
      {
        return false;
      }

      List<OperationVertex> lstPoints = AreaOperation.Instance ().GetVertexList ();
			for (int i = 0; i < lstPoints.Count; i++)
			{
        if ((vMeterPos - lstPoints [i].GetVector ()).sqrMagnitude < fPointRadius * fPointRadius)
				{
          m_FloorTileEditModel.HoverPoint = lstPoints [i];
					return true;
				}
			}
			return false;
		}
			
		/// <summary>
		/// Hit-tests the filled polygon of each drag line strip, so edges are picked across their
		/// drawn width; the cursor becomes the drag start point.
		/// </summary>
		private bool IsHoverOnSelectedAreaBorder(Vector2 vMeterPos)
		{
      Area selectedArea = m_FloorTileEditModel.SelectedArea;
      if (selectedArea == null || !IsAreaCanDrag (selectedArea))
      {
        return false;
      }
      List<Line> lstLines = AreaOperation.Instance ().DragLines;
			for (int i = 0; i < lstLines.Count; i++)
			{
				Line line = lstLines [i];
        List<Vector2> innerPoints = line.GetPolygon ().Contour [0].ToPoints ().ToList ();
        if (CGMath.IsPointInPolygonByScanline (vMeterPos, innerPoints))
				{
          m_FloorTileEditModel.HoverAreaLinePoint = new OperationVertex(vMeterPos,false);
          m_FloorTileEditModel.HoverAreaLine = line;
					return true;
				}
			}
			return false;
		}

    /// <summary>
    /// Hit test for callers that hold screen coordinates.
    /// </summary>
    public bool IsHoverOnAreaByScreenPos(Vector2 vScreenPos)
    {
      Vector2 meterPos = ScreenToMeter (vScreenPos);
      return IsHoverOnArea (meterPos);
    }

    /// <summary>
    /// Searches from the last area to the first, matching DrawAreas where later areas are drawn on
    /// top, so the topmost area under the cursor wins.
    /// </summary>
    private bool IsHoverOnArea(Vector2 vMeterPos)
    {

      List<Area> areas = m_FloorTileEditModel.SelectedRoom.GetAllArea ();
      for (int i = areas.Count - 1; i > -1; i--)
      {
        Area a = areas [i];
        List<Vector2> points = a.GetInnerPoints ();
        if (CGMath.IsPointInPolygonByScanline (vMeterPos, points))
        {
          m_FloorTileEditModel.HoverArea = a;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The room's main tile area cannot be reshaped: its vertex dots are not drawn and its vertices
    /// and edges are not hit-tested.
    /// </summary>
    private bool IsAreaCanDrag(Area area)
    {
      if (area == null)
      {
        return false;
      }
      if (m_FloorTileEditModel.SelectedRoom.IsMainTile (area))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Called around dragging an image into the view; while set, the mouse handlers leave the
    /// canvas alone.
    /// </summary>
    public void BeginDragMoveImg()
    {
      m_bIsDragMoveItem = true;
    }

    public void EndDragMoveImg()
    {
      m_bIsDragMoveItem = false;
    }
    #endregion
    #region Style Section
    /// <summary>
    /// Switches the panel sections by area kind: wave lines show only the style button, tile zones
    /// the gap controls and style button, plain areas only the UV controls. For tile zones the gap
    /// color and width in millimeters are loaded.
    /// </summary>
    public void UpdateStyleEditPanel(Area area)
    {
      if (area.GetOwner<Area> () != null)
      {
        m_GapPanel.SetActive (false);
        m_UVPanel.SetActive (false);
        m_StyleSettingBtn.SetActive (true);
      }
      else if (area.TileZone != null)
      {
        m_GapPanel.SetActive (true);
        m_UVPanel.SetActive (false);
        m_StyleSettingBtn.SetActive (true);

        TileData data = area.TileZone.TileData;
        m_GapColorBtn.GetComponent<Image> ().color = data.GapData.Color;
        m_GapWidthSlider.value = data.GapData.Width * 1000;
        m_txtGapWidth.GetComponent<InputField> ().text = m_GapWidthSlider.value.ToString ("f0");
      }
      else
      {
        m_UVPanel.SetActive (true);
        m_StyleSettingBtn.SetActive (false);
        m_GapPanel.SetActive (false);
      }
    }

    /// <summary>
    /// True when the point is over the style preview and that panel is open.
    /// </summary>
    public bool IsHoverOnTileStyleImg(Vector2 vPos)
    {
      if(m_StyleSettingPanel.activeInHierarchy)
      return ScreenPointTest (m_StyleSettingImgTrans, vPos);
      return false;
    }

    /// <summary>
    /// Point relative to the preview's position divided by its size: position (400,300), size 200
    /// by 200 and point (450,350) give (0.25, 0.25).
    /// </summary>
    public Vector2 GetStyleImgRelativePos(Vector2 vPos)
    {
      Vector2 re = Vector2.zero;
      re.x = (vPos.x - m_StyleSettingImgTrans.position.x) / m_StyleSettingImgTrans.rect.width;
      re.y = (vPos.y - m_StyleSettingImgTrans.position.y) / m_StyleSettingImgTrans.rect.height;
      return re;
    }

    /// <summary>
    /// Fills the style panel's length, width, style name and spec toggles in millimeters, then
    /// takes the change snapshot once. Plain areas close the panel instead.
    /// </summary>
    public void UpdateStyleSettingPanel(Area area)
    {
      if (area.GetOwner<Area> () != null)
      {
        TileArea ta = AreaOperation.Instance ().GetTile (area);
        TileData wavelineTileData = ta.WaveLines.TileData;
        string length=(wavelineTileData.XScale * 1000).ToString ("f0");
        string width=(wavelineTileData.YScale * 1000).ToString ("f0");
        m_txtStyleLength.GetComponent<InputField> ().text = length;
        m_txtStyleWidth.GetComponent<InputField> ().text = width;
        m_TextStyleName.text = GetPaveStyleName (ta.WaveLines.PaveStyle);
        InitSpecToggleState (length, width);
      }
      else if (area.TileZone != null)
      {
        TileZone zone = area.TileZone;
        string length=(zone.TileData.XScale * 1000).ToString ("f0");
        string width=(zone.TileData.YScale * 1000).ToString ("f0");
        m_txtStyleLength.GetComponent<InputField> ().text = length;
        m_txtStyleWidth.GetComponent<InputField> ().text = width;
        m_TextStyleName.text = GetPaveStyleName (AreaOperation.Instance ().GetTile (area).PaveStyle);
        InitSpecToggleState (length, width);
      }
      else
      {
        HideStyleSettingPanel ();
      }
      InitTileStyleSettingData ();
    }

    /// <summary>
    /// Size text comes from the style panel fields.
    /// </summary>
    private void UpdateStyleSavePanel(Area area)
    {
      m_TileStyleSizeText.text = m_txtStyleLength.GetComponent<InputField> ().text + "*" + m_txtStyleWidth.GetComponent<InputField> ().text;
      if (!IsTileStyleSaveOptionExist ())
      {
        InitTileStyleSaveOption ();
      }
    }

    /// <summary>
    /// Placeholder captions are set only the first time options are filled.
    /// </summary>
    private void InitTileStyleSaveOption()
    {
      m_DropDownBrand.GetComponent<Dropdown> ().ClearOptions ();
      m_DropDownBrand.GetComponent<Dropdown> ().AddOptions (m_FloorTileEditModel.GetBrandList());

      m_DropDownStyle.GetComponent<Dropdown> ().ClearOptions ();
      m_DropDownStyle.GetComponent<Dropdown> ().AddOptions (m_FloorTileEditModel.GetStyleList());
      if (!m_bHasInitDropDown)
      {
        m_bHasInitDropDown = true;
        m_DropDownBrand.GetComponent<Dropdown> ().captionText.text = "品牌";
        m_DropDownStyle.GetComponent<Dropdown> ().captionText.text = "风格";
      }
    }

    private bool IsTileStyleSaveOptionExist()
    {
      // Both dropdowns must have options; if either is empty both are refilled.
      bool styleOp = m_DropDownStyle.GetComponent<Dropdown> ().options.Count > 0;
      bool brandOp = m_DropDownBrand.GetComponent<Dropdown> ().options.Count > 0;
      return styleOp & brandOp;
    }

    private void HideStyleSettingPanel()
    {
      m_bInitTileStyleSettingData = false;
      m_StyleSettingPanel.SetActive (false);
      m_StyleSavePanel.SetActive (false);
    }

    /// <summary>
    /// Starts background downloads that store their results in the model.
    /// </summary>
    private void RequestBrandList()
    {
      ThreadHelper.CreateUploader<DownloadTileBrandList> (URLconfig.Instance ().TileStyleBrandUrl, m_FloorTileEditModel);
    }

    private void RequestStyleList()
    {
      ThreadHelper.CreateUploader<DownloadTileStyleList> (URLconfig.Instance ().TileStyleStyleUrl, m_FloorTileEditModel);
    }

    /// <summary>
    /// Waits for the end of the frame so the preview is rendered, captures and shows it, writes it
    /// as JPEG to the cache directory, then uploads. On success the returned info is stored on the
    /// wave lines for the two wave-line style names and on the selected area otherwise; on failure
    /// the error text is shown.
    /// </summary>
    IEnumerator UploadTileStyle(MinoLix.DatabaseTableObj.TileStyleInfo tileInfo)
    {
      yield return new WaitForEndOfFrame ();
      //save image
      Texture2D tex = GetTileTexture();
      ShowTileRawImg (tex);
      byte[] bytes = tex.EncodeToJPG ();
      string imgFilePath = Path.Combine (UserHelper.Instance ().GetCacheDirectory (), SCREENSHOT_FILENAME);
      File.WriteAllBytes (imgFilePath, bytes);

      tileInfo.ImgPath = imgFilePath;
      m_UploadTileStyleReq = ThreadHelper.CreateUploader<UploadTileStyle> (URLconfig.Instance ().UploadTileStyle, tileInfo);
      yield return new AsyncNetOp (m_UploadTileStyleReq);
      UploadState state = m_UploadTileStyleReq.GetState ();
      if (state == UploadState.SUCCESS)
      {
        UIHelper.Instance ().ShowMessageBox ("提示", "上传成功！", MessageBoxStyle.MB_OK, OnUploadSubmit) ;
        m_StyleSavePanel.SetActive (false);
        if (tileInfo.TileType == "wujiaozhuan" || tileInfo.TileType == "youjiaozhuan")
        {
          AreaOperation.Instance ().GetTile (m_FloorTileEditModel.SelectedArea).WaveLines.StyleInfo = m_UploadTileStyleReq.Info.Copy () ;
        }
        else
        {
          m_FloorTileEditModel.SelectedArea.StyleInfo = m_UploadTileStyleReq.Info.Copy ();
        }
      }
      else
      {
        UIHelper.Instance ().ShowMessageBox ("提示", "上传失败：" + m_UploadTileStyleReq.GetErrorMsg (), MessageBoxStyle.MB_OK, OnUploadSubmit);
      }

      m_UploadTileStyleReq = null;
    }

    /// <summary>
    /// Reads a square of the screen whose side is the preview's width, with its corner at the
    /// preview position minus half its width and height. ReadPixels reads the current render
    /// target, so callers run after WaitForEndOfFrame.
    /// </summary>
    Texture2D GetTileTexture()
    {
      float x = m_StyleSettingImgTrans.position.x - m_StyleSettingImgTrans.rect.width / 2;
      float y = m_StyleSettingImgTrans.position.y - m_StyleSettingImgTrans.rect.height / 2;
      int size = (int)m_StyleSettingImgTrans.rect.width;
      Texture2D tex = new Texture2D (size, size, TextureFormat.RGB24, false, false);
     
      tex.ReadPixels (new Rect (x, y, size, size), 0, 0);
      tex.Apply ();
      return tex;
    }

    IEnumerator ShowTileImage()
    {
      yield return new WaitForEndOfFrame ();
      Texture2D tex = GetTileTexture ();
      ShowTileRawImg (tex);
    }

    /// <summary>
    /// When a captured image is shown, destroys it and captures again at the end of the frame so it
    /// shows the newly loaded area.
    /// </summary>
    void RefreshTileImage()
    {
      if (m_bShowTileRawImg)
      {
        HideTileRawImg ();
        StartCoroutine (ShowTileImage ());
      }
    }

    /// <summary>
    /// Maps each pave style to its display label; others give an empty string.
    /// </summary>
    private string GetPaveStyleName(MinoLix.FloorTile.PaveStyle style)
    {
      switch (style)
      {
      case MinoLix.FloorTile.PaveStyle.lianxuzhipu: return "单砖-连续直铺";
      case MinoLix.FloorTile.PaveStyle.gongzipu:  return "单砖-工字铺";
      case MinoLix.FloorTile.PaveStyle.fengchepu: return "双砖-风字铺";
      case MinoLix.FloorTile.PaveStyle.wujiaozhuan: return "波打线-无角砖";
      case MinoLix.FloorTile.PaveStyle.youjiaozhuan: return "波打线-有角砖";
      }
      return "";
    }

    /// <summary>
    /// Takes the style snapshot once per guard reset. Wave lines copy tile and material data and
    /// take the id list; tile zones copy tile data and use its material data; plain areas clear the
    /// snapshot.
    /// </summary>
    void InitTileStyleSettingData()
    {
      if (m_bInitTileStyleSettingData)
      {
        return;
      }
      m_bInitTileStyleSettingData = true;
      TileData tileData = null;
      MatData matData = null;
      List<string> matIds = new List<string> ();
      Area area = m_FloorTileEditModel.SelectedArea;
      if (area.GetOwner<Area> () != null)
      {
        WaveLines wls = AreaOperation.Instance ().GetTile (area).WaveLines;
        tileData = wls.TileData.Copy ();
        matData = wls.GetMatData ().Copy ();
        matIds = wls.GetMatIdList ();
      }
      else if (area.TileZone != null)
      {
        tileData = area.TileData.Copy ();
        matData = tileData.MatData;
      }
      else
      {
        m_tileStyleSettingTempData = null;
        return;
      }

      m_tileStyleSettingTempData = new TileStyleSettingData () { TileData = tileData, MatData = matData, LstMatId = matIds };
    }

    /// <summary>
    /// Draws the tile preview into a UI rect: TilePreviewOpe builds draw data at the rect's
    /// position and width, wave lines also using their initial width. Like DrawTiles it skips the
    /// frame while materials load, and each draw datum uses only its first strip.
    /// </summary>
    void DrawTileImgUI(RectTransform tran, Area area)
    {

      Vector2 offset = tran.position;
      TileData data= null;
      MatData matData = null;
      if (area.GetOwner<Area> () != null)
      {
        WaveLines wls = AreaOperation.Instance().GetTile(area).WaveLines;
        data = wls.TileData;
        matData = wls.GetMatData ();
        TilePreviewOpe.Instance ().InitWavelineData (data, offset, tran.rect.width, wls.TileData.InitWidth);
      }
      else
      {
        data = area.TileData;
        matData = data.MatData;
        TilePreviewOpe.Instance ().InitData (data, offset, tran.rect.width);
      }

      DrawData[] dds = TilePreviewOpe.Instance ().GetDrawDatas ();
      List<EmMaterial> mats = matData.GetMaterials ();

      // mat load check 
      bool needLoadMat = false;
      for (int i = 0; i < mats.Count; i++)
      {
        EmMaterial curMat = mats [i];
        if (curMat.IsEmpty () && curMat.CurrentState < EmMaterial.LoadState.Loaded)
        {
          MaterialManager.Instance ().AsyncLoadMaterial (curMat, TSingletonComponent<SystemManager>.Instance (), null);
          needLoadMat = true;
        }
      }
      if (needLoadMat)
        return;

      for (int i = 0; i < dds.Length; i++)
      {
        int matIdx = dds [i].MatIdx;
        // Draw data whose material index is out of range, whose material is null or whose strip
        // list is empty is skipped.
        if (mats.Count > matIdx)
        {
          Material mat = mats [matIdx].material;
          if (null != mat && dds [i].Tristrip.Strip.Length>0)
          {
              DrawMeterTristriNoBSP (dds [i].Tristrip.Strip[0], mat, dds [i].UVs);
          }
        }
      }
    }

    /// <summary>
    /// Shows the captured texture in both the style and save previews and sets the flag that stops
    /// live preview drawing.
    /// </summary>
    private void ShowTileRawImg(Texture tex)
    {
      m_TileTex = tex;
      var m = m_StyleSettingImgTrans.GetChild (0);
      m.GetComponentInChildren<RawImage> ().texture = m_TileTex;
      m.gameObject.SetActive (true);

      var s = m_StyleSaveImgTrans.GetChild (0);
      s.GetComponentInChildren<RawImage> ().texture = m_TileTex;
      s.gameObject.SetActive (true);
      m_bShowTileRawImg = true;
    }

    /// <summary>
    /// Hides both captured images and destroys the texture at once, so m_TileTex must not be used
    /// after this.
    /// </summary>
    private void HideTileRawImg()
    {
      m_StyleSettingImgTrans.GetChild (0).gameObject.SetActive (false);
      m_StyleSaveImgTrans.GetChild (0).gameObject.SetActive (false);
      m_bShowTileRawImg = false;
      DestroyImmediate (m_TileTex);
    }

    /// <summary>
    /// Closing the upload result box also removes the captured image.
    /// </summary>
    private void OnUploadSubmit(GameObject obj)
    {
      HideTileRawImg ();
      UIHelper.Instance ().HideMessageBox ();
    }

    /// <summary>
    /// Updates the save panel's size text from meters to millimeters only while that panel is open.
    /// </summary>
    private void TileStyleSizeChanged(float xscale, float yscale)
    {
      if (m_StyleSavePanel.activeInHierarchy)
      {
        m_TileStyleSizeText.text = (xscale * 1000) + "*" + (yscale * 1000);
      }
    }
    #endregion
    #region Show Section
    /// <summary>
    /// Replaces the three display toggles; index 0 is side length, 1 side distance, 2 raise.
    /// </summary>
    public void SetShow(Toggle[] tgl)
    {
      m_SideLengthToggle = tgl [0];
      m_SideDisToggle = tgl [1];
      m_RaiseToggle = tgl [2];
    }
    #endregion

    /// <summary>
    /// Records which state the exit button returns to.
    /// </summary>
    public void SetPreState(BaseState state)
    {
      m_PreState = state;
    }

    #region 地洞
    /// <summary>
    /// Fills each hole in gray, draws its stair if it belongs to one, then outlines only contours
    /// that are not holes.
    /// </summary>
    private void DrawFloorHoleAreas()
    {
      List<FloorHoleArea> areas=FloorHoleAreaOperation.Instance().FloorHoleAreas;
      for(int i=0;i<areas.Count;i++)
      {
        FloorHoleArea area = areas [i];
        Polygon pg = area.GetPolygon ();
        DrawMeterTristri (pg.ToTristrip (), Color.gray);
        //绘制楼梯
        StairBase stair= area.GetOwner<StairBase>();
        if(stair!=null)
        {
          stair.DrawStairBase (MeterToScreen, true);
        }

        //绘制地洞轮廓
        for (int j = 0; j < pg.NofContours; j++)
        {
          if (!pg.ContourIsHole [j])
          {
            Vector2[] points = pg.GetContour (j);
            for (int k = 0; k < points.Length; k++)
            {
              GLDraw.DrawLine2D (MeterToScreen (points [k]), MeterToScreen (points [(k + 1) % points.Length]), Color.white);
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws the selected hole's edges, measurement segments and vertices, in that order.
    /// </summary>
    private void DrawSelectedFloorHoleArea()
    {
      DrawSelectedFloorHoleAreaLines ();
      DrawSelectedFloorHoleAreaDesSegs ();
      DrawSelectedFloorHoleAreaPoints ();
    }

    private void DrawSelectedFloorHoleAreaLines()
    {
      List<CppSegmentLine> lines = FloorHoleAreaOperation.Instance ().DraggableLines;
      for (int i = 0; i < lines.Count; i++)
      {
        CppSegmentLine line = lines [i];
        Color color = m_cNormalLineColor;
        // An edge is highlighted when hovered before any drag update, or while it is being
        // dragged.
        if ((line.Equals (m_FloorTileEditModel.HoverFloorHoleAreaDragLine) && !FloorHoleAreaOperation.Instance ().HasUpdateOnDrag) || line.Equals (FloorHoleAreaOperation.Instance ().DraggingLine))
        {
          color = m_cHoverLineColor;
        }
        DrawMeterTristri (line.GetDrawData (), color);
      }
    }

    private void DrawSelectedFloorHoleAreaDesSegs()
    {
      List<DescribeSegment2D> segs = FloorHoleAreaOperation.Instance ().DescribeSegment2Ds;
      for (int i = 0; i < segs.Count; i++)
			{
				GLDraw.DrawLine2Ds(segs[i].ColorSegs.ToArray());
			}
    }

    /// <summary>
    /// Vertex colors: hover before a drag update or being dragged first, then green for control
    /// vertices, else normal. While a control vertex is dragged, dashed lines from the arc center
    /// to its start, end and the dragged point show the radius.
    /// </summary>
    private void DrawSelectedFloorHoleAreaPoints()
    {
      CppOperationVertex draggingPoint = FloorHoleAreaOperation.Instance ().DraggingPoint;
      float fPointRadiusScreen = fPointRadius * m_FloorTileEditModel.GetPixelPerMeter ();
      List<CppOperationVertex> ctrlVxs = FloorHoleAreaOperation.Instance ().DraggablePoints;
      for (int i = 0; i < ctrlVxs.Count; i++)
      {
        CppOperationVertex vertex = ctrlVxs [i];
        Color c = m_cNormalPointColor;
        if ((vertex.Equals (m_FloorTileEditModel.HoveFloorHoleAreaDragVertex) && !FloorHoleAreaOperation.Instance ().HasUpdateOnDrag) || vertex.Equals (draggingPoint))
        {
          c = m_cHoverPointColor;
        }else if (vertex.IsCtrlVertex())
        {
          c = m_cNormalCtrlPointColor;
        }
        else
        {
          c = m_cNormalPointColor;
        }
        Vector2 v = vertex.GetPoint ();
        GLDraw.DrawRoundFace2D (MeterToScreen(v), fPointRadiusScreen, c);
      }
      //绘制弧线半径-临时拖动点的时候显示
      if (draggingPoint != null && draggingPoint.IsCtrlVertex ())
      {
				// Arc geometry comes from the selected hole's layer, looked up by the dragged
				// control vertex.
				CppOperationLayer layer = FloorHoleAreaOperation.Instance ().SelectedArea.Layer;
				CppCircleCurve cc = layer.GetCircleCurveByCtrlVertex(draggingPoint);
				Vector2 v1 = MeterToScreen (cc.GetCircleCenter().TransformToVector2());
				Vector2 v2 = MeterToScreen (layer.GetSegmentStartPoint(cc));
				Vector2 v3 = MeterToScreen (layer.GetSegmentEndPoint(cc));
				Vector2 v4 = MeterToScreen(draggingPoint.GetPoint());
        GLDraw.DrawDashLine2D(v1, v2, Color.green, 10);
        GLDraw.DrawDashLine2D(v1, v3, Color.green, 10);
				GLDraw.DrawDashLine2D(v1, v4, Color.green, 10);
      }
    }

    /// <summary>
    /// Preview for a hole being created, after the first click: in line mode a dashed line, then
    /// the placed polyline with dashed lines to the third point; in rectangle mode the dashed
    /// rectangle; in circle mode a 64-segment dashed circle around the first point through the
    /// second, red when the operation reports the point invalid.
    /// </summary>
    private void DrawHoleAreaNew()
    {
      if (FloorHoleAreaOperation.Instance ().IsInNewState ())
      {
        DrawCrossHair ();
        MinoLix.Game.AreaOpe.ClickMode cm = FloorHoleAreaOperation.Instance ().GetClickMode ();//在agent做转换
        if (cm == MinoLix.Game.AreaOpe.ClickMode.First)
          return;
        Vector2 firstPoint = MeterToScreen (FloorHoleAreaOperation.Instance ().NewFirstPoint);
        Vector2 secondPoint = MeterToScreen (FloorHoleAreaOperation.Instance ().NewSecondPoint);
        CreateMode cme = FloorHoleAreaOperation.Instance ().GetCreateMode ();
        if (cme == CreateMode.NewLine)
        {
          if (cm == MinoLix.Game.AreaOpe.ClickMode.Second)
          {
            GLDraw.DrawDashLine2D (firstPoint, secondPoint, m_cDashColor);
          }
          else if (cm == MinoLix.Game.AreaOpe.ClickMode.Third)
          {
            Vector2 thirdPoint = MeterToScreen (FloorHoleAreaOperation.Instance ().NewThirdPoint);
            List<Vector2> lstPoints = FloorHoleAreaOperation.Instance ().NewPoints;
            for (int i = 0; i < lstPoints.Count - 1; i++)
            {
              GLDraw.DrawLine2D (MeterToScreen (lstPoints [i]), MeterToScreen (lstPoints [i + 1]), m_cDashColor);
            }
            GLDraw.DrawDashLine2D (firstPoint, thirdPoint, m_cDashColor);
            GLDraw.DrawDashLine2D (secondPoint, thirdPoint, m_cDashColor);
          }
        }
        else if(cme == CreateMode.NewRect)
        {
          Vector2 thirdPoint = new Vector2 (firstPoint.x, secondPoint.y);
          Vector2 fourPoint = new Vector2 (secondPoint.x, firstPoint.y);
          GLDraw.DrawDashLine2D (firstPoint, thirdPoint, m_cDashColor);
          GLDraw.DrawDashLine2D (thirdPoint, secondPoint, m_cDashColor);
          GLDraw.DrawDashLine2D (secondPoint, fourPoint, m_cDashColor);
          GLDraw.DrawDashLine2D (fourPoint, firstPoint, m_cDashColor);
        }else if(cme == CreateMode.NewCircle)
        {
          Color color = m_cDashColor;
          if (!FloorHoleAreaOperation.Instance ().IsNewCirclePointValid ())
            color = Color.red;
          GLDraw.DrawDashLine2D (firstPoint, secondPoint, color, 10);
          // The circle is computed in screen space, so its radius is the screen distance between
          // the two points.
          Vector3[] lstPoints = CGMath.CirclePoints (firstPoint, Vector2.right, Vector2.up, Vector2.Distance(firstPoint,secondPoint), 64);
          for (int i = 0; i < lstPoints.Length; i++)
          {
            GLDraw.DrawDashLine2D (lstPoints [i], lstPoints [(i + 1) % lstPoints.Length], color, 10);
          }
        }
      }
    }

    /// <summary>
    /// Searches holes from last to first and tests each one's first outer contour; the hit is
    /// stored as the hover hole.
    /// </summary>
    public bool IsHoverOnFloorHoleArea(Vector2 vMeterPos)
    {
      List<FloorHoleArea> areas = FloorHoleAreaOperation.Instance ().FloorHoleAreas;
      for (int i = areas.Count - 1; i > -1; i--)
      {
        FloorHoleArea a = areas [i];
        List<Vector2> points = a.GetPolygon().GetContourNotHole(0).ToList();
        if (CGMath.IsPointInPolygonByScanline (vMeterPos, points))
        {
          m_FloorTileEditModel.HoverFloorHoleArea = a;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Tests the selected hole's edges from last to first; the hit is stored as the hover edge.
    /// </summary>
    private bool IsHoverOnFloorHoleAreaDraggableLine(Vector2 vMeterPos)
    {
      List<CppSegmentLine> lstLines = FloorHoleAreaOperation.Instance ().DraggableLines;
      for (int i = lstLines.Count - 1; i > -1; i--)
      {
        CppSegmentLine line = lstLines [i];
        if (line.IsPointOnLine (vMeterPos))
        {
          m_FloorTileEditModel.HoverFloorHoleAreaDragLine = line;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Tests the selected hole's vertices within fPointRadius in list order; the first hit is
    /// stored as the hover vertex.
    /// </summary>
    private bool IsHoverOnFloorHoleAreaDraggablePoint(Vector2 vMeterPos)
    {
      List<CppOperationVertex> ctrlVxs = FloorHoleAreaOperation.Instance ().DraggablePoints;
      for (int i = 0; i < ctrlVxs.Count; i++)
      {
        CppOperationVertex vertex = ctrlVxs [i];
        Vector2 v = vertex.GetPoint ();
        if ((vMeterPos - v).sqrMagnitude < fPointRadius * fPointRadius)
        {
          m_FloorTileEditModel.HoveFloorHoleAreaDragVertex = vertex;
          return true;
        }
      }
      return false;
    }
    #endregion
  }
}
