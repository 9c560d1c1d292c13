/*
 * Desktop (home) screen state. On entry it hides the HUD resource message, marks the home button,
 * and loads the cached database when arriving from InitState or LoginState. It then sets the
 * camera and main bar, runs an optional callback passed as UserData, and on first entry opens the
 * auto-save web view if any recovery file exists. Exit undoes the HUD, home-button and web-view
 * changes. A console command loads an .hpack file, but only from this exact state.
 */
using PritaDex.Utility;
using MinoLix.Core.IO;
using MinoLix.Tool;
using MinoLix.DatabaseOption;
using MinoLix.CameraMgr;
using MinoLix.Render;
using UnityEngine;
using MinoLix.Utility;
using MinoLix.UIMgr;
using MinoLix.MainBar;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.Game.UIComponent;
using MinoLix.Game.State;
using MinoLix.AutoSaveMgr;
using MinoLix.Core;


namespace MinoLix.Game.States
{
    class DeskTopState : BaseState
    {
        public DeskTopState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            // Base entry runs first, and everything below layers the desktop UI on top of it.
            base.Enter(PreState, UserData);
            TSingleton<UIController>.Instance().GetView<HUDView>().ShowResMessage(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().UpdateHomeBtn(true);
            // 第一次进入桌面读取缓存数据
            if (PreState is InitState || PreState is LoginState)
            {
                // Reached only from the startup or login flow. Coming back to the desktop from any
                // other state reuses data already loaded.
                TSingleton<DatabaseHelper>.Instance().InitDatabase();
            }

            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.MoveRotate);
            TSingleton<UIHelper>.Instance().ShowDesignNavWebView(true);
			TSingleton<UIHelper>.Instance().ShowMainBar(true);
            TSingleton<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();
			TSingleton<UIHelper>.Instance().Show3DSidePanelCtrlView(false);

            // UserData is optional. Anything that is not a StateCallBackFunc, including null, is
            // ignored, and the callback runs after the desktop UI is visible.
            StateCallBackFunc call = UserData as StateCallBackFunc;
            if (call != null)
                call();

            // The recovery prompt is limited to the first entry, as reported by IsFirstIn. It
            // opens when any one of the three auto-save checks returns true.
            if (IsFirstIn())
            {
                /* 如果当前有自动保存档存在, 显示自动保存的web 询问是否恢复*/
                if (TSingleton<AutoSaveManager>.Instance().IsCrashExist() ||
                    TSingleton<AutoSaveManager>.Instance().IsAutoSaveFileExist() ||
                    TSingleton<AutoSaveManager>.Instance().IsIgnoreExist())
                {
                    TSingleton<UIHelper>.Instance().ShowAutoSaveWebView(true);
                }
            }
        }

        /// <summary>
        /// Unlike Enter, this does not call the base Exit. It only restores the resource message
        /// and home button and hides the three web views this state may show.
        /// </summary>
        public override void Exit(BaseState NextState)
        {
            TSingleton<UIController>.Instance().GetView<HUDView>().ShowResMessage(true);
            TSingleton<UIHelper>.Instance().ShowDesignNavWebView(false);
            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);
            TSingleton<UIHelper>.Instance().ShowCustomUrlWebView(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().UpdateHomeBtn(false);
        }


        #region ConsoleMethod
        [ConsoleAttribute]
        private static void LoadHome()
        {
            // This compares exact types, so a subclass of DeskTopState would also be rejected.
            if (TSingleton<StateManager>.Instance().GetCurState().GetType() != typeof(DeskTopState))
            {
                Debug.LogError("只能在桌面状态使用LoadHome命令");
                return;
            }
            string file_name = null;
            // The dialog filters for *.hpack files and writes the chosen path into file_name. A
            // zero result ends the command with no state change.
            int res = PritaDex.Utility.StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "loadHome", "hpack文件(*.hpack)|*.hpack||", ref file_name);
            if (res == 0) return;
            if (!string.IsNullOrEmpty(file_name))
            {
                // GotoStateAsync passes null as user data, so the chosen path reaches the next
                // state only through House.
                TSingleton<House>.Instance().SetLoadingPath(file_name);
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState), null);
            }
        }
        #endregion
    }
}
