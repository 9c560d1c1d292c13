/*
 * Drives the login screen. PreShow fills in remembered credentials when arriving from InitState,
 * and OnShow then starts an automatic token login if one is enabled. A manual login from the
 * button or the Enter key checks the fields and runs DoLogin, which chooses the token URL or the
 * credential URL, polls the Login uploader every frame, and moves to DeskTopState on success or
 * calls ProcessError on failure. BeforeLogin and EndLogin bracket each attempt and set
 * m_bLogining, which blocks a second attempt and drives the loading animation in Tick.
 */
using System;
using System.Collections.Generic;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;

using MinoLix.Win32;
using MinoLix.Game.State;
using MinoLix.Game.States;
using System.Collections;
using MinoLix.Impl;
using MinoLix.Tool;
using MinoLix.Network;

namespace MinoLix.LoginUI
{
    public class LoginView : ViewPresenter
    {
        [SerializeField]
        private GameObject ExiteBtn;
        [SerializeField]
        private InputField NameFed = null;
        [SerializeField]
        private InputField PwdFed = null;
        [SerializeField]
        private GameObject LoginBtn = null;
        [SerializeField]
        private Toggle AutoLoginTog = null;
        [SerializeField]
        private Toggle RemPasswordTog = null;
        [SerializeField]
        private Text ErrorMsg = null;
        [SerializeField]
        private Text LoadingMsg = null;
        [SerializeField]
        private GameObject Captcha = null;
        [SerializeField]
        private GameObject CaptchaImage = null;
        [SerializeField]
        private GameObject WxLogin = null;
        [SerializeField]
        private GameObject m_RegeistBtn = null;
        [SerializeField]
        private GameObject m_RegeistPanel = null;
        [SerializeField]
        private RectTransform m_LoginPanelTrans = null;
        /// <summary>
        /// Username read from the saved info; DoLogin only takes the token path while the name
        /// field still equals it.
        /// </summary>
        private string m_strRemenbedUsername = "";
        
        /// <summary>
        /// Set by BeforeLogin and cleared by EndLogin; OnLogin refuses to start while it is set,
        /// and Tick only animates while it is set.
        /// </summary>
        private bool m_bLogining = false;
        private float m_fLoadingTime = 0f;

        /// <summary>
        /// Fixed text buffer; Tick moves a '\0' marker through indexes 10 to 13 to animate the
        /// dots.
        /// </summary>
        private char[] m_pszLoadingTip = new char[] { 'L', 'o', 'a', 'd', 'i', 'n', 'g', '.', '.', '.', '.', '.', '.', '\0' };
        /// <summary>
        /// Index of the '\0' marker; 10 leaves three dots after "Loading".
        /// </summary>
        private int m_nDotIndex = 10;
        private string m_strCaptchaImageUrl = "";

        /// <summary>
        /// Anchored positions of the login panel; InitLoginPanelPos uses the second one only at
        /// exactly 1440×900.
        /// </summary>
        private Vector2 m_LoginPanelPos_Default = new Vector2(-304, -235);
        private Vector2 m_LoginPanelPos_1440_900 = new Vector2(-100, -175);

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(LoginBtn).onClick = OnClickLogin;
            UIEventListener.Get(ExiteBtn).onClick = ExiteApplication;
            UIEventListener.Get(CaptchaImage).onClick = RefreshCaptchImage;
            UIEventListener.Get(WxLogin).onClick = OnClickWxLogin;
            UIEventListener.Get(m_RegeistBtn).onClick = OnClickRigistr;
        }

        private void ExiteApplication(GameObject obj)
        {
            Application.Quit();
        }

        protected override void PreShow()
        {
            base.PreShow();
            ErrorMsg.text = "";
            InitLoginPanelPos();
            
            // Fields are filled in only when the previous state is InitState and a password is
            // remembered; any other arrival leaves the fields as they are.
            if (TSingleton<StateManager>.Instance().GetPreState() is InitState
                && TSingleton<UserHelper>.Instance().IsRemenberPwd())
            {
                // The casts below expect the entries username, token, tokenkey and isRemenber to
                // exist with string and int values.
                Dictionary<string, DataVariant> userInfo = TSingleton<UserHelper>.Instance().ReadUserinfo();
                NameFed.text = (string)userInfo["username"];
                PwdFed.text = LoginModel.REMEMBER_PWD_TEXT;
                m_strRemenbedUsername = (string)userInfo["username"];
                
                m_Model.Cast<LoginModel>().RemenberedToken = (string)userInfo["token"];
                m_Model.Cast<LoginModel>().RemenberedTokenKey = (string)userInfo["tokenkey"];

                // Token login is turned on only when isRemenber is 1; otherwise the placeholder is
                // shown but UseTokenUrlLogin stays as it was.
                if ((int)userInfo["isRemenber"] == 1)
                {
                    RemPasswordTog.isOn = true;
                    m_Model.Cast<LoginModel>().UseTokenUrlLogin = true;
                }
                    
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            if (TSingleton<UserHelper>.Instance().IsAutoLogin())
            {
                // Runs after PreShow, so any remembered values are already in place when the
                // automatic login starts.
                StartCoroutine(AutoLoginAsync());
            }
        }

        private void InitLoginPanelPos()
        {
            if (Screen.width == 1440 && Screen.height == 900)
            {
                m_LoginPanelTrans.anchoredPosition = m_LoginPanelPos_1440_900;
            }
            else
            {
                m_LoginPanelTrans.anchoredPosition = m_LoginPanelPos_Default;
            }
        }

        /// <summary>
        /// Always uses TokenLoginUrl and sends only the version values, taking the remember and
        /// auto flags from the saved file. Unlike DoLogin it has no timeout and calls EndLogin
        /// before checking the result.
        /// </summary>
        private IEnumerator AutoLoginAsync()
        {
            BeforeLogin();
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("version_type", TSingleton<UserHelper>.Instance().AppName);
            param.Add("version", TSingleton<UserHelper>.Instance().AppVersion);

            Dictionary<string, DataVariant> userInfo = TSingleton<UserHelper>.Instance().ReadUserinfo();

            Login loginUId = ThreadHelper.CreateUploader<Login>(param, TSingleton<URLconfig>.Instance().TokenLoginUrl, (int)userInfo["isRemenber"] == 1,(int)userInfo["isAutoLogin"]==1);
            while (!loginUId.IsFinished())
            {
                yield return null;
            }

            EndLogin();

            // Login.IsLogin is static, so success is read from the global login state and not from
            // this uploader.
            if (Login.IsLogin())
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DeskTopState), null);
                m_Model.Cast<LoginModel>().IsDoLoginAuto = true;
            }
            else
            {
                ProcessError(loginUId);
            }
        }

        private void OnClickLogin(GameObject go)
        {
            OnLogin();
        }

        private void OnLogin()
        {
            if (m_bLogining)
            {
                Debug.LogWarning("莫要重复点击");
                return;
            }

            // A coroutine starts only when both fields are filled; BeforeLogin then runs inside
            // LoginAsync.
            if (CheckParams())
            {
                StartCoroutine(LoginAsync());
            }
        }

        private bool CheckParams()
        {
            // A password field holding the placeholder passes this check, which is what allows a
            // remembered login.
            if (string.IsNullOrEmpty(NameFed.text) || string.IsNullOrEmpty(PwdFed.text))
            {
                ErrorMsg.color = Color.red;
                ErrorMsg.text = "用户名或密码不能为空";
                ErrorMsg.gameObject.SetActive(true);
                return false;
            }
            return true;
        }

        private void BeforeLogin()
        {
            m_fLoadingTime = 0f;
            m_nDotIndex = 10;
            // Restores the marker to index 10, so every attempt starts with three dots.
            m_pszLoadingTip[m_nDotIndex] = '\0';

            m_bLogining = true;
            // Locks both toggles during an attempt; DoLogin reads them once at its start.
            RemPasswordTog.interactable = false;
            AutoLoginTog.interactable = false;
            ErrorMsg.gameObject.SetActive(false);
            LoadingMsg.gameObject.SetActive(true);
        }

        private void EndLogin()
        {
            m_bLogining = false;
            RemPasswordTog.interactable = true;
            AutoLoginTog.interactable = true;
            LoadingMsg.gameObject.SetActive(false);
        }

        private IEnumerator LoginAsync()
        {
            BeforeLogin();
            // Unity runs the nested enumerator to completion; EndLogin is called at the end of
            // DoLogin.
            yield return DoLogin(NameFed.text, PwdFed.text);
        }

        private void ProcessError(Login loginUld)
        {
            UnityEngine.Debug.Log("[LoginView.ProcessError] login failed.");
            ErrorMsg.color = Color.red;
            ErrorMsg.text = loginUld.GetErrorMsg();
            ErrorMsg.alignment = TextAnchor.MiddleCenter;
            ErrorMsg.gameObject.SetActive(true);
            // A non-empty captcha URL shows the captcha input and image, and is stored so that
            // clicking the image can reload it.
            if (loginUld.GetCaptcha() != "")
            {
                StartCoroutine(ShowChaptcha(loginUld.GetCaptcha()));
                m_strCaptchaImageUrl = loginUld.GetCaptcha();
                Captcha.SetActive(true);
                CaptchaImage.SetActive(true);
            }

            // For this error code the saved user file and both fields are also cleared.
            if (loginUld.GetErrorcode() == 30004)
            {
                TSingleton<UserHelper>.Instance().CleanUserInfoFile();
                NameFed.text = "";
                PwdFed.text = "";

            }


            // After any failure, remember is switched off and token login is disabled, so the next
            // attempt sends the typed credentials.
            RemPasswordTog.isOn = false;
            m_Model.Cast<LoginModel>().UseTokenUrlLogin = false;
        }

        //  执行登录

        private IEnumerator DoLogin(string name, string pwd)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            string Url = "";

            // Toggle states are captured once here and passed to the uploader.
            bool isRemenber =  RemPasswordTog.isOn;
            bool isAutoLogin =  AutoLoginTog.isOn;

            // 若是记住密码，那么需要保持相同用户名的情况下使用auth_token方式登录，这样才会允许登录
            if (name == m_strRemenbedUsername
                && pwd == LoginModel.REMEMBER_PWD_TEXT
                && m_Model.Cast<LoginModel>().RemenberedToken != ""
                && m_Model.Cast<LoginModel>().RemenberedTokenKey != ""
                && m_Model.Cast<LoginModel>().UseTokenUrlLogin)
            {
                 // On the token path no user, password or identity values are added, only the
                 // version values below.
                 Url= TSingleton<URLconfig>.Instance().TokenLoginUrl;
            }
            else
            {
                param.Add("user", name);
                // The password is sent through HttpHeader.RSAFuction, and the identity is the
                // first entry returned by GetMacByNetworkInterface.
                param.Add("pwd", HttpHeader.RSAFuction(pwd));       //有些页面需要加密
                param.Add("identity", MachineMac.GetMacByNetworkInterface()[0]);    //加标识
                // The captcha code is sent only when the captcha field is not empty.
                if (Captcha.GetComponent<InputField>().text != "")
                {
                    param.Add("code", Captcha.GetComponent<InputField>().text);    //验证码
                }
                Url= TSingleton<URLconfig>.Instance().LoginUrl;
            }
            param.Add("version_type", TSingleton<UserHelper>.Instance().AppName);
            param.Add("version", TSingleton<UserHelper>.Instance().AppVersion);

            Login loginUId = ThreadHelper.CreateUploader<Login>(param,Url, isRemenber,isAutoLogin);
            while (!loginUId.IsFinished())
            {
                // IsTimeout is given 31000; ForceFinish ends the wait, and the IsLogin check below
                // still runs.
                if (loginUId.IsTimeout(30000 + 1000))
                {
                    loginUId.ForceFinish("超时");
                    break;
                }

                yield return null;
            }
            // On success the captcha field is cleared and hidden and the error text is hidden
            // before the state change; IsDoLoginAuto is false because this login was manual.
            if (Login.IsLogin())
            {
                Captcha.GetComponent<InputField>().text = "";
                Captcha.SetActive(false);
                CaptchaImage.SetActive(false);
                ErrorMsg.gameObject.SetActive(false);
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DeskTopState), null);
                m_Model.Cast<LoginModel>().IsDoLoginAuto = false;
            }
            else
            {
                ProcessError(loginUId);
            }
            // Runs after either branch, so the toggles are unlocked and the loading text is hidden
            // even after a failure.
            EndLogin();
        }


        private void RefreshCaptchImage(GameObject obj)
        {
            // Reloads the URL stored by the last ProcessError.
            StartCoroutine(ShowChaptcha(m_strCaptchaImageUrl));
            Captcha.SetActive(true);
            CaptchaImage.SetActive(true);
        }

        private void OnClickWxLogin(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowWxLoginWebView(true);
        }

        /// <summary>
        /// 显示注册界面
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickRigistr(GameObject obj)
        {
            m_RegeistPanel.SetActive(true);
            m_LoginPanelTrans.gameObject.SetActive(false);
        }

        /// <summary>
        /// Waits on the UriLoader; only a finished load without error replaces the image, using the
        /// whole texture with a centred pivot. A failed load leaves the previous image.
        /// </summary>
        private IEnumerator ShowChaptcha(String url)
        {
            UriLoader www = new UriLoader(url);          //访问指定网址
            yield return www;

            if (www.isDone)                                   //加载资源完成时
            {
                if (www.error == null)
                {
                    CaptchaImage.GetComponent<Image>().overrideSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Checked every frame, so remember cannot stay off while auto login is on.
            if (AutoLoginTog.isOn)
            {
                RemPasswordTog.isOn = true;
            }

            if (m_bLogining)
            {
                m_fLoadingTime += deltaTime;
                // The marker moves one slot every 0.15 s of accumulated deltaTime.
                if (m_fLoadingTime > 0.15f)
                {
                    m_pszLoadingTip[m_nDotIndex] = '.';
                    // The marker goes 10→11→12→13, and from 13 it goes back to 10; the slot it
                    // leaves becomes a '.'.
                    if (m_nDotIndex > 12)
                    {
                        m_nDotIndex = 10;
                    }
                    else
                    {
                        ++m_nDotIndex;
                    }
                    m_pszLoadingTip[m_nDotIndex] = '\0';
                    m_fLoadingTime = 0f;
                }

                // The text is rebuilt from the whole buffer on every frame while logging in.
                LoadingMsg.text = new string(m_pszLoadingTip);
            }
        }

        /// <summary>
        /// Clears the password and both toggles but keeps the username.
        /// </summary>
        public void ClearUserInfo()
        {
            PwdFed.text = "";
            RemPasswordTog.isOn = false;
            AutoLoginTog.isOn = false;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Only a key-down of Return or KeypadEnter starts a login; the method returns true for
            // every key and state.
            if (eKeyStat == PressedKey.KeyDown)
            {
                if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
                {
                    OnLogin();
                }
            }

            return true;
        }

        public void SetUserName(string name)
        {
            // A non-empty name fills the field and resets the password and toggles; in every case
            // the register panel is hidden and the login panel is shown.
            if(!string.IsNullOrEmpty(name))
            {
                NameFed.text = name;
                PwdFed.text = string.Empty;
                AutoLoginTog.isOn = false;
                RemPasswordTog.isOn = false;
            }
            m_RegeistPanel.SetActive(false);
            m_LoginPanelTrans.gameObject.SetActive(true);
        }
    }

}
