/*
 * Wall-face editing state: it shows the wall-face editor and its left web panel with the
 * move-rotate camera, rebuilds the mini-map floor drop-down on entry, and hides both panels on
 * exit.
 */
using MinoLix.Game.State;
using MinoLix.CameraMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Edit3D;
using MinoLix.Core;

namespace MinoLix.Game.States
{
    public class WallFaceEditState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.MoveRotate);
            TSingleton<UIHelper>.Instance().ShowWallFaceLeftPanelWebView(true);
            TSingleton<UIHelper>.Instance().ShowWallFaceEditView(true);
            // The floor list is rebuilt on every entry, after the panels are shown.
            TSingleton<UIController>.Instance().GetView<MiniMapView>().InitFloorDropDown();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            TSingleton<UIHelper>.Instance().ShowWallFaceEditView(false);
            TSingleton<UIHelper>.Instance().ShowWallFaceLeftPanelWebView(false);
        }
    }
}
