/*
 * Shows one of several small pop-up sub-panels at a screen position and closes it again when the
 * pointer leaves. Callers set PanelPos and Type, and may pass a source panel through
 * SetClonedPanel, before the view is shown. OnShow then converts the screen point into this view's
 * local space, activates the matching panel and remembers it, while Tick checks the mouse each
 * frame. PostInit wires the panels' buttons and toggles straight to handlers on other views
 * fetched from the UI controller. OnHide deactivates all panels, undoes the visual change OnShow
 * made to the source panel and clears the per-show state.
 */
using MinoLix.MainBar;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using MinoLix.Edit3D;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.WallFace;
using MinoLix.FloorTile;
using MinoLix.DropCeilings;

public class AlertSubPanelView : ViewPresenter
{
	/// <summary>
	/// Selects which panel OnShow activates. Each value except None has its own case, and None
	/// leaves every panel inactive.
	/// </summary>
	public enum SubPanelType
	{
		None,
		MainBarHelp,
		MainBarUserInfo,
		Edit3DClear,
		Render3DShow,
		WallFaceShow,
		FloorTileShow,
		DropCeilShow,
		DropPreviewShow
	}

    /// <summary>
    /// Root objects of the pop-up panels. PostInit expects each root's first child to hold its
    /// controls, and Tick tests both the root and that first child against the mouse.
    /// </summary>
    [SerializeField]
    private GameObject m_HelpPanel;
    [SerializeField]
    private GameObject m_UserInfoPanel;
    [SerializeField]
    private GameObject m_Edit3DClear;
    [SerializeField]
    private GameObject m_Render3DShow;
    [SerializeField]
    private GameObject m_WallFaceShow;
    [SerializeField]
    private GameObject m_FloorTileShow;
    [SerializeField]
    private GameObject m_DropCeilShow;
    [SerializeField]
    private GameObject m_DropPreviewShow;

	public Vector2 PanelPos{
		get;
		set;
	}
	public SubPanelType Type{
		get;
		set;
	}
    /// <summary>
    /// Panel activated by the last OnShow. Tick only runs its mouse check while this is set, and
    /// OnHide clears it.
    /// </summary>
    private GameObject m_CurShowPanel;
    /// <summary>
    /// Panel supplied by the caller for the next show. It is reset to null on every hide, so
    /// SetClonedPanel has to be called again before each OnShow that should alter it.
    /// </summary>
    private GameObject m_beClonedPanel;
    /// <summary>
    /// Set only when the source panel is named UserInfoPanel. Its presence tells OnHide to flip the
    /// scale back instead of restoring the alpha.
    /// </summary>
    private Transform m_traUserSelect;
    public void SetClonedPanel(GameObject go) {
        m_beClonedPanel = go;
    }

	/// <summary>
	/// Runs once to bind controls. Controls are addressed by index in the order
	/// GetComponentsInChildren returns them, which is hierarchy order. Reordering children in a
	/// panel therefore rebinds them to different handlers, and having fewer controls than the
	/// highest index used throws an IndexOutOfRangeException.
	/// </summary>
	protected override void PostInit ()
	{
        base.PostInit();
		//HelpPanel
		Button[] btns = m_HelpPanel.transform.GetChild(0).GetComponentsInChildren<Button>();
		MainBarView mainBarView = TSingleton<UIController>.Instance().GetView<MainBarView>();
		UIEventListener.Get(btns[0].gameObject).onClick = mainBarView.OnNoviceGuideBtnClick; 
		UIEventListener.Get(btns[1].gameObject).onClick = mainBarView.OnOperationManualtnClick;
		UIEventListener.Get(btns[2].gameObject).onClick = mainBarView.OnBeautifulClick;
		UIEventListener.Get(btns[3].gameObject).onClick = mainBarView.OnTengLikeNteClick;

		//UserInfoPanel
		Button[] infobtns = m_UserInfoPanel.transform.GetChild(0).GetComponentsInChildren<Button>();
		UIEventListener.Get(infobtns[0].gameObject).onClick = mainBarView.ClickUserInfoBtn;
		UIEventListener.Get(infobtns[1].gameObject).onClick = mainBarView.OnEnterBackStageBtnClick;
		UIEventListener.Get(infobtns[2].gameObject).onClick = mainBarView.OnClickLogout;

        Edit3DView edit3dView = TSingleton<UIController>.Instance().GetView<Edit3DView>();
        Button[] edit3dbtns = m_Edit3DClear.transform.GetChild(0).GetComponentsInChildren<Button>();
        UIEventListener.Get(edit3dbtns[0].gameObject).onClick = edit3dView.ClickClearFurnituresBtn;
        UIEventListener.Get(edit3dbtns[1].gameObject).onClick = edit3dView.ClickClearObjGroupBtn;

        RenderIn3DView render3dView = TSingleton<UIController>.Instance().GetView<RenderIn3DView>();
        // The render panel's toggles sit one level deeper than the others, under the first child
        // of the first child.
        Toggle[] lineToggles = m_Render3DShow.transform.GetChild(0).GetChild(0).GetComponentsInChildren<Toggle>();
        // Each target view receives its whole toggle array through SetShow, in addition to the
        // click handlers bound next.
        render3dView.SetShowFur(lineToggles);
        UIEventListener.Get(lineToggles[0].gameObject).onClick = render3dView.ClickShowFurniture;
        UIEventListener.Get(lineToggles[1].gameObject).onClick = render3dView.ClickShowDecorativeLighting;
        UIEventListener.Get(lineToggles[2].gameObject).onClick = render3dView.ClickShowDropCelling;

        WallFaceEditView wallView = TSingleton<UIController>.Instance().GetView<WallFaceEditView>();
        lineToggles = m_WallFaceShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();
        wallView.SetShow(lineToggles);
        UIEventListener.Get(lineToggles[0].gameObject).onClick = wallView.OnClickSideLengthToggle;
        UIEventListener.Get(lineToggles[1].gameObject).onClick = wallView.OnClickSideDisToggle;
        UIEventListener.Get(lineToggles[2].gameObject).onClick = wallView.OnClickRaiseToggle;

        FloorTileEditView floorView = TSingleton<UIController>.Instance().GetView<FloorTileEditView>();
        lineToggles = m_FloorTileShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();
        floorView.SetShow(lineToggles);
        UIEventListener.Get(lineToggles[0].gameObject).onClick = floorView.OnClickSideLengthToggle;
        UIEventListener.Get(lineToggles[1].gameObject).onClick = floorView.OnClickSideDisToggle;
        UIEventListener.Get(lineToggles[2].gameObject).onClick = floorView.OnClickRaiseToggle;

        DropCeilingEditView ceilView = TSingleton<UIController>.Instance().GetView<DropCeilingEditView>();
        lineToggles = m_DropCeilShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();
        // The drop-ceiling toggles are only handed to SetShow; no click handlers are bound to them
        // here.
        ceilView.SetShow(lineToggles);

        DropCeilingPreview3DView ceilPreview3dView = TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>();
        lineToggles = m_DropPreviewShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();
        ceilPreview3dView.SetShow(lineToggles);
        UIEventListener.Get(lineToggles[0].gameObject).onClick = ceilPreview3dView.OnClickShowFurnitures;
        UIEventListener.Get(lineToggles[1].gameObject).onClick = ceilPreview3dView.OnClickShowDecorativeLights;

        //hover
        UIEventListener.Get(m_HelpPanel).onExit = HideThis;
        UIEventListener.Get(m_UserInfoPanel).onExit = HideThis;
        UIEventListener.Get(m_Edit3DClear).onExit = HideThis;
        UIEventListener.Get(m_Render3DShow).onExit = HideThis;
        UIEventListener.Get(m_WallFaceShow).onExit = HideThis;
        UIEventListener.Get(m_FloorTileShow).onExit = HideThis;
        UIEventListener.Get(m_DropCeilShow).onExit = HideThis;
        UIEventListener.Get(m_DropPreviewShow).onExit = HideThis;
	}

    /// <summary>
    /// The signature matches the listener's GameObject callback; the argument is ignored.
    /// </summary>
    private void HideThis(GameObject obj) {
        TSingleton<UIHelper>.Instance().ShowAlertSubPanelView(false, SubPanelType.None, null);
    }

	protected override void OnShow ()
	{
        base.OnShow();
        // Example: a SelectBtn child with scale (1,1,1) becomes (1,-1,1) here, mirroring it
        // vertically, and OnHide negates y again to get (1,1,1). Any other source panel with an
        // Image has its alpha set to 0 instead, making it transparent.
        if(m_beClonedPanel && m_beClonedPanel.name.Equals("UserInfoPanel")) {
            m_traUserSelect = m_beClonedPanel.transform.Find("SelectBtn");
            Vector3 tempScale = m_traUserSelect.localScale;
            tempScale.y = -tempScale.y;
            m_traUserSelect.localScale = tempScale;
        }else if(m_beClonedPanel && m_beClonedPanel.GetComponent<Image>()) {
            Color tempColor = m_beClonedPanel.GetComponent<Image>().color;
            tempColor.a = 0;
            m_beClonedPanel.GetComponent<Image>().color = tempColor;
        }
        Vector2 locaPos;
        // PanelPos is a screen point. It is turned into a point in this view's rect using the
        // canvas camera, then written to the chosen panel's localPosition, which also sets z to 0.
        RectTransformUtility.ScreenPointToLocalPointInRectangle
        (
            m_objTransform, PanelPos, m_Canvas.worldCamera, out locaPos
        );
		// Each case places, activates and records one panel. All other panels keep their current
		// state, which is inactive after OnHide.
		switch (Type) {
		case SubPanelType.MainBarHelp:
            m_HelpPanel.GetComponent<RectTransform>().localPosition = locaPos;
			m_HelpPanel.SetActive(true);
            m_CurShowPanel = m_HelpPanel;
			break;
		case SubPanelType.MainBarUserInfo:
            m_UserInfoPanel.GetComponent<RectTransform>().localPosition = locaPos;
			m_UserInfoPanel.SetActive(true);
            m_CurShowPanel = m_UserInfoPanel;
			break;
		case SubPanelType.Edit3DClear:
            m_Edit3DClear.GetComponent<RectTransform>().localPosition = locaPos;
			m_Edit3DClear.SetActive(true);
            m_CurShowPanel = m_Edit3DClear;
			break;

        case SubPanelType.Render3DShow:
           m_Render3DShow.GetComponent<RectTransform>().localPosition = locaPos;
			m_Render3DShow.SetActive(true);
            m_CurShowPanel = m_Render3DShow;
			break;

        case SubPanelType.WallFaceShow:
            m_WallFaceShow.GetComponent<RectTransform>().localPosition = locaPos;
			m_WallFaceShow.SetActive(true);
            m_CurShowPanel = m_WallFaceShow;
			break;
        case SubPanelType.FloorTileShow:
            m_FloorTileShow.GetComponent<RectTransform>().localPosition = locaPos;
			m_FloorTileShow.SetActive(true);
            m_CurShowPanel = m_FloorTileShow;
			break;
        case SubPanelType.DropCeilShow:
            m_DropCeilShow.GetComponent<RectTransform>().localPosition = locaPos;
			m_DropCeilShow.SetActive(true);
            m_CurShowPanel = m_DropCeilShow;
			break;
        case SubPanelType.DropPreviewShow:
            m_DropPreviewShow.GetComponent<RectTransform>().localPosition = locaPos;
			m_DropPreviewShow.SetActive(true);
            m_CurShowPanel = m_DropPreviewShow;
			break;
		}
    }

	/// <summary>
	/// Deactivates every panel regardless of Type, then reverses exactly one of the two changes
	/// OnShow could have made to the source panel.
	/// </summary>
	protected override void OnHide ()
	{
        base.OnHide();
		m_HelpPanel.SetActive(false);
		m_UserInfoPanel.SetActive(false);
		m_Edit3DClear.SetActive(false);
        m_Render3DShow.SetActive(false);
        m_WallFaceShow.SetActive(false);
        m_FloorTileShow.SetActive(false);
        m_DropCeilShow.SetActive(false);
        m_DropPreviewShow.SetActive(false);
        // Negating y a second time restores the original sign.
        if(m_traUserSelect) {
            Vector3 tempScale = m_traUserSelect.localScale;
            tempScale.y = -tempScale.y;
            m_traUserSelect.localScale = tempScale;
        }
        else if(m_beClonedPanel && m_beClonedPanel.GetComponent<Image>()) {
            Color tempColor = m_beClonedPanel.GetComponent<Image>().color;
            tempColor.a = 1;
            m_beClonedPanel.GetComponent<Image>().color = tempColor;
        }
        // Clearing these stops Tick from testing a hidden panel and keeps the next show from
        // reusing this show's source panel.
        m_CurShowPanel = null;
        m_beClonedPanel = null;
        m_traUserSelect = null;
	}
    /// <summary>
    /// Runs on every tick. When a panel is shown and both ScreenPointTest checks fail for the mouse
    /// position, one on the panel root and one on its first child, it makes the same dismiss call
    /// as the exit handlers.
    /// </summary>
    public override void Tick(float deltaTime) {
        Vector2 temp = Input.mousePosition;
        if(m_CurShowPanel != null && !ScreenPointTest(m_CurShowPanel.transform as RectTransform, temp) && !ScreenPointTest(m_CurShowPanel.transform.GetChild(0) as RectTransform, temp)) {
            TSingleton<UIHelper>.Instance().ShowAlertSubPanelView(false, SubPanelType.None, null);
        }
    }
}
