/*
 * Lets the user edit the height and yaw of the selected object group on the current floor. On
 * show, the panel takes the group from the selection and measures how far the group's highest
 * child sits above the group's own position. It then fills two linked height sliders, a rotation
 * slider and two input fields. Each slider drag runs between a begin and an end action, so one
 * gesture becomes one undoable step. Typed values go through DoAction instead. The panel also
 * observes the group and refreshes its controls when the group is moved or rotated elsewhere.
 */
using System;
using MinoLix.Core;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

namespace MinoLix.LightsEdit {
    internal class LightsHeightPanelView : AbstractSidePanelViewPresenter, IObserver {
        [SerializeField]
        private Slider m_LightsHeightSlider;
        [SerializeField]
        private Slider m_LightsRotSlider;
        [SerializeField]
        private InputField m_LightsHeightInputField;
        [SerializeField]
        private InputField m_LightsRotInputField;
        [SerializeField]
        private Slider m_LightsHeightShowSlider;
        [SerializeField]
        private GameObject m_CloseBtn;

        /// <summary>
        /// Static, so the selected group is shared by any instance of this panel; it is set in
        /// OnShow and read by every handler below.
        /// </summary>
        static ObjectGroup m_CurrentGroup;
        /// <summary>
        /// Vertical distance from the group's position up to its highest child; the height controls
        /// measure that top point above the floor start, not the group position itself.
        /// </summary>
        private float m_MaxHeightDif;

        protected override void PostInit()
        {
            base.PostInit();

            // Both height sliders start a move action on press and the rotation slider starts a
            // rotate action; all three end the action on release.
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;

            UIEventListener.Get(m_LightsHeightSlider.gameObject).onDown = OnMoveDown;
            UIEventListener.Get(m_LightsHeightSlider.gameObject).onUp = OnMoveUp;

            UIEventListener.Get(m_LightsHeightShowSlider.gameObject).onDown = OnMoveDown;
            UIEventListener.Get(m_LightsHeightShowSlider.gameObject).onUp = OnMoveUp;

            UIEventListener.Get(m_LightsRotSlider.gameObject).onDown = OnRotMoveDown;
            UIEventListener.Get(m_LightsRotSlider.gameObject).onUp = OnMoveUp;
        }

        protected override void OnShow()
        {
            base.OnShow();
            m_CurrentGroup = SelectionManager.Instance().Selected0 as ObjectGroup;
            // If the selection is not an ObjectGroup, nothing is bound or observed and the
            // controls keep whatever values they had.
            if (m_CurrentGroup == null)
            {
                Debug.LogError("m_Current == null");
                return;
            }

            // Must run before InitUI, which adds this offset to the height it shows.
            m_MaxHeightDif = GetMaxYDiffGroup(m_CurrentGroup);

            AddListenerEvent();

            InitUI();

            m_CurrentGroup.AddObserver(this);
        }

        protected override void OnHide()
        {
            base.OnHide();
            ClearListenerEvent();

            if (m_CurrentGroup != null)
            {
                m_CurrentGroup.RemoveObserver(this);
            }
        }

        /// <summary>
        /// 初始化ui
        /// </summary>
        void InitUI()
        {
            var curFloor = House.Instance().GetCurrentFloor();
            m_LightsHeightShowSlider.maxValue = curFloor.GetHeight();
            m_LightsHeightSlider.maxValue = curFloor.GetHeight();
            m_LightsRotSlider.maxValue = 360.0f;
            m_LightsHeightShowSlider.minValue = 0f;
            m_LightsHeightSlider.minValue = 0f;
            m_LightsRotSlider.minValue = 0f;
            // Example: group y 3.2, floor start 3.0, offset 0.5 gives a height of 0.7.
            var height = m_CurrentGroup.GetPosition().y - curFloor.GetStartHeight() + m_MaxHeightDif;
            m_LightsHeightShowSlider.value = height;
            m_LightsHeightSlider.value = height;
            var rot = m_CurrentGroup.GetAxisAngle();
            m_LightsRotSlider.value = rot;
            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(height);
            m_LightsRotInputField.text = rot.ToString("f0");
        }

        /// <summary>
        /// 绑定事件
        /// </summary>
        private void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightSlider.gameObject, OnLightsSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightShowSlider.gameObject, OnLightsSliderShowValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_LightsRotSlider.gameObject, OnLightsRotSliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_LightsHeightInputField.gameObject, OnLightsInputField);
            UIEventListener.AddInputOnEndEdit(m_LightsRotInputField.gameObject, OnlightsRotInputField);
        }

        /// <summary>
        /// 解绑事件
        /// </summary>
        private void ClearListenerEvent()
        {
            // Each control is given null here to unbind it; OnHide and OnNotify rely on this
            // before and after refreshing the controls.
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightShowSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_LightsHeightInputField.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_LightsRotSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_LightsRotInputField.gameObject, null);
        }

        /// <summary>
        /// 输入框事件
        /// </summary>
        private void OnLightsInputField(string value)
        {
            float fNewValue = 0.0f;
            // The field shows display units: the allowed range is the slider range times
            // UNIT_RATIO. An unparsable or out-of-range entry restores the field from the slider.
            if (!float.TryParse(value, out fNewValue) || fNewValue > m_LightsHeightSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_LightsHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_LightsHeightInputField.GetComponent<EmInputField>().SetText(m_LightsHeightSlider.value);
                return;
            }
            // Assigning the slider goes through its bound value-changed handler, which moves the
            // group, all inside one move action so the edit can be undone.
            DoAction<Spawn3DMoveAction>(()=>
            {
                m_LightsHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
                m_LightsHeightShowSlider.value = m_LightsHeightSlider.value;
            });
        }

        void OnlightsRotInputField(string value)
        {
            float fNewValue = 0.0f;
            // Rotation is taken in degrees from 0 to 360 inclusive, with no unit conversion.
            if (!float.TryParse(value, out fNewValue) || fNewValue > m_LightsRotSlider.maxValue || fNewValue < m_LightsRotSlider.minValue)
            {
                m_LightsRotInputField.text = m_LightsRotSlider.value.ToString();
                return;
            }
            DoAction<Spawn3DRotateAction>(()=>
            {
                m_LightsRotSlider.value = fNewValue;
            });
        }

        void OnLightsSliderValueChanged(float fValue)
        {
            var curFloor = House.Instance().GetCurrentFloor();
            var pos = m_CurrentGroup.GetPosition();
            // Inverse of the InitUI formula: slider 0.7, floor start 3.0, offset 0.5 gives y 3.2.
            pos.y = fValue + curFloor.GetStartHeight();
            pos.y = pos.y - m_MaxHeightDif;
            m_CurrentGroup.SetPosition(pos);

            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(fValue);
            // Keeps the second height slider and the field in step with this slider.
            m_LightsHeightShowSlider.value = fValue;
        }

        private void OnLightsSliderShowValueChanged(float fValue)
        {
            var curFloor = House.Instance().GetCurrentFloor();
            var pos = m_CurrentGroup.GetPosition();
            pos.y = fValue + curFloor.GetStartHeight();
            pos.y = pos.y - m_MaxHeightDif;
            m_CurrentGroup.SetPosition(pos);

            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(fValue);
            // Mirror of the handler above, driven by the second height slider.
            m_LightsHeightSlider.value = fValue;
        }

        private void OnLightsRotSliderValueChanged(float fValue)
        {
            if (m_CurrentGroup!=null)
            {
                // Only the yaw is replaced; the x and z Euler angles of the current rotation are
                // kept.
                m_CurrentGroup.SetRotation(
                    Quaternion.Euler(m_CurrentGroup.GetRotation().eulerAngles.x,
                        fValue, m_CurrentGroup.GetRotation().eulerAngles.z));
                m_LightsRotInputField.text = m_LightsRotSlider.value.ToString("f0");
            }
        }

        float GetMaxYDiffGroup(ObjectGroup group)
        {
            // Starts at float.MinValue so any child beats it; with no children, vector.y stays
            // float.MinValue.
            Vector3 vector = new Vector3(0, float.MinValue, 0);
            var children = group.Children;
            for (int i = 0; i < children.Count; i++)
            {
                var pos = children[i].GetTransform().position;
                if (pos.y > vector.y)
                {
                    vector = pos;
                }
            }
            // The group position is read from m_CurrentGroup, not from the parameter.
            return vector.y - m_CurrentGroup.GetPosition().y;
        }

        void ClickCloseBtn(GameObject obj)
        {
            UIHelper.Instance().ShowLightsHeightPanelView(false);
        }

        void OnMoveDown(object light)
        {
            BeginAction<Spawn3DMoveAction>();
        }

        void OnRotMoveDown(object light)
        {
            BeginAction<Spawn3DRotateAction>();
        }

        void OnMoveUp(object light)
        {
            EndAction();
        }

        void UpdateRotate()
        {
            // A rotation can change which child is highest, so the offset is recomputed; the
            // height controls are not refreshed here.
            m_LightsRotSlider.value = m_CurrentGroup.GetAxisAngle();
            m_LightsRotInputField.text = m_LightsRotSlider.value.ToString("f0");
            m_MaxHeightDif = GetMaxYDiffGroup(m_CurrentGroup);
        }

        void UpdateHeight()
        {
            var curFloor = House.Instance().GetCurrentFloor();
            var height = m_CurrentGroup.GetPosition().y - curFloor.GetStartHeight() + m_MaxHeightDif;
            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(height);
            m_LightsHeightSlider.value = height;
            m_LightsHeightShowSlider.value = height;
        }

        /// <summary>
        /// Wraps a typed edit in a single begin/end pair so it records as one action.
        /// </summary>
        void DoAction<T>(Action action) where T:ActionBase,new()
        {
            BeginAction<T>();
            action.Invoke();
            EndAction();
        }

        void BeginAction<T>() where T:ActionBase,new()
        {
            // The panel stops observing during its own action, so its changes do not trigger
            // OnNotify; EndAction must follow to observe again.
            m_CurrentGroup.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_Light2D).Begin<T>(m_CurrentGroup);
        }

        void EndAction()
        {
            // Closes the action and passes the main view's UpdateRedoUndo as the callback; this
            // requires StateMainView to be a LightsEditView.
            ActionManager.Get(ActionType.AMT_Light2D).End((UIController.Instance().StateMainView as LightsEditView).UpdateRedoUndo);
            m_CurrentGroup.AddObserver(this);
        }
        public void OnNotify(object sender, ObservedEvent e)
        {
            // Handlers are unbound while the controls are updated, so writing slider values does
            // not move the group a second time.
            ClearListenerEvent();
            var type = e.GetType();
            if (type == typeof(Spawn3DRotated))
            {
                UpdateRotate();
            }else if (type== typeof(Spawn3DMoved))
            {
                UpdateHeight();
            }else if (type == typeof(Spawn3DUnselected))
            {
                // When the group is unselected, the panel hides the group context menu but stays
                // open.
                UIHelper.Instance().ShowGroupContextMenu(false);
            }
            AddListenerEvent();
        }
    }
}
