/*
 * Enters floor-tile editing: Enter switches to the model-centered camera and shows the floor tile
 * web view and edit view, and Exit hides both views again; the two views are shown and hidden
 * together.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;

namespace MinoLix.Game.States
{
    class FloorTileEditState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.ModelCenterCamera);
            TSingleton<UIHelper>.Instance().ShowFloorTileWebView(true);
            TSingleton<UIHelper>.Instance().ShowFloorTileEditView(true);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            TSingleton<UIHelper>.Instance().ShowFloorTileWebView(false);
            TSingleton<UIHelper>.Instance().ShowFloorTileEditView(false);
        }

    }
}
