/*
 * Side panel that edits the length, width and rotation of the current flue through three sliders,
 * their text boxes and step buttons. InitData loads the flue, fills every control and subscribes
 * the panel as an observer. Each user edit ends up setting a slider value, and that slider's
 * value-changed listener writes the new value to the flue. Edits are wrapped in a
 * BeginAction/EndAction pair, which records one undo step and unsubscribes the panel while it
 * runs. When the flue is changed elsewhere, OnNotify reloads all three controls from it.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Implements IObserver so the flue can push FluePropertyChanged events back into the panel.
    /// </summary>
    class FlueEditView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField]
        Slider m_SliderLength;
        [SerializeField]
        Slider m_SliderWidth;
        [SerializeField]
        Slider m_SliderRotate;
        [SerializeField]
        GameObject m_LengthUpBtn;
        [SerializeField]
        GameObject m_LengthDnBtn;
        [SerializeField]
        GameObject m_WidthUpBtn;
        [SerializeField]
        GameObject m_WidthDnBtn;
        [SerializeField]
        GameObject m_RotateUpBtn;
        [SerializeField]
        GameObject m_RotateDnBtn;
        [SerializeField]
        GameObject m_txtLength;
        [SerializeField]
        GameObject m_txtWidth;
        [SerializeField]
        GameObject m_txtRotate;

        /// <summary>
        /// Set only by InitData and null before that; most handlers use it without a null check, so
        /// InitData has to run before the controls are touched.
        /// </summary>
        Flue m_Flue;

        protected override void PostInit()
        {
            base.PostInit();
            // Buttons step a slider by 0.01 for length and width and by 1 for rotation. Unity's
            // Slider clamps the value to its range, so a step at a limit changes nothing and
            // writes nothing to the flue.
            UIEventListener.Get(m_LengthUpBtn).onClick = (GameObject obj) => OnAddLengthBtn(0.01f);
            UIEventListener.Get(m_LengthDnBtn).onClick = (GameObject obj) => OnAddLengthBtn(-0.01f);
            UIEventListener.Get(m_WidthUpBtn).onClick = (GameObject obj) => OnAddWidthBtn(0.01f);
            UIEventListener.Get(m_WidthDnBtn).onClick = (GameObject obj) => OnAddWidthBtn(-0.01f);
            UIEventListener.Get(m_RotateUpBtn).onClick = (GameObject obj) => OnAddRotateBtn(1f);
            UIEventListener.Get(m_RotateDnBtn).onClick = (GameObject obj) => OnAddRotateBtn(-1f);

            //长度
            UIEventListener.Get(m_SliderLength.gameObject).onDown = (GameObject obj) => BeginAction<FluePropertyChangeAction>();
            // Press opens an undo action and release closes it, so a whole drag becomes one undo
            // step. Every intermediate value still reaches the flue through the value-changed
            // listener.
            UIEventListener.Get(m_SliderLength.gameObject).onUp = OnSliderButtonUp;
            //宽度
            UIEventListener.Get(m_SliderWidth.gameObject).onDown = (GameObject obj) => BeginAction<FluePropertyChangeAction>();
            UIEventListener.Get(m_SliderWidth.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderRotate.gameObject).onDown = (GameObject obj) => BeginAction<FluePropertyChangeAction>();
            UIEventListener.Get(m_SliderRotate.gameObject).onUp = OnSliderButtonUp;
        }

        void OnSliderButtonUp(GameObject obj)
        {
            // Closes the action that the slider's onDown opened.
            EndAction();
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Only unsubscribes. m_Flue keeps its reference until the next InitData.
            if (m_Flue != null)
            {
                m_Flue.RemoveObserver(this);
            }
        }

        public void InitData()
        {
            m_Flue = FlueOperation.Instance().GetCurrentFlue();
            if (m_Flue != null)
            {
                InitWidth();
                InitLength();
                InitRotate();

                // Subscribed only after the controls are filled, so no notification arrives while
                // they are half set up.
                m_Flue.AddObserver(this);
            }
        }

        void InitLength()
        {
            // Listeners are removed before the slider is assigned, so this assignment does not
            // fire LengthValueCheck and write the same size back to the flue. They are restored
            // afterwards.
            ClearLengthListener();
            Vector2 size = m_Flue.GetSize();
            m_SliderLength.value = size.x;
            m_txtLength.GetComponent<EmInputField>().SetText(size.x);
            AddLengthListener();
        }

        void AddLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, OnSetLengthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, LengthValueCheck);
        }

        void ClearLengthListener()
        {
            // Passing null clears the handler for the control.
            UIEventListener.AddInputOnEndEdit(m_txtLength, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, null);
        }

        void LengthValueCheck(float fValue)
        {
            // Replaces only x and keeps the current width from the flue.
            Vector2 size = m_Flue.GetSize();
            m_Flue.SetSize(new Vector2(fValue, size.y));
            m_txtLength.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnSetLengthText(string strValue)
        {
            float fNewValue = 0f;
            // Text is checked against the slider range scaled by UNIT_RATIO. For example, if the
            // ratio were 10 and the range were 1 to 5, 30 would be accepted and stored as slider
            // 3, while 60 or unparsable text would be rejected and the box reset to the flue's x.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderLength.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderLength.minValue * DefaultProperty.UNIT_RATIO)
            {
                float fVal = m_Flue.GetSize().x;
                m_txtLength.GetComponent<EmInputField>().SetText(fVal);
            }
            else
            {
                DoAction<FluePropertyChangeAction>(() =>
                {
                    // Assigning the slider fires LengthValueCheck inside the action, so the size
                    // change is recorded as one undo step.
                    m_SliderLength.value = (fNewValue / DefaultProperty.UNIT_RATIO);
                });
            }
        }

        void OnAddLengthBtn(float fDelta)
        {
            DoAction<FluePropertyChangeAction>(() =>
            {
                m_SliderLength.value += fDelta;
            });
        }

        void InitWidth()
        {
            ClearWidthListener();
            Vector2 size = m_Flue.GetSize();
            m_SliderWidth.value = size.y;
            m_txtWidth.GetComponent<EmInputField>().SetText(size.y);
            AddWidthListener();
        }

        void AddWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnSetWidthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, WidthValueCheck);
        }

        void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, null);
        }

        void OnSetWidthText(string strValue)
        {
            float fNewValue = 0f;
            // Same scaled range check as length, applied to width against the flue's y.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderWidth.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderWidth.minValue * DefaultProperty.UNIT_RATIO)
            {
                float fVal = m_Flue.GetSize().y;
                m_txtWidth.GetComponent<EmInputField>().SetText(fVal);
            }
            else
            {
                DoAction<FluePropertyChangeAction>(() =>
                {
                    m_SliderWidth.value = (fNewValue / DefaultProperty.UNIT_RATIO);
                });
            }
        }

        void WidthValueCheck(float fValue)
        {
            Vector2 size = m_Flue.GetSize();
            // Replaces only y and keeps the current length.
            m_Flue.SetSize(new Vector2(size.x, fValue));
            m_txtWidth.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnAddWidthBtn(float fDelta)
        {
            DoAction<FluePropertyChangeAction>(() =>
            {
                m_SliderWidth.value += fDelta;
            });
        }

        void InitRotate()
        {
            ClearRotateListener();
            float fAngle = m_Flue.GetAngle();
            m_SliderRotate.value = fAngle;
            // Init shows the angle with no decimals, while RotateValueCheck and the reject path
            // write the full float text.
            m_txtRotate.GetComponent<InputField>().text = fAngle.ToString("f0");
            AddRotateListener();
        }

        void AddRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, OnSetRotateText);
            UIEventListener.AddSliderOnValueChanged(m_SliderRotate.gameObject, RotateValueCheck);
        }

        void ClearRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderRotate.gameObject, null);
        }

        void RotateValueCheck(float fValue)
        {
            m_Flue.SetAngle(fValue);
            m_txtRotate.GetComponent<InputField>().text = fValue.ToString();
        }

        void OnSetRotateText(string strValue)
        {
            float fNewValue = 0f;
            // Unlike length and width, the angle is compared with the slider range directly,
            // without UNIT_RATIO.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderRotate.maxValue || fNewValue < m_SliderRotate.minValue)
            {
                float fVal = m_Flue.GetAngle();
                m_txtRotate.GetComponent<InputField>().text = fVal.ToString();
            }
            else
            {
                DoAction<FluePropertyChangeAction>(() =>
                {
                    m_SliderRotate.value = fNewValue;
                });
            }
        }

        void OnAddRotateBtn(float fDelta)
        {
            DoAction<FluePropertyChangeAction>(() =>
            {
                m_SliderRotate.value += fDelta;
            });
        }

        /// <summary>
        /// Runs a value change between Begin and End so that it forms a single undo entry. The
        /// callback runs synchronously.
        /// </summary>
        void DoAction<T>(System.Action action)
            where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        void BeginAction<T>()
            where T : ActionBase, new()
        {
            // Unsubscribes first, so notifications caused by SetSize or SetAngle during the action
            // do not reach OnNotify. OnNotify would otherwise clear and reassign the listeners and
            // slider values mid-change.
            m_Flue.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_Flue);
        }

        void EndAction()
        {
            // Draw2DView's UpdateUndoRedo is passed as the completion callback, and observing
            // resumes afterwards. Calling this without a matching BeginAction leaves the panel
            // subscribed twice, unless AddObserver ignores duplicates.
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_Flue.AddObserver(this);
        }

        //刷新界面
        public void OnNotify(System.Object sender, ObservedEvent e)
        {
            // Exact type comparison, so any other event type, subclasses included, is ignored.
            if (e.GetType() == typeof(FluePropertyChanged))
            {
                // Each Init call detaches its listeners before setting the controls, so reloading
                // does not write back into the flue.
                InitLength();
                InitWidth();
                //旋转
                InitRotate();
            }
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // A left press inside the panel's rect is reported as handled (true). A press outside
            // returns false so other handlers can use it.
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

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Delete removes the flue and Escape hides this edit box. Both paths still return
            // false, and so does any other key.
            if (key == KeyCode.Delete)
            {
                OnDelete();
            }
            else if (key == KeyCode.Escape)
            {
                UIHelper.Instance().ShowFlueEditBox(false);
            }

            return false;
        }

        void OnDelete()
        {
            if (m_Flue != null)
            {
                // The 2D view's selection is cleared before the delete action runs.
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
                FlueDeleteAction.DoAction(m_Flue);
            }
        }
    }
}
