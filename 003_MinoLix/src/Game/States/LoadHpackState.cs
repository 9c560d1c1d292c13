/*
 * Loads a house package from the house's loading path while a waiting indicator is shown, then
 * hands control to the next editing state. Enter starts the GameClient load coroutine with two
 * listeners. PreLoad empties the cache directory, and PostLoad receives the previous state as user
 * data. On success PostLoad picks the 2D drawing or overlook state and starts a coroutine that
 * sets the house and plan identifiers before copying the package. On failure it returns to a new
 * state of the previous state's type.
 */
using System;
using System.Collections;
using System.IO;
using MinoLix.AutoSaveMgr;
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Impl;
using MinoLix.LightsEdit;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using UnityEngine;

namespace MinoLix.Game.States
{
    internal class LoadHpackState : BaseState
    {
        public void PreLoad(object userData)
        {
            string sDir = TSingleton<UserHelper>.Instance().GetCacheDirectory();
            if (Directory.Exists(sDir))
            {
                try
                {
                    // A failed delete is swallowed, so a locked or partly removed cache does not
                    // stop the load.
                    Directory.Delete(sDir, true);
                }
                catch
                {
                }
            }
        }

        public void PostLoad(object userData, bool bSuccess)
        {
            if (bSuccess)
            {
                HouseManager.HouseInfo houseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
                if (HouseType.e_2DType == houseInfo.m_eHouseType)
                {
                    // While a house model is being replaced, the overlook state is requested and
                    // then, in the same call, the author and guid fields are copied from
                    // TempHouseInfo onto the live house info.
                    if (TSingleton<House>.Instance().IsReplaceHouseModel)
                    {
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(OverlookState));
                        var dest = TSingleton<House>.Instance().HouseInfos;
                        var src = TSingleton<House>.Instance().TempHouseInfo;
                        dest.m_strFileAuthor = src.m_strFileAuthor;
                        dest.m_strFileGuid = src.m_strFileGuid;
                        dest.m_strFromGuid = src.m_strFromGuid;
                        dest.m_strHouseAuthor = src.m_strHouseAuthor;
                        dest.m_strHouseGuid = src.m_strHouseGuid;
                    }
                    else
                        TSingleton<StateManager>.Instance().GotoStateAsync(typeof(Draw2DState));
                }
                else
                {
                    Debug.Log("load pack enter");
                    PostLoadAction();
                    TSingleton<House>.Instance().InitCamera = true;
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(OverlookState));
                    Debug.Log("load pack exit");
                }

                // Runs for both house types whenever the load succeeded.
                UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetAdjust2Center();
                SystemManager.Instance().StartCoroutine(HPackCopy());
            }
            else
                TSingleton<StateManager>.Instance().GotoStateAsync(userData.GetType());
        }

        private IEnumerator HPackCopy()
        {
            // Both identifiers are awaited in this order before the copy, so HpackCopy runs only
            // after both are initialised.
            yield return House.Instance().InitHouseGuid();
            yield return House.Instance().InitPlanGuid();
            
            AutoSaveManager.Instance().HpackCopy(House.Instance().GetLoadingPath());
        }

        public void PostLoadAction()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            TSingleton<UIHelper>.Instance().ShowUserCenterWebView(false);

            // Pushed here and popped in Exit, so the waiting view stays up for the whole load and
            // clears on the transition out.
            TSingleton<WaitingViewMgr>.Instance().PushWaitingStack();
            HpackOperation LoadOpt;
            // Only DeleteFile is passed through; null or any other user data loads with None.
            // Equals compares the boxed value, so UserData must be an HpackOperation, not e.g. its
            // integer value.
            if (UserData != null)
            {
                if (UserData.Equals(HpackOperation.DeleteFile))
                    LoadOpt = HpackOperation.DeleteFile;
                else
                    LoadOpt = HpackOperation.None;
            }
            else
                LoadOpt = HpackOperation.None;

            TSingleton<ResourceLoadStatisticalMgr>.Instance().ClearStatisticalData();
            
            string sLoadingPath = TSingleton<HouseManager.House>.Instance().GetLoadingPath();
            // PreState travels as PostLoad's user data, which is the state a failed load returns
            // to.
            SystemManager.Instance().StartCoroutine(TSingleton<GameClient>.Instance().LoadGame(sLoadingPath, LoadOpt
                , new SimpleListener(PreLoad, null)
                , new CommonListener(PostLoad, PreState)));
        }

        public override void Exit(BaseState NextState)
        {
            TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
        }
    }
}
