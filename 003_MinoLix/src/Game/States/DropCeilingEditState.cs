/*
 * Drop-ceiling editing state: it uses the move-rotate camera and shows the suspended-ceiling
 * editor on entry, then hides the editor on exit.
 */
using MinoLix.Game.State;
using MinoLix.CameraMgr;
using  MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Edit3D;
using MinoLix.MainBar;
using MinoLix.Core;

namespace MinoLix.Game.States
{
    class DropCeilingEditState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // SystemOperationView is refreshed after base entry so it reflects this state.
            TSingleton<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();
            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.MoveRotate);
            TSingleton<UIHelper>.Instance().ShowSuspendCelling(true);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            TSingleton<UIHelper>.Instance().ShowSuspendCelling(false);
        }
    }

    
}
