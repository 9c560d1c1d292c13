/*
 * Shared base for the render-mode states. It shows or hides render UI, and resets the roam
 * camera's field of view, only when a state change crosses into or out of the RenderState family.
 * Moves between two RenderState subclasses therefore keep the panels as they are. On every entry
 * it refreshes the minimap's state button and floor dropdown, and on every tick it drives the
 * SpawnManager. The button-down handlers only record the press position, which subclasses use as
 * the drag origin in their mouse-move handlers.
 */
using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Main;
using MinoLix.RenderView;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.Core;

namespace MinoLix.Game.States
{
    class RenderState : BaseState
    {
        /// <summary>
        /// Set by subclasses while a drag or held key moves the camera. Render_RoamState's Tick
        /// reads it to decide whether to update the floor.
        /// </summary>
        protected bool m_bMovingCamera = false;
        protected Vector2 m_vMidPos = Vector2.zero;
        protected Vector2 m_vLeftPos = Vector2.zero;
        protected Vector2 m_vRightPos = Vector2.zero;

        protected bool m_bMidButtonDown = false;
        protected bool m_bLeftButtonDown = false;
        protected bool m_bRightButtonDown = false;
        protected bool m_bRotate;

        protected bool m_bLeftCtrlIsHold;

        public RenderState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            // Skips panel setup when the previous state is also a render state, because the render
            // panel is already shown and the main bar background already hidden.
            if(!(PreState is RenderState ))
            {
                TSingleton<UIHelper>.Instance().ShowMainBarBackground(false);
                TSingleton<UIHelper>.Instance().ShowRenderIn3DView(true);
            }
            TSingleton<UIController>.Instance().GetView<MiniMapView>().SetStateBtnSprite();
            TSingleton<UIController>.Instance().GetView<MiniMapView>().InitFloorDropDown();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            // Teardown runs only when leaving the render family, returning the roam camera to
            // DEFAULT_FOV and closing every render-related web and picture view.
            if (!(NextState is RenderState))
            {
                TSingleton<CameraManager>.Instance().UpdateRoamCameraFOV(DefaultProperty.DEFAULT_FOV);
                TSingleton<RenderCameraFlagMgr>.Instance().Exit();
                TSingleton<UIHelper>.Instance().ShowRenderIn3DView(false);
                TSingleton<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
                TSingleton<UIHelper>.Instance().ShowRenderPriceWebView(false, null,0,null);
                TSingleton<UIHelper>.Instance().ShowNormalPicView(false); //关闭漫游页面的效果图浏览器
                TSingleton<UIHelper>.Instance().ShowCustomUrlWebView(false);

			}

		}

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            TSingleton<SpawnManager>.Instance().Tick(deltaTime);

        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            // Stores the press point as the origin for a right-drag. The implicit Vector3 to
            // Vector2 conversion drops z, and returning true marks the event handled.
            m_vRightPos = pos;
            return true;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
           
            m_vLeftPos = pos;
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            m_vMidPos = pos;
            return true;
        }


        enum SideIndicate
        {
            Front = 0,
            Back,
            Left,
            Right
        }
    }
}
