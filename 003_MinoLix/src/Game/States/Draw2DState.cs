/*
 * 2D floor-plan drawing state. Enter shows the drawing UI unless returning from SaveState, and
 * returns early when coming back from ImportImageState. After a dimension switch it re-keys the
 * house info as a new 2D plan owned by the current user. It also clears the canvas on a one-shot
 * House flag and runs an optional callback. Exit hides model boxes and the drawing UI, except
 * around saving, image import and dimension switching, where the UI must stay up. A private helper
 * saves a dirty, non-empty floor through SaveState, which returns here.
 */
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.CursorMgr;
using MinoLix.CameraMgr;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.MainBar;
using MinoLix.Game;
using MinoLix.SidePanel;
using MinoLix.WallFace;
using MinoLix.Core;
using UnityEngine.SceneManagement;
using MinoLix.HUD;

namespace MinoLix.Game.States
{
    public class Draw2DState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            TSingleton<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();
            // Returning from image import skips all remaining setup, including the house-info
            // rewrite, canvas clearing and the UserData callback, because Exit left the drawing UI
            // up for that case.
            if (typeof(ImportImageState) == PreState.GetType())
            {
                return;
            }
            // After a save the drawing UI is still visible, because Exit did not hide it when
            // going to SaveState, so it is not rebuilt.
            if(typeof(SaveState) != PreState.GetType())
            {
                TSingleton<CameraManager>.Instance().SwitchCamera(CameraState.MoveRotate);
                TSingleton<UIHelper>.Instance().ShowDraw2D(true);
                TSingleton<UIHelper>.Instance().Show2DSidePanelCtrlView(true);
                TSingleton<UIHelper>.Instance().ShowMainBarBackground(false);
                TSingleton<SidePanelMgr>.Instance().OnEnterDraw2DState();
            }

            if (PreState is DimensionSwitchState)
            {
                // A copy is edited, so the changes take effect only through SetHouseInfo below.
                HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
                // For the owner, the file keeps the same id as the house. For anyone else, the
                // file id is emptied and the author becomes the current user's uid.
                if (TSingleton<UserHelper>.Instance().IsMe(info.m_strHouseAuthor))
                {
                    info.m_strFileGuid = info.m_strHouseGuid;
                }
                else
                {
                    // 不是我创建的户型 转为我的户型
                    info.m_strFileGuid = "";
                    info.m_strHouseAuthor = TSingleton<UserHelper>.Instance().GetUid().ToString();
                }
                // Marking dirty and emptying the house guid make the converted plan count as
                // unsaved new work.
                TSingleton<House>.Instance().MarkDirty();
                info.m_strHouseGuid = "";

                info.m_eHouseType = HouseType.e_2DType;
                TSingleton<House>.Instance().SetHouseInfo(info);
            }

            // ClearCanvas is a one-shot request. It is reset right after the current floor is
            // cleared, so it fires once.
            if (TSingleton<House>.Instance().ClearCanvas)
            {
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearCurrentFloor();
                TSingleton<House>.Instance().ClearCanvas = false;
            }
            StateCallBackFunc call = UserData as StateCallBackFunc;
            if (call != null)
                call();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            if (TSingleton<House>.Instance().IsDirty())
            {
                // A dirty house asks for the camera to be re-initialised, through the InitCamera
                // flag, the next time it is used.
                TSingleton<House>.Instance().InitCamera = true;
            }
            TSingleton<UIHelper>.Instance().ShowDrawLineModelBox(false);
            TSingleton<UIHelper>.Instance().ShowDrawRectModelBox(false);
            // Going to image import leaves all drawing UI, the cursor and the user-center view
            // untouched.
            if (typeof(ImportImageState) == NextState.GetType())
            {
                return;
            }
            // Saving and dimension switching keep the drawing UI up. DimensionSwitchState's Exit
            // hides it if the target turns out to be a 3D state.
            if (typeof(SaveState) != NextState.GetType() && typeof(DimensionSwitchState) != NextState.GetType())
            {
                TSingleton<UIHelper>.Instance().ShowDraw2D(false);
                TSingleton<UIHelper>.Instance().Show2DSidePanelCtrlView(false);
                
            }
            TSingleton<CursorManager>.Instance().ResetDefault();
            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);
        }

        private static void SaveInDraw2D()
        {
            // An empty current floor only shows a message. A clean floor does nothing, and an
            // empty cache path also does nothing.
            if (TSingleton<House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<UIHelper>.Instance().LogMessage("空户型不能操作.", MessageColor.Black);
                return;
            }
            if (TSingleton<House>.Instance().IsDirty())
            {
                string filePath = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(filePath))
                {
                    MinoLix.Core.IO.FileHelper.DeleteFile(filePath);
                    // The save options name Draw2DState as the target, so the save flow comes back
                    // into drawing, and Enter then sees SaveState as the previous state.
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Draw2DState), HouseType.e_2DType, filePath, false, null));
                }
            }
        }

    }
}
