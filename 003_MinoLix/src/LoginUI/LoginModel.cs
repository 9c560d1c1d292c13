/*
 * Stores the login state shared with LoginView: the remembered token and key read from the saved
 * user info, whether the next login should use the token URL, and whether the last successful
 * login was automatic. CleanLoginState clears these fields and also deletes the saved user-info
 * file through UserHelper.
 */
using MinoLix.Core;
using MinoLix.Impl;
using MinoLix.UIMgr;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.LoginUI
{
    public class LoginModel : UIModel
    {
        private string              m_RemenberedToken = "";
        private string              m_RemenberedTokenKey = "";
        private bool                m_bUseTokenUrlLogin=false;
        private bool                m_bIsDoLoginAuto = false;

        /// <summary>
        /// Shown in the password field when a password is remembered; LoginView compares the typed
        /// password with it to decide whether to use token login.
        /// </summary>
        public const string REMEMBER_PWD_TEXT = "******";

        public void CleanLoginState()
        {
            TSingleton<UserHelper>.Instance().CleanUserInfoFile();
            m_RemenberedToken = "";
            m_RemenberedTokenKey = "";
            // Resetting this makes the next manual login send the typed credentials instead of the
            // token.
            m_bUseTokenUrlLogin = false;
        }

        public string RemenberedToken
        {
            get{ return m_RemenberedToken; }
            set{ m_RemenberedToken = value; }
        }

        public string RemenberedTokenKey
        {
            get { return m_RemenberedTokenKey; }
            set { m_RemenberedTokenKey = value; }
        }

        public bool UseTokenUrlLogin
        {
            get { return m_bUseTokenUrlLogin; }
            set { m_bUseTokenUrlLogin = value; }
        }

        public bool IsDoLoginAuto
        {
            get { return m_bIsDoLoginAuto; }
            set { m_bIsDoLoginAuto = value; }
        }
    }
}
