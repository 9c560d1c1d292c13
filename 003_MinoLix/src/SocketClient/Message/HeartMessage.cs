//file:	Message/HeartMessage.cs
//datetime:	2016/09/111
//brief : 渲染端 向 云设计 发送心跳 的消息类  
using UnityEngine;
using LitJson;
using System;
using MinoLix.Core.IO;

namespace MinoLix.SocketClient.Message
{
    internal class HeartMessage : MessageBase
    {
        /// <summary>
        /// Sender id sent as the uuid field. It stays empty when the message is built with the
        /// parameterless constructor.
        /// </summary>
        string m_strUid = string.Empty;

        public HeartMessage() { }
        public HeartMessage(string uuid)
        {
            m_strUid = uuid;
        }

        /// <summary>
        /// Runs inside SendMessage, so the uuid given at construction is what gets sent.
        /// </summary>
        public override void InitValues()
        {
            AddValue("uuid", new DataVariant(m_strUid), true);
            m_messageType = MessageType.HeartMessage;
        }

        public override bool SendMessage()
        {
            InitValues();
            return base.SendMessage();
        }

        /// <summary>
        /// Every non-empty reply is read as JSON and expected to carry errorcode. "0" is logged as
        /// a successful heartbeat, and any other value stores the code and the msg text. A parse or
        /// lookup failure stores the exception message instead.
        /// </summary>
        public override void Recv(string strRecieve)
        {
            if (string.Empty == strRecieve)
                return;
            try
            {
                JsonData tempJson = LitJson.JsonMapper.ToObject(strRecieve);
                if (tempJson["errorcode"].ToString() == "0")
                {
                    StaticLogger.Info("[RenderHeartMessage] : 心跳  操作成功");
                }
                else
                {
                    lock (this)
                    {
                        m_nErrorcode = System.Convert.ToInt32(tempJson["errorcode"].ToString());
                    }
                    lock (this)
                    {
                        m_strError = tempJson["msg"].ToString();
                    }

                    Debug.LogWarning("[RenderHeartMessage] error code: " + m_nErrorcode);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[RenderHeartMessage] " + e.Message + "\n" + e.StackTrace);
                m_strError = e.Message;
            }
        }
    }
}
