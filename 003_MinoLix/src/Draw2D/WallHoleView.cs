/*
 * Runs a side panel that edits one wall hole, which can be a hole or a column, in a 2D front view
 * of its wall. RefreshData binds the hole and its drag info from the Draw2D model, and most other
 * methods depend on that binding. Each frame DrawWallHole fits the wall into the panel, draws the
 * hole and labels its four gaps. It also stores screen vertices and wall-relative fractions, which
 * the mouse handlers later use to drag the hole. Sliders, step buttons and input fields change
 * length, height, thickness and bottom height inside an undoable action. While an action runs the
 * view stops observing the hole, and OnNotify reloads the controls when the model changes.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.HSAction;
using MinoLix.SidePanel;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    class WallHoleView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField] public GameObject m_panelDraw2DWallHole;
        [SerializeField] public GameObject m_btnAddHoleLenght;
        [SerializeField] public GameObject m_btnMinusHoleLenght;
        [SerializeField] public GameObject m_btnAddHoleWidth;
        [SerializeField] public GameObject m_btnMinusHoleWidth;
        [SerializeField] public GameObject m_btnAddHoleThick;
        [SerializeField] public GameObject m_btnMinusHoleThick;
        [SerializeField] public GameObject m_btnAddHoleBottom;
        [SerializeField] public GameObject m_btnMinusHolemBottom;
        [SerializeField] public Slider m_SliderLength;
        [SerializeField] public Slider m_SliderHeight;
        [SerializeField] public Slider m_SliderThick;
        [SerializeField] public Slider m_SliderWallBottom;
        [SerializeField] public Toggle m_ToggleHole;
        [SerializeField] public Toggle m_ToggleColumn;
        [SerializeField] public InputField m_TextLength;
        [SerializeField] public InputField m_TextHeight;
        [SerializeField] public InputField m_TextThick;
        [SerializeField] public InputField m_TextWallBottom;
        [SerializeField] public Text m_LeftText;
        [SerializeField] public Text m_UpText;
        [SerializeField] public Text m_RightText;
        [SerializeField] public Text m_DownText;

        /// <summary>
        /// Screen-space corners of the drawn hole quad (bottom-left, top-left, top-right,
        /// bottom-right), rewritten by every DrawWallHole call and hit-tested by OnLButtonDown; all
        /// four stay at zero until the first draw.
        /// </summary>
        private Vector2[] m_vWallHoleVertex = new Vector2[4];
        /// <summary>
        /// Screen-space corners of the drawn wall outline, in the same corner order; OnMouseMove
        /// moves the hole only while the pointer is inside this quad.
        /// </summary>
        private Vector2[] m_vWallVertex = new Vector2[4];
        /// <summary>
        /// Pointer position from the previous accepted mouse event, so each move yields a delta
        /// rather than an absolute position.
        /// </summary>
        private Vector3 m_vPosMouse = Vector3.zero;
        private Vector3 m_vDeltaMouse = Vector3.zero;
        /// <summary>
        /// Screen position of the hole's bottom-centre anchor; DrawWallHole recomputes it from the
        /// model unless a drag is in progress, when OnMouseMove drives it instead.
        /// </summary>
        private Vector2 m_vWallHolePos = Vector2.zero;
        private WallHole m_EditWallHole;
        private Drag2DInfo m_DragInfo;
        private RectTransform m_rectTransform;

        /// <summary>
        /// Horizontal position of the anchor as a fraction of the drawn wall width (0 at the wall
        /// start, 1 at its end), set in DrawWallHole and turned back into a model position in
        /// OnMouseMove.
        /// </summary>
        private float m_fUIWPercentage;
        /// <summary>
        /// Vertical position of the anchor as a fraction of the drawn wall height, used in
        /// OnMouseMove as the hole's base height divided by the wall height.
        /// </summary>
        private float m_fUIHPercentage;
        /// <summary>
        /// True from a left press inside the hole quad until the next left release.
        /// </summary>
        private bool m_bInWallHoleMoving;

        /// <summary>
        /// Wires the step buttons, the hole/column toggles and the slider press/release events.
        /// Value-changed and end-edit listeners are attached later by the Init methods, because
        /// setting slider ranges would otherwise write back into the model.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_rectTransform = m_panelDraw2DWallHole.GetComponent<RectTransform>();

            // Each step button adds ±0.01 model units to its slider, so the slider's own range
            // clamping and its value-changed listener apply the change to the hole.
            UIEventListener.Get(m_btnAddHoleLenght).onClick = delegate (GameObject obj)
            {
                OnChangeLength(0.01f);
            };
            UIEventListener.Get(m_btnMinusHoleLenght).onClick = delegate (GameObject obj)
            {
                OnChangeLength(-0.01f);
            };
            UIEventListener.Get(m_btnAddHoleWidth).onClick = delegate (GameObject obj)
            {
                OnChangeHeight(0.01f);
            };
            UIEventListener.Get(m_btnMinusHoleWidth).onClick = delegate (GameObject obj)
            {
                OnChangeHeight(-0.01f);
            };
            UIEventListener.Get(m_btnAddHoleThick).onClick = delegate (GameObject obj)
            {
                OnChangeThick(0.01f);
            };
            UIEventListener.Get(m_btnMinusHoleThick).onClick = delegate (GameObject obj)
            {
                OnChangeThick(-0.01f);
            };
            UIEventListener.Get(m_btnAddHoleBottom).onClick = delegate (GameObject obj)
            {
                OnChangeBottom(0.01f);
            };
            UIEventListener.Get(m_btnMinusHolemBottom).onClick = delegate (GameObject obj)
            {
                OnChangeBottom(-0.01f);
            };

            UIEventListener.Get(m_ToggleHole.gameObject).onClick = ClickWallHoleBtn;
            UIEventListener.Get(m_ToggleColumn.gameObject).onClick = ClickWallColumnBtn;

            // Pressing a slider opens an action and OnSliderButtonUp closes it, so a whole slider
            // drag becomes one undo step however many value changes it fires.
            UIEventListener.Get(m_SliderLength.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_SliderLength.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderHeight.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_SliderHeight.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderThick.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_SliderThick.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderWallBottom.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_SliderWallBottom.gameObject).onUp = OnSliderButtonUp;
        }

        Draw2DModel m_Draw2dModel;
        /// <summary>
        /// Casts the base model once and caches it for the later calls.
        /// </summary>
        Draw2DModel GetDraw2DModel()
        {
            if (null == m_Draw2dModel)
            {
                m_Draw2dModel = base.m_Model.Cast<Draw2DModel>();
            }
            return m_Draw2dModel;
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        /// <summary>
        /// Draws only when the model has a hole being dragged and this panel is in its MAXIMUM
        /// state, so the vertex arrays used for hit tests stay from the last draw otherwise.
        /// </summary>
        public override void OnRenderUI()
        {
            base.OnRenderUI();
            bool self = (GetDraw2DModel().DragWallHole != null);
            SidePanelScaleState state = TSingleton<SidePanelMgr>.Instance().Get2DSidePanelItemState(GetType());
            if (self == true && state == SidePanelScaleState.MAXIMUM)
            {
                DrawWallHole(ref m_vPosMouse);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// Stops observing the hole so a hidden panel does not react to model changes.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            if (m_EditWallHole != null)
            {
                m_EditWallHole.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Call when the selection changes. With no hole, or a hole without drag info, all slider
        /// and input listeners are detached so control changes cannot reach a stale hole; otherwise
        /// the controls are loaded and observation starts.
        /// </summary>
        public void RefreshData()
        {
            m_EditWallHole = GetDraw2DModel().DragWallHole;
            m_DragInfo = m_EditWallHole != null ? m_EditWallHole.GetDragInfo() : null;
            if (m_DragInfo == null)
            {
                ClearAllListener();
            }
            else
            {
                InitData();
            }
        }

        /// <summary>
        /// Each Clear method mirrors its Add method, passing null where Add passes the handler.
        /// </summary>
        void ClearAllListener()
        {
            ClearWallHoleBottomListener();
            ClearWallHoleHeightListener();
            ClearWallHoleLengthListener();
            ClearWallHoleThickListener();
        }

        void AddWallHoleBottomListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderWallBottom.gameObject, OnSliderWallBottomValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextWallBottom.gameObject, OnEndSetBottom);
        }
        void ClearWallHoleBottomListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderWallBottom.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextWallBottom.gameObject, null);
        }

        void AddWallHoleThickListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderThick.gameObject, OnSliderThickValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextThick.gameObject, OnEndSetThick);
        }

        void ClearWallHoleThickListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderThick.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextThick.gameObject, null);
        }

        void AddWallHoleLengthListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, OnSliderLengthValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextLength.gameObject, OnEndSetLength);
        }

        void ClearWallHoleLengthListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextLength.gameObject, null);
        }

        void AddWallHoleHeightListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, OnSliderHeightValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextHeight.gameObject, OnEndSetHeight);
        }

        void ClearWallHoleHeightListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextHeight.gameObject, null);
        }

        /// <summary>
        /// Starts a drag when the press lands in the hole quad from the last draw, but starting the
        /// drag does not decide the return value: the event is reported as handled only when the
        /// pointer is over this panel.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (CGMath.IsPointInPolygonByScanline(pos, m_vWallHoleVertex.ToList()))
            {
                BeginDragWallHole(pos);
            }

            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false so other handlers also receive the release.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_bInWallHoleMoving)
            {
                EndDragWallHole();
            }
            return false;
        }

        /// <summary>
        /// Moves the hole only during a drag and only while the pointer is inside the wall outline;
        /// outside it the event is ignored and m_vPosMouse is not updated.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_bInWallHoleMoving && CGMath.IsPointInPolygonByScanline(pos, m_vWallVertex.ToList()))
            {
                m_vDeltaMouse = pos - m_vPosMouse;
                m_vPosMouse = pos;

                // Accumulates the screen delta into the anchor; the next DrawWallHole turns the
                // anchor back into the fractions used below.
                m_vWallHolePos = m_vWallHolePos + new Vector2 (m_vDeltaMouse.x, m_vDeltaMouse.y);

                Wall wall = m_EditWallHole.GetOwner<Wall>();
                Segment2D segment = wall.GetSegment2D(m_EditWallHole.GetNormal());
                if (segment == null)
                {
                    return false;
                }

                // Uses the fractions from the previous draw, so the model position follows the
                // anchor one frame late. Example: fraction 0.25 on a segment from (0,0) to (4,0)
                // gives (1,0); with normal (0,1) and thickness 0.2 the half-thickness shift
                // against the normal gives (1,-0.1).
                Vector2 pos_ = segment.Start + (segment.End - segment.Start) * m_fUIWPercentage;
                pos_ = pos_ - m_EditWallHole.GetNormal() * wall.Thickness * 0.5f;
                m_DragInfo.SetvPos(pos_);

                // Base height is wall height times the vertical fraction, e.g. 2.8 × 0.3 = 0.84,
                // raised to 0.001 when lower so it never drops below the bottom slider's minimum.
                float basePos = (float)(wall.Height * m_fUIHPercentage);
                if (basePos < 0.001f)
                {
                    basePos = 0.001f;
                }
                m_DragInfo.SetBaseHeight(basePos);

                // Applies the new position and base height to the hole.
                m_EditWallHole.UpdateResize();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the press point so the first move's delta is measured from it, and opens the
        /// action that EndDragWallHole closes.
        /// </summary>
        void BeginDragWallHole(Vector3 vPos)
        {
            m_bInWallHoleMoving = true;
            m_vPosMouse = vPos;

            BeginAction<Draggable2DItemDragAction>();
        }

        /// <summary>
        /// Reloads the bottom slider before closing the action, because the base height changed
        /// while the observer was detached and no listener updated the control.
        /// </summary>
        void EndDragWallHole()
        {
            m_bInWallHoleMoving = false;
            InitWallHoleBottom();

            EndAction();
        }

        /// <summary>
        /// Delete removes the edited hole and Escape hides the wall hole box; the key is never
        /// reported as handled.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                TSingleton<UIHelper>.Instance().ShowWallHoleBox(false);
            }
            return false;
        }

        /// <summary>
        /// Makes the item a hole (not convex) as one undoable action, then reloads every control,
        /// which changes the thickness range in InitThick.
        /// </summary>
        void ClickWallHoleBtn(GameObject obj)
        {
            WallHole hole = GetDraw2DModel().SelectedDragItem as WallHole;
            if (hole != null)
            {
                DoAction<WallHoleConvexChangeAction>(() => {
                    hole.SetConvex(false);
                });
                InitData();
            }
        }

        /// <summary>
        /// Makes the item a column (convex) as one undoable action, then reloads every control.
        /// </summary>
        void ClickWallColumnBtn(GameObject obj)
        {
            WallHole hole = GetDraw2DModel().SelectedDragItem as WallHole;
            if (hole != null)
            {
                DoAction<WallHoleConvexChangeAction>(() => {
                    hole.SetConvex(true);
                });
                InitData();
            }
        }

        /// <summary>
        /// Draws a front view of the wall scaled to fit the panel, the hole inside it, dashed lines
        /// from each hole edge to the facing wall edge and the gap lengths. The pos parameter is
        /// not read.
        /// </summary>
        void DrawWallHole(ref Vector3 pos)
        {
            if (m_DragInfo != null && m_EditWallHole != null)
            {
                Wall wall = m_EditWallHole.GetOwner<Wall>();
                Segment2D segment = wall.GetSegment2D(m_EditWallHole.GetNormal());
                if (segment == null)
                {
                    return;
                }
                Vector2 pos_ = m_DragInfo.GetvPos();


                float WallLength = wall.GetLength();
                float WallHeigth = wall.Height;

                // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so the
                // x midpoint uses corners 0 and 3 and the y midpoint uses corners 0 and 1.
                var corners = new Vector3[4];
                Vector2 center = Vector2.zero;
                m_rectTransform.GetWorldCorners(corners);
                center.x = (corners[0].x + corners[3].x) * 0.5f;
                center.y = (corners[0].y + corners[1].y) * 0.5f;

                // By default the wall width fills the panel width. Example: a 400×200 panel and a
                // 6×3 wall give 66.7 px per unit, so the wall is 400×200 before the canvas scale
                // factor.
                float scale = m_rectTransform.rect.width / WallLength;

                float drawScaleX = m_rectTransform.rect.width * m_Canvas.scaleFactor;
                float drawScaleY = WallHeigth * scale * m_Canvas.scaleFactor;

                // Walls of length 4.5 or less fit the panel height instead. Example: a 3×3 wall in
                // a 400×200 panel gives 200/3 px per unit and a 200×200 wall.
                if (WallLength <= 4.5f)
                {
                    scale = m_rectTransform.rect.height / WallHeigth;
                    drawScaleX = WallLength * scale * m_Canvas.scaleFactor;
                    drawScaleY = m_rectTransform.rect.height * m_Canvas.scaleFactor;
                }

                float drawOffsetX = center.x - drawScaleX / 2;
                float drawOffsetY = center.y - drawScaleY / 2;
                m_vWallVertex[0] = new Vector2(center.x - drawScaleX / 2, center.y - drawScaleY / 2);
                m_vWallVertex[1] = new Vector2(center.x - drawScaleX / 2, center.y + drawScaleY / 2);
                m_vWallVertex[2] = new Vector2(center.x + drawScaleX / 2, center.y + drawScaleY / 2);
                m_vWallVertex[3] = new Vector2(center.x + drawScaleX / 2, center.y - drawScaleY / 2);

                float WallHoleLength = m_DragInfo.GetWidth();
                float WallHoleWidth = m_DragInfo.GetHeight();

                // Hole length and height as fractions of wall length and height, applied to the
                // drawn wall size to get the drawn hole size.
                float HoleScaleLength = (float)WallHoleLength / WallLength;
                float HoleScaleWidth = (float)WallHoleWidth / WallHeigth;

                float HoleDrawScaleX = drawScaleX * HoleScaleLength;
                float HoleDrawScaleY = drawScaleY * HoleScaleWidth;

                GLDraw.DrawLine2D(m_vWallVertex[0], m_vWallVertex[1], Color.green);
                GLDraw.DrawLine2D(m_vWallVertex[1], m_vWallVertex[2], Color.green);
                GLDraw.DrawLine2D(m_vWallVertex[2], m_vWallVertex[3], Color.green);
                GLDraw.DrawLine2D(m_vWallVertex[3], m_vWallVertex[0], Color.green);

                // Horizontal fraction is the distance from segment start to the hole position over
                // the segment length. Example: 1.5 along a 6-unit segment gives 0.25, so the
                // anchor sits a quarter of the drawn width from the left edge.
                float offsetPrecentage = ((segment.Start - pos_).magnitude / (segment.End - segment.Start).magnitude);
                float baseOffsetX = drawScaleX * offsetPrecentage;
                float offsetBaseHeight = m_EditWallHole.GetBaseHeight() / WallHeigth;
                float baseOffsetY = drawScaleY * offsetBaseHeight;
                // While dragging, the mouse-driven anchor is kept, so the hole follows the pointer
                // rather than the model.
                if (!m_bInWallHoleMoving)
                {
                    m_vWallHolePos = new Vector2(center.x - drawScaleX / 2 + baseOffsetX,
                             center.y - drawScaleY / 2 + baseOffsetY);
                }

                // Inverse of the mapping above: turns the anchor back into wall fractions for
                // OnMouseMove.
                float u = m_vWallHolePos.x - drawOffsetX;
                m_fUIWPercentage = u / drawScaleX;
                float v = m_vWallHolePos.y - drawOffsetY;
                m_fUIHPercentage = v / drawScaleY;

                // The anchor is the bottom-centre of the hole, so the quad extends half its drawn
                // width to each side and its full drawn height upward.
                m_vWallHoleVertex[0] = new Vector2(m_vWallHolePos.x - HoleDrawScaleX / 2, m_vWallHolePos.y);
                m_vWallHoleVertex[1] = new Vector2(m_vWallHolePos.x - HoleDrawScaleX / 2, m_vWallHolePos.y + HoleDrawScaleY);
                m_vWallHoleVertex[2] = new Vector2(m_vWallHolePos.x + HoleDrawScaleX / 2, m_vWallHolePos.y + HoleDrawScaleY);
                m_vWallHoleVertex[3] = new Vector2(m_vWallHolePos.x + HoleDrawScaleX / 2, m_vWallHolePos.y);

                GLDraw.DrawQuad2D(m_vWallHoleVertex[0], m_vWallHoleVertex[1], m_vWallHoleVertex[2], m_vWallHoleVertex[3], Color.black);

                // Midpoints of the hole's left, top, right and bottom edges; each is projected
                // onto the line through the matching wall edge to end its dashed dimension line.
                Vector2 HolePos1 = (m_vWallHoleVertex[0] + m_vWallHoleVertex[1]) * 0.5f;
                Vector2 HolePos2 = (m_vWallHoleVertex[1] + m_vWallHoleVertex[2]) * 0.5f;
                Vector2 HolePos3 = (m_vWallHoleVertex[2] + m_vWallHoleVertex[3]) * 0.5f;
                Vector2 HolePos4 = (m_vWallHoleVertex[3] + m_vWallHoleVertex[0]) * 0.5f;

                Vector2 proHolePos1 = CGMath.ProjectPointToLine(m_vWallVertex[0], m_vWallVertex[1] - m_vWallVertex[0], HolePos1);
                Vector2 proHolePos2 = CGMath.ProjectPointToLine(m_vWallVertex[1], m_vWallVertex[2] - m_vWallVertex[1], HolePos2);
                Vector2 proHolePos3 = CGMath.ProjectPointToLine(m_vWallVertex[2], m_vWallVertex[3] - m_vWallVertex[2], HolePos3);
                Vector2 proHolePos4 = CGMath.ProjectPointToLine(m_vWallVertex[3], m_vWallVertex[0] - m_vWallVertex[3], HolePos4);

                GLDraw.DrawDashLine2D(HolePos1, proHolePos1, Color.red, 2f);
                GLDraw.DrawDashLine2D(HolePos2, proHolePos2, Color.red, 2f);
                GLDraw.DrawDashLine2D(HolePos3, proHolePos3, Color.red, 2f);
                GLDraw.DrawDashLine2D(HolePos4, proHolePos4, Color.red, 2f);

                // Each label sits halfway along its dashed line.
                m_LeftText.transform.position = (HolePos1 + proHolePos1) * 0.5f;
                m_UpText.transform.position = (HolePos2 + proHolePos2) * 0.5f;
                m_RightText.transform.position = (HolePos3 + proHolePos3) * 0.5f;
                m_DownText.transform.position = (HolePos4 + proHolePos4) * 0.5f;

                // Gaps in model units. leftLen is the distance from segment start to the hole
                // centre minus half the hole width (1.5 − 0.9/2 = 1.05); upLen is the same from
                // the segment end; downLen is the gap above the hole (wall height − hole height −
                // base height); rightLen is the base height.
                float leftLen = ((segment.Start - pos_).magnitude - m_DragInfo.GetWidth() * 0.5f);
                float downLen = wall.Height - m_DragInfo.GetHeight() - m_DragInfo.GetBaseHeight();
                float upLen = (segment.End - pos_).magnitude - m_DragInfo.GetWidth() * 0.5f;
                float rightLen = m_DragInfo.GetBaseHeight();

                // Values are multiplied by UNIT_RATIO for display. m_UpText gets the gap above the
                // hole, m_RightText the gap to the segment end and m_DownText the base height.
                m_LeftText.text = (leftLen * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_UpText.text = (downLen * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_RightText.text = (upLen * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_DownText.text = (rightLen * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            }
        }

        /// <summary>
        /// Order matters. The toggles come first, although InitThick reads convexity from the hole
        /// itself. InitWallHoleBottom sets the bottom slider's minimum, which InitHeight reads.
        /// Observation starts only after every control is loaded.
        /// </summary>
        protected void InitData()
        {
            InitHoleAndColumnToggle();
            InitWallHoleBottom();
            InitScale();
            m_EditWallHole.AddObserver(this);
        }

        void InitScale()
        {
            InitLength();
            InitHeight();
            InitThick();
        }

        void InitHoleAndColumnToggle()
        {
            if (m_EditWallHole.IsConvex())
            {
                m_ToggleColumn.isOn = true;
                m_ToggleHole.isOn = false;
            }
            else
            {
                m_ToggleHole.isOn = true;
                m_ToggleColumn.isOn = false;
            }
        }

        /// <summary>
        /// Detaches the bottom listeners while setting range and value, so these assignments do not
        /// write back into the model.
        /// </summary>
        void InitWallHoleBottom()
        {
            ClearWallHoleBottomListener();
            Wall wall = m_EditWallHole.GetOwner<Wall>();

            m_SliderWallBottom.minValue = 0.001f;
            // The upper bound keeps the top of the hole within the wall. Example: wall 2.8 and
            // hole 2.1 give a maximum base height of 0.7.
            m_SliderWallBottom.maxValue = wall.Height - m_DragInfo.GetHeight();
            m_SliderWallBottom.value = m_DragInfo.m_fBaseHeight;
            m_TextWallBottom.GetComponent<EmInputField>().SetText(m_DragInfo.m_fBaseHeight);

            AddWallHoleBottomListener();
        }


        /// <summary>
        /// Slider range runs from 0.1 to the length of the wall segment on the hole's side. If the
        /// wall has no segment for that normal, it returns before re-attaching the listeners, so
        /// length edits are ignored.
        /// </summary>
        void InitLength()
        {
            ClearWallHoleLengthListener();
            m_SliderLength.minValue = 0.1f;
            var segment = m_EditWallHole.GetOwner<Wall>().GetSegment2D(m_EditWallHole.GetNormal());
            if (segment == null)
            {
                return;
            }
            m_SliderLength.maxValue = segment.GetLength();

            float lenght = m_DragInfo.GetWidth();
            m_SliderLength.value = lenght;
            m_TextLength.GetComponent<EmInputField>().SetText(lenght);
            AddWallHoleLengthListener();
        }

        void InitHeight()
        {
            ClearWallHoleHeightListener();
            Wall wall = m_EditWallHole.GetOwner<Wall>();

            float height = m_DragInfo.GetHeight();
            m_TextHeight.GetComponent<EmInputField>().SetText(height);
            m_SliderHeight.minValue = 0.1f;
            // Height's upper bound comes from the owning floor's height, not the wall's, minus the
            // bottom slider's minimum.
            m_SliderHeight.maxValue = wall.GetOwner<Floor>().GetHeight() - m_SliderWallBottom.minValue;
            m_SliderHeight.value = height;
            AddWallHoleHeightListener();
        }

        /// <summary>
        /// A column may be 0.01–1.0 thick. A hole may be 0.01 up to the wall's thickness.
        /// </summary>
        void InitThick()
        {
            ClearWallHoleThickListener();
            float thick = m_DragInfo.GetWallHoleThick();
            if (m_EditWallHole.IsConvex())
            {
                m_SliderThick.minValue = 0.01f;
                m_SliderThick.maxValue = 1.0f;
            }
            else
            {
                Wall wall = m_EditWallHole.GetOwner<Wall>();
                m_SliderThick.minValue = 0.01f;
                m_SliderThick.maxValue = wall.Thickness;
            }
            m_SliderThick.value = thick;
            m_TextThick.GetComponent<EmInputField>().SetText(thick);
            AddWallHoleThickListener();
        }

        /// <summary>
        /// Clears the 2D selection, removes the hole through the window/door operation and records
        /// a delete action; nothing happens when no hole is bound.
        /// </summary>
        void OnDelete(GameObject obj)
        {
            if (m_EditWallHole != null)
            {
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_EditWallHole);
                Draggable2DItemDeleteAction.DoAction(m_EditWallHole);
            }
        }

        /// <summary>
        /// Each step is its own action, so every click is one undo entry; the slider clamps the
        /// result to its range.
        /// </summary>
        void OnChangeLength(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => {
                m_SliderLength.value += fDelta;
            });
        }

        void OnChangeHeight(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => {
                m_SliderHeight.value += fDelta;
            });
        }

        void OnChangeThick(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => {
                m_SliderThick.value += fDelta;
            });
        }

        void OnChangeBottom(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => {
                m_SliderWallBottom.value += fDelta;
            });
        }

        /// <summary>
        /// Input is in display units, so the slider bounds are scaled by UNIT_RATIO before
        /// comparing. Text that does not parse, or falls outside the range, is replaced by the
        /// current length; a valid value is divided back into model units inside an action.
        /// </summary>
        void OnEndSetLength(string strValue)
        {
            float fNewValue = 0.0f;
            if (float.TryParse(strValue.ToString(), out fNewValue) == false ||
                fNewValue > m_SliderLength.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_SliderLength.minValue * DefaultProperty.UNIT_RATIO)
            {
                float length = m_DragInfo.GetWidth();
                m_TextLength.GetComponent<EmInputField>().SetText(length);
            }
            else
            {
                DoAction<Draggable2DItemDragAction>(() => {
                    m_SliderLength.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
        }

        /// <summary>
        /// Same flow as length input, with strict bounds, restoring the current height on bad
        /// input.
        /// </summary>
        void OnEndSetHeight(string strValue)
        {
            float fNewValue = 0.0f;
            if (float.TryParse(strValue, out fNewValue) == false ||
                fNewValue > m_SliderHeight.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_SliderHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                float height = m_DragInfo.GetHeight();
                m_TextHeight.GetComponent<EmInputField>().SetText(height);
            }
            else
            {
                DoAction<Draggable2DItemDragAction>(() => {
                    m_SliderHeight.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
        }

        /// <summary>
        /// Unlike length and height, a value up to 0.001 display units past either bound is
        /// accepted; the slider then clamps it into range.
        /// </summary>
        void OnEndSetThick(string strValue)
        {
            float fNewValue = 0.0f;
            if (float.TryParse(strValue, out fNewValue) == false ||
                fNewValue - m_SliderThick.maxValue * DefaultProperty.UNIT_RATIO > 0.001f ||
                m_SliderThick.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                float thick = m_DragInfo.GetWallHoleThick();
                m_TextThick.GetComponent<EmInputField>().SetText(thick);
            }
            else
            {
                DoAction<Draggable2DItemDragAction>(() => {
                    m_SliderThick.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
        }

        /// <summary>
        /// Same tolerant check as thickness. On failure the text shows the drag info's stored base
        /// height.
        /// </summary>
        void OnEndSetBottom(string strValue)
        {
            float fNewValue = 0.0f;
            if (float.TryParse(strValue, out fNewValue) == false ||
                fNewValue - m_SliderWallBottom.maxValue * DefaultProperty.UNIT_RATIO > 0.001f ||
                m_SliderWallBottom.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                m_TextWallBottom.GetComponent<EmInputField>().SetText(m_DragInfo.m_fBaseHeight);
            }
            else
            {
                DoAction<Draggable2DItemDragAction>(() => {
                    m_SliderWallBottom.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
        }

        /// <summary>
        /// The new x scale is the requested length divided by the drag info's size x. Example: size
        /// 0.8 and slider 1.2 give scale 1.5; the other scale axes are kept.
        /// </summary>
        void OnSliderLengthValueChange(float fValue)
        {
            float fOldWidth = m_DragInfo.GetSize().x;
            Vector3 vScale = m_DragInfo.GetScale();
            vScale.x = fValue / fOldWidth;
            m_EditWallHole.SetDragInfoScale(vScale);

            m_TextLength.GetComponent<EmInputField>().SetText(fValue);
        }

        /// <summary>
        /// Besides scaling y, it lowers the bottom slider's maximum to wall height minus the new
        /// hole height. The slider may then clamp its value, moving the base height through its
        /// listener.
        /// </summary>
        void OnSliderHeightValueChange(float fValue)
        {
            float fOldHegight = m_DragInfo.GetSize().y;
            Vector3 vScale = m_DragInfo.GetScale();
            vScale.y = fValue / fOldHegight;
            m_EditWallHole.SetDragInfoScale(vScale);

            m_TextHeight.GetComponent<EmInputField>().SetText(fValue);

            var wall = m_EditWallHole.GetOwner<Wall>();
            var wallBottomMaxVal = wall.Height - fValue;
            m_SliderWallBottom.maxValue = wallBottomMaxVal;
        }

        /// <summary>
        /// Writes the base height straight to the hole in model units and mirrors it into the input
        /// field.
        /// </summary>
        void OnSliderWallBottomValueChange(float fValue)
        {
            m_EditWallHole.SetDragInfoBaseHeight(fValue);
            m_TextWallBottom.GetComponent<EmInputField>().SetText(fValue);
        }

        /// <summary>
        /// Same scaling as length, on the z axis with the drag info's size z.
        /// </summary>
        void OnSliderThickValueChange(float fValue)
        {
            float fOldThick = m_DragInfo.GetSize().z;
            Vector3 vScale = m_DragInfo.GetScale();
            vScale.z = fValue / fOldThick;
            m_EditWallHole.SetDragInfoScale(vScale);
            m_TextThick.GetComponent<EmInputField>().SetText(fValue);
        }

        /// <summary>
        /// Wraps a control change in one action so it forms a single undo entry. The change runs
        /// with the observer detached, so Init methods do not re-run mid-edit.
        /// </summary>
        void DoAction<T>(System.Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        /// <summary>
        /// Detaching first keeps notifications raised during the action from resetting sliders the
        /// user is moving; every call must be paired with EndAction.
        /// </summary>
        void BeginAction<T>() where T : ActionBase, new()
        {
            m_EditWallHole.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_EditWallHole);
        }

        /// <summary>
        /// Closes the open action, refreshes the Draw2D view's undo/redo state through the
        /// callback, then resumes observing the hole.
        /// </summary>
        void EndAction()
        {
            ActionManager.Get(ActionType.AMT_2D).End(new System.Action(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo));
            m_EditWallHole.AddObserver(this);
        }

        /// <summary>
        /// Reloads controls after changes made outside this panel's own actions: a drag updates
        /// bottom and size controls, and a convexity change updates toggles and the thickness
        /// range.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            System.Type t = e.GetType();
            if (t == typeof(Draggable2DItemDragged))
            {
                InitWallHoleBottom();
                InitScale();
            }
            else if (t == typeof(WallHoleConvexChanged))
            {
                InitHoleAndColumnToggle();
                InitThick();
            }
        }
    }
}
