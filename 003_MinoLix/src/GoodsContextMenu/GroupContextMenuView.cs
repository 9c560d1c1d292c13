/*
 * Drives the side panel for a selected object group: it loads the group's name, axis angle and
 * height above the current floor's start into an input field and two sliders, and writes edits
 * back to the group. Slider drags, step buttons and typed values each run inside a begin/end
 * action on the 3D ActionManager, so each edit becomes one undo step. The view stops observing the
 * group during that action. When the group is rotated, moved or unselected elsewhere, OnNotify
 * refreshes the matching control or hides the menu. Control listeners are detached before controls
 * are filled from the group and reattached afterwards, so refreshing never writes back to the
 * group.
 */
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.GoodsContextMenu
{
    class GroupContextMenuView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField]
        private Slider m_RotateSlider;
        [SerializeField]
        private Slider m_GroundHeightSlider;
        [SerializeField]
        private GameObject m_goRotateSlider;
        [SerializeField]
        private GameObject m_goGroundHeightSlider;
        [SerializeField]
        private GameObject m_RotateUpBtn;
        [SerializeField]
        private GameObject m_RotateDnBtn;
        [SerializeField]
        private GameObject m_GroundHeightUpBtn;
        [SerializeField]
        private GameObject m_GroundHeightDnBtn;
        [SerializeField]
        private GameObject m_txtRotate;
        [SerializeField]
        private GameObject m_txtGroundHeight;
        [SerializeField]
        private GameObject m_EditBtn;
        [SerializeField]
        private GameObject m_EditInputField;
        /// <summary>
        /// Static, so every instance shares it. OnShow sets it from the first selected object, and
        /// it is null when that object is not an ObjectGroup.
        /// </summary>
        public static MinoLix.Game.ObjectGroup m_Current;

        /// <summary>
        /// When the selection isn't a group, an error is logged and InitData is skipped, so neither
        /// the controls nor the observer are set up.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            m_Current = SelectionManager.Instance().Selected0 as MinoLix.Game.ObjectGroup;
            if (m_Current == null)
            {
                Debug.LogError("m_Current == null");
                return;
            }
            InitData();
        }
        protected override void PostInit()
        {
            base.PostInit();

            m_Model = UIController.Instance().GetModel<Edit3DView>() as Edit3DModel;

            // Rotation steps by 5 degrees (the slider value feeds Quaternion.AngleAxis) and height
            // steps by 0.1 slider units; each step is its own undo action.
            UIEventListener.Get(m_RotateUpBtn).onClick = (GameObject obj) =>
            {
                OnAddRotateBtn(5f);
            };
            UIEventListener.Get(m_RotateDnBtn).onClick = (GameObject obj) =>
            {
                OnAddRotateBtn(-5f);
            };
            UIEventListener.Get(m_GroundHeightUpBtn).onClick = (GameObject obj) =>
            {
                OnAddGroundHeightBtn(0.1f);
            };
            UIEventListener.Get(m_GroundHeightDnBtn).onClick = (GameObject obj) =>
            {
                OnAddGroundHeightBtn(-0.1f);
            };

            // Pressing a slider opens an action and releasing it closes that action, so a whole
            // drag, with all its value changes, becomes one undo step.
            UIEventListener.Get(m_goRotateSlider).onDown = (GameObject obj) =>
            {
                BeginAction<Spawn3DRotateAction>();
            };
            UIEventListener.Get(m_goRotateSlider).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_goGroundHeightSlider).onDown = (GameObject obj) =>
            {
                BeginAction<Spawn3DMoveAction>();
            };
            UIEventListener.Get(m_goGroundHeightSlider).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_EditBtn).onClick = OnClickEditNameBtn;

            UIEventListener.AddInputOnEndEdit(m_EditInputField, OnSetNameText);
        }
        /// <summary>
        /// Reports the click as handled when it lands inside the panel, so it isn't also treated as
        /// a click in the scene.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(GetPositionPanel(), pos))
            {
                return true;
            }
            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(GetPositionPanel(), pos))
            {
                return true;
            }
            return false;
        }

        void InitData()
        {
            ClearListener();

            if (m_Current != null)
            {
                SetValues(true);
            }

            AddListener();

            if (m_Current != null)
            {
                m_Current.AddObserver(this);
            }
        }
        void SetValues(bool bGetBussinessInfo)
        {
            m_EditInputField.GetComponent<InputField>().text = m_Current.DataInfo.Name;
            UpdateRotate();
            UpdateDistance();
        }
        void UpdateRotate()
        {
            m_RotateSlider.value = m_Current.GetAxisAngle();
            m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
        }
        /// <summary>
        /// The maximum is the floor height minus the group's scaled y size, which keeps the group's
        /// top under the floor height. maxValue is set before value because Unity's Slider clamps
        /// value to its range, so an out-of-range position shows as the clamped value.
        /// </summary>
        void UpdateDistance()
        {
            Floor CurrentFloor = House.Instance().GetCurrentFloor();
            SpawnInfo spInfo = m_Current.GetSpawnInfo();
            //带有物件的位置和大小
            Vector3 pos = m_Current.GetPosition();
            //地面的高度
            float fGroundHeight = CurrentFloor.GetHeight();
            // wall starts on
            float fRelativeHeight = CurrentFloor.GetStartHeight();

            Vector3 sizeObj = spInfo.GetSize();
            Vector3 rltScaleParent = m_Current.GetAbsScale();
            float fSelfYSize = sizeObj.y * rltScaleParent.y;

            // set height slider max Value.
            m_GroundHeightSlider.maxValue = fGroundHeight - fSelfYSize;
            m_GroundHeightSlider.minValue = 0;

            PlaceType ptType = spInfo.GetPlaceType();
            // Wall and ceiling types also subtract their scaled height. With start height 3, size
            // y 0.5 at scale 1 and position y 5.5, a ceiling item shows 2.0; a floor item at y 3.2
            // shows 0.2.
            switch (ptType)
            {
                case PlaceType.Wall:
                case PlaceType.DropCeiling:
                case PlaceType.Ceiling:
                    m_GroundHeightSlider.value = pos.y - fRelativeHeight - fSelfYSize;
                    break;
                default:
                    m_GroundHeightSlider.value = pos.y - fRelativeHeight;
                    break;
            }
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
        }
        /// <summary>
        /// RemoveAllListeners drops only listeners added in code, which covers all that AddListener
        /// adds; the end-edit handlers are detached by passing null.
        /// </summary>
        void ClearListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, null);
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
            m_RotateSlider.onValueChanged.RemoveAllListeners();
            m_GroundHeightSlider.onValueChanged.RemoveAllListeners();
        }
        void AddListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, OnSetRotateText);
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnSetGroundHeightText);
            m_RotateSlider.onValueChanged.AddListener((float a) =>
            {
                RotateValueChangeCheck();
            });
            m_GroundHeightSlider.onValueChanged.AddListener((float a) =>
            {
                GroundHeightValueCheck();
            });
        }
        void OnSetNameText(string strValue)
        {
            m_Current.DataInfo.Name = strValue;
        }
        void OnClickEditNameBtn(GameObject go)
        {
            m_Current.DataInfo.Name = m_EditInputField.GetComponent<InputField>().text;
        }
        void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }
        /// <summary>
        /// Unparsable or out-of-range text is rejected by writing the slider's current value back
        /// into the field. A valid value is set on the slider inside an action, and the
        /// onValueChanged listener then rotates the group, so the edit is recorded as one undo
        /// step.
        /// </summary>
        void OnSetRotateText(string strValue)
        {
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_RotateSlider.maxValue || fNewValue < m_RotateSlider.minValue)
            {
                m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString();
                return;
            }
            DoAction<Spawn3DRotateAction>(() =>
            {
                m_RotateSlider.value = fNewValue;
            });
        }
        /// <summary>
        /// The field holds height in display units. The slider bounds are multiplied by
        /// DefaultProperty.UNIT_RATIO for the range check, and an accepted value is divided by it
        /// before it reaches the slider. With a slider max of 2.5, input above 2.5 × UNIT_RATIO is
        /// refused.
        /// </summary>
        void OnSetGroundHeightText(string strValue)
        {
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_GroundHeightSlider.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_GroundHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
                return;
            }
            DoAction<Spawn3DMoveAction>(() =>
            {
                m_GroundHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        void RotateValueChangeCheck()
        {
            if (m_Current != null)
            {
                // Only the difference between the slider and the group's current axis angle is
                // applied, about the group's rotate axis and on top of its existing rotation. With
                // an angle of 30 and a slider value of 45, the group turns a further 15 degrees.
                Quaternion faceQua = Quaternion.AngleAxis(m_RotateSlider.value - m_Current.GetAxisAngle(), m_Current.GetRotateAxis()) * m_Current.GetRotation();
                m_Current.SetRotation(faceQua);
                m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
                House.Instance().MarkDirty(true);
            }
        }
        /// <summary>
        /// Inverse of the mapping in UpdateDistance: the slider value plus the floor's start
        /// height, plus the scaled size for wall and ceiling types. The x and z coordinates are
        /// kept.
        /// </summary>
        void GroundHeightValueCheck()
        {
            if (m_Current != null)
            {
                Floor CurrentFloor = House.Instance().GetCurrentFloor();
                SpawnInfo spInfo = m_Current.GetSpawnInfo();
                // wall starts on
                float fRelativeHeight = CurrentFloor.GetStartHeight();

                Vector3 sizeObj = spInfo.GetSize();
                Vector3 rltScaleParent = m_Current.GetAbsScale();
                float fSelfYSize = sizeObj.y * rltScaleParent.y;

                float fCalcYPos = 0f;
                PlaceType ptType = spInfo.GetPlaceType();
                switch (ptType)
                {
                    case PlaceType.Wall:
                    case PlaceType.DropCeiling:
                    case PlaceType.Ceiling:
                        fCalcYPos = m_GroundHeightSlider.value + fRelativeHeight + fSelfYSize;
                        break;
                    default:
                        fCalcYPos = m_GroundHeightSlider.value + fRelativeHeight;
                        break;
                }
                Vector3 posOri = m_Current.GetPosition();
                m_Current.SetPosition(new Vector3(posOri.x, fCalcYPos, posOri.z));
                House.Instance().MarkDirty(true);
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
            }
        }
        /// <summary>
        /// A step past either bound is dropped rather than clamped, so a value 3 below the maximum
        /// does not move on a +5 step.
        /// </summary>
        void OnAddRotateBtn(float fDelta)
        {
            float fNewAngle = m_RotateSlider.value + fDelta;
            if (fNewAngle > m_RotateSlider.maxValue || fNewAngle < m_RotateSlider.minValue)
                return;
            DoAction<Spawn3DRotateAction>(() =>
            {
                m_RotateSlider.value = fNewAngle;
            });
        }
        void OnAddGroundHeightBtn(float fDelta)
        {
            float fNewAngle = m_GroundHeightSlider.value + fDelta;
            if (fNewAngle > m_GroundHeightSlider.maxValue || fNewAngle < m_GroundHeightSlider.minValue)
                return;
            DoAction<Spawn3DMoveAction>(() =>
            {
                m_GroundHeightSlider.value = fNewAngle;
            });
        }

        // Action
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            // Whatever the action body changes, including the group update its slider listener
            // triggers, falls between Begin and End and forms one undo step.
            BeginAction<T>();
            action();
            EndAction();
        }
        /// <summary>
        /// Observation stops first, so notifications from the view's own edit don't refresh the
        /// controls mid-edit.
        /// </summary>
        private void BeginAction<T>() where T : ActionBase, new()
        {
            m_Current.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_3D).Begin<T>(m_Current);
        }
        /// <summary>
        /// Passes the main Edit3DView's UpdateUndoRedo as the completion callback, then resumes
        /// observing. Each BeginAction must be paired with this call, or the view stays detached
        /// from the group.
        /// </summary>
        private void EndAction()
        {
            ActionManager.Get(ActionType.AMT_3D).End(
                ((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo)
            );

            m_Current.AddObserver(this);
        }

        #region IObserver

        /// <summary>
        /// Event types are matched exactly, so subclasses of these events are ignored. An unselect
        /// event hides the menu instead of refreshing it.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            ClearListener();

            var e_type = e.GetType();
            if (e_type == typeof(Spawn3DRotated))
            {
                UpdateRotate();
            }
            else if (e_type == typeof(Spawn3DMoved))
            {
                UpdateDistance();
            }
            else if (e_type == typeof(Spawn3DUnselected))
            {
                UIHelper.Instance().ShowGroupContextMenu(false);
            }


            AddListener();
        }

        #endregion IObserver

    }
}
