/*
 * Drives the in-3D render screen: it wires its buttons and toggles once at init, resets the render
 * settings each time it is shown, and handles mouse input for panoramic camera flags while in top
 * view. Clicking render picks VRAY or HRAY from the model flag that Enter sets and passes that
 * choice to the render task panel. Exit and the light-view button move to another state, going
 * first through SaveState with a freshly deleted cache path when there is something to save. In
 * top view, left-button down, mouse move and left-button up together drag a picked flag across the
 * scene at a fixed height, and right-button up opens a menu for an existing flag or for adding
 * one.
 */
using System.Collections.Generic;

using MinoLix.Core;
using MinoLix.Network;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;
using MinoLix.Edit3D;
using UnityEngine.UI;
using UnityEngine;
using MinoLix.LightsEdit;

using MinoLix.HSAction;
using MinoLix.Core.IO;
using MinoLix.Exporter;

namespace MinoLix.RenderView
{
    /// <summary>
    /// 3D渲染视图.
    /// </summary>
    public class RenderIn3DView : ViewPresenter
    {
        [SerializeField]
        GameObject m_RenderBtn = null;
        [SerializeField]
        GameObject m_ligthViewBtn = null;
        [SerializeField]
        GameObject m_exitBtn = null;
        [SerializeField]
        GameObject m_showBtn = null;
        [SerializeField]
        GameObject m_showSubPanel = null;
        /// <summary>
        /// PostInit registers click handlers on the game objects these toggles hold at that time,
        /// and SetShowFur can later replace the references.
        /// </summary>
        [SerializeField]
        Toggle m_ShowFurniture = null;
        [SerializeField]
        Toggle m_ShowDecorativeLighting = null;
        [SerializeField]
        Toggle m_ShowDropCelling = null;

        /// <summary>
        /// Fetched from UIController in PostInit and told which engine to use when the render
        /// button is clicked.
        /// </summary>
        RenderTaskPanelView m_RenderTaskView;
        /// <summary>
        /// Set on every left-button down and cleared on every up, even when the press is outside
        /// the view; OnMouseMove drags a flag only while it is true.
        /// </summary>
        bool m_bLDown = false;

        /// <summary>
        /// Typed view of m_Model, cast once in PostInit; its IsVrayRender flag is set by Enter and
        /// read by OnClickEnterRender.
        /// </summary>
        private RenderIn3DModel m_viewModel;

        /// <summary>
        /// While true, the mouse handlers pick, drag and open menus for camera flags; while false,
        /// only the Axis3D checks in button down and up run.
        /// </summary>
        private bool m_bInTopView = false;
        /// <summary>
        /// When true, OnExit saves through SaveState before leaving. Enter resets it to false on
        /// every show, so it must be set after the view is shown.
        /// </summary>
        private bool m_bSaveVisual = false;
        public bool InTopView
        {
            get
            {
                return m_bInTopView;
            }
            set 
            {
                m_bInTopView = value;
            }
        }
        public bool SaveVisual
        {
            get
            {
                return m_bSaveVisual;
            }
            set
            {
                m_bSaveVisual = value;
            }
        }

        /// <summary>
        /// m_Model must already hold a RenderIn3DModel here, because the cast result is used
        /// without a check.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_viewModel = m_Model.Cast<RenderIn3DModel>();
            UIEventListener.Get(m_RenderBtn).onClick = OnClickEnterRender;
            UIEventListener.Get(m_exitBtn).onClick = OnExit;
            UIEventListener.Get(m_showBtn).onEnter = OnEnterShowBtn;
            UIEventListener.Get(m_ShowFurniture.gameObject).onClick = ClickShowFurniture;
            UIEventListener.Get(m_ShowDecorativeLighting.gameObject).onClick = ClickShowDecorativeLighting;
            UIEventListener.Get(m_ShowDropCelling.gameObject).onClick = ClickShowDropCelling;
            UIEventListener.Get(m_ligthViewBtn).onClick = OnClickShowLightView;

            m_RenderTaskView = UIController.Instance().GetView<RenderTaskPanelView>();
        }

        /// <summary>
        /// Enter runs after the base show, so each showing resets the camera type, engine flag, FOV
        /// slider and SaveVisual.
        /// </summary>
        protected override void OnShow()
        {
			base.OnShow();
            Enter();
        }
        /// <summary>
        /// 鼠标进入显示按钮时弹出显示子面板
        /// </summary>
        /// <param name="obj"></param>
        private void OnEnterShowBtn(GameObject obj)
        {
            UIHelper.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.Render3DShow, m_showSubPanel);
        }

        /// <summary>
        /// IsVrayRender comes from the current floor's light type in Enter: Applied3dMaxVary gives
        /// VRAY, and any other type gives HRAY.
        /// </summary>
        private void OnClickEnterRender(GameObject obj)
        {
            ERenderEngine eRenderEngine = m_viewModel.IsVrayRender ? ERenderEngine.VRAY : ERenderEngine.HRAY;
            // 进入到渲染任务
            m_RenderTaskView.EnterRender(eRenderEngine);
        }

        /// <summary>
        /// The target is OverlookState unless the camera is in roam mode, in which case it is
        /// RoamState, so leaving returns to the matching view.
        /// </summary>
        public void OnExit(GameObject obj)
        {           
            var stateType = typeof(OverlookState);
            if (TSingleton<CameraManager>.Instance().GetCurrentCameraState() == CameraState.RoamCameraState)
            {
                stateType = typeof(RoamState);
            }


            // When saving, the cache path is deleted, the AMT_Light2D actions are cleared and
            // SaveState is entered with the target state to follow. If the path is empty, no state
            // change happens.
            if (m_bSaveVisual)
            {
                var defaultfileName = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(defaultfileName))
                {
                    FileHelper.DeleteFile(defaultfileName);
                    ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(stateType, HouseType.e_3DType, defaultfileName, false));
                }

            }
            else
            {

                TSingleton<StateManager>.Instance().GotoStateAsync(stateType, null);
            }

            // The Vray settings web view is hidden whichever branch ran.
            TSingleton<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);

        }

        /// <summary>
        /// Copies the House visibility flags onto the toggles. The drop-ceiling toggle reads
        /// IsShowDropCeiling and the decorative-lighting toggle reads IsShowCeiling.
        /// </summary>
        public void UpdateShowBtnsState()
        {
            m_ShowFurniture.isOn=House.Instance().IsShowFurniture;
            m_ShowDropCelling.isOn=House.Instance().IsShowDropCeiling;
            m_ShowDecorativeLighting.isOn=House.Instance().IsShowCeiling;
        }

        /// <summary>
        /// Reads isOn after the click has flipped it, applies it to furniture and object groups,
        /// then stores it in House so that UpdateShowBtnsState can restore it.
        /// </summary>
        public void ClickShowFurniture(GameObject obj)
        {
            House.Instance().ShowFurnitures(m_ShowFurniture.isOn);
            House.Instance().ShowObjGroup(m_ShowFurniture.isOn);
            House.Instance().IsShowFurniture = m_ShowFurniture.isOn;
        }

        public void ClickShowDecorativeLighting(GameObject obj)
        {
            House.Instance().ShowCeilingFurnitures(m_ShowDecorativeLighting.isOn);
            House.Instance().IsShowCeiling = m_ShowDecorativeLighting.isOn;
        }

        public void ClickShowDropCelling(GameObject obj)
        {
            House.Instance().ShowDropCellingFurnitures(m_ShowDropCelling.isOn);
            House.Instance().IsShowDropCeiling = m_ShowDropCelling.isOn;
        }

        /// <summary>
        /// Records the current lights in LightsEditView before leaving. A dirty house is saved to a
        /// freshly deleted cache path with LightsEditTopViewState as the next state. Otherwise the
        /// view switches straight to that state.
        /// </summary>
        private void OnClickShowLightView(GameObject obj)
        {
            //记录下初始方案的灯光
            UIController.Instance().GetView<LightsEditView>().TempSaveInitLights();
            if (House.Instance().IsDirty())
            {
                var defaultfileName = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(defaultfileName))
                {
                    FileHelper.DeleteFile(defaultfileName);
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(LightsEditTopViewState), HouseType.e_3DType, defaultfileName, false));
                }
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(LightsEditTopViewState), null);
            }

            TSingleton<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
        }

        /// <summary>
        /// Requires House to have a current floor, which is dereferenced without a check. The roam
        /// camera's FOV is copied into the camera settings slider so the two start in sync.
        /// </summary>
        private void Enter()
        {            
            Floor floor = House.Instance().GetCurrentFloor();
            
            //每次进入渲染设置，自动设置为漫游相机类型
            TSingleton<VrayRenderSetting>.Instance().CameraType = ECameraType.Roam;

            //判断是自动设置参数还是自定义设置参数
            m_viewModel.IsVrayRender = floor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary;

            float fov = TSingleton<CameraManager>.Instance().RoamCameraFov;
            UIController.Instance().GetView<RenderCameraSettingView>().SliderCameraFov.value = fov;

            m_bSaveVisual = false;
        }



        /// <summary>
        /// Button i is disabled when flag i is inactive and enabled otherwise, so the panorama
        /// buttons must line up with the flag list in order and count.
        /// </summary>
        public void RefreshDisableCameraFlagButton()
        {
            List<CameraFlag> cameraFlags = TSingleton<RenderCameraFlagMgr>.Instance().GetCameraFlags();
            for (int i = 0; i < cameraFlags.Count; i++ )
            {                
                if (!cameraFlags[i].IsAvtive)
                {
                    TSingleton<ButtonSelected>.Instance().SetButtonImgDisable(UIController.Instance().GetView<RenderCameraSettingView>().PanoramaButtons, i,true);
                }
                else
                {
                    TSingleton<ButtonSelected>.Instance().SetButtonImgDisable(UIController.Instance().GetView<RenderCameraSettingView>().PanoramaButtons, i,false);
                }
            }
        }

        /// <summary>
        /// The index is ignored, and every button is recomputed from the flag list.
        /// </summary>
        public void OnAddCameraFlag(int index)
        {
            RefreshDisableCameraFlagButton();
        }

        /// <summary>
        /// Only the button at the given index is reset to normal.
        /// </summary>
        public void OnDeleteCameraFlag(int index)
        {
            TSingleton<ButtonSelected>.Instance().SetButtonImgNormal(UIController.Instance().GetView<RenderCameraSettingView>().PanoramaButtons, index);
        }

        /// <summary>
        /// Offset from the pick hit point to the flag, so the flag keeps its grip point under the
        /// cursor. Example: a flag at (2,1,5) hit at (1.5,0,5) gives (0.5,1,0); a later hit at
        /// (4,0,6) moves it to x 4.5, z 6.
        /// </summary>
        private Vector3 m_vCamFlagPosOffset = Vector3.zero;
        /// <summary>
        /// Returns true only when Axis3D consumes the press. Otherwise it returns false so that
        /// other handlers still receive it.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            m_bLDown = true;
            if (!ScreenPointTest(m_objTransform, pos))
            {
                return false;
            }
            if(TSingleton<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }
            
            if (m_bInTopView)
            {
                RaycastHit result;
                // Casts only against the BillBoard layer, up to 10000 units, so only flag
                // billboards can be picked.
                if (Physics.Raycast(TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out result, 10000f,1 << LayerMask.NameToLayer("BillBoard")))
                {
                    TSingleton<RenderCameraFlagMgr>.Instance().SelectdFlagObj(result.collider.gameObject);
                    CameraFlag flag = TSingleton<RenderCameraFlagMgr>.Instance().GetSelectedFlag();
                    if (flag != null)
                    {
                        // CanMove marks this flag as the one OnMouseMove drags. If no flag is
                        // selected, it returns before the offset is touched.
                        flag.CanMove = true;
                    }else
                    {
                        return false;
                    }

                    m_vCamFlagPosOffset = flag.Position - result.point;
                }
                else
                {
                    // A click that hits no billboard releases any flag that was still movable.
                    CameraFlag flag = TSingleton<RenderCameraFlagMgr>.Instance().GetCanMoveFlag();
                    if (flag != null)
                    {
                        flag.CanMove = false;
                    }
                }
                // The axis is hidden after every top-view press that Axis3D did not consume.
                TSingleton<Axis3D>.Instance().HideAxis();
            }
            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLDown = false;
            if (!ScreenPointTest(m_objTransform, pos))
            {
                return false;
            }
            if(TSingleton<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }

            if (m_bInTopView)
            {
                // Ends the drag: the movable flag is released and the offset is cleared for the
                // next pick.
                CameraFlag flag = TSingleton<RenderCameraFlagMgr>.Instance().GetCanMoveFlag();
                if (flag != null)
                {
                    flag.CanMove = false;
                }
                m_vCamFlagPosOffset = Vector3.zero;
            }
            return false; 
        }
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_bInTopView)
            {
                // Axis3D handles the move first, and flag dragging runs only when it declines.
                if (TSingleton<Axis3D>.Instance().OnGameObjectMouseMove())
                {
                    return true;
                }

                if (m_bLDown)
                {
                    CameraFlag flag = TSingleton<RenderCameraFlagMgr>.Instance().GetCanMoveFlag();
                    if (flag != null)
                    {
                        RaycastHit result;
                        // Casts against the default scene layers rather than BillBoard, so the
                        // flag slides over the scene's surfaces.
                        if (Physics.Raycast(TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out result, 10000f, HitCheck.DefaultCheckedLayers))
                        {
                            Vector3 checkPosition = result.point + m_vCamFlagPosOffset;
                            // Height comes from the selected flag, and x and z come from the hit
                            // point plus the offset, so dragging never changes the flag's height.
                            float height = TSingleton<RenderCameraFlagMgr>.Instance().GetSelectedFlag().Position.y;
                            flag.Position = new Vector3(checkPosition.x, height, checkPosition.z);
                        }
                    }
                }
            }
            return false;
        }
        public override bool OnRButtonDown(Vector3 pos)
        {
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // On a billboard hit, a menu titled with the flag's 1-based number opens. On a scene
            // hit it offers to add a flag, but only while fewer than three flags are active.
            if (m_bInTopView)
            {
                var camera = TSingleton<CameraManager>.Instance().GetCamera();
                // Captured before any ray work and passed to the menu as its screen position.
                Vector2 mousePos2D = Input.mousePosition;
                Ray ray = camera.ScreenPointToRay(Input.mousePosition);

                RaycastHit result;
                if (Physics.Raycast(ray, out result, 10000f, 1 << LayerMask.NameToLayer("BillBoard")))
                {
                    TSingleton<RenderCameraFlagMgr>.Instance().SelectdFlagObj(result.collider.gameObject);

                    if (null != TSingleton<RenderCameraFlagMgr>.Instance().GetSelectedFlag())
                    {
                        RightMenuParamter menuParamter = new RightMenuParamter();
                        CameraFlag camFlag = TSingleton<RenderCameraFlagMgr>.Instance().GetSelectedFlag();
                        menuParamter.userData = camFlag.GetBillBoard();
                        menuParamter.mousePos2D = mousePos2D;
                        TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.CameraFlag, menuParamter, "全景相机" + (camFlag.GetIndex() + 1));
                    }
                }
                else
                {
                    HitResult hitResult;
                    if (HitCheck.HSRaycast(ray, out hitResult, HitCheck.DefaultCheckedLayers))
                    {
                        // Cap on active panoramic flags; once three are active, no add menu opens.
                        const int allcount = 3;
                        if (TSingleton<RenderCameraFlagMgr>.Instance().GetActiveCount() < allcount)
                        {
                            RightMenuParamter menuParamter = new RightMenuParamter();
                            menuParamter.mousePos2D = mousePos2D;
                            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.CameraFlag, menuParamter, "全景相机");
                        }
                    }
                }
                TSingleton<Axis3D>.Instance().HideAxis();
            }
            return false;
        }
        public override void OnRender()
        {
            // Lets the transform axis draw each frame.
            TSingleton<Axis3D>.Instance().OnRender();
        }
        /// <summary>
        /// Expects at least three toggles, in the order furniture, decorative lighting, drop
        /// ceiling.
        /// </summary>
        public void SetShowFur(Toggle[] tgl)
        {
            m_ShowFurniture =tgl[0];
            m_ShowDecorativeLighting = tgl[1];
            m_ShowDropCelling =tgl[2];
        }
    }
}
