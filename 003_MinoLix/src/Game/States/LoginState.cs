/*
 * Shows the login screen: on entry it sets the window title, switches to the pan camera and
 * initialises the web pages with reloading turned off; on exit it hides the login screen again.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.WebPage;
using UnityEngine;

namespace MinoLix.Game.States
{
    internal class LoginState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            PcWindowsSetting.SetWindowTitle("腾象设计云");
            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.PanCamera);
            TSingleton<WebPageManager>.Instance().InitPages();
            TSingleton<WebPageManager>.Instance().StartReload = false;
            TSingleton<UIHelper>.Instance().ShowLogin(true);
        }

        public override void Exit(BaseState NextState)
        {
            TSingleton<UIHelper>.Instance().ShowLogin(false);
        }
    }
}
