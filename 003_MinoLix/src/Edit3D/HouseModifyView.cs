/*
 * Connects three buttons to handlers in PostInit. Replace swaps this view for the replace-house
 * view, and close only hides this view. Change requests an asynchronous switch to
 * DimensionSwitchState, hides the view, then marks the house canvas for clearing and removes all
 * lights and light groups of the current floor.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Edit3D
{
    public class HouseModifyView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_CloseChangeHouseBtn;
        [SerializeField]
        private GameObject m_ChangeHouseBtn;
        [SerializeField]
        private GameObject m_ReplaceHouseBtn;

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_ReplaceHouseBtn).onClick = ClickReplaceHouseBtn;
            UIEventListener.Get(m_ChangeHouseBtn).onClick = ClickChangeHouseBtn;
            UIEventListener.Get(m_CloseChangeHouseBtn).onClick = ClickCloseChangeHouseBtn;
        }

        private void ClickReplaceHouseBtn(GameObject go)
        {
            //show replace house  
            TSingleton<UIHelper>.Instance().ShowHouseModifyView(false);
            TSingleton<UIHelper>.Instance().ShowReplaceHouseModelView(true);
        }

        private void ClickChangeHouseBtn(GameObject obj)
        {
            //changeHouse to 2D floor plan
            DoEnter2D();
            // These steps run right after the state change is requested, without waiting for it to
            // finish.
            TSingleton<House>.Instance().ClearCanvas = true;
            TSingleton<House>.Instance().GetCurrentFloor().DeleteAllLights();
            TSingleton<House>.Instance().GetCurrentFloor().ClearAllLightsObjectGroups();
        }

        void DoEnter2D()
        {
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DimensionSwitchState));
            TSingleton<UIHelper>.Instance().ShowHouseModifyView(false);
        }

        private void ClickCloseChangeHouseBtn(GameObject go)
        {
            TSingleton<UIHelper>.Instance().ShowHouseModifyView(false);
        }
    }
}
