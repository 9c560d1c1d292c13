//file:	Message/CommunicationMessage.cs
//datetime:	2016/10/21
//brief : 渲染端 与 云设计 通信的接收者消息类 。 
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.SocketClient.Message;
using MinoLix.Tool;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
    class CommunicationMessage : MessageBase
    {
        /// <summary>
        /// Static, so callbacks added through RegistCallbackFunc receive messages whichever
        /// instance MessageMgr routes to. += and -= make it a multicast list.
        /// </summary>
        private static event OnRecCommunicationMsg m_Callback;
        private string m_strFromUuid = string.Empty;
        private string m_strToUuid = string.Empty;
        private Dictionary<string, string> m_dicMessages = new Dictionary<string, string>();
        public CommunicationMessage()
        {
        }
        /// <summary>
        /// Copies the pairs, so later changes to the caller's dictionary do not alter this message.
        /// </summary>
        public CommunicationMessage(string fromUuid, string toUuid, Dictionary<string, string> messages)
        {
            m_strFromUuid = fromUuid;
            m_strToUuid = toUuid;

            foreach (string key in messages.Keys)
            {
                if (!m_dicMessages.ContainsKey(key))
                    m_dicMessages.Add(key, messages[key]);
            }
        }

        /// <summary>
        /// Adds the two addressing fields first, then every payload pair, and tags the message
        /// type.
        /// </summary>
        public override void InitValues()
        {
            AddValue("from_uuid", new DataVariant(m_strFromUuid), true);
            AddValue("to_uuid", new DataVariant(m_strToUuid), true);

            foreach (string key in m_dicMessages.Keys)
            {
                AddValue(key, new DataVariant(m_dicMessages[key]), true);
            }

            m_messageType = MessageType.CommunicationMessage;
        }

        /// <summary>
        /// Fields are built at send time, so the values passed to the constructor are the ones
        /// sent.
        /// </summary>
        public override bool SendMessage()
        {
            InitValues();
            return base.SendMessage();
        }

        /// <summary>
        /// The text is parsed first, so malformed JSON ends in the catch with its message stored.
        /// Text containing "errorcode" anywhere is handled as a reply to an outgoing message: "0"
        /// means delivered, and any other code is stored along with its msg text. Any other text is
        /// an incoming message and is passed, parsed, to every registered callback.
        /// </summary>
        public override void Recv(string strRecieve)
        {
            if (string.Empty == strRecieve)
                return;
            try
            {
                JsonData tempJson = LitJson.JsonMapper.ToObject(strRecieve);
                if (strRecieve.Contains("errorcode"))
                {
                    if (tempJson["errorcode"].ToString() != "0")
                    {
                        lock (this)
                        {
                            m_nErrorcode = System.Convert.ToInt32(tempJson["errorcode"].ToString());
                        }
                        lock (this)
                        {
                            m_strError = tempJson["msg"].ToString();
                        }
                        Debug.LogWarning("[RenderCommunicationMessage] error code: " + m_nErrorcode + "  Error  Message  :  " + m_strError);
                    }
                    else
                    {
                        Debug.Log(" 发送消息 成功");
                        return;
                    }
                }
                else
                {
                    if (m_Callback != null)
                        m_Callback(tempJson);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[RenderCommunicationMessage] " + e.Message + "\n" + e.StackTrace);
                m_strError = e.Message;
            }
        }

        public static void RegistCallbackFunc(OnRecCommunicationMsg cb)
        {
            m_Callback += cb;
        }

        public static void UnRegistCallbackFunc(OnRecCommunicationMsg cb)
        {
            m_Callback -= cb;
        }
    }
}
