/*
 * Creates an empty house and then moves on to 2D drawing. The work runs as a coroutine started
 * from Enter. The house is reset, then its house and plan identifiers are awaited in that order,
 * and the app version and name are stamped into the house info. Only then is Draw2DState entered
 * with the original user data.
 */
using System.Collections;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.Game.States
{
    internal class NewHouseState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SystemManager.Instance().StartCoroutine(Init(PreState, UserData));
        }

        IEnumerator Init(BaseState PreState, object UserData)
        {
            House.Instance().ForceCreateNew();
            yield return TSingleton<HouseManager.House>.Instance().InitHouseGuid();
            yield return TSingleton<HouseManager.House>.Instance().InitPlanGuid();

            // The house info is read, edited and written back through SetHouseInfo; edits count
            // only once that call is made.
            HouseManager.HouseInfo houseInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            houseInfo.m_strVersion = TSingleton<UserHelper>.Instance().AppVersion;
            houseInfo.Company = TSingleton<UserHelper>.Instance().AppName;
            TSingleton<HouseManager.House>.Instance().SetHouseInfo(houseInfo);

            TSingleton<StateManager>.Instance().GotoState(typeof(Draw2DState), UserData);
        }
    }
}
