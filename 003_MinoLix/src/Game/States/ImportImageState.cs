/*
 * Switches to image import: Enter hides the 2D drawing, the area and wall describes, disables the
 * main bar buttons and shows the import view, and Exit restores each of those steps in the same
 * order.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.DescribeMgr;
using MinoLix.Game.State;
using MinoLix.MainBar;
using MinoLix.UIMgr;

namespace MinoLix.Game.States
{
    class ImportImageState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            TSingleton<UIHelper>.Instance().ShowDraw2D(false);
            TSingleton<DescribeManager>.Instance().ShowAreaDescribes(false);
            TSingleton<DescribeManager>.Instance().ShowWallDescribes(false);
            // The main bar buttons stay disabled until Exit, so they cannot be used while the
            // import view is open.
            TSingleton<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(false);
            TSingleton<UIHelper>.Instance().ShowImportImageView(true);
        }


        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            TSingleton<UIHelper>.Instance().ShowDraw2D(true);
            TSingleton<DescribeManager>.Instance().ShowAreaDescribes(true);
            TSingleton<DescribeManager>.Instance().ShowWallDescribes(true);
            TSingleton<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(true);
            TSingleton<UIHelper>.Instance().ShowImportImageView(false);
        }
    }
}
