using System.Collections.Generic;
using System.Text;
using LitJson;
using MinoLix.Core;

namespace MinoLix.SocketClient.Message
{
    /// <summary>
    /// A message of the render-server socket. On the wire a message is one line of JSON: its
    /// values as strings and "type", the number of its MessageType.
    /// </summary>
    public abstract class MessageBase
    {
        protected string m_strError = string.Empty;
        protected int m_nErrorcode;
        protected MessageType m_messageType;
        private Dictionary<string, DataVariant> m_Values = new Dictionary<string, DataVariant>();

        public MessageType GetMessageType()
        {
            return m_messageType;
        }

        public abstract void InitValues();

        /// <summary>
        /// Handles one line received for this message's type.
        /// </summary>
        public abstract void Recv(string strRecieve);

        /// <summary>
        /// With bReplace false, a key already added keeps its value and false is returned.
        /// </summary>
        protected bool AddValue(string key, DataVariant value, bool bReplace)
        {
            if (!bReplace && m_Values.ContainsKey(key))
            {
                return false;
            }
            m_Values[key] = value;
            return true;
        }

        public virtual bool SendMessage()
        {
            JsonData json = new JsonData();
            json.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<string, DataVariant> pair in m_Values)
            {
                json[pair.Key] = pair.Value == null ? "" : pair.Value.ToString();
            }
            json["type"] = (int)m_messageType;
            return TSingleton<SClient>.Instance().SendMessage(Encoding.UTF8.GetBytes(json.ToJson() + "\n"));
        }
    }
}
