/*
 * Requests the current user's profile from the configured user-info URL. On errorcode "0" it
 * copies name, company, avatar, logo and the three numeric flags from "data" into UserHelper, and
 * sets the window title to the company name. Other codes store the numeric code and the server
 * message, then end abnormally. Any exception while parsing or applying the reply ends the call
 * with GetException. A private helper streams a web response into a file.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Network;
using MinoLix.Utility;
using MinoLix.Tool;
using LitJson;
using System;
using System.Net;
using System.Collections.Generic;


namespace MinoLix.Impl
{
    /// <summary>
    /// 上传用户信息
    /// </summary>
    public class UploadUserInfo : BaseEmUploader
    {
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        /// <summary>
        /// Read from the URL config when the object is constructed, then copied into m_strUrl by
        /// the constructor.
        /// </summary>
        private string m_strUserInfoUrl = TSingleton<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().UserInfoUrl;


        /// <param name="pList">上传的参数列表</param>
        public UploadUserInfo(Dictionary<string, string> pList)
        {
            SetWriteTimeout(5000);
            SetReadTimeout(5000);
            m_strUrl = m_strUserInfoUrl;
        }

        /// <summary>
        /// 处理返回的信息
        /// </summary>
        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    JsonData jReceieve = JsonMapper.ToObject(strRecieve);
                    string strErrCode = jReceieve["errorcode"].ToString();

                    if (strErrCode == "0")
                    {
                        TSingleton<UserHelper>.Instance().SetUsername(jReceieve["data"]["username"].ToString());
                        TSingleton<UserHelper>.Instance().SetNickname(jReceieve["data"]["nickname"].ToString());
                        TSingleton<UserHelper>.Instance().SetCompanyName(jReceieve["data"]["company_name"].ToString());
                        TSingleton<UserHelper>.Instance().SetAvatar(jReceieve["data"]["avatar"].ToString());
                        TSingleton<UserHelper>.Instance().SetLogo(jReceieve["data"]["logo"].ToString());
                        // These fields go through Convert.ToInt32 on their string form. A
                        // non-numeric value throws FormatException, which the catch turns into
                        // GetException. The string fields set above stay applied in that case.
                        TSingleton<UserHelper>.Instance().SetCompanyId(Convert.ToInt32(jReceieve["data"]["company_id"].ToString()));
                        TSingleton<UserHelper>.Instance().SetAdmin(Convert.ToInt32(jReceieve["data"]["admin"].ToString()));
                        TSingleton<UserHelper>.Instance().SetOffical(Convert.ToInt32(jReceieve["data"]["official"].ToString()));
                        // The window title takes the same company_name value that was just stored.
                        PcWindowsSetting.SetWindowTitle(jReceieve["data"]["company_name"].ToString());
                        return UploadState.NormalEnd;
                    }
                    else
                    {
                        lock (this)
                        {
                            // The code is parsed to an int here, and the server message goes into
                            // the inherited m_strError.
                            m_nErrorcode = Convert.ToInt32(jReceieve["errorcode"].ToString());
                        }
                        lock (this)
                        {
                            m_strError = jReceieve["msg"].ToString();
                        }


                        Debug.LogWarning("[UploadUserInfo.AnalyseResult] error code: " + m_nErrorcode);
                        // Code 30002 only adds an extra log line, and the result is still
                        // AbmormalEnd.
                        if (jReceieve["errorcode"].ToString() == "30002")//Authorization失效
                        {
                            Debug.Log("nonce error");
                        }
                        return UploadState.AbmormalEnd;
                    }
                }
                catch (Exception e)
                {
                    // Catches failures from JSON parsing, missing keys, number conversion or the
                    // setters. The exception message is stored in m_strError.
                    Debug.LogWarning("[UploadUserInfo.AnalyseResult] " + e.Message + "\n" + e.StackTrace);
                    m_strError = e.Message;
                    return UploadState.GetException;
                }
            }
            // A null reply ends abnormally without recording any error.
            return UploadState.AbmormalEnd;
        }


        /// <summary>
        /// 保存二进制文件
        /// </summary>
        private static Boolean SaveBinaryFile(WebResponse response, String savePath)
        {
            Boolean value = false;
            Byte[] buffer = new Byte[1024];

            System.IO.Stream outStream = null;
            System.IO.Stream inStream = null;
            try
            {
                FileHelper.DeleteFile(savePath);
                outStream = System.IO.File.Create(savePath);
                inStream = response.GetResponseStream();

                int readLength;
                do
                {
                    readLength = inStream.Read(buffer, 0, buffer.Length);
                    if (readLength > 0)
                    {
                        outStream.Write(buffer, 0, readLength);
                    }
                }
                while (readLength > 0);

                value = true;
            }
            finally
            {
                // Both streams are closed in finally, so the file handle and the response stream
                // are released even when the copy throws.
                if (outStream != null) outStream.Close();
                if (inStream != null) inStream.Close();
            }

            return value;
        }

    }
}
