/*
 * Side panel that edits the current pillar's height, width and length through three sliders, three
 * text fields and six step buttons. InitData fetches the pillar from PillarOperation, fills the
 * controls and registers the view as an observer, and every PillarPropertyChanged notification
 * refills the controls. Typed values and step buttons are checked against the slider range, then
 * applied by setting the slider value inside a PillarPropertyChangeAction. The slider's change
 * handler writes that value to the pillar and echoes it in the text field. While an action is open
 * the view stops observing the pillar, and it observes again when the action ends.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;
using MinoLix.UIMgr;
using System;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.Tool;

namespace MinoLix.Draw2D
{
    class PillarEditView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField]
        private Slider m_SliderHeight;
        [SerializeField]
        private Slider m_SliderWidth;
        [SerializeField]
        private Slider m_SliderLength;

        [SerializeField]
        private GameObject m_HeightUpBtn;
        [SerializeField]
        private GameObject m_HeightDnBtn;
        [SerializeField]
        private GameObject m_LengthUpBtn;
        [SerializeField]
        private GameObject m_LengthDnBtn;
        [SerializeField]
        private GameObject m_WidthUpBtn;
        [SerializeField]
        private GameObject m_WidthDnBtn;

        [SerializeField]
        private GameObject m_txtHeight;
        [SerializeField]
        private GameObject m_txtWidth;
        [SerializeField]
        private GameObject m_txtLength;

        /// <summary>
        /// Pillar being edited, assigned by InitData; it can be null when no pillar is current.
        /// </summary>
        private Pillar m_Pillar;

        protected override void PostInit()
        {
            base.PostInit();

            // Each button steps its dimension by 0.01 in slider units and sends the result through
            // the same text handler as typed input, so a step that leaves the allowed range is
            // rejected and the field is reset.
            UIEventListener.Get(m_HeightUpBtn).onClick = delegate (GameObject obj) { OnAddHeightBtn(0.01f); };
            UIEventListener.Get(m_HeightDnBtn).onClick = delegate (GameObject obj) { OnAddHeightBtn(-0.01f); };
            UIEventListener.Get(m_WidthUpBtn).onClick = delegate (GameObject obj) { OnAddWidthBtn(0.01f); };
            UIEventListener.Get(m_WidthDnBtn).onClick = delegate (GameObject obj) { OnAddWidthBtn(-0.01f); };
            UIEventListener.Get(m_LengthUpBtn).onClick = delegate (GameObject obj) { OnAddLengthBtn(0.01f); };
            UIEventListener.Get(m_LengthDnBtn).onClick = delegate (GameObject obj) { OnAddLengthBtn(-0.01f); };

            // Pressing a slider opens one action and OnSliderButtonUp closes it, so a whole drag
            // with many value changes becomes a single action.
            UIEventListener.Get(m_SliderLength.gameObject).onDown = delegate (GameObject obj) { this.BeginAction<PillarPropertyChangeAction>(); };
            UIEventListener.Get(m_SliderLength.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_SliderHeight.gameObject).onDown = delegate (GameObject obj) { this.BeginAction<PillarPropertyChangeAction>(); };
            UIEventListener.Get(m_SliderHeight.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_SliderWidth.gameObject).onDown = delegate (GameObject obj) { this.BeginAction<PillarPropertyChangeAction>(); };
            UIEventListener.Get(m_SliderWidth.gameObject).onUp = OnSliderButtonUp;
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            this.EndAction();
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Stops notifications from reaching a hidden panel; InitData adds the observer again.
            if (m_Pillar != null)
                m_Pillar.RemoveObserver(this);
        }

        public void InitData()
        {
            m_Pillar = TSingleton<PillarOperation>.Instance().GetCurrentPillar();

            // With no current pillar the controls keep their previous values and nothing is
            // observed.
            if (m_Pillar == null)
                return;

            // Each Init method detaches its control handlers before writing slider and text
            // values, then reattaches them, so filling the controls does not run the change
            // handlers.
            InitLength();
            InitWidth();
            InitHeight();

            m_Pillar.AddObserver(this);
        }

        #region Height
        private void InitHeight()
        {
            // Without this, setting the slider value below would run HeightValueCheck and write
            // the clamped value back into the pillar.
            this.ClearHeightListener();

            Floor floor = m_Pillar.GetOwner<Floor>();
            float height = m_Pillar.GetHeight();

            if (floor != null)
            {
                // The displayed height is limited to the owning floor's height; for example, a
                // floor of 3 and a pillar of 3.5 show 3. With no owning floor the slider keeps its
                // existing range.
                height = Mathf.Clamp(height, 0, floor.GetHeight());
                float maxsize = floor.GetHeight();
                m_SliderHeight.maxValue = maxsize;
                m_SliderHeight.minValue = 0;
            }
            m_SliderHeight.value = height;
            m_txtHeight.GetComponent<EmInputField>().SetText(height);

            AddHeightListener();
        }

        private void AddHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnSetHeightText);
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, HeightValueCheck);
        }

        /// <summary>
        /// Passing null to the listener helpers is how the Init methods detach these handlers while
        /// they fill the controls.
        /// </summary>
        private void ClearHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, null);
        }

        private void OnAddHeightBtn(float fDelta)
        {
            float supportScaleY = m_Pillar.GetScale().y;
            // Height is rebuilt as body size times the y scale plus the other part, then stepped;
            // for example, body 2.5, scale 1.2, other 0.1 and delta 0.01 give 3.11. This is scaled
            // by UNIT_RATIO into text units.
            float noScaleHeight = m_Pillar.GetBodySizeY() * supportScaleY + m_Pillar.GetOtherSizeY() + fDelta;
            float height = noScaleHeight;

            string strValue = (height * DefaultProperty.UNIT_RATIO).ToString();
            OnSetHeightText(strValue);
        }

        void OnSetHeightText(string strValue)
        {
            // The 0.001 added to the floor height lets a value equal to the floor height pass
            // despite float rounding. Both bounds are compared in text units, meaning after
            // multiplying by UNIT_RATIO.
            float floorHeight = m_Pillar.GetOwner<Floor>().GetHeight() + 0.001f;
            float fNewValue = 0;
            if (float.TryParse(strValue, out fNewValue) &&
                fNewValue <= floorHeight * DefaultProperty.UNIT_RATIO &&
                fNewValue >= m_SliderHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                // Setting the slider inside DoAction runs HeightValueCheck, which updates the
                // pillar, so the edit is recorded as one action.
                this.DoAction<PillarPropertyChangeAction>(() =>
                {
                    m_SliderHeight.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
            else
            {
                // Unparsable or out-of-range input restores the field to the current slider value.
                m_txtHeight.GetComponent<EmInputField>().SetText(m_SliderHeight.value);                
            }
        }

        private void HeightValueCheck(float fValue)
        {
            // Every height change arrives here, whether from a drag or from the slider assignment
            // in OnSetHeightText.
            m_Pillar.SetHeight(fValue);
            m_txtHeight.GetComponent<EmInputField>().SetText(fValue);
        }
        #endregion

        #region Width
        private void InitWidth()
        {
            ClearWidthListener();

            // Unlike height, no floor-based clamp or range is applied; the slider keeps its
            // configured range and limits the value to it.
            float fWidth = m_Pillar.GetWidth();
            m_SliderWidth.value = fWidth;
            m_txtWidth.GetComponent<EmInputField>().SetText(fWidth);

            AddWidthListener();
        }

        private void AddWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnSetWidthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, WidthValueCheck);
        }

        private void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, null);
        }

        private void OnAddWidthBtn(float fDelta)
        {
            float supportScaleX = m_Pillar.GetScale().x;
            // Width is the spawn size's x times the x scale, with no extra part added as height
            // has.
            float noScaleWidth = m_Pillar.GetSpawnInfo().GetSize().x * supportScaleX + fDelta;
            float width = noScaleWidth;

            string strValue = (width * DefaultProperty.UNIT_RATIO).ToString();
            OnSetWidthText(strValue);
        }

        private void WidthValueCheck(float fValue)
        {
            m_Pillar.SetWidth(fValue);
            m_txtWidth.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnSetWidthText(string strValue)
        {
            float fNewValue = 0;
            // Both bounds allow 0.001 of slack in text units. With a ratio of 100 and a maximum of
            // 5, 500.0005 passes and 500.002 fails.
            if (float.TryParse(strValue, out fNewValue)
                && (fNewValue - m_SliderWidth.maxValue * DefaultProperty.UNIT_RATIO) <= 0.001f
                && (m_SliderWidth.minValue * DefaultProperty.UNIT_RATIO - fNewValue) <= 0.001f
                )
            {
                this.DoAction<PillarPropertyChangeAction>(() =>
                {
                    m_SliderWidth.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
            else
            {
                // Rejected input resets the field to the slider value.
                m_txtWidth.GetComponent<EmInputField>().SetText(m_SliderWidth.value);
            }
        }
        #endregion

        #region Length
        private void InitLength()
        {
            ClearLengthListener();

            // Filled with its listeners detached, in the same way as width.
            float fLength = m_Pillar.GetLength();
            m_SliderLength.value = fLength;
            m_txtLength.GetComponent<EmInputField>().SetText(fLength);

            AddLengthListener();
        }

        private void AddLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, OnSetLengthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, LengthValueCheck);
        }

        private void ClearLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, null);
        }

        private void OnAddLengthBtn(float fDelta)
        {
            float supportScaleZ = m_Pillar.GetScale().z;
            // Length is the spawn size's z times the z scale, then stepped by fDelta.
            float noScaleLength = m_Pillar.GetSpawnInfo().GetSize().z * supportScaleZ + fDelta;
            float length = noScaleLength;

            string strValue = (length * DefaultProperty.UNIT_RATIO).ToString();
            OnSetLengthText(strValue);
        }

        void OnSetLengthText(string strValue)
        {
            float fNewValue = 0;
            // This range check matches the width check, with the same 0.001 slack at each end.
            if (float.TryParse(strValue, out fNewValue)
                && (fNewValue - m_SliderLength.maxValue * DefaultProperty.UNIT_RATIO) <= 0.001f
                && (m_SliderLength.minValue * DefaultProperty.UNIT_RATIO - fNewValue) <= 0.001f
                )
            {
                // The slider assignment runs LengthValueCheck inside the action.
                this.DoAction<PillarPropertyChangeAction>(() =>
                {
                    m_SliderLength.value = fNewValue / DefaultProperty.UNIT_RATIO;
                });
            }
            else
            {
                m_txtLength.GetComponent<EmInputField>().SetText(m_SliderLength.value);
            }
        }

        private void LengthValueCheck(float fValue)
        {
            // Every length change arrives here, whether from a drag or from the slider assignment
            // in OnSetLengthText.
            m_Pillar.SetLength(fValue);
            m_txtLength.GetComponent<EmInputField>().SetText(fValue);
        }
        #endregion

        // 操作类
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            // The begin, change and end order makes one action out of a single edit; Begin must
            // come first so that the observer is detached before the pillar changes.
            this.BeginAction<T>();
            action();
            this.EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // Removing the observer first stops the pillar's own change notifications from
            // refilling the controls while the view is editing it.
            m_Pillar.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_Pillar);
        }

        private void EndAction()
        {
            // Draw2DView's UpdateUndoRedo is passed to End as a callback; the observer is added
            // back only afterwards.
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_Pillar.AddObserver(this);
        }

        // Notify
        public void OnNotify(object sender, ObservedEvent e)
        {
            // The check compares exact types, so only PillarPropertyChanged itself triggers a
            // refill of all three controls from the pillar.
            if (e.GetType() == typeof(PillarPropertyChanged))
            {
                InitLength();
                InitWidth();
                InitHeight();
            }
        }

        // 输入
        public override bool OnLButtonDown(Vector3 pos)
        {
            // Returns true when the point lies over this panel and false otherwise; the other
            // mouse handlers below behave the same way.
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        // 键盘事件
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Delete removes the pillar and Escape hides this panel through UIHelper; either way
            // the method returns false.
            if (key == KeyCode.Delete)
            {
                OnDelete();
            }
            else if (key == KeyCode.Escape)
            {
                TSingleton<UIHelper>.Instance().ShowPillarEditBox(false);
            }

            return false;
        }

        void OnDelete()
        {
            if (m_Pillar != null)
            {
                // The selection is cleared first, then the pillar is removed through
                // PillarOperation and a PillarDeleteAction is recorded for it.
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();

                TSingleton<PillarOperation>.Instance().DeletePillar(m_Pillar);
                PillarDeleteAction.DoAction(m_Pillar);
            }
        }
    }
}
