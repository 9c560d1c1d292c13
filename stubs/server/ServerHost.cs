// Server stand-in: the listener, its request log, and the reply writer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Server
{
    public sealed class ServerHost : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly List<Request> m_Received = new List<Request>();
        private readonly Routes m_Routes;

        public string Prefix { get; }
        public string DataDir { get; }
        public string StoreDir { get; }
        public Store Store { get; }
        public TextWriter Log { get; set; }

        internal ServerHost(string prefix, string dataDir, string storeDir)
        {
            if (!prefix.EndsWith("/"))
            {
                prefix += "/";
            }
            Uri uri = new Uri(prefix);
            if (!uri.IsLoopback)
            {
                throw new ArgumentException("the server stand-in listens on loopback only: " + prefix);
            }
            Prefix = prefix;
            DataDir = dataDir;
            StoreDir = storeDir;
            Store = new Store(dataDir, storeDir);
            m_Routes = new Routes(this);
            m_Listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// Every request received so far, oldest first.
        /// </summary>
        public Request[] Received
        {
            get
            {
                lock (m_Received)
                {
                    return m_Received.ToArray();
                }
            }
        }

        internal void Start()
        {
            m_Listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            if (m_Listener.IsListening)
            {
                m_Listener.Stop();
            }
            m_Listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task AcceptLoop()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            Request request = null;
            try
            {
                request = Request.Read(context.Request);
                lock (m_Received)
                {
                    m_Received.Add(request);
                }
                reply = m_Routes.Answer(request);
            }
            catch (Exception e)
            {
                reply = Reply.Error("500", e.GetType().Name + ": " + e.Message, 500);
            }

            TextWriter log = Log;
            if (log != null)
            {
                lock (log)
                {
                    log.WriteLine("server: " + context.Request.HttpMethod + " " + (string.IsNullOrEmpty(request?.Route) ? context.Request.RawUrl : request.Route) + " -> " + reply.Status + " " + reply.Code);
                }
            }

            try
            {
                byte[] body = reply.Data ?? Encoding.UTF8.GetBytes(reply.Body);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to tell it.
            }
        }
    }
}
