/*
 * Side panel that edits the selected wall window or door in the 2D plan: its type, rotation,
 * width, height, height above the floor and, for bay windows, how far it sticks out. InitData
 * reads the selection from the Draw2DModel, fills the type dropdown and the sliders, and registers
 * the panel as an observer of the item so that drags made elsewhere refresh the panel through
 * OnNotify. The width, height and out-size sliders hold scale factors rather than lengths. Text
 * fields and the ±0.01 buttons turn a typed length into a slider value, and the slider's change
 * handler then applies the scale to the item. Each edit runs between BeginAction and EndAction,
 * which detach the observer and record one undo step in the 2D action manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.Game.WinDoor;
using MinoLix.SidePanel;
using MinoLix.Tool;
using MinoLix.HSAction;
using MinoLix.Game;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;
using MinoLix.WebPage;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Panel presenter for one selected window or door; as an IObserver it is notified by that item
    /// while attached.
    /// </summary>
    class WinDoorEditView : AbstractSidePanelViewPresenter, IObserver
    {
        [SerializeField]
        private GameObject m_btnRotate;
        [SerializeField]
        private Dropdown m_DropDown;
        [SerializeField]
        private GameObject m_btnAddWidth;
        [SerializeField]
        private GameObject m_btnMinusWidth;
        [SerializeField]
        private GameObject m_txtWidth;
        [SerializeField]
        private GameObject m_txtHeight;
        [SerializeField]
        private GameObject m_btnAddHeight;
        [SerializeField]
        private GameObject m_btnMinusHeight;

        [SerializeField]
        private Slider m_sliderWidth;
        [SerializeField]
        private Slider m_sliderHeight;

        [SerializeField]
        private GameObject m_btnAddGroundHeight;
        [SerializeField]
        private GameObject m_btnMinusGroundHeight;
        [SerializeField]
        private GameObject m_txtGroundHeight;
        [SerializeField]
        private Slider m_sliderGroundHeight;

        [SerializeField]
        private GameObject m_btnAddOutSize;
        [SerializeField]
        private GameObject m_btnMinusOutSize;
        [SerializeField]
        private GameObject m_txtOutSize;
        [SerializeField]
        private Slider m_sliderOutSize;

        [SerializeField]
        private GameObject m_GroundHeightPanel;
        [SerializeField]
        private GameObject m_OutSizePanel;
        
        /// <summary>
        /// Item under edit, taken from the model's selection by InitEditWinDoor; null when the
        /// selection is not a WinDoorBase.
        /// </summary>
        private WinDoorBase m_EditWinDoor;
        /// <summary>
        /// Drag info of the edited item; null exactly when m_EditWinDoor is null, and InitData uses
        /// it to decide whether there is anything to edit.
        /// </summary>
        private Drag2DInfo m_DragWinDoorInfo;

        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_btnRotate).onClick = OnClickRotateBtn;

            // The width, height and out-size buttons add their delta to the current length and go
            // through the same parse-and-check path as typed input; the ground-height buttons
            // instead add it straight to the slider value.
            UIEventListener.Get(m_btnAddWidth).onClick = (GameObject obj) =>
            {
                OnAddWidthBtn(0.01f);
            };

            UIEventListener.Get(m_btnMinusWidth).onClick = (GameObject obj) =>
            {
                OnAddWidthBtn(-0.01f);
            };

            UIEventListener.Get(m_btnAddHeight).onClick = (GameObject obj) =>
            {
                OnAddHeightBtn(0.01f);
            };

            UIEventListener.Get(m_btnMinusHeight).onClick = (GameObject obj) =>
            {
                OnAddHeightBtn(-0.01f);
            };


            UIEventListener.Get(m_btnAddGroundHeight).onClick = (GameObject obj) =>
            {
                OnAddGroundHeightBtn(0.01f);
            };

            UIEventListener.Get(m_btnMinusGroundHeight).onClick = (GameObject obj) =>
            {
                OnAddGroundHeightBtn(-0.01f);
            };


            UIEventListener.Get(m_btnAddOutSize).onClick = (GameObject obj) =>
            {
                OnAddOutSizeBtn(0.01f);
            };

            UIEventListener.Get(m_btnMinusOutSize).onClick = (GameObject obj) =>
            {
                OnAddOutSizeBtn(-0.01f);
            };


            // Pressing a slider opens a drag action and releasing it closes the action, so a whole
            // slider drag becomes one undo step; the value changes in between are applied by the
            // slider listeners.
            UIEventListener.Get(m_sliderWidth.gameObject).onDown = (GameObject obj) =>
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderWidth.gameObject).onUp = OnSliderButtonUp;


            UIEventListener.Get(m_sliderHeight.gameObject).onDown = (GameObject obj) =>
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderHeight.gameObject).onUp = OnSliderButtonUp;


            UIEventListener.Get(m_sliderOutSize.gameObject).onDown = (GameObject obj) =>
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderOutSize.gameObject).onUp = OnSliderButtonUp;


            UIEventListener.Get(m_sliderGroundHeight.gameObject).onDown = (GameObject obj) =>
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderGroundHeight.gameObject).onUp = OnSliderButtonUp;
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        protected override void OnHide()
        {
            base.OnHide();

            // Detaching here stops drags of the item from rebuilding a hidden panel.
            if (null != m_EditWinDoor)
            {
                m_EditWinDoor.RemoveObserver(this);
            }
        }

        public override Vector2 GetSize()
        {
            // The panel rect is the first child, looked up on first use; the button handlers below
            // hit-test against the same m_objTransform.
            if (m_objTransform == null)
            {
                m_objTransform = this.gameObject.transform.GetChild(0) as RectTransform;
            }
            Vector2 vSize = m_objTransform.sizeDelta;

            return vSize;
        }

        /// <summary>
        /// Returns true when the press lands inside the panel rect, so the click counts as handled
        /// by the UI and not by the plan.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            //点击UI
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Same hit test for the release, so a click inside the panel is handled as a whole.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            //点击UI
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delete removes the edited item and Escape hides the panel; the method returns false for
        /// every key.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                TSingleton<UIHelper>.Instance().ShowWinDoorEditBox(false);
            }

            return false;
        }

        public void InitData()
        {
            var curModel = m_Model.Cast<Draw2DModel>();
            // Without a Draw2DModel there is no selection to read, so nothing is rebuilt and no
            // handlers change.
            if (null == curModel)
            {
                return;
            }

            InitEditWinDoor();

            // Order matters: InitType sets the dropdown and the panel size, InitUI shows the
            // type-dependent rows and fills the ground height, and InitBase fills width and
            // height. The observer is attached only after every control has been filled.
            if (null != m_DragWinDoorInfo)
            {
                InitType();
                InitUI();
                InitBase();

                m_EditWinDoor.AddObserver(this);
            }
            else
            {
                // With no window or door selected, every handler is unhooked so leftover controls
                // cannot edit a stale item.
                ClearAllListener();
            }
        }

        private void ClearAllListener()
        {
            ClearGroundHeightUIListener();
            ClearHeightUIListener();
            ClearOutSizeUIListener();
            ClearWidthListener();
            ClearTypeUIListener();
        }

        private void InitEditWinDoor()
        {
            var curModel = m_Model.Cast<Draw2DModel>();
            // The selection may be any draggable item; the `as` cast leaves m_EditWinDoor null for
            // anything that is not a WinDoorBase.
            m_EditWinDoor = curModel.SelectedDragItem as WinDoorBase;
            m_DragWinDoorInfo = null != m_EditWinDoor ? m_EditWinDoor.GetDragInfo() : null;
        }

        private void InitUI()
        {
            // Picks which optional rows are visible from the item type; only visible rows are
            // initialised, so hidden sliders keep their old values.
            switch (m_DragWinDoorInfo.m_eType)
            {
                //普通窗和落地窗
                case DragType.NormalWindow:
                case DragType.FrenchWindow:
                    {
                        m_GroundHeightPanel.SetActive(true);
                        InitGroundHeight();
                        m_OutSizePanel.SetActive(false);
                    }
                    break;

                //飘窗
                case DragType.BayWindow:
                    {
                        m_GroundHeightPanel.SetActive(true);
                        InitGroundHeight();
                        m_OutSizePanel.SetActive(true);
                        InitOutSize();
                    }
                    break;

                //门窗，单开门，双开门没有地面高度和突出长度
                default:
                    {
                        m_GroundHeightPanel.SetActive(false);
                        m_OutSizePanel.SetActive(false);
                    }
                    break;
            }
        }

        private void InitBase()
        {
            if (null == m_DragWinDoorInfo)
            {
                return;
            }

            // Width and height apply to every window and door type, so they are filled for all of
            // them.
            InitWidth();
            InitHeight();
        }

        /// <summary>
        /// The selection is cleared first, then the item is deleted and the deletion is recorded as
        /// an action. The parameter is unused, and the key handler passes null.
        /// </summary>
        void OnDelete(GameObject obj)
        {
            if (null != m_EditWinDoor)
            {
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
                TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_EditWinDoor);

                Draggable2DItemDeleteAction.DoAction(m_EditWinDoor);
            }
        }

        void InitType()
        {
            if (null == m_DragWinDoorInfo)
            {
                return;
            }

            // The listener is removed before the dropdown is filled, because setting
            // m_DropDown.value fires onValueChanged and would otherwise start a type change. It is
            // re-added once the value is in place.
            ClearTypeUIListener();
            InitTypeUI();
            AddTypeUIListener();
        }

        private void InitTypeUI()
        {
            m_DropDown.ClearOptions();

            // An item that is neither door nor window leaves the dropdown empty.
            if (m_DragWinDoorInfo.IsDoor())
            {
                //门没有type比较
                InitDoorTypeUI();
            }
            else if (m_DragWinDoorInfo.IsWindow())
            {
                //窗有type比较
                InitWinTypeUI();
            }

        }

        private void InitDoorTypeUI()
        {
            string strTitle = GetTitle();
            //设置标题
            TSingleton<SidePanelMgr>.Instance().Set2DSidePanelTitleName(this.GetType(), strTitle);

            // Doors have no ground-height or out-size rows, so their panel is the shortest.
            SetSize(new Vector2(230, 92));
            List<string> typeNames = new List<string>();
            int nDefaultIndex = 0;
            //门
            for (DragType nType = DragType.SingleDoor; nType < DragType.NormalWindow; ++nType)
            {
                string strTypeName = Drag2DInfo.GetWinDoorTypeName(nType);
                typeNames.Add(strTypeName);

                if (nType == m_DragWinDoorInfo.m_eType)
                {
                    nDefaultIndex = (int)nType - (int)DragType.SingleDoor;
                }
            }
            m_DropDown.AddOptions(typeNames);
            m_DropDown.value = nDefaultIndex;

            // The button first follows IsRotatable, then InitRotateBtn sets it again from the
            // type, so for doors the result of InitRotateBtn is the one shown.
            m_btnRotate.SetActive(m_EditWinDoor.IsRotatable());
            DragType eNewType = DragType.Max;
            InitRotateBtn(nDefaultIndex, out eNewType);
        }

        private void InitWinTypeUI()
        {
            string strTitle = GetTitle();
            //设置标题
            TSingleton<SidePanelMgr>.Instance().Set2DSidePanelTitleName(this.GetType(), strTitle);

            //飘窗最高
            if (m_DragWinDoorInfo.m_eType == DragType.BayWindow)
            {
                SetSize(new Vector2(230, 162));
            }
            else
            {
                SetSize(new Vector2(230, 122));
            }

            List<string> typeNames = new List<string>();
            int nDefaultIndex = 0;
            //窗
            for (DragType nType = DragType.NormalWindow; nType < DragType.Max; ++nType)
            {
                string strTypeName = Drag2DInfo.GetWinDoorTypeName(nType);
                typeNames.Add(strTypeName);

                if (nType == m_DragWinDoorInfo.m_eType)
                {
                    nDefaultIndex = (int)nType - (int)DragType.NormalWindow;
                }
            }
            m_DropDown.AddOptions(typeNames);
            m_DropDown.value = nDefaultIndex;

            //初始化窗不可旋转
            m_btnRotate.SetActive(false);
        }

        /// <summary>
        /// Chooses the side panel title from the item type; a type with no case here keeps the
        /// initial generic string.
        /// </summary>
        private string GetTitle()
        {
            string strTitle = "门窗";
            switch (m_DragWinDoorInfo.m_eType)
            {
                case DragType.SingleDoor:
                    {
                        strTitle = "单开门";
                    }
                    break;

                case DragType.DoubleDoor:
                    {
                        strTitle = "双开门";
                    }
                    break;

                case DragType.MoveableDoor:
                    {
                        strTitle = "移门";
                    }
                    break;

                case DragType.NormalWindow:
                    {
                        strTitle = "普通窗";
                    }
                    break;

                case DragType.BayWindow:
                    {
                        strTitle = "飘窗";
                    }
                    break;

                case DragType.FrenchWindow:
                    {
                        strTitle = "落地窗";
                    }
                    break;

            }

            return strTitle;
        }

        void ClearTypeUIListener()
        {
            m_DropDown.onValueChanged.RemoveAllListeners();
        }

        void AddTypeUIListener()
        {
            m_DropDown.onValueChanged.AddListener(OnSelectedType);
        }

        /// <summary>
        /// Maps the chosen index to a new type and updates the rotate button. The type change is
        /// opened and closed at once as one undo step. InitData then rebuilds everything, because
        /// the type decides the rows and the panel size.
        /// </summary>
        void OnSelectedType(int nIndex)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();

            if (null != m_DragWinDoorInfo)
            {
                DragType eNewType = DragType.Max;
                InitRotateBtn(nIndex, out eNewType);

                BeginWinDoorTypeChangeAction(eNewType);
                EndAction();

                UpdateUIOnTypeChanged();
            }
        }

        public void UpdateUIOnTypeChanged()
        {
            InitData();
            UpdateWinDoorModelReplaceList();

        }

        void UpdateWinDoorModelReplaceList()
        {
            // Refreshes the web view's list of window and door models, which depends on the
            // current type.
            TSingleton<UIController>.Instance().GetView<WindoorWebView>().ShowWindoorList();
        }

        void OnClickRotateBtn(GameObject obj)
        {
            if (null != m_EditWinDoor)
            {
                // Rotation goes through a drag action so that it can be undone like any other
                // edit.
                DoAction<Draggable2DItemDragAction>(() =>
                {
                    m_EditWinDoor.QuickRotate();
                });
            }
        }

        /// <summary>
        /// Turns a dropdown index back into a type. Doors add it to SingleDoor and show the rotate
        /// button for every door type except MoveableDoor. Windows add it to NormalWindow and leave
        /// the button as it is.
        /// </summary>
        void InitRotateBtn(int nIndex, out DragType eNewType)
        {
            eNewType = DragType.Max;

            if (m_DragWinDoorInfo.IsDoor())
            {
                eNewType = (DragType)((int)DragType.SingleDoor + nIndex);

                //移门不可旋转
                if (eNewType != DragType.MoveableDoor)
                {
                    m_btnRotate.SetActive(true);
                }
                else
                {
                    m_btnRotate.SetActive(false);
                }
            }
            else
            {
               eNewType = (DragType)((int)DragType.NormalWindow + nIndex);
            }
        }

        #region 宽度

        void InitWidth()
        {
            // Handlers are cleared first, so the slider and text writes below do not feed back
            // into OnSliderWidthValueChange.
            ClearWidthListener();

            //初始化
            if (m_EditWinDoor == null)
            {
                return;
            }

            //初始化下，可拖动
            m_sliderWidth.interactable = true;

            SpawnInfo spawnInfo = m_EditWinDoor.GetSpawnInfo();

            float fScaleX = spawnInfo.GetScale().x;
            float fSizeX = spawnInfo.GetSize().x;
            float fHalfSizeX = fSizeX * 0.5f;
            // Scale x can be negative when the item is mirrored, so fWidth can be negative; the
            // slider and the text field show magnitudes.
            float fWidth = fSizeX * fScaleX;
            float fHalfWidth = fWidth * 0.5f;

            Vector2 vWinDoorPos = m_DragWinDoorInfo.GetvPos();
            float fCurDis = 0f;
            Wall wall = m_EditWinDoor.GetOwner<Wall>();
            Vector2 vWallDir = wall.GetDir();
            Vector2 vHalfExpandWidth = vWallDir * fHalfWidth;
            // The item's span along the wall direction, centred on its position; it is used to
            // test for overlap with the other openings on the same wall.
            Vector2 vWinDoorStart = vWinDoorPos - vHalfExpandWidth;
            Vector2 vWinDoorEnd = vWinDoorPos + vHalfExpandWidth;

            // Upper limit on the width scale when no neighbour is closer.
            float fMaxWidth = 100;
            {
                Floor floor = wall.GetOwner<Floor>();
                // Other windows and doors on the same wall; the loop skips the edited item.
                List<WinDoorBase> winDoors = floor.GetWinDoors(wall);
                for (int i = 0; i < winDoors.Count; ++i)
                {
                    //跳过本身
                    if (winDoors[i] == m_EditWinDoor)
                    {
                        continue;
                    }

                    Drag2DInfo otherDragInfo = winDoors[i].GetDragInfo();
                    vHalfExpandWidth = vWallDir * otherDragInfo.GetWidth() * 0.5f;
                    Vector2 vOtherStart = otherDragInfo.GetvPos() - vHalfExpandWidth;
                    Vector2 vOtherEnd = otherDragInfo.GetvPos() + vHalfExpandWidth;

                    //计算相交距离，具体夹角为0的
                    float fCurIntersectDis = 0f;
                    // If SegmentOverlapTest reports an overlap with a distance below 0.001, the
                    // slider is disabled and the text shows the width. The early return leaves the
                    // width handlers cleared, so typed values and button presses change nothing
                    // either.
                    if (CGMath.SegmentOverlapTest(vWinDoorStart, vWinDoorEnd, vOtherStart, vOtherEnd, out fCurIntersectDis) && fCurIntersectDis < 0.001f)
                    {
                        //如果相交，由于mainView上，会判断是否composite过，因此这段门窗会pass掉composite，所以会有这里，只禁止滑动，但可允许位置修改
                        //直接返回，不允许拖动
                        m_sliderWidth.interactable = false;
                        m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fWidth));
                        return;
                    }

                    //计算距离
                    fCurDis = Mathf.Min((vOtherStart - vWinDoorPos).magnitude, (vOtherEnd - vWinDoorPos).magnitude);
                    // A neighbour end lying within half the unscaled size of the centre is ignored
                    // for the limit.
                    if (fCurDis - fHalfSizeX > 0.001f)
                    {
                        fMaxWidth = Mathf.Min(fMaxWidth, fCurDis / fHalfSizeX);
                    }
                }
            }

            // The same limit from the ends of the segment the item belongs to, with a floor of
            // 0.101. An end 0.3 away with half size 0.45 gives 0.667.
            float fMaxPaneWidth = 0.101f;
            Vector2 vWinBelongStart = m_EditWinDoor.GetBelongStart();
            Vector2 vWinBelongEnd = m_EditWinDoor.GetBelongEnd();
            fCurDis = Mathf.Min((vWinBelongStart - vWinDoorPos).magnitude, (vWinBelongEnd - vWinDoorPos).magnitude);
            fMaxPaneWidth = Mathf.Max(fCurDis / fHalfSizeX, fMaxPaneWidth);

            // The tighter of the two limits wins; Unity's Slider clamps the value written next to
            // this maximum.
            m_sliderWidth.maxValue = Mathf.Min(fMaxWidth, fMaxPaneWidth);
            m_sliderWidth.value = Mathf.Abs(fScaleX);
            m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fWidth));

            AddWidthUIListener();
        }

        void OnSliderWidthValueChange(float fValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            Vector3 vecCurScale = m_EditWinDoor.GetScale();
            // Only the magnitude comes from the slider; the sign of the current scale x is kept,
            // so a mirrored item stays mirrored.
            vecCurScale.x = (vecCurScale.x >= 0 ? 1 : -1) * fValue;
            m_EditWinDoor.SetScale(vecCurScale);

            float fNewWidth = m_EditWinDoor.GetSpawnInfo().GetSize().x * fValue;
            m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fNewWidth));
        }

        void OnAddWidthBtn(float fDelta)
        {
            // Current width (from the absolute scale) plus the delta, converted by UNIT_RATIO into
            // the units of the text field and then checked exactly like typed input. A width of
            // 0.9 plus 0.01 becomes 0.91 × UNIT_RATIO.
            string strValue = ((m_EditWinDoor.GetSpawnInfo().GetSize().x * m_EditWinDoor.GetAbsScale().x + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnEndSetWidth(strValue);
        }

        void OnEndSetWidth(string strValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            float fSizeX = m_EditWinDoor.GetSpawnInfo().GetSize().x;
            float fNewValue = 0f;
            // Checks the magnitude against the slider's scale range times size.x times UNIT_RATIO.
            // An unparsable or out-of-range value restores the current width in the text field and
            // changes nothing.
            if (float.TryParse(strValue.ToString(), out fNewValue) == false ||
                Mathf.Abs(fNewValue) > m_sliderWidth.maxValue * fSizeX * DefaultProperty.UNIT_RATIO ||
                Mathf.Abs(fNewValue) < m_sliderWidth.minValue * fSizeX * DefaultProperty.UNIT_RATIO)
            {
                float fCurValue = fSizeX * m_EditWinDoor.GetSpawnInfo().GetScale().x;
                m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fCurValue));
                return;
            }

            // Writing the slider value inside a drag action fires OnSliderWidthValueChange, which
            // rescales the item while the undo step is open. Typing 1.5 × size.x × UNIT_RATIO sets
            // the slider to 1.5.
            DoAction<Draggable2DItemDragAction>(() =>
            {
                m_sliderWidth.value = Mathf.Abs(fNewValue / DefaultProperty.UNIT_RATIO / fSizeX);
            });
        }

        void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, null);
        }

        void AddWidthUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnEndSetWidth);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, OnSliderWidthValueChange);
        }

        #endregion


        #region 高度

        void InitHeight()
        {
            // Handlers are cleared first, so the writes below do not rescale the item.
            ClearHeightUIListener();

            if (m_EditWinDoor == null)
            {
                return;
            }

            SpawnInfo spawnInfo = m_EditWinDoor.GetSpawnInfo();
            Wall wall = m_EditWinDoor.GetOwner<Wall>();

            float fSizeY = spawnInfo.GetSize().y;
            float fScaleY = spawnInfo.GetScale().y;

            //算得最大比例
            float fMaxValue = (wall.Height - m_DragWinDoorInfo.GetBaseHeight()) / fSizeY;
            m_sliderHeight.maxValue = fMaxValue;
            m_sliderHeight.value = fScaleY;

            // Only the displayed height is capped at the wall height; the slider value is whatever
            // the current scale is.
            float fCurValue = fSizeY * fScaleY;
            //最大不能超过墙高
            if (fCurValue > wall.Height)
            {
                fCurValue = wall.Height;
            }

            m_txtHeight.GetComponent<EmInputField>().SetText(fCurValue);

            AddHeightUIListener();
        }

        void ClearHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, null);
        }

        void AddHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnEndSetHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, OnSliderHeightValueChange);
        }

        void OnSliderHeightValueChange(float fValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            SpawnInfo spawnInfo = m_EditWinDoor.GetSpawnInfo();

            //窗的缩放在Scale上
            Vector3 vecCurScale = m_EditWinDoor.GetScale();
            // Height scale is written directly; unlike width, no sign is carried over.
            vecCurScale.y = fValue;
            m_EditWinDoor.SetScale(vecCurScale);

            float fnewHeight = spawnInfo.GetSize().y * fValue;
            m_txtHeight.GetComponent<EmInputField>().SetText(fnewHeight);

            // The ground-height limit follows the new height only when its row is shown. With a
            // wall of 2.8 and a height of 1.5, the ground height may go up to 1.3.
            if (m_sliderGroundHeight.gameObject.activeInHierarchy)
            {
                float fNewMax = m_EditWinDoor.GetOwner<Wall>().Height - fnewHeight;
                m_sliderGroundHeight.maxValue = fNewMax;
            }
        }

        void OnAddHeightBtn(float fDelta)
        {
            // Current height from scale y plus the delta, in text field units, validated by
            // OnEndSetHeight.
            string strValue = ((m_EditWinDoor.GetSpawnInfo().GetSize().y * m_EditWinDoor.GetSpawnInfo().GetScale().y + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnEndSetHeight(strValue);
        }

        void OnEndSetHeight(string strValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            float fSizeY = m_EditWinDoor.GetSpawnInfo().GetSize().y;
            float fNewValue = 0f;
            //返回false，或者数值有问题
            if (float.TryParse(strValue.ToString(), out fNewValue) == false ||
                fNewValue > m_sliderHeight.maxValue * fSizeY * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_sliderHeight.minValue * fSizeY * DefaultProperty.UNIT_RATIO)
            {
                float fCurVale = fSizeY * m_EditWinDoor.GetSpawnInfo().GetScale().y;
                m_txtHeight.GetComponent<EmInputField>().SetText(fCurVale);
                return;
            }


            DoAction<Draggable2DItemDragAction>(() =>
            {
                // Converts the length back to a scale; the slider handler applies it inside the
                // open action.
                m_sliderHeight.value = fNewValue / DefaultProperty.UNIT_RATIO / fSizeY;
            });
        }
        #endregion

        #region 地面高度

        void InitGroundHeight()
        {
            if (null == m_EditWinDoor)
            {
                return;
            }
            // Clearing happens after the null check, so with no item the previous ground-height
            // handlers stay registered.
            ClearGroundHeightUIListener();

            SpawnInfo spawnInfo = m_EditWinDoor.GetSpawnInfo();
            Wall wall = m_EditWinDoor.GetOwner<Wall>();
            // This slider holds an absolute height, not a scale; the item may rise until its top
            // reaches the wall height.
            float fMaxValue = wall.Height - spawnInfo.GetSize().y * spawnInfo.GetScale().y;
            m_sliderGroundHeight.maxValue = fMaxValue;

            float fCurValue = m_DragWinDoorInfo.GetBaseHeight();
            m_sliderGroundHeight.value = fCurValue;
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fCurValue);

            AddGroundHeightUIListener();
        }

        void ClearGroundHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, null);
        }

        void AddGroundHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnEndSetGroundHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, OnSliderGroundHeightValueChange);
        }

        void OnSliderGroundHeightValueChange(float fValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            // Ground height and height limit each other: here the height slider's maximum scale
            // becomes (wall − ground) / size.y, mirroring what OnSliderHeightValueChange does for
            // the ground limit.
            m_EditWinDoor.SetGroundHeight(fValue);
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fValue);

            //变化高变化
            SpawnInfo spawnInfo = m_EditWinDoor.GetSpawnInfo();
            Wall wall = m_EditWinDoor.GetOwner<Wall>();
            float fSizeY = spawnInfo.GetSize().y;
            float fMaxValue = (wall.Height - fValue) / fSizeY;
            m_sliderHeight.maxValue = fMaxValue;
        }

        void OnAddGroundHeightBtn(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() =>
            {
                // The delta goes straight onto the slider, skipping the text check; Unity's Slider
                // clamps to its range, so repeated presses stop at the limit.
                m_sliderGroundHeight.value += fDelta;
            });
        }

        void OnEndSetGroundHeight(string strValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            float fNewValue = 0f;
            //返回false，或者数值有问题
            if (float.TryParse(strValue.ToString(), out fNewValue) == false ||
                fNewValue > m_sliderGroundHeight.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_sliderGroundHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_DragWinDoorInfo.GetBaseHeight());
                return;
            }

            DoAction<Draggable2DItemDragAction>(() =>
            {
                // Divides by UNIT_RATIO to get back to slider units; the slider handler moves the
                // item inside the action.
                m_sliderGroundHeight.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        #endregion

        #region 突出长度

        void InitOutSize()
        {
            if (null == m_EditWinDoor)
            {
                return;
            }
            ClearOutSizeUIListener();

            SpawnInfo spawnInfo = m_EditWinDoor.GetSpawnInfo();
            float fCurScaleZ = spawnInfo.GetSize().z * spawnInfo.GetScale().z;
            float fBelongWallThick = m_EditWinDoor.GetOwner<Wall>().Thickness;
            // Out size is the scaled depth minus the wall thickness. With size.z 0.6, a thickness
            // of 0.24 and scale 1, it is 0.36.
            float fCurOutSize = fCurScaleZ - fBelongWallThick;

            // The depth scale is fixed to the range 0.5 to 2; with the numbers above, the out size
            // can go from 0.06 to 0.96.
            m_sliderOutSize.minValue = 0.5f;
            m_sliderOutSize.maxValue = 2f;
            m_sliderOutSize.value = spawnInfo.GetScale().z;
            m_txtOutSize.GetComponent<EmInputField>().SetText(fCurOutSize);

            AddOutSizeUIListener();
        }

        void ClearOutSizeUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtOutSize, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderOutSize.gameObject, null);
        }

        void AddOutSizeUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtOutSize, OnEndSetOutSize);
            UIEventListener.AddSliderOnValueChanged(m_sliderOutSize.gameObject, OnSliderOutSizeValueChange);
        }

        void OnSliderOutSizeValueChange(float fValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            Vector3 vecCurScale = m_EditWinDoor.GetScale();
            vecCurScale.z = fValue;
            m_EditWinDoor.SetScale(vecCurScale);

            float fCurScaleZ = m_EditWinDoor.GetSpawnInfo().GetSize().z * fValue;
            float fBelongWallThick = m_EditWinDoor.GetOwner<Wall>().Thickness;
            // Same formula as InitOutSize, so the text matches the new scale.
            float fCurOutSize = fCurScaleZ - fBelongWallThick;
            m_txtOutSize.GetComponent<EmInputField>().SetText(fCurOutSize);
        }

        void OnAddOutSizeBtn(float fDelta)
        {
            float fSizeZ = m_EditWinDoor.GetSpawnInfo().GetSize().z;
            float fScaleZ = m_EditWinDoor.GetSpawnInfo().GetScale().z;
            float fBelongWallThick = m_EditWinDoor.GetOwner<Wall>().Thickness;
            // Current out size plus the delta, in text field units, checked by OnEndSetOutSize.
            string strValue = ((fSizeZ * fScaleZ - fBelongWallThick + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnEndSetOutSize(strValue);
        }

        void OnEndSetOutSize(string strValue)
        {
            if (null == m_EditWinDoor)
            {
                return;
            }

            float fSizeZ = m_EditWinDoor.GetSpawnInfo().GetSize().z;
            float fWallThick = m_EditWinDoor.GetOwner<Wall>().Thickness;
            // Limits are the slider's scale range turned into out-size lengths, so typed values
            // are compared in the same units as the text field.
            float fMaxValueCm = (m_sliderOutSize.maxValue * fSizeZ - fWallThick) * DefaultProperty.UNIT_RATIO;
            float fMinValueCm = (m_sliderOutSize.minValue * fSizeZ -  fWallThick) * DefaultProperty.UNIT_RATIO;

            float fNewValue = 0f;
            //返回false，或者数值有问题
            if (float.TryParse(strValue.ToString(), out fNewValue) == false ||
                fNewValue > fMaxValueCm ||
                fNewValue < fMinValueCm)
            {
                float fCurValue = fSizeZ * m_EditWinDoor.GetSpawnInfo().GetScale().z - fWallThick;
                m_txtOutSize.GetComponent<EmInputField>().SetText(fCurValue);
                return;
            }

            DoAction<Draggable2DItemDragAction>(() =>
            {
                // Inverse of the out-size formula: (length / UNIT_RATIO + thickness) / size.z. An
                // out size of 0.36 with thickness 0.24 and size.z 0.6 gives scale 1.0.
                m_sliderOutSize.value = (fNewValue / DefaultProperty.UNIT_RATIO + fWallThick) / fSizeZ;
            });
        }

        #endregion

        #region 操作

        /// <summary>
        /// Wraps one change as a single undo step of the given action type: open, run, close.
        /// </summary>
        private void DoAction<T> (Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action.Invoke();
            EndAction();
        }

        void BeginAction<T>() where T : ActionBase, new()
        {
            // The observer is removed while the action is open, because OnNotify would
            // reinitialise the sliders and handlers in the middle of the change.
            m_EditWinDoor.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_EditWinDoor);
        }

        void EndAction()
        {
            Draw2DView view = TSingleton<UIController>.Instance().GetView<Draw2DView>();
            // UpdateUndoRedo runs when the action closes. The observer is re-attached afterwards,
            // so every Begin must be paired with this call or the panel stops following the item.
            ActionManager.Get(ActionType.AMT_2D).End(view.UpdateUndoRedo);

            m_EditWinDoor.AddObserver(this);
        }

        void BeginWinDoorTypeChangeAction(DragType type)
        {
            m_EditWinDoor.RemoveObserver(this);
            // The type change action receives the new type; OnSelectedType closes it at once with
            // EndAction.
            ActionManager.Get(ActionType.AMT_2D).Begin<WinDoorTypeChangeAction> (m_EditWinDoor, type);
        }

        #endregion

        #region observer

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Only drag events are handled. They rebuild the optional rows, width and height, but
            // not the type dropdown, since a drag does not change the type.
            if (e.GetType() == typeof(Draggable2DItemDragged)) //被拖动watch 改变界面
            {
                InitUI();
                InitBase();
            }
        }

        #endregion
    }
}
