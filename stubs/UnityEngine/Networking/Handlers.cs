// Engine stand-in: upload and download handlers of UnityWebRequest, holding the bytes sent and received.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private volatile byte[] m_Data;

        internal DownloadHandler()
        {
        }

        public byte[] data
        {
            get { return m_Data; }
        }

        internal void SetData(byte[] received)
        {
            m_Data = received;
        }

        public void Dispose()
        {
            m_Data = null;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer()
        {
        }
    }

    public class UploadHandler : IDisposable
    {
        internal UploadHandler(byte[] data)
        {
            this.data = data;
        }

        internal byte[] data { get; private set; }

        public string contentType { get; set; }

        public void Dispose()
        {
            data = null;
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data)
        {
        }
    }
}
