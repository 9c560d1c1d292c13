/*
 * Outgoing registration request and handler for its reply. The constructor stores the uuid and a
 * copy of the conditions, and SendMessage turns them into values through InitValues just before
 * sending. Recv parses the server's answer into the inherited error code and error text.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
    /// <summary>
    /// Tells the render server which socket id this client is, with any extra conditions.
    /// </summary>
    public class RegisterMessage : MessageBase
    {
        private string m_strUid = string.Empty;
        private Dictionary<string, string> m_dicConditions = new Dictionary<string, string>();

        public RegisterMessage()
        {
            m_messageType = MessageType.RegisterMessage;
        }

        public RegisterMessage(string uuid, Dictionary<string, string> conditions) : this()
        {
            m_strUid = uuid;
            // The conditions are copied entry by entry, so later changes to the caller's
            // dictionary don't change what is sent.
            foreach (KeyValuePair<string, string> pair in conditions)
            {
                m_dicConditions[pair.Key] = pair.Value;
            }
        }

        public override void InitValues()
        {
            // Each condition is added after uuid as a further value under its own key.
            AddValue("uuid", new DataVariant(m_strUid), true);
            foreach (KeyValuePair<string, string> pair in m_dicConditions)
            {
                AddValue(pair.Key, new DataVariant(pair.Value), true);
            }
        }

        public override bool SendMessage()
        {
            InitValues();
            return base.SendMessage();
        }

        /// <summary>
        /// Code "0" is a registration accepted; another code keeps the code and "msg".
        /// </summary>
        public override void Recv(string strRecieve)
        {
            if (string.IsNullOrEmpty(strRecieve))
            {
                return;
            }
            try
            {
                JsonData json = JsonMapper.ToObject(strRecieve);
                lock (this)
                {
                    // For example, {"errorcode":0} clears the error text, and
                    // {"errorcode":5,"msg":"busy"} keeps 5 and "busy". "msg" is read only for a
                    // non-zero code.
                    m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                    m_strError = m_nErrorcode == 0 ? string.Empty : json["msg"].ToString();
                }
                if (m_nErrorcode != 0)
                {
                    Debug.LogWarning("[RegisterMessage] error code: " + m_nErrorcode + " " + m_strError);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[RegisterMessage] " + e.Message);
                // A reply that fails to parse stores the exception text and leaves m_nErrorcode as
                // it was.
                m_strError = e.Message;
            }
        }
    }
}
