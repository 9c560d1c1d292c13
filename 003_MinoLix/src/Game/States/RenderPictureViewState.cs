/*
 * Swaps the 3D render panel for the render picture panel on entry and puts the 3D render panel
 * back on exit, calling the base Enter and Exit only after the panels change.
 */
using MinoLix.Core;
using MinoLix.Game.State;
using MinoLix.Tool;

namespace MinoLix.Game.States
{
    public class RenderPictureViewState : BaseState
    {

        public override void Enter(BaseState PreState, object UserData)
        {
            TSingleton<UIHelper>.Instance().ShowRenderPictureView(true);
            TSingleton<UIHelper>.Instance().ShowRenderIn3DView(false);
            base.Enter(PreState, UserData);
        }

        public override void Exit(BaseState NextState)
        {

            TSingleton<UIHelper>.Instance().ShowRenderPictureView(false);
            TSingleton<UIHelper>.Instance().ShowRenderIn3DView(true);
             base.Exit(NextState);
           
        }
    }
}
