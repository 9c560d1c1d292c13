//********************************************************************
//	created:	2016/09/08 10:20
//	file base:	ClientAgent
//	purpose:	Socket Client客户端
//********************************************************************

using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;
using MinoLix.SocketClient.Message;
using MinoLix.Tool;
using System;
using System.Net.Sockets;
using UnityEngine;

namespace MinoLix.SocketClient
{
    public class ClientAgent : TSingleton<ClientAgent>
    {
        /// <summary>
        /// Time of the last heartbeat or successful connection; heartbeats are spaced from this
        /// moment.
        /// </summary>
        private DateTime m_dtLastHeart = DateTime.Now;

        /// <summary>
        /// Must run before Tick. It registers handlers for the three message types, subscribes to
        /// connection results and resolves the render server address, but does not connect.
        /// </summary>
        public void Init()
        {
            TSingleton<MessageMgr>.Instance().RegisterMessage(MessageType.RegisterMessage, new RegisterMessage());
            TSingleton<MessageMgr>.Instance().RegisterMessage(MessageType.HeartMessage, new HeartMessage());
            TSingleton<MessageMgr>.Instance().RegisterMessage(MessageType.CommunicationMessage, new CommunicationMessage());

            TSingleton<SClient>.Instance().RegistEndConnectEvent(OnEndConnect);
            TSingleton<SClient>.Instance().InitIPAddress(TSingleton<URLconfig>.Instance().RenderServerUrl, TSingleton<URLconfig>.Instance().RenderServerPort);
        }

        /// <summary>
        /// Per-frame driver that stays idle until login. A connected socket is polled and gets a
        /// heartbeat once more than 10 seconds have passed. A disconnected socket that is not
        /// mid-attempt starts a reconnect, which is also how the first connection is made.
        /// </summary>
        public void Tick()
        {
            if (!Impl.Login.IsLogin())
                return;
            if (TSingleton<SClient>.Instance().IsConnected)
            {
                TSingleton<SClient>.Instance().Tick();
                if ((DateTime.Now - m_dtLastHeart).TotalSeconds > 10)
                {
                    m_dtLastHeart = DateTime.Now;
                    new HeartMessage(TSingleton<UserHelper>.Instance().SocketID).SendMessage();
                }
            }
            else if (!TSingleton<SClient>.Instance().IsConnecting)
            {
                TSingleton<SClient>.Instance().ReConnect();
            }
        }
        /// <summary>
        /// Resets the heartbeat clock on success, so the first heartbeat follows roughly 10 seconds
        /// after connecting.
        /// </summary>
        private void OnEndConnect(bool bConnected)
        {
            if (bConnected)
            {
                m_dtLastHeart = DateTime.Now;
            }
        }
    }
}
