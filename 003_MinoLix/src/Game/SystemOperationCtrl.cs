/*
 * Runs logout and application exit, first asking whether to discard or save edits when a house is
 * open. Outside a house it acts at once. On an empty floor, a yes/no discard prompt appears except
 * in the desktop state. On a non-empty floor, a yes/no/cancel save prompt appears only when the
 * house is dirty and the state is not the desktop state. The requested operation travels to the
 * button callbacks as the message box's user data. Saving runs as a coroutine, and the operation
 * executes only from its completion callback.
 */
using MinoLix.AutoSaveMgr;
using MinoLix.Core;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Impl;
using MinoLix.LoginUI;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// 系统操作功能类
    /// </summary>
    class SystemOperationCtrl : TSingleton<SystemOperationCtrl>
    {
        /// <summary>
        /// 系统操作接口
        /// </summary>
        /// <param name="sysType">操作类型</param>
        public void SysOperation(SysOperationType sysType)
        {
            if(TSingleton<House>.Instance().GetCurrentFloor() != null) //如果在场景外则可以直接操作
            {
                BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
                // An empty floor has nothing to save, so only a discard prompt is offered, and
                // none at all in the desktop state.
                if (TSingleton<House>.Instance().GetCurrentFloor().IsEmpty())
                {
                    if (curState is DeskTopState)
                    {
                        switch (sysType)
                        {
                            case SysOperationType.Logout:
                                Logout();
                                break;
                            case SysOperationType.ExitApp:
                                AppExit();
                                break;
                        }
                    }
                    else
                    {
                        // The operation is passed as an int and read back from the clicked
                        // button's UIEventListener.m_UserData in OnConfirmEmpty.
                        TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否放弃修改?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNO, OnConfirmEmpty, (int)sysType);
                    }
                }
                else
                {
                    // A clean house, or the desktop state, skips the prompt even when the floor
                    // has content.
                    if (TSingleton<House>.Instance().IsDirty() && !(curState is DeskTopState))
                    {
                        //弹出保存提示
                        TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否保存?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirm, (int)sysType);
                    }
                    else
                    {
                        switch (sysType)
                        {
                            case SysOperationType.Logout:
                                Logout();
                                break;
                            case SysOperationType.ExitApp:
                                AppExit();
                                break;
                        }
                    }
                }

            }
            else
            {
                switch (sysType)
                {
                    case SysOperationType.Logout:
                        Logout();
                        break;
                    case SysOperationType.ExitApp:
                        AppExit();
                        break;
                }
            }
        }
        /// <summary>
        /// 应用退出
        /// </summary>
        private void AppExit()
        {
            Win32Wrapper.RecoverHook();
            Application.Quit();
        }
        /// <summary>
        /// 退出确认回调函数
        /// </summary>
        /// <param name="obj">响应的按钮</param>
        private void OnConfirmEmpty(GameObject obj)
        {
            // The box is hidden first whichever button was pressed. The button is identified by
            // its GameObject name, and here "YesBtn" means discard.
            TSingleton<UIHelper>.Instance().HideMessageBox();
            UIEventListener listener = obj.GetComponent<UIEventListener>();
            switch (obj.name)
            {
                case "YesBtn": //不保存
                    {
                        //清理自动保存的文件
                        TSingleton<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                        // The user data must hold the boxed int supplied when the box was shown,
                        // or the cast throws.
                        switch ((SysOperationType)(int)listener.m_UserData)
                        {
                            case SysOperationType.Logout:
                                Logout();
                                break;
                            case SysOperationType.ExitApp:
                                AppExit();
                                break;
                        }
                        break;
                    }
                case "NoBtn": //取消不做任何操作
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 确认回调函数
        /// </summary>
        /// <param name="obj"></param>
        private void OnConfirm(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            UIEventListener listener = obj.GetComponent<UIEventListener>();
            int type = (int)listener.m_UserData;
            // The saved house type is 2D when the current state is Draw2DState, otherwise 3D.
            Draw2DState state = TSingleton<StateManager>.Instance().GetCurState() as Draw2DState;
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
                    {
                        BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
                        //保存当前场景
                        TSingletonComponent<SystemManager>.Instance().StartCoroutine(SaveState.SaveOffState(new SavingOptions(curState.GetType(), houseType, "", false, ()=> {
                            ExecuteAction((SysOperationType)type);
                        })));
                        TSingleton<House>.Instance().InitCamera = true;
                        break;
                    }
                case "NoBtn":
                    {
                        //清理自动保存的文件
                        TSingleton<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                        TSingleton<House>.Instance().InitCamera = true;
                        //不保存执行某种指定的操作
                        switch ((SysOperationType)type)
                        {
                            case SysOperationType.Logout:
                                Logout();
                                break;
                            case SysOperationType.ExitApp:
                                AppExit();
                                break;
                        }
                        break;
                    }
                case "CancelBtn":
                    //取消不做任何操作
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Completion callback of the save path, mapping the stored type to logout or exit.
        /// </summary>
        private void ExecuteAction(SysOperationType type)
        {
            switch (type)
            {
                case SysOperationType.Logout:
                    Logout();
                    break;
                case SysOperationType.ExitApp:
                    AppExit();
                    break;
            }
        }
        /// <summary>
        /// 用户退出登录
        /// </summary>
        private void Logout()
        {
            // The listener is registered before the request is posted, so the logout event reaches
            // LoginOutCall. The same event object is sent with the logout URL as the request
            // arguments.
            LoginOutEvent loutEvent = new LoginOutEvent(null);
            TSingleton<EventDispatcher>.Instance().RegistEventListener(loutEvent, LoginOutCall);
            LoginOutRequest.PostRequest(new object[] { TSingleton<URLconfig>.Instance().UserLoginOutUrl,loutEvent });
        }
        /// <summary>
        /// 退出登录回调函数
        /// </summary>
        private void LoginOutCall(EventBase eBase)
        {
            //清空登录信息
            TSingleton<UIController>.Instance().GetModel<LoginView, LoginModel>().CleanLoginState();
            // Login data is cleared from both the model and the view before the asynchronous
            // switch to LoginState.
            TSingleton<UIController>.Instance().GetView<LoginView>().ClearUserInfo();
            //切换登录界面
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoginState));
        }
    }
}
