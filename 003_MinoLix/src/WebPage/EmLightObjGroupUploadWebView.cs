/*
 * Shows a web form that groups the selected lights and, depending on a mode flag, also uploads the
 * group. SetURLParameter sets the mode before the page is shown: 1 means group and upload, and any
 * other value means group only. The mode goes into both the URL and the title. When the page
 * loads, the data of a group given through SetObjGroup is sent to it. The page then calls Commit
 * with the form values. Package builds or reuses the group. The upload path renders a 512×512
 * top-down shot with the light shapes drawn over it and hands the shot to LightsGroupUpload.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine.UI;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.Impl;
using MinoLix.HSAction;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.LightsEdit;
using MinoLix.Game.HouseManager;
using LitJson;
using MinoLix.CameraMgr;

namespace MinoLix.WebPage
{
    class EmLightObjGroupUploadWebView : WebView
    {
        [SerializeField]
        private GameObject m_btnClose;      // 关闭按钮
        [SerializeField]
        private Text m_bTitle;
        /// <summary>
        /// Set by SetObjGroup and replaced by Package when several objects are selected. OnHide
        /// clears it.
        /// </summary>
        private ObjectGroup m_objGroup;
        /// <summary>
        /// Read on every show and by Commit. Only 0 takes the group-only commit path, and only 1
        /// gets the upload title.
        /// </summary>
        private int m_parameter;

        /// <summary>
        /// Non-null only inside TakeObjGroupPic, around the screenshot call. OnRenerLightGroup
        /// draws only while it is set.
        /// </summary>
        private Camera m_ShotCamera;
        /// <summary>
        /// The fill colour is translucent (alpha 120 of 255). The line colour below is the same
        /// yellow at full opacity.
        /// </summary>
        private Color m_cLightsColor = new Color32(251, 215, 9, 120);
        private Color m_cLightsLineColor = new Color32(251, 215, 9, 255);

        public void SetObjGroup(ObjectGroup objGroup)
        {
            m_objGroup = objGroup;
        }

        public void SetURLParameter(int parameter)
        {
            m_parameter = parameter;
        }

        public override string WebName
        {
            get { return "add_lightsets_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnClose).onClick = OnClickClose;   
        }

        protected override void PreShow()
        {
            base.PreShow();
            UpdateURL();

            SetPanelWidthAndHeight(m_pageInfo.PageSize);

            if (m_parameter == 1)
            {
                m_bTitle.text = "灯光打组并上传";
            }
            else
            {
                m_bTitle.text = "灯光打组";
            }
        }
        
        protected override void OnHide()
        {
            base.OnHide();
            // Without this, a later show with no SetObjGroup call would send stale data in
            // OnBrowserLoad. Package would then succeed on an old group.
            m_objGroup = null;
        }
        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);

            if (m_objGroup == null)
            {
                return;
            }

            // The page gets the current group data only after it has finished loading, through its
            // EC_initData function.
            string data = m_objGroup.DataInfo.GroupDataInfoToJson();
            CallFunction("EC_initData", data);
        }

        //参数：1:web打组上传  0:web打组
        private void UpdateURL()
        {
            int iType = 1;
            switch (TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    iType = 1;
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    iType = 2;
                    break;
            }
            // Example: with mode 1 on the render-server type, the result is Url +
            // "&upload=1&type=1".
            PageInfo.CurrentUrl = PageInfo.Url + "&upload=" + m_parameter + "&type=" + iType;
            LoadUrl(PageInfo.CurrentUrl);
        }
     
        //关闭按钮
        private void OnClickClose( GameObject obj)
        {
            CancelUpload( null );
        }

        //调整浏览器大小
        private void SetPanelWidthAndHeight(Vector2 size)
        {
            //浏览器移动区域
            RectTransform rect = m_BrowserImgPanel.transform.parent.GetComponent<RectTransform>();
            // The parent panel is made 40 units taller than the page size.
            rect.sizeDelta = new Vector2(size.x, size.y + 40);
        }

        public void Commit(JSONNode json)
        {
            // Group-only mode closes the panel before packaging. On success it takes the group
            // from the first selected object, not from m_objGroup, and copies the form fields into
            // it. Nothing is uploaded.
            if (m_parameter == 0)
            {
                TSingleton<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(false);
                if (Package())
                {
                    m_objGroup = TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup;
                    // json[0] holds a JSON string with the keys name, space, shape, envir and
                    // light. It is parsed with LitJson, and each value is stored as a string.
                    JsonData itemData = JsonMapper.ToObject(json[0].Value.ToString());
                    m_objGroup.DataInfo.Name = itemData["name"].ToString();
                    m_objGroup.DataInfo.SpaceId = itemData["space"].ToString();
                    m_objGroup.DataInfo.ShapeId = itemData["shape"].ToString();
                    m_objGroup.DataInfo.EnvironmentId = itemData["envir"].ToString();
                    m_objGroup.DataInfo.LightKindId = itemData["light"].ToString();
                }
            }
            else
            {
                CommitObjGroup(json);
            }
        }

        //上传
        private void CommitObjGroup(JSONNode json)
        {
            // If packaging fails, the method returns before closing the panel, so the form stays
            // open.
            if (!Package())
            {
                return;
            }
            JsonData itemData = JsonMapper.ToObject(json[0].Value.ToString());                  //解析数据
            m_objGroup.DataInfo.Name = itemData["name"].ToString();
            m_objGroup.DataInfo.SpaceId = itemData["space"].ToString();
            m_objGroup.DataInfo.ShapeId = itemData["shape"].ToString();
            m_objGroup.DataInfo.EnvironmentId = itemData["envir"].ToString();
            m_objGroup.DataInfo.LightKindId = itemData["light"].ToString();

            string imgPath = TakeObjGroupPic(m_objGroup);
            // On an empty path the user is told the capture failed, and no upload is created. The
            // panel closes in both branches.
            if (string.IsNullOrEmpty(imgPath))
            {
                TSingleton<UIHelper>.Instance().LogMessage("上传失败(无法截图)，请重试", MessageColor.Black);
            }
            else
            {
                // Runs after the form fields are set and before the upload is created.
                m_objGroup.UpdateDataInfo();
                LightsGroupUpload.Create(m_objGroup, imgPath, itemData);
            }
            TSingleton<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(false);
        }

        //取消上传 关闭页面
        public void CancelUpload(JSONNode json)
        {
            TSingleton<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(false);
        }

        //打组
        private bool Package()
        {
            // With several objects selected, a new group is made by an undoable pack action. A
            // null instance means failure. Otherwise an existing group must already be set. Both
            // success paths hide the lights height panel.
            if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
            {
                var amt = ActionManager.Get(ActionType.AMT_Light2D);
                ObjGroupPackAction action = amt.Begin<ObjGroupPackAction>(TSingleton<SelectionManager>.Instance().Selected);
                amt.End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
                if (action.Inst == null)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("打组失败，请重试", MessageColor.Black);
                    return false;
                }
                m_objGroup = action.Inst;
            }
            else if (m_objGroup == null)
            {
                return false;
            }

            //隐藏灯光高度面板
            TSingleton<UIHelper>.Instance().ShowLightsHeightPanelView(false);

            return true;
        }

        /// <summary>
        /// 获取截图
        /// </summary>
        public string TakeObjGroupPic(ObjectGroup obj)
        {
            //截图保存位置
            string strFilePath = Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), "TopViewShotImg.jpg");
            Floor currentFloor = TSingleton<House>.Instance().GetCurrentFloor();

            // A temporary camera, made orthographic and destroyed before returning.
            GameObject shotCameraObj = GameObject.Instantiate(Resources.Load("Prefab/UI/ShotCamera") as GameObject);            
            Camera shotCamera = shotCameraObj.GetComponent<Camera>();
            shotCamera.orthographic = true;

            Camera topViewCamera = (TSingleton<CameraManager>.Instance().GetCtrl(CameraState.CS_TopView) as TopViewCamera).GetCamera();

            shotCamera.transform.position = topViewCamera.transform.position;
            // Rotating 90° about X points the camera straight down.
            shotCameraObj.GetComponent<Transform>().eulerAngles = new Vector3(90, 0, 0);
            var rect = obj.GetBounds();
            Rect boudRect = currentFloor.GetBound();
            // orthographicSize is half the visible height, so the larger floor side times 0.55
            // leaves a 10% margin. For a 10×6 floor, the size is 5.5 and the view spans 11 units.
            // The output is square, so both axes span 11. The whole floor is framed, not just the
            // group.
            float iHeight = boudRect.max.y - boudRect.min.y;
            float iWidth = boudRect.max.x - boudRect.min.x;
            if (iWidth <= iHeight)
            {
                shotCamera.orthographicSize = iHeight * 0.55f;
            }
            else
            {
                shotCamera.orthographicSize = iWidth * 0.55f;
            }
            Vector3 worldPos = CGMath.Vector2ToVector3(boudRect.center);
            // The camera is centred over the floor bounds and keeps the top view camera's height.
            shotCamera.transform.position = new Vector3(worldPos.x, topViewCamera.transform.position.y, worldPos.z);
            m_ShotCamera = shotCamera;

            LightsEditTopView lightsView = TSingleton<UIController>.Instance().GetView<LightsEditTopView>();
            Camera extraCamera = lightsView.ExtraRenderCamera;
            // The lights view's extra render camera is swapped to the shot camera for the capture
            // and restored right after.
            lightsView.ExtraRenderCamera = m_ShotCamera;

            // The group is deselected for the capture and selected again afterwards.
            obj.SelectMe(false);
            // The overlay callback draws only while m_ShotCamera is set, and this method clears it
            // as soon as the call returns.
            GameClient.TakeScreenShot(m_ShotCamera, strFilePath, 512, 512, OnRenerLightGroup);
            obj.SelectMe(true);
            m_ShotCamera = null;
            lightsView.ExtraRenderCamera = extraCamera;

            //销毁
            Destroy(shotCameraObj);

            return strFilePath;

        }

        private void OnRenerLightGroup()
        {
            if (m_objGroup != null && m_ShotCamera != null)
            {
                // Each child is treated as an EmLight and drawn by its type. Types other than
                // area, point and spot draw nothing.
                List<Spawn3D> arrLights = m_objGroup.Children;
                for (int i = 0; i < arrLights.Count; ++i)
                {
                    var curLight = arrLights[i] as EmLight;
                    switch (curLight.GetLightType())
                    {
                        case LightType.Area:
                            //矩形光
                            DrawAreaLight(curLight, m_ShotCamera);
                            break;
                        case LightType.Point:
                            DrawPointLight(curLight, m_ShotCamera);
                            break;
                        case LightType.Spot:
                            //聚光灯图标
                            DrawSpotLight(curLight, m_ShotCamera);                            
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void DrawAreaLight(EmLight light, Camera camera)
        {
            Color areColor = m_cLightsLineColor;
            // At least four corner points are expected. Corners 2 and 3 are stored swapped, so the
            // solid lines join the original points 0-1, 1-2, 2-3 and 3-0, and the dashed lines are
            // the diagonals 1-3 and 0-2.
            Vector3[] mArrPos = light.GetAreaLightPoints();
            Vector2[] pos = new Vector2[mArrPos.Length];
            pos[0] = (Vector2)camera.WorldToScreenPoint(mArrPos[0]);
            pos[1] = (Vector2)camera.WorldToScreenPoint(mArrPos[1]);
            pos[2] = (Vector2)camera.WorldToScreenPoint(mArrPos[3]);
            pos[3] = (Vector2)camera.WorldToScreenPoint(mArrPos[2]);
            GLDraw.DrawTritrip2D(pos, m_cLightsColor);
            GLDraw.DrawLine2D(pos[0], pos[2], areColor);
            GLDraw.DrawLine2D(pos[1], pos[3], areColor);
            GLDraw.DrawLine2D(pos[2], pos[3], areColor);
            GLDraw.DrawLine2D(pos[1], pos[0], areColor);

            GLDraw.DrawDashLine2D(pos[1], pos[2], areColor, 4f);
            GLDraw.DrawDashLine2D(pos[3], pos[0], areColor, 4f);
        }

        public void DrawSpotLight(EmLight light, Camera camera)
        {
            Vector3 pos = camera.WorldToScreenPoint(light.GetPosition());
            Vector3 handle = camera.WorldToScreenPoint(light.GetHandle3DPos());
            Vector3 radius = camera.WorldToScreenPoint(light.GetSpotLightRadius());
            Color areColor = m_cLightsLineColor;

            // The on-screen radius in pixels is the distance between the projected centre and the
            // projected edge point.
            float length = (radius - pos).magnitude;

            GLDraw.DrawRoundFace2D(pos, length, m_cLightsColor);
            GLDraw.DrawCircle2D(pos, length, areColor);

            // A 5-pixel opaque dot marks the spot light's centre.
            GLDraw.DrawRoundFace2D(pos, 5, m_cLightsLineColor);
        }

        public void DrawPointLight(EmLight light, Camera camera)
        {
            Vector3 pos = camera.WorldToScreenPoint(light.GetPosition());
            Vector3 radius = camera.WorldToScreenPoint(light.GetPointLightRadius());
            Color areColor = m_cLightsLineColor;

            float length = (radius - pos).magnitude;

            GLDraw.DrawRoundFace2D(pos, length, m_cLightsColor);
            GLDraw.DrawCircle2D(pos, length, areColor);

            // The point light gets a cross the width of its circle, running through the centre.
            GLDraw.DrawLine2D(pos - Vector3.up * length, pos + Vector3.up * length, areColor);
            GLDraw.DrawLine2D(pos - Vector3.right * length, pos + Vector3.right * length, areColor);
        }
    }
}
