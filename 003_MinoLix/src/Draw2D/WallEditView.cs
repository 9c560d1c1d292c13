/*
 * Drives the side panel that edits one selected 2D wall: its length, thickness, height, main or
 * short type, and straight or circular-arc shape. ResetData reads the wall from Draw2DModel, fills
 * the controls through InitData and then attaches the value-change handlers. OnNotify refreshes
 * the controls when the wall reports a thickness, height or length change. Buttons and typed
 * values mostly set a slider's value inside an open undoable action, and the slider's change
 * handler then performs the real edit; slider drags open the action on press and close it on
 * release. Handlers are detached around programmatic control writes, and the view stops observing
 * the wall while an action is open, so filling in controls does not feed back into edits.
 */
using MinoLix.Core;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    class WallEditView : AbstractSidePanelViewPresenter, IObserver
    {
        /// <summary>
        /// Colours for the length section. Each "used" value is opaque, and the matching "unused"
        /// value keeps the same RGB with a lower alpha (76 and 141 of 255), so disabled length
        /// controls look dimmed rather than hidden.
        /// </summary>
        private Color32 colUsedText = new Color32(51, 51, 51, 255);
        private Color32 colUnUsedText = new Color32(51, 51, 51, 76);
        private Color32 colUsedImage = new Color32(251, 207, 132, 255);
        private Color32 colUnUsedImage = new Color32(251, 207, 132, 141);
        /// <summary>
        /// Scene objects assigned in the editor. PostInit, ClearListener, AddListener and InitData
        /// dereference them without null checks.
        /// </summary>
        public GameObject m_btnAddWallLength = null;
        public GameObject m_btnSubWallLength = null;
        public GameObject m_btnAddWallThickness = null;
        public GameObject m_btnSubWallThickness = null;
        public GameObject m_btnAddWallHeight = null;
        public GameObject m_btnSubWallHeight = null;
        public GameObject m_tglMainWall = null;
        public GameObject m_tglShortWall = null;
        public GameObject m_sldrWallThickness = null;
        public GameObject m_sldrWallHeight = null;
        public GameObject m_sldrWallLength = null;
        public GameObject m_txtWallLength = null;
        public Text m_textLableLength = null;
        public Text m_textLableMillimeter = null;
        public Text m_textShowTextLength = null;
        public Image m_imgSliderLength = null;
        public GameObject m_txtWallThickness = null;
        public GameObject m_txtWallHeight = null;
        public Toggle m_NormalWall = null;
        public Toggle m_CurverWall = null;
        /// <summary>
        /// The arc-editing panel, slider and input are shown only while the wall is a circular
        /// curve. The slider works in degrees, with its range set in PostInit.
        /// </summary>
        public GameObject m_CurverCtrlPanel = null;
        public Slider m_CurverCtrlSlider = null;
        public InputField m_CurverCtrlInput = null;
        
        public GameObject m_btnAddRadius = null;
        public GameObject m_btnSubRadius = null;

        /// <summary>
        /// The wall this panel edits. ResetData sets it from the model and OnHide clears it. While
        /// it is set, this view is registered as its observer, except while an action is open.
        /// </summary>
        private Wall m_SelectedWall = null;

        /// <summary>
        /// Wires the fixed-step buttons, the type toggles and the press and release of each slider.
        /// Value-change and end-edit handlers are attached later by AddListener.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            // Stores the panel's starting anchored position as the tween target that
            // ApplyModelChanged moves to.
            m_Model.Cast<Draw2DModel>().ViewTargetPos = m_objTransform.anchoredPosition;

            // Each button press is a fixed step: 0.01 in the model's length, thickness or height
            // units, or 1 degree for the arc angle.
            UIEventListener.Get(m_btnAddWallLength).onClick = (obj) => { OnAddWallLength(0.01f); };
            UIEventListener.Get(m_btnSubWallLength).onClick = (obj) => { OnAddWallLength(-0.01f); };

            UIEventListener.Get(m_btnAddWallThickness).onClick = (obj) => { OnAddWallThickness(0.01f); };
            UIEventListener.Get(m_btnSubWallThickness).onClick = (obj) => { OnAddWallThickness(-0.01f); };

            UIEventListener.Get(m_btnAddWallHeight).onClick = (obj) => { OnAddWallHeight(0.01f); };
            UIEventListener.Get(m_btnSubWallHeight).onClick = (obj) => { OnAddWallHeight(-0.01f); };

            UIEventListener.Get(m_btnAddRadius).onClick = (obj) => { OnAddWallCurverAngle(1.0f); };
            UIEventListener.Get(m_btnSubRadius).onClick = (obj) => { OnAddWallCurverAngle(-1.0f); };

            UIEventListener.Get(m_tglMainWall).onClick = OnSetMainWall;
            UIEventListener.Get(m_tglShortWall).onClick = OnSetShortWall;

            // Pressing a slider opens an undoable action before any drag values arrive, and
            // releasing it closes the action through OnSliderButtonUp. Length edits reshape floor
            // structure, so that action targets the wall's owning Floor, while the thickness and
            // height actions target the wall itself.
            UIEventListener.Get(m_sldrWallLength).onDown = (obj) => { Floor wallFloor = m_SelectedWall.GetOwner<Floor>(); BeginAction<FloorBaseStructureChangeAction>(wallFloor); };
            UIEventListener.Get(m_sldrWallLength).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_sldrWallThickness).onDown = (obj) => { BeginAction<WallThicknessChangeAction>(m_SelectedWall); };
            UIEventListener.Get(m_sldrWallThickness).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_sldrWallHeight).onDown = (obj) => { BeginAction<WallHeightChangeAction>(m_SelectedWall); };
            UIEventListener.Get(m_sldrWallHeight).onUp = OnSliderButtonUp;

            // The arc slider has its own press and release handlers. These record the starting
            // angle and open the structure action directly instead of going through BeginAction.
            UIEventListener.Get(m_CurverCtrlSlider.gameObject).onDown = OnDownCurverCtrlSlider;
            UIEventListener.Get(m_CurverCtrlSlider.gameObject).onUp = OnUpCurverCtrlSlider;

            // Arc angle limits in degrees. OnAddWallCurverAngle and OnSetCircleCurverAngle reject
            // values outside them, and Unity clamps any other value written to the slider.
            m_CurverCtrlSlider.minValue = 30f;
            m_CurverCtrlSlider.maxValue = 300f;
        }

        protected override void OnHide()
        {
            base.OnHide();

            // Stops observing the wall when the panel hides, so wall changes made while the panel
            // is hidden do not rewrite its controls.
            if(m_SelectedWall != null)
            {
                m_SelectedWall.RemoveObserver(this);
                m_SelectedWall = null;
            }
        }

        public override void ApplyModelChanged()
        {
            base.ApplyModelChanged();
            
            Draw2DModel model = m_Model.Cast<Draw2DModel>();
            if (model.PositionChanged)
            {
                // The flag is cleared before the tween starts, so each position request triggers a
                // single one-second move.
                model.PositionChanged = false;
                UITweenPos.MoveTo(m_objTransform.gameObject, model.ViewTargetPos, 1.0f);
            }
        }

        /// <summary>
        /// Rebinds the panel to the model's selected wall. Handlers are detached first so that the
        /// slider and toggle writes in InitData do not trigger edits, and they are attached again
        /// at the end.
        /// </summary>
        public void ResetData()
        {
            ClearListener();

            Wall wall = m_Model.Cast<Draw2DModel>().SelectedWall;
            // With nothing selected, the edit box is hidden and the error is logged. The handlers
            // stay detached in this case.
            if (wall == null)
            {
                m_SelectedWall = null;
                TSingleton<UIHelper>.Instance().ShowWallEditBox(false);
                Debug.LogError("Selected Wall == NULL!");
                return;
            }
            else
            {
                m_SelectedWall = wall;
            }

            InitData();
            AddListener();
        }

        /// <summary>
        /// Detaches every value-change and end-edit handler that AddListener attaches. The two are
        /// called as a pair around any code that writes control values programmatically.
        /// </summary>
        private void ClearListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_sldrWallLength, null);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallThickness, null);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_CurverCtrlSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_txtWallLength, null);
            UIEventListener.AddInputOnEndEdit(m_txtWallThickness, null);
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, null);
            UIEventListener.AddInputOnEndEdit(m_CurverCtrlInput.gameObject, null);

            m_NormalWall.onValueChanged.RemoveListener(OnClickNormalWall);
            m_CurverWall.onValueChanged.RemoveListener(OnClickCurverWall);
        }

        private void AddListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_sldrWallLength, OnWallLengthChanged);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallThickness, OnWallThicknessChanged);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallHeight, OnWallHeightChanged);
            UIEventListener.AddSliderOnValueChanged(m_CurverCtrlSlider.gameObject, OnWallCurverAngleChanged);

            UIEventListener.AddInputOnEndEdit(m_txtWallLength, OnSetNewWallLength);
            UIEventListener.AddInputOnEndEdit(m_txtWallThickness, OnSetNewWallThickness);
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, OnSetNewWallHeight);
            UIEventListener.AddInputOnEndEdit(m_CurverCtrlInput.gameObject, OnSetCircleCurverAngle);

            m_NormalWall.onValueChanged.AddListener(OnClickNormalWall);
            m_CurverWall.onValueChanged.AddListener(OnClickCurverWall);
        }

        /// <summary>
        /// Runs the action between BeginAction and EndAction. Callers pass a lambda that only
        /// assigns a slider value. With handlers attached, that assignment fires the slider's
        /// change handler, which makes the real edit inside the open action. For example, the +
        /// length button on a 3.00 wall sets the slider to 3.01, OnWallLengthChanged stretches the
        /// wall, and EndAction closes the action.
        /// </summary>
        private void DoAction<T>(Action action, object obj) where T : ActionBase, new()
        {
            BeginAction<T>(obj);
            action();
            EndAction();
        }

        /// <summary>
        /// Stops observing the wall before the action opens, so change events raised during the
        /// edit do not rewrite the controls midway. EndAction must follow to register the observer
        /// again. This requires m_SelectedWall to be non-null.
        /// </summary>
        private void BeginAction<T>(object obj) where T : ActionBase, new()
        {
            m_SelectedWall.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(obj);
        }

        private void EndAction()
        {
            // Closes the open 2D action and hands Draw2DView.UpdateUndoRedo to End as its
            // callback, then resumes observing the wall.
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_SelectedWall.AddObserver(this);
        }

        /// <summary>
        /// Releasing the length, thickness or height slider closes the action that its onDown
        /// handler opened.
        /// </summary>
        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }
        /// <summary>
        /// Returns true when the pointer lies inside the panel's rectangle, so presses over the
        /// panel are reported as handled; it returns false anywhere else.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {            
            bool r = ViewPresenter.ScreenPointTest(m_objTransform, pos);
            if (r)
                return true;
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {            
            bool r = ViewPresenter.ScreenPointTest(m_objTransform, pos);
            if (r)
                return true;
            return false;
        }
        /// <summary>
        /// Delete removes the selected wall and Escape hides the edit box. This method always
        /// returns false, so key-ups are never reported as handled.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (key == KeyCode.Delete)
            {
                OnDelete(null);
            }
            else if (key == KeyCode.Escape)
            {
                TSingleton<UIHelper>.Instance().ShowWallEditBox(false);
            }

            return false;
        }

        /// <summary>
        /// Reads the wall from the model instead of m_SelectedWall and deletes its segment inside a
        /// structure action on the owning floor. The selection is cleared in every case, even when
        /// there was nothing to delete.
        /// </summary>
        private void OnDelete(GameObject obj)
        {
            Wall w = m_Model.Cast<Draw2DModel>().SelectedWall;
            if(w != null && w.Segment != null)
            {
                FloorBaseStructureChangeAction.Begin(w.GetOwner<Floor>());
                TSingleton<OM.OpVertexManager>.Instance().DeleteSegment(w.Segment);
                FloorBaseStructureChangeAction.End(false);
            }
          
            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
        }

        private void OnAddWallLength(float fDelta)
        {
            if (m_SelectedWall == null)
                return;

            Slider wallLengthSlider = m_sldrWallLength.GetComponent<Slider>();

            float fNewLength = m_SelectedWall.GetLength() + fDelta;
            // A step that would land outside the slider's range is ignored, not clamped. For
            // example, with a maximum of 5.00 and a length of 4.995, +0.01 gives 5.005 and nothing
            // happens.
            if (fNewLength > wallLengthSlider.maxValue || fNewLength < wallLengthSlider.minValue)
            {
                return;
            }

            Floor wallFloor = m_SelectedWall.GetOwner<Floor>();
            DoAction<FloorBaseStructureChangeAction>(() => { wallLengthSlider.value = fNewLength; }, wallFloor);
        }

        private void OnAddWallThickness(float fDelta)
        {
            if (m_SelectedWall == null)
                return;

            Slider wallThicknessSlider = m_sldrWallThickness.GetComponent<Slider>();

            float fOldThickness = m_SelectedWall.Thickness;
            float fNewThickness = fOldThickness + fDelta;
            // The thickness step follows the same out-of-range rule, with the slider bounds set by
            // UpdateWallThickness.
            if (fNewThickness > wallThicknessSlider.maxValue || fNewThickness < wallThicknessSlider.minValue)
                return;

            DoAction<WallThicknessChangeAction>(() => { wallThicknessSlider.value = fNewThickness; }, m_SelectedWall);
        }

        private void OnAddWallHeight(float fDelta)
        {
            if (m_SelectedWall == null)
                return;

            Slider wallHeightSlider = m_sldrWallHeight.GetComponent<Slider>();

            // Height steps are limited by the slider range that InitData sets, from
            // MIN_WALL_HEIGHT up to the floor's height.
            float fNewHeight = m_SelectedWall.Height + fDelta;
            if (fNewHeight > wallHeightSlider.maxValue || fNewHeight < wallHeightSlider.minValue)
            {
                return;
            }

            DoAction<WallHeightChangeAction>(() => { wallHeightSlider.value = fNewHeight; }, m_SelectedWall);
        }

        private void OnSetMainWall(GameObject obj)
        {
            // Clicks are ignored while the toggle is not interactable.
            if (!obj.GetComponent<Toggle>().IsInteractable())
                return;

            if (m_SelectedWall != null)
            {
                // Flips the main flag inside a height action. A wall that becomes main also calls
                // SetFloorHeight. The toggles and height controls are then refreshed, and the
                // floor's regions are recomputed.
                DoAction<WallHeightChangeAction>(() =>
                {
                    bool newWallState = !m_SelectedWall.IsMain;
                    m_SelectedWall.SetMainWall(newWallState);
                    if (newWallState)
                    {
                        m_SelectedWall.SetFloorHeight();
                    }

                    UpdateWallType();
                    RefreshWallRegions();

                }, m_SelectedWall);
            }
        }

        private void OnSetShortWall(GameObject obj)
        {
            if (m_SelectedWall != null)
            {
                // Flips the special flag and calls SetSpecialHeight with SPECIAL_WALL_HEIGHT in
                // either direction. The toggles, the height and the floor regions are then
                // refreshed.
                DoAction<WallHeightChangeAction>(() =>
                {
                    m_SelectedWall.SetSpecialWall(!m_SelectedWall.IsSpecial);
                    m_SelectedWall.SetSpecialHeight(DefaultProperty.SPECIAL_WALL_HEIGHT);
                    UpdateWallType();
                    RefreshWallRegions();

                }, m_SelectedWall);
            }
        }

        /// <summary>
        /// Slider change handler that performs the actual stretch. It runs either during a drag or
        /// because DoAction assigned the slider's value.
        /// </summary>
        private void OnWallLengthChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;

            float fOldValue = m_SelectedWall.GetLength();
            // Differences small enough to count as zero are skipped, so writing back the same
            // value does not start a stretch.
            if (CGMath.IsZeroFloat(fNewValue - fOldValue))
            {
                return;
            }

            // StretchWall reports whether the stretch succeeded. On success, the text field is
            // updated to show the new length.
            if (TSingleton<OpVertexManager>.Instance().StretchWall(m_SelectedWall, fNewValue, TSingleton<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw))
            {
                m_txtWallLength.GetComponent<EmInputField>().SetText(fNewValue);
            }
            else
            {
                // On failure, the text and the slider go back to the old length. The handler is
                // detached while the slider is reset, so the reset does not re-enter this method
                // and attempt a second stretch.
                m_txtWallLength.GetComponent<EmInputField>().SetText(fOldValue);
                UIEventListener.AddSliderOnValueChanged(m_sldrWallLength, null);
                m_sldrWallLength.GetComponent<Slider>().value = fOldValue;
                UIEventListener.AddSliderOnValueChanged(m_sldrWallLength, OnWallLengthChanged);
            }
        }

        private void OnSetNewWallLength(string strValue)
        {
            if (m_SelectedWall == null)
                return;

            Slider wallLengthSlider = m_sldrWallLength.GetComponent<Slider>();
            float fOldValues = m_SelectedWall.GetLength();
            float fNewValue = 0.0f;
            // Typed text is in display units. It is checked against the slider range scaled by
            // UNIT_RATIO and then divided by UNIT_RATIO. Text that is unparseable or out of range
            // shows a message and puts the old length back.
            if (!float.TryParse(strValue.ToString(), out fNewValue) || fNewValue > (wallLengthSlider.maxValue * DefaultProperty.UNIT_RATIO) || fNewValue < (wallLengthSlider.minValue * DefaultProperty.UNIT_RATIO))
            {
                TSingleton<UIHelper>.Instance().LogMessage("该长度超过限制，将会导致异常！", HUD.MessageColor.Black);
                m_txtWallLength.GetComponent<EmInputField>().SetText(fOldValues);
                return;
            }

            fNewValue /= DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValues))
            {
                return;
            }

            // The edit goes through DoAction on the owning floor, so the slider assignment drives
            // OnWallLengthChanged inside the action.
            DoAction<FloorBaseStructureChangeAction>(() => { wallLengthSlider.value = fNewValue; }, m_SelectedWall.GetOwner<Floor>());
        }

        private void OnWallThicknessChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;

            float fOldThickness = m_SelectedWall.Thickness;
            if (CGMath.IsZeroFloat(fNewValue - fOldThickness))
            {
                return;
            }

            // ExtentWall reports whether the change succeeded. On failure, the text and the slider
            // are left as they are.
            if (TSingleton<OpVertexManager>.Instance().ExtentWall(m_SelectedWall, fNewValue, TSingleton<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw))
                m_txtWallThickness.GetComponent<EmInputField>().SetText(fNewValue);
        }

        private void OnSetNewWallThickness(string strValue)
        {
            if (m_SelectedWall == null)
                return;

            Slider wallThicknessSlider = m_sldrWallThickness.GetComponent<Slider>();
            float fOldValues = m_SelectedWall.Thickness;

            float fNewValue = 0.0f;
            // Uses the same UNIT_RATIO conversion and range check as the length input, but
            // restores the old thickness without showing a message.
            if (!float.TryParse(strValue.ToString(), out fNewValue) || fNewValue > (wallThicknessSlider.maxValue * DefaultProperty.UNIT_RATIO) || fNewValue < (wallThicknessSlider.minValue * DefaultProperty.UNIT_RATIO))
            {
                m_txtWallThickness.GetComponent<EmInputField>().SetText(fOldValues);
                return;
            }

            fNewValue /= DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValues))
            {
                return;
            }

            DoAction<WallThicknessChangeAction>(() => { wallThicknessSlider.value = fNewValue; }, m_SelectedWall);
        }
        /// <summary>
        /// Writes the height straight to the wall. The action around it comes from the slider press
        /// or from DoAction.
        /// </summary>
        private void OnWallHeightChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;

            float fOldHeight = m_SelectedWall.Height;
            if (CGMath.IsZeroFloat(fNewValue - fOldHeight))
            {
                return;
            }

            Floor floor = m_SelectedWall.GetOwner<Floor>();
            float fFloorHeight = floor.GetHeight();
            // A wall counts as short when it sits more than 0.001 below the floor height. With a
            // 2.8 floor, 2.5 marks it special, while 2.8 or 2.7995 clears the flag.
            bool bShort = fNewValue < (fFloorHeight - 0.001f);

            m_SelectedWall.SetSpecialWall(bShort);
            m_SelectedWall.SetHeight(fNewValue);
            m_txtWallHeight.GetComponent<EmInputField>().SetText(fNewValue);

            // Refreshes the toggles only, because the height controls already show the new value.
            UpdateWallTypeToggle();
        }
        private void OnDownCurverCtrlSlider(GameObject obj)
        {
            if (m_SelectedWall == null)
                return;

            // Stores the slider's value at press time in the listener's m_UserData, where
            // OnUpCurverCtrlSlider compares it against the value at release.
            obj.GetComponent<UIEventListener>().m_UserData = obj.GetComponent<Slider>().value;
            FloorBaseStructureChangeAction.Begin(m_SelectedWall.GetOwner<Floor>());
        }
        /// <summary>
        /// For each angle value, computes the control point and asks the operation layer to test
        /// that move. On success, it updates the input text and rebuilds the wall polygon; a
        /// rejected position leaves the input unchanged. This treats Segment as a CppCircleCurve.
        /// </summary>
        private void OnWallCurverAngleChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;

            Floor floor = m_SelectedWall.GetOwner<Floor>();
            int numSides;
            Vector2 vCtrlPoint = CalculateCtrlPoint(fNewValue, out numSides);

            var vertex = floor.OpLayer.GetVertex((m_SelectedWall.Segment as CppCircleCurve).GetCtrlVertexID());
            if (floor.OpLayer.TestMoveCtrlPoint(vertex, vCtrlPoint, numSides))
            {
                m_CurverCtrlInput.text = fNewValue.ToString();
                floor.CalculateWallPolygon(m_SelectedWall);
            }
        }
        private void OnUpCurverCtrlSlider(GameObject obj)
        {
            if (m_SelectedWall == null)
                return;

            // Unboxes the angle stored at press time as a float, so this relies on
            // OnDownCurverCtrlSlider having run first.
            float oldAngle = (float)obj.GetComponent<UIEventListener>().m_UserData;
            Slider silder = obj.GetComponent<Slider>();
            // If the angle changed, the layer's operation is finished and End receives false. If
            // it did not change, End receives true.
            if (!CGMath.IsZeroFloat(oldAngle - silder.value))
            {
                m_SelectedWall.GetOwner<Floor>().OpLayer.OnFinishOperation();
                FloorBaseStructureChangeAction.End(false);
                return;
            }

            FloorBaseStructureChangeAction.End(true);
        }

        /// <summary>
        /// Places the arc's control point on the line from the chord's midpoint through the current
        /// control point. fOffset is half the chord. fNormalLenght is fOffset times tan(90° − θ/2),
        /// fRayLengh is fNormalLenght / cos(θ/2), and the result is midpoint + dir × (fRayLengh +
        /// angleDir × fNormalLenght). For θ = 90° and a half-chord of 1: the normal length is 1,
        /// the ray is about 1.414, and angleDir −1 gives 0.414 along dir.
        /// </summary>
        private Vector2 CalculateCtrlPoint(float fCircleAngle, out int numSides)
        {
            CppOperationLayer layer = m_SelectedWall.GetOwner<Floor>().OpLayer;
            Vector2 vStart3D = layer.GetSegmentStartPoint(m_SelectedWall.Segment);
            Vector2 vEnd3D = layer.GetSegmentEndPoint(m_SelectedWall.Segment);

            Vector2 vCenterPos = (vStart3D + vEnd3D) * 0.5f;
            Vector2 vDir = ((layer.GetCircleCurveCtrlPoint(m_SelectedWall.Segment as CppCircleCurve) - vCenterPos).normalized);

            float fOffset = (Vector2.Distance(vStart3D, vEnd3D) * 0.5f);

            float radian = (fCircleAngle * Mathf.Deg2Rad);
            float angleDir = -1.0f;
            // Angles past the threshold are reflected to 2π − radian and angleDir flips to +1. So
            // 270° reuses the 90° lengths but adds them: 1 + 1.414 ≈ 2.414 along dir for a
            // half-chord of 1.
            if (radian > 3.1425927f)
            {
                radian = Mathf.PI * 2.0f - radian;
                angleDir = 1.0f;
            }
            float fNormalLenght = Mathf.Tan(Mathf.PI * 0.5f - radian * 0.5f) * fOffset;
            float fRayLengh = fNormalLenght / Mathf.Cos(radian * 0.5f);
            Vector2 vResultPos = vCenterPos + (vDir * fNormalLenght * angleDir) + (fRayLengh * vDir);
            // The side count comes from CGMath for the chord ends and the new point.
            // TestMoveCtrlPoint uses it together with the point.
            numSides = (int)CGMath.CalculateCircleCurveNumSides(vStart3D, vEnd3D, vResultPos);
            return vResultPos;
        }

        private void OnAddWallCurverAngle(float fValue)
        {
            if (m_SelectedWall == null)
                return;

            // Steps the angle by the given number of degrees. Results outside the slider's 30–300
            // range are ignored.
            float fNewValue = m_CurverCtrlSlider.value + fValue;
            if (fNewValue > m_CurverCtrlSlider.maxValue || fNewValue < m_CurverCtrlSlider.minValue)
                return;
            FloorBaseStructureChangeAction.Begin(m_SelectedWall.GetOwner<Floor>());
            // The assignment fires OnWallCurverAngleChanged while the structure action is open.
            // The operation is then finished and the action closed with false.
            m_CurverCtrlSlider.value = fNewValue;

            m_SelectedWall.GetOwner<Floor>().OpLayer.OnFinishOperation();
            FloorBaseStructureChangeAction.End(false);
        }

        private void OnSetNewWallHeight(string strValue)
        {
            if (m_SelectedWall == null)
                return;

            float fOldValues = m_SelectedWall.Height;
            Slider wallHeghtSlider = m_sldrWallHeight.GetComponent<Slider>();
            float fNewValue = 0.0f;
            // The range is widened by 0.001 before scaling, so a typed value at a boundary such as
            // the floor height is not rejected because of float rounding.
            if (!float.TryParse(strValue.ToString(), out fNewValue) || fNewValue > ((wallHeghtSlider.maxValue + 0.001f)* DefaultProperty.UNIT_RATIO) || fNewValue < ((wallHeghtSlider.minValue - 0.001f) * DefaultProperty.UNIT_RATIO))
            {
                m_txtWallHeight.GetComponent<EmInputField>().SetText(fOldValues);
                return;
            }

            fNewValue /= DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValues))
            {
                return;
            }
            // Applied through DoAction, so OnWallHeightChanged sets the height and the short flag
            // inside the action.
            DoAction<WallHeightChangeAction>(() => { wallHeghtSlider.value = fNewValue; }, m_SelectedWall);
        }

        private void OnSetCircleCurverAngle(string strValue)
        {
            if (m_SelectedWall == null)
                return;

            float fValue;
            // Unparseable text is ignored. Out-of-range text is replaced with the slider's current
            // angle. Otherwise the slider is set inside a structure action, as in
            // OnAddWallCurverAngle.
            if(float.TryParse(strValue, out fValue))
            {
                if(fValue > m_CurverCtrlSlider.maxValue || fValue < m_CurverCtrlSlider.minValue)
                {
                    m_CurverCtrlInput.text = m_CurverCtrlSlider.value.ToString();
                    return;
                }
                FloorBaseStructureChangeAction.Begin(m_SelectedWall.GetOwner<Floor>());
                m_CurverCtrlSlider.value = fValue;
                m_SelectedWall.GetOwner<Floor>().OpLayer.OnFinishOperation();
                FloorBaseStructureChangeAction.End(false);
            }
        }

        private void OnClickNormalWall(bool isOn)
        {
            // Acts only when the wall is currently an arc and the toggle was switched on. End
            // receives true when TurnWallToLine reports failure. Clearing m_CurverWall fires
            // OnClickCurverWall with false, which does nothing.
            if (m_SelectedWall.IsCircleCurve() && isOn)
            {              
                m_CurverCtrlPanel.SetActive(false);
                FloorBaseStructureChangeAction.Begin(m_SelectedWall.GetOwner<Floor>());
                FloorBaseStructureChangeAction.End(!TSingleton<OpVertexManager>.Instance().TurnWallToLine(m_SelectedWall));
                m_CurverCtrlPanel.SetActive(false);
                m_CurverWall.isOn = false;
            }
        }

        private void OnClickCurverWall(bool isOn)
        {
            // The reverse of OnClickNormalWall. InitCurverWallData runs after the conversion, so
            // the slider shows the new arc's angle.
            if (!m_SelectedWall.IsCircleCurve() && isOn)
            {
                FloorBaseStructureChangeAction.Begin(m_SelectedWall.GetOwner<Floor>());
                FloorBaseStructureChangeAction.End(!TSingleton<OpVertexManager>.Instance().TurnWallToCurve(m_SelectedWall));
                InitCurverWallData();
                m_CurverCtrlPanel.SetActive(true);
                m_NormalWall.isOn = false;
            }
        }

        private void InitWallLengthState()
        {
            Slider wallLenthSlider = m_sldrWallLength.GetComponent<Slider>();
            InputField lengthField = m_txtWallLength.GetComponent<InputField>();
            CppOperationLayer layer = m_SelectedWall.GetOwner<Floor>().OpLayer;
            // A segment that cannot be stretched gets its slider, input and buttons disabled and
            // its texts dimmed, and its slider range is left as it was.
            if (!layer.IsSegmentStretchable(m_SelectedWall.Segment))
            {
                wallLenthSlider.interactable = false;
                lengthField.interactable = false;
                m_textLableLength.color = colUnUsedText;
                m_textLableMillimeter.color = colUnUsedText;
                m_textShowTextLength.color = colUnUsedText;
                m_imgSliderLength.color = colUnUsedImage;
                m_btnAddWallLength.GetComponent<Button>().interactable = false;
                m_btnSubWallLength.GetComponent<Button>().interactable = false;
                return;
            }

            wallLenthSlider.interactable = true;
            lengthField.interactable = true;
            m_textLableLength.color = colUsedText;
            m_textLableMillimeter.color = colUsedText;
            m_textShowTextLength.color = colUsedText;
            m_imgSliderLength.color = colUsedImage;
            m_btnAddWallLength.GetComponent<Button>().interactable = true;
            m_btnSubWallLength.GetComponent<Button>().interactable = true;

            float minLength = 0;
            float maxLength = 0;
            // The slider range comes from the layer's allowed segment lengths. This is set before
            // UpdateWallLength writes the value, because a Unity Slider clamps its value to its
            // range.
            layer.GetSegmentMinMaxLength(m_SelectedWall.Segment, out minLength, out maxLength);
            wallLenthSlider.minValue = minLength;
            wallLenthSlider.maxValue = maxLength;
        }

        /// <summary>
        /// Writes the current length to the input text and the slider. Callers detach handlers
        /// first, so the slider assignment does not start a stretch.
        /// </summary>
        private void UpdateWallLength()
        {
            Slider wallLenthSlider = m_sldrWallLength.GetComponent<Slider>();
            InputField lengthField = m_txtWallLength.GetComponent<InputField>();
            float value = m_SelectedWall.GetLength();
            lengthField.GetComponent<EmInputField>().SetText(value);
            wallLenthSlider.value = value;
        }

        private void UpdateWallType()
        {
            UpdateWallTypeToggle();
            UpdateWallHeight();
        }

        /// <summary>
        /// Recomputes the floor's regions and its room region after a change to the wall type.
        /// </summary>
        private void RefreshWallRegions()
        {
            Floor selfFloor = m_SelectedWall.GetOwner<Floor>();
            selfFloor.UpdateRegions();
            selfFloor.UpdateRoomRegion(true);
        }

        /// <summary>
        /// Special takes precedence over main. A main wall locks the height controls, and a wall
        /// that is neither turns both toggles off and keeps height editable.
        /// </summary>
        private void UpdateWallTypeToggle()
        {
            Toggle mainToggle = m_tglMainWall.GetComponent<Toggle>();
            Toggle shortToggle = m_tglShortWall.GetComponent<Toggle>();
            if (m_SelectedWall.IsSpecial)
            {
                mainToggle.isOn = false;
                shortToggle.isOn = true;
                SetWallHeightAdaptable(true);
            }
            else if (m_SelectedWall.IsMain)
            {
                mainToggle.isOn = true;
                shortToggle.isOn = false;
                SetWallHeightAdaptable(false);
            }

            if (!m_SelectedWall.IsMain && !m_SelectedWall.IsSpecial)
            {
                mainToggle.isOn = false;
                shortToggle.isOn = false;
                SetWallHeightAdaptable(true);
            }
        }

        /// <summary>
        /// Mirrors the wall's height into the slider and the text. The slider value is clamped to
        /// the range set in InitData.
        /// </summary>
        private void UpdateWallHeight()
        {
            float fValue = m_SelectedWall.Height;
            Slider wallHeightSlider = m_sldrWallHeight.GetComponent<Slider>();
            InputField wallHeightInput = m_txtWallHeight.GetComponent<InputField>();
            wallHeightSlider.value = fValue;
            wallHeightInput.GetComponent<EmInputField>().SetText(fValue);
        }

        /// <summary>
        /// Enables or disables the height slider, input and both step buttons together.
        /// </summary>
        private void SetWallHeightAdaptable(bool bAdaptable)
        {
            Slider wallHeightSlider = m_sldrWallHeight.GetComponent<Slider>();
            InputField wallHeightInput = m_txtWallHeight.GetComponent<InputField>();
            {             
                wallHeightSlider.interactable = bAdaptable;
                wallHeightInput.interactable = bAdaptable;
                m_btnAddWallHeight.GetComponent<Button>().interactable = bAdaptable;
                m_btnSubWallHeight.GetComponent<Button>().interactable = bAdaptable;
            }
        }

        /// <summary>
        /// Ranges are set before values so the sliders do not clamp against stale bounds. The
        /// height range runs from MIN_WALL_HEIGHT to the floor's height. Observing starts last,
        /// once the controls are filled in.
        /// </summary>
        private void InitData()
        {
            InitWallLengthState();
            UpdateWallLength();

            UpdateWallThickness();

            Slider wallHeightSlider = m_sldrWallHeight.GetComponent<Slider>();
            wallHeightSlider.minValue = DefaultProperty.MIN_WALL_HEIGHT;
            wallHeightSlider.maxValue = m_SelectedWall.GetOwner<Floor>().GetHeight();

            UpdateWallType();

            UpdateWallStructType();

            m_SelectedWall.AddObserver(this);
        }

        /// <summary>
        /// Sets the fixed thickness range from DefaultProperty, then shows the wall's thickness in
        /// the slider and the text.
        /// </summary>
        private void UpdateWallThickness()
        {
            float fValue = m_SelectedWall.Thickness;
            Slider wallThicknessSlider = m_sldrWallThickness.GetComponent<Slider>();
            wallThicknessSlider.minValue = DefaultProperty.MIN_WALL_THICKNESS;
            wallThicknessSlider.maxValue = DefaultProperty.MAX_WALL_THICKNESS;
            wallThicknessSlider.value = fValue;
            m_txtWallThickness.GetComponent<EmInputField>().SetText(fValue);
        }
            
        /// <summary>
        /// Sets the shape toggles and the arc panel. Because ResetData attaches handlers only after
        /// InitData, these toggle writes do not trigger a conversion.
        /// </summary>
        private void UpdateWallStructType()
        {
            if(m_SelectedWall.IsCircleCurve())
            {
                m_NormalWall.isOn = false;
                m_CurverWall.isOn = true;
                InitCurverWallData();
                m_CurverCtrlPanel.SetActive(true);
            }
            else
            {
                m_NormalWall.isOn = true;
                m_CurverWall.isOn = false;
                m_CurverCtrlPanel.SetActive(false);
            }
        }

        /// <summary>
        /// The text is taken from the slider after the assignment, so an angle outside 30–300 is
        /// shown at its clamped value.
        /// </summary>
        private void InitCurverWallData()
        {
            m_CurverCtrlSlider.value = SilderAngleValue();
            m_CurverCtrlInput.text = m_CurverCtrlSlider.value.ToString();
        }
    

        private float SilderAngleValue()
        {
            // Converts the layer's arc radian to degrees for the slider. This treats the segment
            // as a CppCircleCurve.
            return m_SelectedWall.GetOwner<Floor>().OpLayer.GetCircleCurveRadian(m_SelectedWall.Segment as CppCircleCurve) * Mathf.Rad2Deg;
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Handlers are detached so that refreshing the controls does not edit the wall again.
            // The event is matched by its exact runtime type; any other event type only detaches
            // and reattaches the handlers.
            ClearListener();
            Type eventType = e.GetType();
            if (eventType == typeof(WallThicknessChanged))
            {
                UpdateWallThickness();
            }
            else if (eventType == typeof(WallHeightChanged))
            {
                UpdateWallHeight();
                UpdateWallTypeToggle();
            }
            else if (eventType == typeof(WallLengthChanged))
            {
                UpdateWallLength();
            }
            AddListener();
        }
    }
}
