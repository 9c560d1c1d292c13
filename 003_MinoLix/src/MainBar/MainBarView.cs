using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static AlertSubPanelView;
using MinoLix.Core;
using MinoLix.HUD;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.MessageBox;
using MinoLix.AutoSaveMgr;

namespace MinoLix.MainBar
{  //MainBar
    public class MainBarView : ViewPresenter
    {
        [SerializeField] GameObject BackgroundPanel;    //背景板
        [SerializeField] GameObject UserInfoBtn;        //个人中心按钮
        [SerializeField] GameObject m_btnSet;           //设置按钮
        [SerializeField] GameObject m_btnHome;          //桌面首页
        [SerializeField] Text m_NickName;               //用户名
        [SerializeField] Image m_Avatar;                //头像
        [SerializeField] GameObject m_btnBlowUp;          //放大按钮
        [SerializeField] GameObject m_btnShrink;          //缩小按钮


        [SerializeField] GameObject m_MenuBarPanel;//工具栏
        [SerializeField] GameObject m_MaskPanel;//mask界面

        //===用于手机事件触发pc端背景显示
        [SerializeField] GameObject m_imgHome;
        [SerializeField] GameObject m_imgFull;
        [SerializeField] GameObject m_imgUnFull;
        [SerializeField] GameObject m_imgSet;
        private float m_fDisableAlpha = 0.3f;
        //===

        //===用户中心，进入后台，退出，帮助===
        [SerializeField] GameObject m_SelectBtnPanel = null;
        [SerializeField] GameObject m_btnPersonalCenter = null;
        [SerializeField] GameObject m_btnEnterBackGround = null;
        [SerializeField] GameObject m_btnExit = null;
        [SerializeField] GameObject m_btnHelp = null;
        [SerializeField] GameObject m_HelpBtnPanel = null;
        [SerializeField] GameObject m_btnNoviceGuide = null;
        [SerializeField] GameObject m_btnOperationManual = null;
        [SerializeField] GameObject m_btnBeautifulSchool = null;
        [SerializeField] GameObject m_btnElemomenOffWeb = null;

        //===title下划线===
        [SerializeField] GameObject m_imgTitleLine = null;
        [SerializeField] Image m_CircleMaskImg;//圆圈遮掩图标
        #region MonoBehaviour
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnPersonalCenter).onClick = ClickUserInfoBtn;
            UIEventListener.Get(m_btnEnterBackGround).onClick = OnEnterBackStageBtnClick;
            UIEventListener.Get(m_btnExit).onClick = OnClickLogout;
            UIEventListener.Get(m_btnHelp).onEnter = OnHelpBtnEnter;
            UIEventListener.Get(m_btnNoviceGuide).onClick = OnNoviceGuideBtnClick;
            UIEventListener.Get(m_btnOperationManual).onClick = OnOperationManualtnClick;
            UIEventListener.Get(m_btnBeautifulSchool).onClick = OnBeautifulClick;
            UIEventListener.Get(m_btnElemomenOffWeb).onClick = OnTengLikeNteClick;
            UIEventListener.Get(UserInfoBtn).onEnter = EnterUserInfoBtn;
            UIEventListener.Get(m_btnSet).onClick = OnClickSet;
            UIEventListener.Get(m_btnHome).onClick = OnClickReturn;
            UIEventListener.Get(m_btnBlowUp).onClick = OnClickBlowUp;
            UIEventListener.Get(m_btnShrink).onClick = OnClickShrink;
            UIEventListener btnHome = UIEventListener.Get(m_btnHome);
            btnHome.m_UserData = m_imgHome;
            btnHome.onEnter = ShowChildOnEnterBtn;
            UIEventListener btnSet = UIEventListener.Get(m_btnSet);
            btnSet.m_UserData = m_imgSet;
            btnSet.onEnter = ShowChildOnEnterBtn;
            UIEventListener imgFull = UIEventListener.Get(m_btnBlowUp);
            imgFull.m_UserData = m_imgFull;
            imgFull.onEnter = ShowChildOnEnterBtn;
            UIEventListener imgUnFull = UIEventListener.Get(m_btnShrink);
            imgUnFull.m_UserData = m_imgUnFull;
            imgUnFull.onEnter = ShowChildOnEnterBtn;
            UIEventListener.Get(m_btnHome).onExit = HideChildOnExitBtn;
            UIEventListener.Get(m_btnSet).onExit = HideChildOnExitBtn;
            UIEventListener.Get(m_btnBlowUp).onExit = HideChildOnExitBtn;
            UIEventListener.Get(m_btnShrink).onExit = HideChildOnExitBtn;



        }
        protected override void OnShow()
        {
            base.OnShow();
            UpdateUserNikeName();
            StartCoroutine(LoaderAvatarImg());
            UpdateToolBar();
        }

        protected override void OnHide()
        {
            base.OnHide();
            UIHelper.Instance().ShowAlertImgView(false);
            UIHelper.Instance().ShowAlertSubPanelView(false, SubPanelType.None);
        }
        #endregion

        #region 工具栏hover事件
        private void ShowChildOnEnterBtn(GameObject obj)
        {
            GameObject ImgParent = obj.GetComponent<UIEventListener>().m_UserData as GameObject;
            RectTransform rectT = ImgParent.GetComponent<RectTransform>();
            UIHelper.Instance().ShowAlertImgView(true, ImgParent.GetComponent<Image>().sprite, rectT.position);
        }

        /// <summary>
        /// 用于编辑平面图时controller控制的home按钮功能
        /// </summary>
        /// <param name="isActive"></param>
        public void HomeHideFunc(bool isActive)
        {
            float setAlpha = isActive ? 1 : m_fDisableAlpha;
            Image img = m_btnHome.GetComponent<Image>();
            img.raycastTarget = isActive;
            Color newColor = img.color;
            newColor.a = setAlpha;
            img.color = newColor;
            m_imgTitleLine.SetActive(isActive);
        }
        private void HideChildOnExitBtn(GameObject obj)
        {
            UIHelper.Instance().ShowAlertImgView(false);
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
#if !PLATFORM_IOS && !PLATFORM_ANDROID
            if (key == KeyCode.F11)
            {
                if (m_btnBlowUp.activeSelf)
                {
                    OnClickBlowUp(m_btnBlowUp);
                }
                else
                {
                    OnClickShrink(m_btnShrink);
                }
                return true;
            }
#endif
            return false;
        }

        public void UpdateUserNikeName()
        {
            StartCoroutine(UserNickName());
        }

        public void UpdateToolBar()
        {
            if (DefaultProperty.VCURRENT_RESOLUTION.x < 0)
            {
                ShowShrinkBtn();
            }
            else
            {
                ShowBlowUpBtn();
            }
        }

        void ShowBlowUpBtn()
        {
            m_btnBlowUp.SetActive(true);
            m_btnShrink.SetActive(false);
        }

        void ShowShrinkBtn()
        {
            m_btnShrink.SetActive(true);
            m_btnBlowUp.SetActive(false);
        }

        public void OnSelectBtnClick(GameObject obj)
        {
        }

        public void OnEnterBackStageBtnClick(GameObject obj)
        {
            StartCoroutine(OpenBackStageUrl());
        }

        /// <summary>
        /// 获取后管地址并跳转
        /// </summary>
        /// <param name="backUrl"></param>
        /// <returns></returns>
        IEnumerator OpenBackStageUrl(string backUrl = "")
        {
            Impl.BackStageUrlRequest req = Impl.BackStageUrlRequest.PostBackStageRequest("");
            yield return new AsyncNetOp(req);
            WebBrowser.Instance().Open(req.GetBackUrl());
        }

        public void OnHelpBtnEnter(GameObject obj)
        {
            UIHelper.Instance().ShowAlertSubPanelView(true, SubPanelType.MainBarHelp, m_HelpBtnPanel);
        }

        public void OnHelpBtnExit(GameObject obj)
        {

        }

        public void OnNoviceGuideBtnClick(GameObject obj)
        {
            UIHelper.Instance().ShowGeneralWebView(true, "user_guide_url", "");
        }

        public void OnOperationManualtnClick(GameObject obj)
        {
            UIHelper.Instance().LogMessage("此功能未开启");
        }

        public void OnBeautifulClick(GameObject obj)
        {
            UIHelper.Instance().LogMessage("此功能未开启");
        }

        public void OnTengLikeNteClick(GameObject obj)
        {
            string downloadAppUrl = URLconfig.Instance().DownloadAPPUrl;
            WebBrowser.Instance().Open(downloadAppUrl);
        }


        public void UpdateHomeBtn(bool isActive)
        {
        }

        public void DisableBtnOrActiveBtn(bool isActive)
        {
            float setAlpha = isActive ? 1 : m_fDisableAlpha;
            foreach (Image img in m_MenuBarPanel.GetComponentsInChildren<Image>())
            {
                img.raycastTarget = isActive;
                Color newColor = img.color;
                newColor.a = setAlpha;
                img.color = newColor;
            }

            foreach (Text objText in m_MenuBarPanel.GetComponentsInChildren<Text>())
            {
                objText.raycastTarget = isActive;
                Color newColor = objText.color;
                newColor.a = setAlpha;
                objText.color = newColor;
            }

            foreach (Button btnComponent in m_MenuBarPanel.GetComponentsInChildren<Button>())
            {
                btnComponent.interactable = isActive;
            }

            //圆圈单独处理
            {
                Color newColor = m_CircleMaskImg.color;
                newColor.a = 1;
                m_CircleMaskImg.color = newColor;
            }
        }
        #endregion

        #region 用户中心
        public void SetAvatar()
        {
            string imgPath = UserHelper.Instance().GetAvatarPath();
            StartCoroutine(getTexture2d(@"file://" + imgPath));
        }

        IEnumerator LoaderAvatarImg()
        {
            while (!UserHelper.Instance().IsAvatarImgFinished())
            {
                yield return null;
            }
            if (UserHelper.Instance().IsAvatarSuccess())
            {
                SetAvatar();
            }
        }

        IEnumerator LoaderLogoImg()
        {
            while (!UserHelper.Instance().IsLogoImgFinished())
            {
                yield return null;
            }
            UserHelper.Instance().IsLogoSuccess();
        }

        IEnumerator getTexture2d(string url)
        {
            UriLoader www = new UriLoader(url);
            yield return www;
            if (www.isDone && www.error == null)
            {
                m_Avatar.overrideSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        /// <summary>
        /// 用户中心
        /// </summary>
        /// <param name="obj"></param>
        public void ClickUserInfoBtn(GameObject obj)
        {
            UIHelper.Instance().ShowAlertSubPanelView(false, SubPanelType.None);
            UIHelper.Instance().ShowUserCenterWebView(true);
        }

        private void EnterUserInfoBtn(GameObject obj)
        {
            UIHelper.Instance().ShowAlertSubPanelView(true, SubPanelType.MainBarUserInfo, m_SelectBtnPanel);
        }
        private void EixtUserInfoBtn(GameObject obj)
        {

        }
        #endregion

        #region 菜单按钮
        public void OnClickLogout(GameObject obj)
        {
            SystemOperationCtrl.Instance().SysOperation(SysOperationType.Logout);
            UIHelper.Instance().ShowAlertImgView(false);
            m_SelectBtnPanel.SetActive(false);
        }

        void OnClickEixtApp(GameObject obj)
        {
            SystemOperationCtrl.Instance().SysOperation(SysOperationType.ExitApp);
        }

        void OnClickSet(GameObject obj)
        {
            UIHelper.Instance().ShowSettingView(true);
        }

        void OnClickReturn(GameObject obj)
        {
            //状态判断
            if (StateManager.Instance().GetCurState() is DeskTopState)
            {
                return;
            }

            UIHelper.Instance().ShowUserCenterWebView(false);
            if (House.Instance().GetCurrentFloor() != null)
            {
                if (House.Instance().GetCurrentFloor().IsEmpty())
                {
                    UIHelper.Instance().ShowMessageBox("提示", "是否放弃修改?", MessageBoxStyle.MB_YESNO, OnConfirmEmptyDesktop);
                }
                else if (House.Instance().IsDirty())
                {
                    UIHelper.Instance().ShowMessageBox("提示", "是否保存?", MessageBoxStyle.MB_YESNOCANCEL,
                        OnConfirmReturnDesktop);
                }
                else
                {
                    StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                    House.Instance().InitCamera = true;
                }
            }
            else
            {
                StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                House.Instance().InitCamera = true;
            }
        }

        private void OnConfirmEmptyDesktop(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();

            switch (obj.name)
            {
                case "YesBtn":
                    AutoSaveManager.Instance().DeleteAutoSaveFile(false);
                    StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                    House.Instance().InitCamera = true;
                    break;
                case "NoBtn":
                    break;
            }
        }

        private void OnConfirmReturnDesktop(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            Draw2DState state = StateManager.Instance().GetCurState() as Draw2DState;
            HouseType houseType = HouseType.e_None;
            if (state != null)
            {
                houseType = HouseType.e_2DType;
            }
            else
            {
                houseType = HouseType.e_3DType;
            }

            switch (obj.name)
            {
                case "YesBtn":
                    StateManager.Instance().GotoStateAsync(typeof(SaveState),
                        new SavingOptions(typeof(DeskTopState), houseType));
                    House.Instance().InitCamera = true;
                    break;
                case "NoBtn":
                    AutoSaveManager.Instance().DeleteAutoSaveFile(false);
                    StateManager.Instance().GotoStateAsync(typeof(DeskTopState), null);
                    House.Instance().InitCamera = true;
                    break;
            }
        }

        void OnClickBlowUp(GameObject obj)
        {
            UIHelper.Instance().SetResolution(new Vector2(-1, -1));
            UIHelper.Instance().ShowAlertImgView(false);
        }

        void OnClickShrink(GameObject obj)
        {
            List<Vector2> resolutionList = DefaultProperty.RESOLUTION_LIST;
            Vector2 Resolution = resolutionList[resolutionList.Count - 1];
            UIHelper.Instance().SetResolution(Resolution);
            UIHelper.Instance().ShowAlertImgView(false);
        }
        #endregion

        #region background banner
        public void ShowBackground(bool isShow)
        {
            BackgroundPanel.SetActive(isShow);
        }

        public override void ApplyModelChanged()
        {
            ShowBackground(m_Model.Cast<MainBarModel>().isShowBackground);
        }
        #endregion

        IEnumerator UserNickName()
        {
            m_NickName.text = "获取中……";
            string nickname = "";
            while (!UserHelper.Instance().GetNickname(out nickname))
            {
                yield return null;
            }
            if (nickname.Length > 5)
            {
                nickname = nickname.Substring(0, 5) + "……";
            }
            m_NickName.text = nickname;
        }

        public void OpenMask()
        {
            m_MaskPanel.SetActive(true);
        }
        public void CloseMask()
        {
            m_MaskPanel.SetActive(false);
        }
    }



}
