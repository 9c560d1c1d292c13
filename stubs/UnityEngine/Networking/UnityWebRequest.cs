// Engine stand-in: UnityWebRequest over HttpClient (file:// read from disk); the request runs on a task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly string m_Method;
        private readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource m_Cancel;
        private UnityWebRequestAsyncOperation m_Operation;
        private long m_Received;
        private long m_Expected = -1;
        private long m_ResponseCode;
        private string m_Error;
        private bool m_IsNetworkError;
        private volatile bool m_IsDone;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            m_Method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public string url { get; }

        public bool chunkedTransfer { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public bool isNetworkError
        {
            get { return m_IsDone && m_IsNetworkError; }
        }

        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public long responseCode
        {
            get { return Interlocked.Read(ref m_ResponseCode); }
        }

        public ulong downloadedBytes
        {
            get { return (ulong)Interlocked.Read(ref m_Received); }
        }

        public float downloadProgress
        {
            get
            {
                if (m_Operation == null)
                {
                    return -1f;
                }
                if (m_IsDone)
                {
                    return 1f;
                }
                long expected = Interlocked.Read(ref m_Expected);
                return expected > 0 ? Mathf.Clamp((float)Interlocked.Read(ref m_Received) / expected, 0f, 1f) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            }
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            }
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value ?? string.Empty));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            }
            m_Cancel = new CancellationTokenSource();
            m_Operation = new UnityWebRequestAsyncOperation(this);
            CancellationToken token = m_Cancel.Token;
            Task.Run(() => Run(token));
            return m_Operation;
        }

        private async Task Run(CancellationToken token)
        {
            try
            {
                Uri uri = new Uri(url.Contains("://") ? url : "http://" + url);
                if (uri.IsFile)
                {
                    ReadFile(uri.LocalPath);
                }
                else
                {
                    await Send(uri, token);
                }
            }
            catch (Exception e)
            {
                m_IsNetworkError = true;
                m_Error = token.IsCancellationRequested ? "Request aborted" : (e.InnerException ?? e).Message;
            }
            finally
            {
                m_IsDone = true;
            }
        }

        private void ReadFile(string path)
        {
            if (!File.Exists(path))
            {
                Interlocked.Exchange(ref m_ResponseCode, 404);
                m_Error = "HTTP/1.1 404 Not Found";
                return;
            }
            byte[] bytes = File.ReadAllBytes(path);
            Interlocked.Exchange(ref m_Received, bytes.LongLength);
            Interlocked.Exchange(ref m_ResponseCode, 200);
            if (downloadHandler != null)
            {
                downloadHandler.SetData(bytes);
            }
        }

        private async Task Send(Uri uri, CancellationToken token)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(m_Method), uri))
            {
                byte[] body = uploadHandler != null ? uploadHandler.data : null;
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    request.Headers.TransferEncodingChunked = chunkedTransfer;
                }
                foreach (KeyValuePair<string, string> header in m_Headers)
                {
                    if (request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        continue;
                    }
                    if (request.Content == null)
                    {
                        request.Content = new ByteArrayContent(Array.Empty<byte>());
                    }
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    Interlocked.Exchange(ref m_Expected, response.Content.Headers.ContentLength ?? -1);
                    MemoryStream received = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                    {
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            received.Write(buffer, 0, read);
                            Interlocked.Add(ref m_Received, read);
                        }
                    }
                    if (downloadHandler != null)
                    {
                        downloadHandler.SetData(received.ToArray());
                    }
                    int code = (int)response.StatusCode;
                    if (code >= 400)
                    {
                        m_Error = string.Format("HTTP/{0} {1} {2}", response.Version, code, response.ReasonPhrase);
                    }
                    Interlocked.Exchange(ref m_ResponseCode, code);
                }
            }
        }

        public void Dispose()
        {
            if (m_Cancel != null && !m_IsDone)
            {
                m_Cancel.Cancel();
            }
            if (downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
            if (uploadHandler != null)
            {
                uploadHandler.Dispose();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            m_Request = request;
        }

        public override bool isDone
        {
            get { return m_Request.isDone; }
        }

        public override float progress
        {
            get { return m_Request.isDone ? 1f : Mathf.Max(0f, m_Request.downloadProgress); }
        }
    }
}
