/*
 * Side panel for editing the selected Rail's width scale, height scale, ground height and upper
 * wall height, each through a slider, plus/minus buttons and a text field. InitData binds the
 * panel to the selected rail. Each Init* method clears that group's handlers, recomputes the
 * slider limits, loads the current value and reattaches the handlers; the limits come from the
 * owning Wall, the windows and doors on that wall, and the rail's reference line. User changes
 * write straight to the rail inside an ActionManager action opened by BeginAction and closed by
 * EndAction, which also detach and reattach the panel as the rail's observer. OnNotify re-runs the
 * Init* methods when the rail reports a drag or a wall height change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.HSAction;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Also an IObserver of m_Rail: it is registered in InitData and EndAction, and removed in
    /// BeginAction and OnHide.
    /// </summary>
    class RailEditView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField]
        private Slider   m_sliderWidth = null;
        [SerializeField]
        private GameObject m_btnAddWidth = null;
        [SerializeField]
        private GameObject m_btnMinusWidth = null;
        [SerializeField]
        private GameObject m_txtWidth = null;

        [SerializeField]
        private Slider   m_sliderHeight = null;
        [SerializeField]
        private GameObject m_btnAddHeight = null;
        [SerializeField]
        private GameObject m_btnMinusHeight = null;
        [SerializeField]
        private GameObject m_txtHeight = null;

        [SerializeField]
        private Slider   m_sliderGroundHeight = null;
        [SerializeField]
        private GameObject m_btnAddGroundHeight = null;
        [SerializeField]
        private GameObject m_btnMinusGroundHeight = null;
        [SerializeField]
        private GameObject m_txtGroundHeight = null;

        [SerializeField]
        private Slider m_sliderWallHeight = null;
        [SerializeField]
        private GameObject m_btnAddWallHeight = null;
        [SerializeField]
        private GameObject m_btnMinusWallHeight = null;
        [SerializeField]
        private GameObject m_txtWallHeight = null;

        /// <summary>
        /// Rail being edited. It is null when the selection is not a Rail, and then BeginAction and
        /// EndAction do nothing.
        /// </summary>
        private Rail m_Rail = null;
        /// <summary>
        /// Drag info taken from m_Rail in InitData. Its position sets the width bounds and its base
        /// height sets the ground and wall height values.
        /// </summary>
        private Drag2DInfo m_DragRailInfo = null;


        protected override void PostInit()
        {
            base.PostInit();

            // Button steps are in slider units. Width and height sliders hold scale factors, so
            // 0.02 on a unit width of 2 changes the actual width by 0.04. Ground and wall height
            // sliders hold heights directly.
            UIEventListener.Get(m_btnAddWidth).onClick = (GameObject obj) => { OnAddWidthBtn(0.02f); };
            UIEventListener.Get(m_btnMinusWidth).onClick = (GameObject obj) => { OnAddWidthBtn(-0.02f); };
            UIEventListener.Get(m_btnAddHeight).onClick = (GameObject obj) => { OnAddHeightBtn(0.02f); };
            UIEventListener.Get(m_btnMinusHeight).onClick = (GameObject obj) => { OnAddHeightBtn(-0.02f); };
            UIEventListener.Get(m_btnAddGroundHeight).onClick = (GameObject obj) => { OnAddGroundHeightBtn(0.01f); };
            UIEventListener.Get(m_btnMinusGroundHeight).onClick = (GameObject obj) => { OnAddGroundHeightBtn(-0.01f); };
            UIEventListener.Get(m_btnAddWallHeight).onClick = (GameObject obj) => { OnAddWallHeightBtn(0.02f); };
            UIEventListener.Get(m_btnMinusWallHeight).onClick = (GameObject obj) => { OnAddWallHeightBtn(-0.02f); };

            // Pressing a slider opens one action and releasing it closes it through
            // OnSliderButtonUp, so every value change during a drag falls between a single
            // Begin/End pair. The wall height slider uses RailWallHeightChangeAction and the
            // others use Draggable2DItemDragAction.
            UIEventListener.Get(m_sliderWidth.gameObject).onDown = (GameObject obj) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_sliderWidth.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderHeight.gameObject).onDown = (GameObject obj) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_sliderHeight.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderGroundHeight.gameObject).onDown = (GameObject obj) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_sliderGroundHeight.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderWallHeight.gameObject).onDown = (GameObject obj) => { BeginAction<RailWallHeightChangeAction>(); };
            UIEventListener.Get(m_sliderWallHeight.gameObject).onUp = OnSliderButtonUp;
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        public void InitData()
        {
            var Model = m_Model.Cast<Draw2DModel>();
            // When Cast yields null, nothing changes: m_Rail and the handlers keep their earlier
            // state.
            if (Model == null)
                return;

            var baseItem = Model.SelectedDragItem;
            m_Rail = baseItem as Rail;
            m_DragRailInfo = m_Rail != null ? m_Rail.GetDragInfo() : null;
            // A selection that is not a Rail, or a rail without drag info, leaves all four groups
            // with null handlers via ClearAllListener.
            if(m_DragRailInfo != null)
            {
                InitWidth();
                InitWallHeight();
                InitHeight();
                InitGroundHeight();

                // Observation starts only after the four groups are loaded; OnHide and BeginAction
                // remove it again.
                m_Rail.AddObserver(this);
            }
            else
            {
                ClearAllListener();
            }
        }

        private void ClearAllListener()
        {
            ClearWidthListener();
            ClearHeightListener();
            ClearGroundHeightListener();
            ClearWallHeightListener();
        }

        /// <summary>
        /// Installs null handlers on the text field and the slider. Init* methods call these before
        /// setting limits and values, and call the Add* methods afterwards.
        /// </summary>
        private void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, null);
        }

        private void ClearHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, null);
        }

        private void ClearGroundHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, null);
        }

        private void ClearWallHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallHeight.gameObject, null);
        }

        /// <summary>
        /// Attaches the width text and slider handlers; each group has a matching pair, used only
        /// at the end of its Init* method.
        /// </summary>
        private void AddWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnEndSetWidth);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, OnSliderWidthValueChange);
        }

        private void AddHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnEndSetHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, OnSliderHeightValueChange);
        }

        private void AddGroundHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnEndSetGroundHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, OnSliderGroundHeightValueChange);
        }

        private void AddWallHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, OnEndSetWallHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallHeight.gameObject, OnSliderWallHeightValueChange);
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Returns true only when ScreenPointTest accepts pos against m_objTransform, false
            // otherwise; OnLButtonUp uses the same test.
            if (ScreenPointTest(m_objTransform, pos))
                return true;

            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
                return true;

            return false;
        }

        public override bool  OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Delete removes the rail and Escape hides the edit box. The method returns false for
            // every key, including these two.
            if (KeyCode.Delete == key)
            {
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                TSingleton<UIHelper>.Instance().ShowRailEditBox(false);
            }
            return false;
        }

        protected override void OnHide()
        {
            base.OnHide();
            // m_Rail is only set when InitData found a rail, so it is checked before use.
            if (m_Rail != null)
                m_Rail.RemoveObserver(this);
        }

        private void OnDelete(GameObject obj)
        { 
            // obj is never read, and OnKeyUp passes null. The selection is cleared before
            // deletion, and the delete action is recorded last with m_Rail still referring to the
            // deleted rail.
            if (m_Rail!= null)
            {
                //清除选中状态
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
                //删除
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_Rail);
                Draggable2DItemDeleteAction.DoAction(m_Rail);
            }
        }

        //---------------------以下是墙体尺寸---------------------------
        private void InitWidth()
        {
            // If the window loop below returns early, the handlers stay detached, so a locked
            // width also ignores edits in the text field.
            ClearWidthListener();
            m_sliderWidth.interactable = true;

            // Width is stored as a scale on the unit size: the slider value is scale.x and the
            // actual width is size.x * scale.x. For example, size 0.8 at scale 1.5 gives 1.2.
            var tempSI = m_Rail.GetSpawnInfo();
            float fScaleX = tempSI.GetScale().x;
            float fWidth = tempSI.GetSize().x;
            float fHalfUnitWidth = fWidth * 0.5f;

            // 实际宽度
            float fActualWidth = fWidth * fScaleX;
            float fHalfActualWidth = fActualWidth * 0.5f;

            var vPos = m_DragRailInfo.GetvPos();

            float fDis = 0f;

            //========先求周围扩展的最大值, 获得墙与墙之间的交点=====
            var Wall = m_Rail.GetOwner<Wall>();
            var floor = Wall.GetOwner<Floor>();
            var dir = Wall.GetDir(); //获得墙体法线

            var offset = dir * fHalfActualWidth;
            // leftPoint and rightPoint are the rail's current ends, half the actual width on
            // either side of vPos along dir.
            var leftPoint = vPos - offset;
            var rightPoint = vPos + offset;
            float maxZoom = 100f;

            //获取当前墙上的窗户
            var allWins = floor.GetWinDoors(Wall);
            // Each window or door that floor.GetWinDoors returns for this wall either locks the
            // width or can cap its scale.
            for (int i = 0, iC = allWins.Count; i < iC; i++)
            {
                // 计算窗户边界点
                var info = allWins[i].GetDragInfo();
                offset = dir * info.GetWidth() * 0.5f;
                var left = info.GetvPos() - offset;
                var right = info.GetvPos() + offset;

                // 求交点
                if(CGMath.SegmentOverlapTest(leftPoint, rightPoint, left, right, out fDis) && fDis < 0.001f)
                {
                    // An overlap reported by SegmentOverlapTest with fDis under 0.001 locks the
                    // slider and shows the unchanged actual width.
                    m_sliderWidth.interactable = false; //无法德法缩放
                    m_txtWidth.GetComponent<EmInputField>().SetText(fActualWidth);
                    return;
                }
                else
                {
                    // Otherwise the cap comes from the item's end nearer to the rail centre. With
                    // a half unit width of 0.5 and that end 1.5 away, the scale may reach 3, which
                    // puts the rail's end exactly there.
                    fDis = Mathf.Min((left - vPos).magnitude, (right - vPos).magnitude);
                    // Items whose nearer end lies within half a unit width (plus 0.001) of the
                    // centre set no cap.
                    if (fDis - fHalfUnitWidth > 0.001f)
                    {
                        // The smallest cap is kept, so the closest window that qualifies sets
                        // maxZoom.
                        maxZoom = Mathf.Min(maxZoom, fDis / fHalfUnitWidth);
                    }
                }
            }
            
            // 求参考线边界限制
            float minZoom = 0.101f;
            {
                // 计算参考线边界点
                var startPos = m_Rail.GetBelongStart();
                var endPos = m_Rail.GetBelongEnd();
                // The same rule is applied to the reference line's start and end points, and
                // minZoom becomes a second upper bound. If neither end is more than half a unit
                // width away, it stays 0.101.
                fDis = Mathf.Min((startPos - vPos).magnitude, (endPos - vPos).magnitude);
                if (fDis - fHalfUnitWidth > 0.001f)
                {
                    minZoom = fDis / fHalfUnitWidth;
                }
            }

            // 设置最小最大值
            var fMinZoom = DefaultProperty.MIN_RAIL_WIDTH - 0.001f / fWidth;
            // Division binds first, so the minimum is MIN_RAIL_WIDTH minus 0.001 / fWidth; for
            // fWidth 2 it sits 0.0005 below MIN_RAIL_WIDTH. The maximum is the lower of the two
            // caps, and the value is assigned after both limits so it lands inside them.
            m_sliderWidth.maxValue = Mathf.Min(maxZoom, minZoom);
            m_sliderWidth.minValue = fMinZoom;
            m_sliderWidth.value = fScaleX;
            m_txtWidth.GetComponent<EmInputField>().SetText(fActualWidth);

            AddWidthListener();
        }

        private void OnSliderWidthValueChange(float fValue)
        {
            // Runs for each slider change, including those made by the buttons and the text field
            // through DoAction. Only scale.x is replaced; y and z keep the rail's current values.
            var vScale = m_Rail.GetSpawnInfo().GetScale();
            vScale.x = fValue;
            m_Rail.SetScale(vScale);
            float fActualWidth = m_Rail.GetSpawnInfo().GetSize().x * fValue;
            m_txtWidth.GetComponent<EmInputField>().SetText(fActualWidth);
        }

        private void OnAddWidthBtn(float fDelta)
        {
            // The step goes through the slider, so its limits clamp the result and
            // OnSliderWidthValueChange applies it to the rail inside the action.
            DoAction<Draggable2DItemDragAction>(()=> {
                m_sliderWidth.value += fDelta;
            });
        }

        private void OnEndSetWidth(string strValue)
        {
            // The typed value is checked against the slider limits converted by size.x *
            // UNIT_RATIO, then converted back by dividing by both. For example, with size.x 2 and
            // a maximum scale of 3, anything above 6 * UNIT_RATIO is rejected.
            float fSizeX = m_Rail.GetSpawnInfo().GetSize().x;
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue)
                || fNewValue > m_sliderWidth.maxValue * fSizeX * DefaultProperty.UNIT_RATIO
                || fNewValue < m_sliderWidth.minValue * fSizeX * DefaultProperty.UNIT_RATIO)
            {
                // Unparsable or out-of-range text is replaced by the current actual width and the
                // rail is left unchanged.
                float fActualWidth = fSizeX * m_Rail.GetSpawnInfo().GetScale().x;
                m_txtWidth.GetComponent<EmInputField>().SetText(fActualWidth);
                return;
            }

            DoAction<Draggable2DItemDragAction>(() => {
                m_sliderWidth.value = fNewValue / fSizeX / DefaultProperty.UNIT_RATIO;
            });
        }

        //---------------------以下是墙体高度---------------------------
        private void InitHeight()
        {
            ClearHeightListener();
            // Limits are set before the value, so the loaded scale is clamped into the range from
            // AdjustHeightLimit.
            AdjustHeightLimit();

            var tempSI = m_Rail.GetSpawnInfo();
            float fUnitSizeY = tempSI.GetSize().y;
            float fNowScale = tempSI.GetScale().y;
            m_sliderHeight.value = fNowScale;

            float fActual = fUnitSizeY * fNowScale;
            m_txtHeight.GetComponent<EmInputField>().SetText(fActual);

            AddHeightListener();
        }

        private void OnSliderHeightValueChange(float fValue)
        {
            // Height is scale.y on the unit size.y, the same way width uses x. A taller rail
            // lowers the ground height maximum, which is recomputed at the end.
            var tempRail = m_Rail.GetSpawnInfo();
            var vScale = tempRail.GetScale();
            vScale.y = fValue;
            m_Rail.SetScale(vScale);
            float fActual = tempRail.GetSize().y * fValue;
            m_txtHeight.GetComponent<EmInputField>().SetText(fActual);

            //根据_height的高度设置上面的墙体高度限制
            AdjustGroundHeightLimit();
        }

        private void OnAddHeightBtn(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => {
                m_sliderHeight.value += fDelta;
            });
        }

        private void OnEndSetHeight(string strValue)
        {
            // Same conversion as OnEndSetWidth, using size.y and the height slider's limits.
            float fSizeY = m_Rail.GetSpawnInfo().GetSize().y;
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue)
                || fNewValue > m_sliderHeight.maxValue * fSizeY * DefaultProperty.UNIT_RATIO
                || fNewValue < m_sliderHeight.minValue * fSizeY * DefaultProperty.UNIT_RATIO)
            {
                float fActual = fSizeY * m_Rail.GetSpawnInfo().GetScale().y;
                m_txtHeight.GetComponent<EmInputField>().SetText(fActual);
                return;
            }

            DoAction<Draggable2DItemDragAction>(() => {
                m_sliderHeight.value = fNewValue / fSizeY / DefaultProperty.UNIT_RATIO;
            });
        }

        //---------------------以下是墙体地面位置---------------------------
        private void InitGroundHeight()
        {
            // Ground height is an absolute height, not a scale: the slider holds the base height
            // directly, and typed values are divided only by UNIT_RATIO.
            ClearGroundHeightListener();
            AdjustGroundHeightLimit();

            var _fHeight = m_DragRailInfo.GetBaseHeight();
            m_sliderGroundHeight.value = _fHeight;
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(_fHeight);

            AddGroundHeightListener();
        }

        private void OnSliderGroundHeightValueChange(float fValue)
        {
            // Shrinking a Unity Slider's maxValue clamps its value and raises its value-changed
            // event. So the new wall height maximum may pass through the wall height handler and
            // SetUpWallHeight, and AdjustHeightLimit runs afterwards to follow the up wall height.
            m_Rail.SetGroundHeight(fValue);
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fValue);

            AdjustWallHeightLimit();
            AdjustHeightLimit();
        }

        private void OnAddGroundHeightBtn(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => {
                m_sliderGroundHeight.value += fDelta;
            });
        }

        private void OnEndSetGroundHeight(string strValue)
        {
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue)
                || fNewValue > m_sliderGroundHeight.maxValue * DefaultProperty.UNIT_RATIO
                || fNewValue < m_sliderGroundHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                // Rejected text is reset to the base height held in m_DragRailInfo.
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_DragRailInfo.GetBaseHeight());
                return;
            }

            DoAction<Draggable2DItemDragAction>(() => {
                m_sliderGroundHeight.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        //---------------------以下是墙体上边长度---------------------------
        private void InitWallHeight()
        {
            ClearWallHeightListener();
            // Limits come first, so the loaded value is clamped to the range from the rail's
            // actual height up to the wall height minus the base height.
            AdjustWallHeightLimit();

            var _fHeight = m_Rail.GetUpWallHeight();
            m_sliderWallHeight.value = _fHeight;
            m_txtWallHeight.GetComponent<EmInputField>().SetText(_fHeight);

            AddWallHeightListener();
        }

        private void OnSliderWallHeightValueChange(float fValue)
        {
            // A new up wall height moves the ground height maximum and the height scale maximum,
            // so both are recomputed after it is stored.
            m_Rail.SetUpWallHeight(fValue);
            m_txtWallHeight.GetComponent<EmInputField>().SetText(fValue);

            AdjustGroundHeightLimit();
            AdjustHeightLimit();
        }

        private void OnAddWallHeightBtn(float fDelta)
        {
            // Uses RailWallHeightChangeAction, matching the action opened when the wall height
            // slider is pressed.
            DoAction<RailWallHeightChangeAction>(() => {
                m_sliderWallHeight.value += fDelta;
            });
        }

        private void OnEndSetWallHeight(string strValue)
        {
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue)
                || fNewValue > m_sliderWallHeight.maxValue * DefaultProperty.UNIT_RATIO
                || fNewValue < m_sliderWallHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                // Rejected text is reset to the rail's current up wall height.
                m_txtWallHeight.GetComponent<EmInputField>().SetText(m_Rail.GetUpWallHeight());
                return;
            }

            DoAction<RailWallHeightChangeAction>(() => {
                m_sliderWallHeight.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        /// <summary>
        /// 根据偏移及墙体高度调整墙体顶部长度限制
        /// </summary>
        private void AdjustWallHeightLimit()
        {
            var Wall = m_Rail.GetOwner<Wall>();
            var info = m_Rail.GetSpawnInfo();

            //限制最小值为  当前高度与0.5中的较大值
            var fMinHeight = Mathf.Max(info.GetSize().y * info.GetScale().y, 0.5f);
            // Example: wall Height 2.8, base height 0.9 and rail size.y 1.0 at scale 1.2 give a
            // range of 1.2 to 1.9. A rail only 0.4 high still gets a minimum of 0.5.
            m_sliderWallHeight.minValue = fMinHeight;

            //限制最大值为 （墙体高度- 执行偏移）
            m_sliderWallHeight.maxValue = Wall.Height - m_DragRailInfo.GetBaseHeight();
        }

        /// <summary>
        /// 根据偏移及墙体高度调整墙体偏移限制
        /// </summary>
        private void AdjustGroundHeightLimit()
        {
            var Wall = m_Rail.GetOwner<Wall>();
            var info = m_Rail.GetSpawnInfo();

            //墙体限制值 = 墙体高度 - 实例高度
            var fHeight = Wall.Height - info.GetSize().y * info.GetScale().y;
            // Keeps the rail's top below the wall top: a 2.8 wall and a rail 1.2 high allow ground
            // heights from 0 to 1.6.
            m_sliderGroundHeight.maxValue = fHeight;
            m_sliderGroundHeight.minValue = 0f;
        }

        private void AdjustHeightLimit()
        {
            float fSizeY = m_Rail.GetSpawnInfo().GetSize().y;
            // The height scale may not exceed the up wall height. An up wall height of 1.8 over
            // size.y 1.2 gives a maximum scale of 1.5, an actual height of 1.8. The minimum scale
            // is 0.5, half the unit height.
            var _fUpHeight = m_Rail.GetUpWallHeight() / fSizeY;
            m_sliderHeight.maxValue = _fUpHeight;
            m_sliderHeight.minValue = 0.5f;
        }

        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            // The change runs while the rail is unobserved and one action is open, so OnNotify
            // does not reload the panel during the change. If action throws, EndAction is not
            // reached and the panel stays unregistered from the rail.
            BeginAction<T>();
            action();
            EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // Both BeginAction and EndAction return at once without a rail, so a slider press with
            // nothing selected opens no action.
            if (m_Rail == null)
                return;
            m_Rail.RemoveObserver(this); // 先移除监听避免死循环
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_Rail);
        }

        private void EndAction()
        {
            if (m_Rail == null)
                return;
            // Closes the action with Draw2DView.UpdateUndoRedo as the callback, then resumes
            // observing the rail.
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_Rail.AddObserver(this);
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Matches on the exact runtime type, so derived event types fall through. A drag
            // reloads all four groups in InitData's order; a wall height change leaves the width
            // group as it is.
            var evt = e.GetType();
            if (evt == typeof(Draggable2DItemDragged))
            {
                InitWidth();
                InitWallHeight();
                InitHeight();
                InitGroundHeight();
            }
            else if (evt == typeof(RailWallHeightChanged))
            {
                InitWallHeight();
                InitHeight();
                InitGroundHeight();
            }
        }
    }
}
