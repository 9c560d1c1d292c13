/*
 * Runs a TCP client for one server address. The address comes from DNS through InitIPAddress or
 * the ConnectServer overloads, and ConnectServer opens an IPv4 socket with BeginConnect. The
 * connect callback runs off the caller's thread, reports the result to end-connect listeners and
 * then sends a RegisterMessage, keeping its success in m_bRegist. Tick polls for readable data and
 * forwards each received chunk to MessageMgr.Recv; a zero-byte read or a socket error goes through
 * DisConnectServer, which closes the socket and notifies disconnect listeners. m_bConnecting is
 * raised when an attempt starts and lowered by OnEndConnect or DisConnectServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using LitJson;
using MinoLix.SocketClient.Message;
using MinoLix.Core;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.Game;
using MinoLix.Utility;
using PritaDex.Utility;

namespace MinoLix.SocketClient
{
    class SClient : TSingleton<SClient>
    {
        /// <summary>
        /// Socket.Connected reflects the state as of the last send or receive. A dropped peer is
        /// therefore noticed only after Tick or SendMessage touches the socket.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return m_socketClient != null && m_socketClient.Connected;
            }
        }
        public bool IsConnecting
        {
            get
            {
                return m_bConnecting;
            }
        }

        /// <summary>
        /// True only after the RegisterMessage sent on connect reported success. It is cleared on
        /// every disconnect and reconnect.
        /// </summary>
        public bool IsRegist
        {
            get
            {
                return m_bRegist;
            }
        }

        public void ConnectServer(IPAddress ipr)
        {
            m_ipAddr = ipr;
            ConnectServer();
        }
        /// <summary>
        /// Resolves the host and connects to its first address. A DNS failure reports false to
        /// end-connect listeners without opening a socket.
        /// </summary>
        public void ConnectServer(string strHost, int port)
        {
            m_strHost = strHost;
            m_nPort = port;
            IPAddress[] ips = null;
            try
            {
                ips = Dns.GetHostAddresses(strHost);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                if (m_onEndConnect != null)
                {
                    m_onEndConnect(false);
                }
                return;
            }

            ConnectServer(ips[0]);
        }

        /// <summary>
        /// Host and port are stored even when resolution fails, so a later ConnectServer with no
        /// cached address retries DNS with them. Returns false for an empty result or a lookup
        /// exception.
        /// </summary>
        public bool InitIPAddress(string strHost, int port)
        {
            m_strHost = strHost;
            m_nPort = port;
            IPAddress[] ips = null;
            try
            {
                ips = Dns.GetHostAddresses(strHost);
                if (ips.Length < 1)
                {
                    Debug.LogError("DNS GetHouseAddress'count less then one");
                    return false;
                }
                m_ipAddr = ips[0];
                return true;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("DNS GetHouseAddress happen some error!!!  ex : {0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Listeners are combined, so registering the same method twice calls it twice.
        /// </summary>
        public void RegistEndConnectEvent(Action<bool> onEndConnect)
        {
            m_onEndConnect += onEndConnect;
        }

        public void RegistDisconnectEvent(Action onDisconnect)
        {
            m_onDisConnect += onDisconnect;
        }

        /// <summary>
        /// Select's timeout is in microseconds, so this waits at most 3 µs, and Select leaves the
        /// socket in the list only if it is readable. Up to 1024 bytes are read per call and handed
        /// to MessageMgr.Recv. Exceptions from message handling are logged without dropping the
        /// connection, while a 0-byte read, which means the peer closed, or a socket error
        /// disconnects.
        /// </summary>
        public void Tick()
        {
            if (!IsConnected)
                return;
            List<Socket> readySockets = new List<Socket>() { m_socketClient };
            try
            {
                Socket.Select(readySockets, null, null, 3);
                if (readySockets.Count == 1)
                {
                    Socket socket = readySockets[0];
                    byte[] buffer = new byte[1024];
                    int len = socket.Receive(buffer);
                    if (len > 0)
                    {
                        try
                        {
                            TSingleton<MessageMgr>.Instance().Recv(buffer, len);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(string.Format("SClient MessageMgr.Recv Exception : {0}", e.Message));
                        }
                    }
                    else
                    {
                        DisConnectServer();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(string.Format("SClient Exception : {0}", e.Message));
                DisConnectServer();
            }
        }

        /// <summary>
        /// Each call replaces m_socketClient with a new socket. When no address is cached,
        /// m_strHost is resolved first. A failure there or in BeginConnect ends the attempt through
        /// OnEndConnect(false), which clears the connecting flag.
        /// </summary>
        public void ConnectServer()
        {
            m_bConnecting = true;
            m_socketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                if (m_ipAddr == null)
                {
                    if (!InitIPAddress(m_strHost, m_nPort))
                    {
                        OnEndConnect(false);
                        return;
                    }
                }
                IPEndPoint endPoint = new IPEndPoint(m_ipAddr, m_nPort);
                // The socket is passed as the async state, so Connect finishes the attempt on the
                // socket this call created.
                m_socketClient.BeginConnect(endPoint, Connect, m_socketClient);
            }
            catch (Exception e)
            {
                Debug.Log($"  ￥￥￥￥￥￥￥￥   连接服务器  失败  :   { e.Message }");
                OnEndConnect(false);
            }
        }
        /// <summary>
        /// EndConnect throws when the attempt failed; the throw lands in the catch, which reports
        /// false. On success, listeners are told before registration, and then a RegisterMessage
        /// carrying the user's SocketID and no conditions is sent. If that send fails, the socket
        /// is closed again.
        /// </summary>
        private void Connect(IAsyncResult iar)
        {
            Socket client = (Socket)iar.AsyncState;
            try
            {
                client.EndConnect(iar);
                OnEndConnect(client.Connected);
                Debug.Log(" ￥￥￥￥￥￥￥￥  连接服务器  成功！   ￥￥￥￥￥￥￥￥   IP : " + m_ipAddr);

                if (client.Connected)
                {
                    Dictionary<string, string> dicCondition = new Dictionary<string, string>();
                    RegisterMessage registerMsg = new RegisterMessage(TSingleton<UserHelper>.Instance().SocketID, dicCondition);
                    m_bRegist = registerMsg.SendMessage();
                    if (!m_bRegist)
                    {
                        DisConnectServer();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                OnEndConnect(false);
                Debug.Log(e.ToString());
            }
        }
        /// <summary>
        /// Clears the connecting flag before calling listeners, and catches listener exceptions so
        /// they neither leave the flag set nor escape the connect callback.
        /// </summary>
        private void OnEndConnect(bool bConnect)
        {
            m_bConnecting = false;
            try
            {
                if (m_onEndConnect != null)
                {
                    m_onEndConnect(bConnect);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Some exception happen when called OnEndConnect function. ex : {0}", e.Message);
            }
        }
        private void OnDisconnect()
        {
            try
            {
                m_bRegist = false;
                if (m_onDisConnect != null)
                {
                    m_onDisConnect();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Some exception happen when called OnDisconnect function. ex : {0}", e.Message);
            }
        }

        /// <summary>
        /// With no socket, this only clears the flag and notifies listeners. OnDisconnect runs even
        /// if Close threw.
        /// </summary>
        public void DisConnectServer()
        {
            try
            {
                if (m_socketClient != null)
                {
                    m_socketClient.Close();
                    m_socketClient = null;
                }
                m_bConnecting = false;
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("SClient SendMessage Exception : {0}, \ncallback: {1}", e.Message, e.StackTrace));
            }
            OnDisconnect();
        }

        /// <summary>
        /// Null data sends nothing and returns true. Otherwise the socket must become writable
        /// within 5 µs; if it does not, or if the send throws, the connection is dropped and false
        /// is returned.
        /// </summary>
        public bool SendMessage(byte[] data)
        {
            if (data != null)
            {
                try
                {
                    List<Socket> readySockets = new List<Socket>() { m_socketClient };
                    Socket.Select(null, readySockets, null, 5);
                    if (readySockets.Count == 1)
                    {
                        readySockets[0].Send(data, data.Length, SocketFlags.None);
                    }
                    else
                    {
                        Debug.LogError("SClient write socket'count error!!!");
                        DisConnectServer();
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("SClient Write Exception : {0} StackTrace : {1}", e.Message, e.StackTrace);
                    DisConnectServer();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Drops any current socket, shutting it down gracefully first if it is still connected,
        /// and starts a fresh attempt. The flags are set first, so IsConnecting reads true and
        /// IsRegist reads false from this point on.
        /// </summary>
        public void ReConnect()
        {
            m_bConnecting = true;
            m_bRegist = false;
            if (m_socketClient != null)
            {
                if (m_socketClient.Connected)
                {
                    m_socketClient.Shutdown(SocketShutdown.Both);
                    m_socketClient.Disconnect(false);
                }
                m_socketClient.Close();
                m_socketClient = null;
            }
            ConnectServer();
        }

        /// <summary>
        /// Probes the link with a non-blocking zero-byte send and restores the original blocking
        /// mode afterwards. Error 10035 is Winsock's WSAEWOULDBLOCK, meaning the send would block
        /// but the connection is alive; only other socket errors count as disconnected.
        /// </summary>
        private bool IsSocketConnected()
        {
            bool connectState = true;
            bool blockingState = m_socketClient.Blocking;
            try
            {
                byte[] tmp = new byte[1];
                m_socketClient.Blocking = false;
                m_socketClient.Send(tmp, 0, 0);
                connectState = true;
            }
            catch (SocketException e)
            {
                if (e.NativeErrorCode.Equals(10035))
                {
                    connectState = true;
                }
                else
                {
                    connectState = false;
                }
            }
            finally
            {
                m_socketClient.Blocking = blockingState;
            }

            return connectState;
        }

        //////////////////////////////////////////////////////////////////////////
        /// private data
        //////////////////////////////////////////////////////////////////////////
        private IPAddress m_ipAddr;
        /// <summary>
        /// -1 until a host and port are given.
        /// </summary>
        private int m_nPort = -1;
        private Socket m_socketClient;
        private string m_strHost;
        Action<bool> m_onEndConnect;
        Action m_onDisConnect;
        private bool m_bConnecting;
        private bool m_bRegist;
    }
}
