/*
 * Lets the user upload the selected object group with a preview picture. On show, the first
 * selection is taken as an ObjectGroup and a dedicated shot camera is placed in front of it, or
 * below it for ceiling items. The group is moved to its own layer so only it is rendered, and a
 * 512×512 shot is saved to the cache folder and loaded into the preview image. Then the layers and
 * selection are restored. The viewport panel repeats that setup so the camera can be steered with
 * mouse and keys before retaking. When the page calls CommitObjGroup, the group is renamed and
 * uploaded with the shot file.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{

    class ObjectGroupUploadWebView : WebView
    {
        [SerializeField]
        private GameObject m_CloseBtn;
        [SerializeField]
        private GameObject m_CameraShotPantl;
        [SerializeField]
        private Image m_CameraShotImg;
        [SerializeField]
        private RectTransform m_CameraViewPortRectTrans;
        [SerializeField]
        private GameObject m_AdjustViewportBtn;
        [SerializeField]
        private GameObject m_CameraShotOkBtn;
        [SerializeField]
        private GameObject m_CameraShotCancleBtn;
        [SerializeField]
        private GameObject m_CloseViewportBtn;
        [SerializeField]
        private GameObject m_ResetCameraBtn;

        public override string WebName
        {
            get
            {
                return "add_resourcesets_url";
            }
        }
        private int m_defaultLayer;
        /// <summary>
        /// Layer the group is moved to while shooting; the shot camera's culling mask is set to
        /// this layer alone, so other scene objects stay out of the picture.
        /// </summary>
        private int m_objGrpLayer=14;
        private Camera m_CameraShot;
        /// <summary>
        /// The group's position at show time; it is the pivot for every rotation and the reference
        /// point for the forward and backward limits in PrivateMoveCamera.
        /// </summary>
        private Vector3 m_vLookAtPos = Vector3.zero;
        /// <summary>
        /// Camera position left by InitCameraViewPos; it caps how far backward moves may go.
        /// </summary>
        private Vector3 m_vStartPos = Vector3.zero;
        /// <summary>
        /// Last mouse positions for middle and right drags; each move takes its offset from them
        /// and then overwrites them.
        /// </summary>
        protected Vector3 m_vMidPos = Vector2.zero;
        protected Vector3 m_vRightPos = Vector3.zero;
        private ObjectGroup m_objGroup;
        /// <summary>
        /// Encoded image bytes from the latest TakeScreenShot, decoded by LoadImg.
        /// </summary>
        private byte[] m_ImgDatas;
        /// <summary>
        /// Cache file path of the latest shot, sent along with the upload.
        /// </summary>
        private string m_ShotImgPath;
        private ShotImageCamera m_CameraMoveInst;


        protected override void PreShow()
        {
            base.PreShow();
            SetPanelWidthAndHeight(m_pageInfo.PageSize);
        }
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CloseBtn ).onClick = OnClickCloseBtn;
            UIEventListener.Get(m_AdjustViewportBtn).onClick = OnClickAdjustViewportBtn;
            UIEventListener.Get(m_CloseViewportBtn).onClick = OnClickCameraShotCancleBtn;
            UIEventListener.Get(m_CameraShotOkBtn).onClick = OnClickCameraShotOKBtn;
            UIEventListener.Get(m_CameraShotCancleBtn). onClick = OnClickCameraShotCancleBtn;
            UIEventListener.Get(m_ResetCameraBtn).onClick = OnClickResetCameraBtn;
        }


        protected override void OnShow()
        {
            base.OnShow();
            // Only the first selected object is used; the whole show sequence below works on it.
            m_objGroup = TSingleton<SelectionManager>.Instance().Selected0 as ObjectGroup;
            m_vLookAtPos = m_objGroup.GetPosition();
            InitShotCamera();
            InitCameraViewPos();
            // BeginShotImg and EndShotImg bracket the shot, so the group sits on the shot layer
            // only while the camera renders; the preview loads only if the shot reports success.
            BeginShotImg();
            if (ShotImg())
            {
                LoadImg();
            }

            EndShotImg();
        }

        protected override void OnHide()
        {
            // An open viewport panel is closed first, because closing calls EndShotImg, which
            // needs m_objGroup before it is cleared below.
            if (m_CameraShotPantl.activeSelf)
            {
                OnCloseCameraShotPanel();
            }
            base.OnHide();
            m_objGroup = null;
            m_ImgDatas = null;
            m_ShotImgPath = null; 
        }

        private void SetPanelWidthAndHeight(Vector2 size)
        {
            m_BrowserImgPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y);
        }
        
        private void OnClickCloseBtn(GameObject obj)
        {
            CancelUpload(null);
        }

        #region 轮廓上传

        public void CommitObjGroup(JSONNode json)
        {
            // The page passes the form data as a JSON string in the first argument; it is parsed
            // with LitJson and uploaded in a coroutine.
            JsonData jsonData = JsonMapper.ToObject(json[0].Value.ToString());
            
            StartCoroutine(OnUpload(jsonData));
        }

        IEnumerator OnUpload(JsonData jar)
        {
            // The group takes its name from the "name" field before the upload is built from it.
            m_objGroup.DataInfo.Name = jar["name"].ToString();
            m_objGroup.UpdateDataInfo();

            UploadObjGroupInfo upload = UploadObjGroupInfo.Create(m_objGroup, m_ShotImgPath, jar);
            yield return new AsyncNetOp(upload);
            // Only a successful upload hides the view; otherwise it stays open.
            if (upload.GetState() == UploadState.Success)
            {
                TSingleton<UIHelper>.Instance().ShowObjectGroupUploadWebView(false);
            }
        }

        public void CancelUpload(JSONNode json)
        {
            TSingleton<UIHelper>.Instance().ShowObjectGroupUploadWebView(false);    
        }
        #endregion

        #region 调节视口
        private void OnClickAdjustViewportBtn(GameObject obj)
        {
            // Opening the panel turns the camera on and puts the group on the shot layer, and it
            // stays in that state until OK or cancel calls OnCloseCameraShotPanel.
            if (!m_CameraShotPantl.activeInHierarchy)
            {
                BeginShotImg();
                m_CameraShotPantl.SetActive(true);
            }
        }

        private void OnClickCameraShotOKBtn(GameObject obj)
        {
            // OK retakes the shot from the adjusted camera, reloads the preview, then restores the
            // scene by closing the panel.
            ShotImg();
            LoadImg();
            OnCloseCameraShotPanel();  
        }

        private void OnClickCameraShotCancleBtn(GameObject obj)
        {
            OnCloseCameraShotPanel();
        }

        private void OnCloseCameraShotPanel()
        {
            EndShotImg();
            m_CameraShotPantl.SetActive(false);
        }

        /// <summary>
        /// 加载文件中的数据为图片
        /// </summary>
        private void LoadImg()
        {
            // The texture size taken from the preview rect is only a start: LoadImage replaces it
            // with the decoded image's size. The sprite rect then uses that size, with the pivot
            // at the center.
            int width = (int)m_CameraShotImg.rectTransform.sizeDelta.x;
            int height = (int)m_CameraShotImg.rectTransform.sizeDelta.y;
            
            Texture2D tx2d = new Texture2D(width, height);

            tx2d.LoadImage(m_ImgDatas);

            Sprite sprite = Sprite.Create(tx2d, new Rect(0, 0, tx2d.width, tx2d.height),
                                          new Vector2(0.5f, 0.5f));
            m_CameraShotImg.sprite = sprite;
        }
         /// <summary>
        /// 显示摄像机截图
        /// </summary>
        private void BeginShotImg()
        {
            m_CameraShot.gameObject.SetActive(true);
            SetObjectGroupLayer(m_objGrpLayer,m_objGroup);
            m_objGroup.SelectMe(false);
        }
        /// <summary>
        /// 截图
        /// </summary>
        /// <returns></returns>
        private bool ShotImg()
        {
            m_ShotImgPath = TSingleton<UserHelper>.Instance().GetCacheDirectory();
            m_ShotImgPath = System.IO.Path.Combine(m_ShotImgPath, "GroupShotImg.jpg");
            // The previous shot is deleted before the new one is written under the same fixed file
            // name in the cache directory.
            FileHelper.DeleteFile(m_ShotImgPath);
            // Shot at 512×512 pixels; the encoded bytes come back through m_ImgDatas, and the
            // return value tells whether the shot succeeded.
            return GameClient.TakeScreenShot(m_CameraShot, m_ShotImgPath, 512, 512, out m_ImgDatas);
        }

        /// <summary>
        /// 关闭截图摄像机
        /// </summary>
        private void EndShotImg()
        {
            m_CameraShot.gameObject.SetActive(false);
            SetObjectGroupLayer(m_defaultLayer, m_objGroup);
            m_objGroup.SelectMe(true);
        }


        /// <summary>
        /// 初始化专用截图摄像机
        /// </summary>
        private void InitShotCamera()
        {
            // The prefab is loaded and instantiated only once; later shows reuse the same camera.
            if (null == m_CameraShot)
            {
                GameObject shotCamera = Resources.Load("Prefab/Models/ShotCamera") as GameObject;
                m_CameraShot = Instantiate(shotCamera).GetComponent<Camera>();
                m_CameraMoveInst = m_CameraShot.GetComponent<ShotImageCamera>();
            }
        }

        /// <summary>
        /// 初始化截图摄像机视图
        /// </summary>
        private void InitCameraViewPos()
        {
            Bounds objBounds = m_objGroup.GetBounds();
            // distance is half the bounds diagonal, e.g. a box with extents (1, 1, 1) gives about
            // 1.73.
            float distance = Vector3.Distance(objBounds.max, objBounds.center);
            m_CameraShot.transform.position = objBounds.center;
            m_CameraShot.cullingMask = 1 << m_objGrpLayer;
            //设置摄像机位置
            PlaceType pType = m_objGroup.DataInfo.PlaceType;
            if (PlaceType.DoorAndWindow == pType ||
               PlaceType.Wall == pType)
            {
                //物体是在墙上的家具 家具成组时定义的方向
                GameObject keyObj = m_objGroup.GetRoot();
                // Wall, door and window items are shot from 2 × distance along the root's forward,
                // looking at the center; in the example above the camera sits about 3.46 in front.
                m_CameraShot.transform.position = m_CameraShot.transform.position + distance * 2f * keyObj.transform.forward;
                m_CameraShot.transform.LookAt(objBounds.center);

            }
            else if (PlaceType.Ceiling == pType ||
                     PlaceType.DropCeiling == pType)
            {
                // Ceiling items are shot from 2 × distance below the center with a pitch of -90,
                // so the camera looks straight up. Other place types leave the camera at the
                // bounds center.
                m_CameraShot.transform.position = m_CameraShot.transform.position + new Vector3(0, -distance * 2f, 0);
                m_CameraShot.transform.eulerAngles = new Vector3(-90, 0, 0);
            }
            // Saved as the reset point and as the base of the backward limit.
            m_vStartPos = m_CameraShot.transform.position;
        }

        /// <summary>
        /// 将物体组设置为指定层
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="objGrp"></param>
        private void SetObjectGroupLayer(int layer, ObjectGroup objGrp)
        {
            var children = objGrp.Children;
            // The root and every transform under each child, including the child itself, get the
            // layer, so nested meshes render with the group.
            objGrp.GetRoot().layer = layer;
            foreach (var child in children)
            {
                Transform[] trans = child.GetTransform().gameObject.GetComponentsInChildren<Transform>();
                foreach (var tran in trans)
                {
                    tran.gameObject.layer = layer;
                }
            }
        }

        /// <summary>
        /// 判断鼠标是否在截图区域里面
        /// </summary>
        /// <param name="vPoint"></param>
        /// <returns></returns>
        private bool IsMouseOnCameraImgRect(Vector2 vPoint)
        {
            // Input counts as inside the viewport only while the viewport rect is active in the
            // hierarchy.
            return m_CameraViewPortRectTrans.gameObject.activeInHierarchy && ViewPresenter.ScreenPointTest(m_CameraViewPortRectTrans, vPoint);
        }
        public override bool OnMButtonDown(Vector3 pos)
        {
            if (IsMouseOnCameraImgRect(pos))
            {
                // A press inside the viewport records where the drag starts; the event still goes
                // on to the base.
                m_vMidPos = pos;
            }
            return base.OnMButtonDown(pos);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (IsMouseOnCameraImgRect(pos))
            {
                m_vRightPos = pos;
            }
            return base.OnRButtonDown(pos);
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (IsMouseOnCameraImgRect(Input.mousePosition))
            {
                // Keys act only when eKeyStat is KEY_STAT_NONE: W, A, S and D move by m_moveSpeed
                // through PrivateMoveCamera, and Q and E rotate by ±20 around the look-at point.
                if (eKeyStat == PressedKey.KEY_STAT_NONE)
                {
                    switch (key)
                    {
                        case KeyCode.W:
                            PrivateMoveCamera(CameraMoveState.Move_Forward, m_moveSpeed);
                            break;
                        case KeyCode.S:
                            PrivateMoveCamera(CameraMoveState.Move_Backward, m_moveSpeed);
                            break;
                        case KeyCode.A:
                            PrivateMoveCamera(CameraMoveState.Move_Left, m_moveSpeed);
                            break;
                        case KeyCode.D:
                            PrivateMoveCamera(CameraMoveState.Move_Right, m_moveSpeed);
                            break;
                        case KeyCode.Q:
                            m_CameraMoveInst.Rotate(new Vector2(-20, 0), m_vLookAtPos);
                            break;
                        case KeyCode.E:
                            m_CameraMoveInst.Rotate(new Vector2(20, 0), m_vLookAtPos);
                            break;
                    }
                }
                // Any key held over the viewport is consumed here, even one that moved nothing.
                return true;
            }
            return base.OnKeyHold(key, eKeyStat);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (IsMouseOnCameraImgRect(pos))
            {
                switch (ePressedKey)
                {
                    //右键鼠标按下移动;
                    case PressedKey.KEY_STAT_RBUTTON:
                        // A right drag rotates by 0.4 per pixel: moving 100 pixels right gives an
                        // offset of 2 and a rotation of (40, 0) around the look-at point; z is
                        // dropped in the Vector2 conversion.
                        Vector3 offset = (pos - m_vRightPos) / 50f;
                        m_vRightPos = pos;
                        Vector2 v2Rot = offset * 20f;
                        m_CameraMoveInst.Rotate(v2Rot, m_vLookAtPos);
                        break;
                    //中键按下画面移动;
                    case PressedKey.KEY_STAT_MBUTTON:
                        // A middle drag pans in camera space by 0.005 per pixel, e.g. 100 pixels
                        // gives 0.5.
                        Vector3 vOffset = (pos - m_vMidPos) * 0.005f;
                        m_vMidPos = pos;
                        m_CameraMoveInst.Move(vOffset, Space.Self);
                        break;
                }
                return true;
            }
            return base.OnMouseMove(pos, ePressedKey);
        }
        private float m_mouseScollSpeed = 8f;
        private float m_moveSpeed = 2f;

        public override bool OnMouseScroll(float delta)
        {
            if (IsMouseOnCameraImgRect(Input.mousePosition))
            {
                // Positive scroll moves forward by m_mouseScollSpeed; zero or negative scroll
                // moves backward.
                if (delta > 0)
                {
                    PrivateMoveCamera(CameraMoveState.Move_Forward, m_mouseScollSpeed);
                }
                else
                {
                    PrivateMoveCamera(CameraMoveState.Move_Backward, m_mouseScollSpeed);
                }
                return true;
            }
            return base.OnMouseScroll(delta);
        }

        private void PrivateMoveCamera(CameraMoveState state, float speed)
        {
            Vector3 camPos = m_CameraShot.transform.position;  //当前摄像机坐标
            Vector3 camDir = m_CameraShot.transform.forward;
            // lookDir points from the camera to the look-at point; its dot product with the
            // camera's forward is positive when the camera faces that point.
            Vector3 lookDir = (m_vLookAtPos - camPos).normalized;
            float distance = Vector3.Distance(camPos, m_vLookAtPos);        //摄像机与物体中心距离
            float startDis = Vector3.Distance(m_vLookAtPos, m_vStartPos);
            bool canMove = false;
            //条件1 摄像机接近或超过物体中心或高于物体中心时不能前进
            if (state == CameraMoveState.Move_Forward)
            {
                // Forward is allowed when the camera faces the look-at point or is level with or
                // above it.
                if (Vector3.Dot(camDir, lookDir) > 0 || camPos.y >= m_vLookAtPos.y)
                {
                    canMove = true;
                }
            }
            //后退距离不超过初始位置与中心的距离
            else if (state == CameraMoveState.Move_Backward && distance < startDis + 1)
            {
                // Backward is allowed while the camera is closer than startDis + 1, e.g. starting
                // 3.46 away, steps continue until the distance reaches 4.46, and the last step may
                // pass it.
                canMove = true;
            }
            //左右可以自由移动
            else if (state == CameraMoveState.Move_Right || state == CameraMoveState.Move_Left)
            {
                canMove = true;
            }
            if (canMove)
            {
                m_CameraMoveInst.CameraPositionMove(state, speed);
            }
        }

        private void OnClickResetCameraBtn(GameObject obj)
        {
            // Reset recomputes the start view from the group's current bounds and place type.
            InitCameraViewPos();
        }
        #endregion
    }
}
