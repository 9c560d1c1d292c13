/*
 * Saves the house design, either as a state or from code running outside any state. Entering
 * SaveState requires a SavingOptions in UserData, records the previous state type in it and starts
 * Save on the SystemManager component. Save stamps a modify time, takes a screenshot with 2D-view
 * adjustments around it, then uploads or saves pure; PostSave pops the waiting indicator and goes
 * to gotoStateType on success or back to preStateType on failure. The off-state variants finish in
 * PostSaveOffState, which runs the callback or logs a failure without changing state.
 */
using System.Collections;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using PritaDex.Utility;
using MinoLix.Utility;
using MinoLix.Main;
using MinoLix.Draw2D;
using MinoLix.UIMgr;

namespace MinoLix.Game.States
{
    class SaveState : State.BaseState
    {
        /// <summary>
        /// Set on Enter and Exit so other code can see which states surround the save.
        /// </summary>
        public MinoLix.Game.State.BaseState PreState { get; private set; }
        public MinoLix.Game.State.BaseState NextState { get; private set; }

        public SaveState()
            : base()
        {
        }

        public override void Enter(State.BaseState PreState, System.Object UserData)
        {
            base.Enter(PreState, UserData);
            this.PreState = PreState;
            SavingOptions savingData = UserData as SavingOptions;
            if (savingData == null)
                throw new System.InvalidOperationException("[SaveState.Enter] you must set SavingData when enter SaveState");
            // preStateType is the target PostSave returns to when saving fails.
            savingData.preStateType = PreState.GetType();
            DoSave(savingData);
        }

        public override void Exit(State.BaseState NextState)
        {
            base.Exit(NextState);
            this.NextState = NextState;
            // Unless the next state is Draw2DState, the 2D drawing view is hidden on leaving.
            if (!(NextState is Game.States.Draw2DState))
            {
                TSingleton<Tool.UIHelper>.Instance().ShowDraw2D(false);
            }
            else if (!(NextState is Game.States.ThreeDState))
            {
                TSingleton<Tool.UIHelper>.Instance().ShowEdit3D(false);
            }
        }

        /// <summary>
        /// Returns at once; the coroutine runs on the SystemManager component, since a static
        /// method has no MonoBehaviour of its own to start it.
        /// </summary>
        public static void DoSave(SavingOptions data)
        {
            TSingleton<Tool.WaitingViewMgr>.Instance().PushWaitingStack();
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(Save(data));
        }

        /// <summary>
        /// For callers already inside a coroutine; being an iterator, the null check and the push
        /// run only when enumeration starts, not when the method is called.
        /// </summary>
        public static IEnumerator DoSaveOffState(SavingOptions data)
        {
            if (data == null)
                throw new System.InvalidOperationException("[SaveState.Enter] you must set SavingData when enter SaveState");
            TSingleton<Tool.WaitingViewMgr>.Instance().PushWaitingStack();
            yield return SaveOffState(data);
        }

        public static IEnumerator DoSaveState(SavingOptions data)
        {
            if (data == null)
                throw new System.InvalidOperationException("[SaveState.Enter] you must set SavingData when enter SaveState");
            TSingleton<Tool.WaitingViewMgr>.Instance().PushWaitingStack();
            yield return Save(data);
        }

        /// <summary>
        /// The waiting stack is popped before the options check, so a bad userData still releases
        /// the indicator before throwing.
        /// </summary>
        private static void PostSave(System.Object userData, bool bSuccess)
        {
            TSingleton<Tool.WaitingViewMgr>.Instance().PopWaitingStack();
            SavingOptions savingData = userData as SavingOptions;
            if (savingData == null)
                throw new System.InvalidOperationException("[PostSave] Invalid parameters passed in when goto SaveState!");
            System.Type gotoStateType;
            // On success the state machine moves to gotoStateType; on failure it returns to
            // preStateType, the state the save started from. The callback from the options goes
            // along with the transition.
            if (bSuccess)
                gotoStateType = savingData.gotoStateType;
            else
                gotoStateType = savingData.preStateType;
            TSingleton<State.StateManager>.Instance().GotoStateAsync(gotoStateType, savingData.m_callBackFunc);
        }

        /// <summary>
        /// Off-state completion never changes state; userData that is not a SavingOptions just
        /// returns after the pop.
        /// </summary>
        private static void PostSaveOffState(System.Object userData, bool bSuccess)
        {
            TSingleton<Tool.WaitingViewMgr>.Instance().PopWaitingStack();
            SavingOptions savingData = userData as SavingOptions;
            if (savingData == null)
                return;

            if (bSuccess)
            {
                savingData.m_callBackFunc?.Invoke();
            }
            else
            {
                TSingleton<Tool.UIHelper>.Instance().LogMessage("方案保存失败！", HUD.MessageColor.Black);
            }
        }

        /// <summary>
        /// For 2D houses, prepares the view for capture by showing rooms, centering with factor 0.8
        /// and setting InScreenShoot; PostTakeScreenShot restores the room state, recovers the
        /// backup and clears the flag. 3D houses are captured as they are.
        /// </summary>
        private static void PreTakeScreenShot(System.Object userData)
        {
            SavingOptions options = userData as SavingOptions;
            if (options.eHouseType == HouseType.e_2DType)
            {
                Draw2DView view = UIController.Instance().GetView<Draw2DView>();
                view.ShowRoom(true);
                view.AdjustToCenter(true, 0.8f);
                view.InScreenShoot = true;
            }
        }

        private static void PostTakeScreenShot(System.Object userData)
        {
            SavingOptions options = userData as SavingOptions;
            if (options.eHouseType == HouseType.e_2DType)
            {
                Draw2DView view = UIController.Instance().GetView<Draw2DView>();
                view.GoToCurRoomState();
                view.RecoverBackup();
                view.InScreenShoot = false;
            }
        }

        private static IEnumerator Save(SavingOptions data)
        {   
            //保存前修改户型信息。
            HouseInfo houseinfo = House.Instance().GetHouseInfoCopy();
            houseinfo.m_strModifyTime = StaticFuncs.GetFullTimeString();
            House.Instance().SetHouseInfo(houseinfo, false);
            System.String strScreenShotName = GameClient.GetScreenshotName();
            // The screenshot path is read back from data.strScreenShot after this call; null or
            // empty is treated as a failed capture.
            yield return TSingleton<GameClient>.Instance().TakeScreenShot(strScreenShotName, new SimpleCallback(PreTakeScreenShot), new SimpleCallback(PostTakeScreenShot), data);
            if (System.String.IsNullOrEmpty(data.strScreenShot))
            {
                UnityEngine.Debug.LogWarning("[SaveState.Save] Can not take screen shot!");
                TSingleton<Tool.UIHelper>.Instance().LogMessage("截图失败，请重试", HUD.MessageColor.Black);
                // PostSave pops the waiting stack for the push made in DoSave.
                UIController.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
                PostSave(data, false);
                yield break;
            }
            // bSaveAs false uploads; true saves pure to strSavePath. Both report through PostSave,
            // which pops the waiting stack and picks the next state.
            if (!data.bSaveAs)
            {
                yield return TSingleton<GameClient>.Instance().UploadGame(data.strSavePath, data.strScreenShot,
                null, new CommonListener(PostSave, data));
            }
            else
            {
                yield return TSingleton<GameClient>.Instance().SaveGamePure(data.strSavePath, data.strScreenShot,
                null, new CommonListener(PostSave, data));
            }
        }

        /// <summary>
        /// Unlike Save it does not stamp a modify time, and on a failed capture it pops the waiting
        /// stack itself because no completion callback will run.
        /// </summary>
        public static IEnumerator SaveOffState(SavingOptions data)
        {
            System.String strScreenShotName = GameClient.GetScreenshotName();
            yield return TSingleton<GameClient>.Instance().TakeScreenShot(strScreenShotName, new SimpleCallback(PreTakeScreenShot), new SimpleCallback(PostTakeScreenShot), data);
            if (System.String.IsNullOrEmpty(data.strScreenShot))
            {
                UnityEngine.Debug.LogWarning("[SaveState.Save] Can not take screen shot!");
                TSingleton<Tool.UIHelper>.Instance().LogMessage("截图失败，请重试", HUD.MessageColor.Black);
                TSingleton<Tool.WaitingViewMgr>.Instance().PopWaitingStack();
                yield break;
            }
            if (!data.bSaveAs)
            {
                yield return TSingleton<GameClient>.Instance().UploadGame(data.strSavePath, data.strScreenShot,
                null, new CommonListener(PostSaveOffState, data));
            }
            else
            {
                yield return TSingleton<GameClient>.Instance().SaveGamePure(data.strSavePath,
                    data.strScreenShot, null, new CommonListener(PostSaveOffState, data));
            }
        }

        /// <summary>
        /// Skips the screenshot and sends whatever strScreenShot the options already hold;
        /// completion goes through PostSaveOffState.
        /// </summary>
        public static IEnumerator AutoSave(SavingOptions data)
        {
            yield return TSingleton<GameClient>.Instance().SaveGamePure(data.strSavePath, data.strScreenShot, null,
                new CommonListener(PostSaveOffState, data));
        }

        [Console]
        public static void SavePure()
        {
            TSingleton<Tool.WaitingViewMgr>.Instance().PushWaitingStack();
            System.String pSaveFileName = null;
            int nRetValue = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle,
                                                            "保存为", "", "",
                                                          "hpack", "hpack文件(*.hpack)|*.hpack||", ref pSaveFileName);
            if (nRetValue == 0)
            {
                TSingleton<Tool.WaitingViewMgr>.Instance().PopWaitingStack();
                return;
            }
            if (!System.String.IsNullOrEmpty(pSaveFileName))
            {
                Core.IO.FileHelper.DeleteFile(pSaveFileName);
                MinoLix.Game.State.BaseState state = TSingleton<State.StateManager>.Instance().GetCurState();
                HouseType houseType = HouseType.e_None;
                // Draw2DState marks the house as 2D; every other state is saved as 3D.
                if (state is Game.States.Draw2DState)
                {
                    houseType = HouseType.e_2DType;
                }
                else
                {
                    houseType = HouseType.e_3DType;
                }
                // Success always moves to Draw2DState, whichever state the save began in.
                SavingOptions option = new SavingOptions(typeof(Game.States.Draw2DState), houseType, pSaveFileName, false);
                // A failed save stays in the current state.
                option.preStateType = state.GetType();
                TSingletonComponent<SystemManager>.Instance().StartCoroutine(TSingleton<GameClient>.Instance().SaveGamePure(option.strSavePath, option.strScreenShot, null,
                    new CommonListener(PostSave, option)));
            }
            else
                TSingleton<Tool.WaitingViewMgr>.Instance().PopWaitingStack();
        }
    }
}
