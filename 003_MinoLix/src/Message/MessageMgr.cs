/*
 * Turns a byte stream into newline-delimited JSON messages. Recv collects bytes up to each '\n'
 * and decodes each completed line as UTF-8. Dispatch reads the line's "type" to find the handler
 * registered for it. Bytes after the last '\n' stay in m_Pending for the next Recv.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
    /// <summary>
    /// Splits what the socket receives into lines and hands each to the message registered for
    /// the line's "type".
    /// </summary>
    public class MessageMgr : TSingleton<MessageMgr>
    {
        private Dictionary<MessageType, MessageBase> m_Handlers = new Dictionary<MessageType, MessageBase>();
        private List<byte> m_Pending = new List<byte>();

        public void RegisterMessage(MessageType type, MessageBase handler)
        {
            lock (this)
            {
                // A later registration for the same type replaces the earlier handler.
                m_Handlers[type] = handler;
            }
        }

        public void Recv(byte[] buffer, int length)
        {
            List<string> lines = new List<string>();
            lock (this)
            {
                for (int i = 0; i < length; i++)
                {
                    if (buffer[i] != (byte)'\n')
                    {
                        m_Pending.Add(buffer[i]);
                        continue;
                    }
                    // Decoding only whole lines keeps a multi-byte UTF-8 character that is split
                    // across two Recv calls intact. Trim also removes a trailing '\r'.
                    lines.Add(Encoding.UTF8.GetString(m_Pending.ToArray()).Trim());
                    m_Pending.Clear();
                }
            }
            // Handlers run after the lock is released, so other threads' Recv and RegisterMessage
            // calls aren't held up while a handler works.
            foreach (string line in lines)
            {
                if (line.Length > 0)
                {
                    Dispatch(line);
                }
            }
        }

        private void Dispatch(string line)
        {
            MessageBase handler = null;
            try
            {
                JsonData json = JsonMapper.ToObject(line);
                // The value goes through ToString and Convert.ToInt32, so both a number and a
                // numeric string work; anything else lands in the catch.
                MessageType type = (MessageType)Convert.ToInt32(json["type"].ToString());
                lock (this)
                {
                    m_Handlers.TryGetValue(type, out handler);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[MessageMgr] unreadable message: " + e.Message);
                return;
            }
            if (handler == null)
            {
                Debug.LogWarning("[MessageMgr] no handler for: " + line);
                return;
            }
            handler.Recv(line);
        }
    }
}
