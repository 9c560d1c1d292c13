/*
 * Runs the system menu panel: PostInit binds its buttons, and hover or click position decides
 * whether UIHelper shows the panel. Logout and exit hide the panel, then pass the request to
 * SystemOperationCtrl. Returning to the desktop checks the current floor and the house's dirty
 * flag. It either switches state at once or opens a message box whose callback, keyed on the
 * clicked button's name, chooses between a plain switch and a save through SaveState.
 */
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.MessageBox;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.UIMgr;

namespace MinoLix.MainBar
{
    class SystemOperationView : ViewPresenter
    {
        [SerializeField] GameObject m_CancelBtn = null;
        [SerializeField] GameObject m_ExitBtn = null;
        [SerializeField] GameObject m_CloseBtn = null;
        [SerializeField] GameObject m_Panel = null;


        [SerializeField] GameObject m_btnHome = null;
        [SerializeField] GameObject m_btnLogout = null;
        [SerializeField] GameObject m_btnOnExitPanel = null;

        #region MonoBehaviour
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CancelBtn).onClick = ClickCancelBtn;
            UIEventListener.Get(m_ExitBtn).onClick = ClickExitBtn;
            UIEventListener.Get(m_CloseBtn).onClick = CloseBtnClick;
            UIEventListener.Get(m_btnHome).onClick = OnClickReturn;
            // The logout button shares the cancel handler, so both buttons hide the panel and then
            // request a logout.
            UIEventListener.Get(m_btnLogout).onClick = ClickCancelBtn;
            // Leaving the hover area closes the panel and entering it reopens it, so the panel
            // follows the pointer.
            UIEventListener.Get(m_btnOnExitPanel).onExit = CloseBtnClick;
            UIEventListener.Get(m_btnOnExitPanel).onEnter = ShowBtnClick;
        }

        protected override void OnShow()
        {
            base.OnShow();
            MenuItemCtrl();
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // The panel is shown while the pointer is over the hover area and hidden otherwise.
            // The method returns false in every case, so the move is not reported as handled.
            if (ScreenPointTest(m_btnOnExitPanel.GetComponent<RectTransform>(), pos))
            {
                UIHelper.Instance().ShowSystemOperationView(true);
            }
            else
            {
                UIHelper.Instance().ShowSystemOperationView(false);
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // A left-button release outside the panel's own rect closes it. A release inside
            // leaves it open.
            if (!ScreenPointTest(m_Panel.GetComponent<RectTransform>(), pos))
            {
                UIHelper.Instance().ShowSystemOperationView(false);
            }
            return false;
        }
        #endregion

        #region 事件按钮

        /// <summary>
        /// On the desktop only the logout entry is shown; in any other state only the home entry is
        /// shown. Exactly one of the two is active after each call.
        /// </summary>
        public void StateCtrl()
        {
            //状态判断
            if (StateManager.Instance().GetCurState() is DeskTopState)
            {
                m_btnHome.SetActive(false);
                m_btnLogout.SetActive(true);
            }
            else
            {
                m_btnHome.SetActive(true);
                m_btnLogout.SetActive(false);
            }
        }

        void MenuItemCtrl()
        {
            if (StateManager.Instance().GetCurState() is DeskTopState)
            {
                m_CancelBtn.SetActive(false);
            }
            else
            {
                m_CancelBtn.SetActive(true);
            }
        }
        /// <summary>
        /// Both overlays are hidden before any prompt appears. With no current floor, or a clean
        /// non-empty floor, the state switches directly. An empty floor asks to discard changes. A
        /// dirty house asks to save.
        /// </summary>
        void OnClickReturn(GameObject obj)
        {
            UIHelper.Instance().ShowUserCenterWebView(false);
            UIHelper.Instance().ShowSystemOperationView(false);
            if (House.Instance().GetCurrentFloor() != null)
            {
                if (House.Instance().GetCurrentFloor().IsEmpty())
                {
                    UIHelper.Instance().ShowMessageBox("提示", "是否放弃修改?", MessageBoxStyle.MB_YESNO, OnConfirmEmptyDesktop);
                }
                else if (House.Instance().IsDirty())
                {
                    UIHelper.Instance().ShowMessageBox("提示", "是否保存?", MessageBoxStyle.MB_YESNOCANCEL,
                        OnConfirmReturnDesktop);
                }
                else
                {
                    StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                    // Set after every request to go to DeskTopState, so the camera is
                    // reinitialised on arrival.
                    House.Instance().InitCamera = true;
                }
            }
            else
            {
                StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                House.Instance().InitCamera = true;
            }
        }

        private void OnConfirmEmptyDesktop(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            // "NoBtn", or any unmatched button name, only closes the message box and stays in the
            // current state.
            switch (obj.name)
            {
                case "YesBtn":
                    StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                    House.Instance().InitCamera = true;
                    break;
                case "NoBtn":
                    break;
            }
        }

        private void OnConfirmReturnDesktop(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            Draw2DState state = StateManager.Instance().GetCurState() as Draw2DState;
            // The e_None start value is always replaced: 2D when the current state is Draw2DState,
            // 3D for any other state.
            HouseType houseType = HouseType.e_None;
            if (state != null)
            {
                houseType = HouseType.e_2DType;
            }
            else
            {
                houseType = HouseType.e_3DType;
            }
            switch (obj.name)
            {
                case "YesBtn":
                    // SaveState receives DeskTopState as the state to go to after saving.
                    StateManager.Instance().GotoStateAsync(typeof(SaveState),
                        new SavingOptions(typeof(DeskTopState), houseType));
                    House.Instance().InitCamera = true;
                    break;
                // Going back without saving. A cancel or any other button name falls through and
                // only closes the box.
                case "NoBtn":
                    StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                    House.Instance().InitCamera = true;
                    break;
            }
        }

        private void CloseBtnClick(GameObject obj)
        {
            UIHelper.Instance().ShowSystemOperationView(false);
        }

        private void ShowBtnClick(GameObject obj)
        {
            UIHelper.Instance().ShowSystemOperationView(true);
        }

        /// <summary>
        /// The panel is hidden before the logout request is made; the exit handler below uses the
        /// same order.
        /// </summary>
        void ClickCancelBtn(GameObject obj)
        {
            UIHelper.Instance().ShowSystemOperationView(false);
            SystemOperationCtrl.Instance().SysOperation(SysOperationType.Logout);
        }

        void ClickExitBtn(GameObject obj)
        {
            UIHelper.Instance().ShowSystemOperationView(false);
            SystemOperationCtrl.Instance().SysOperation(SysOperationType.ExitApp);
        }

        #endregion
    }
}
