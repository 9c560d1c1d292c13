/*
 * Runs the program's HTTP classes (HttpWrapper, Uploader and Downloader subclasses and their
 * factories) against a real HttpListener on loopback. The handler builds each reply from the
 * request the server received, so one string checks the query, headers, body or file the client
 * sent. The server can also wait before answering, which the timeout and abort tests use. The test
 * subclasses record what the base classes hand to their overrides: the reply, each progress size
 * and each end message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MinoLix;
using MinoLix.Network;
using Xunit;

namespace Security.Tests
{
    // A server on loopback answering each request with handler's reply (after its delay).
    sealed class LoopbackServer : IDisposable
    {
        /// <summary>
        /// Base URL with the free port found at construction, ending in a slash so routes can be
        /// appended.
        /// </summary>
        public readonly string Url;
        /// <summary>
        /// Method and path with query of each request, in order of arrival; written on the server
        /// thread under a lock on the list itself.
        /// </summary>
        public readonly List<string> Seen = new List<string>();
        private readonly HttpListener m_Listener = new HttpListener();

        public LoopbackServer(Func<HttpListenerRequest, string, string> handler, int delayMs = 0)
        {
            // Binding port 0 makes the system pick a free port; the probe is stopped at once so
            // HttpListener can take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            new Thread(() =>
            {
                while (m_Listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose stops the listener, which ends the serving
                    // thread.
                    try { context = m_Listener.GetContext(); } catch { return; }
                    // Latin-1 maps each byte to one char and back, so binary upload bodies reach
                    // the handler, and the replies go out, byte for byte.
                    string body = new StreamReader(context.Request.InputStream, Encoding.Latin1).ReadToEnd();
                    lock (Seen) Seen.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                    // The delay comes after the request is recorded in Seen, so a test can see the
                    // request arrive while the reply is still held back.
                    Thread.Sleep(delayMs);
                    byte[] reply = Encoding.Latin1.GetBytes(handler(context.Request, body));
                    // Write errors are ignored because the client may already have closed the
                    // connection, as the timeout and abort tests do.
                    try { context.Response.OutputStream.Write(reply, 0, reply.Length); context.Response.Close(); } catch { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { m_Listener.Stop(); }
    }

    class FormUploader : Uploader
    {
        public string Reply;
        /// <summary>
        /// 5000 is passed to the base as the request timeout; the name field and X-Token header are
        /// always sent, the file part only when a path is given.
        /// </summary>
        public FormUploader(string url, string file) : base(url, 5000)
        {
            AddValue("name", new DataVariant("Ann Lee"));
            AddHeader("X-Token", new DataVariant("t1"));
            if (file != null) AddFile(file, "pic", true, "image/png");
        }
        public override void InitValues() { }
        /// <summary>
        /// Keeps the raw reply for the assertions and reports success whatever it holds.
        /// </summary>
        protected override UploadState AnalyseResult(string strRecieve) { Reply = strRecieve; return UploadState.UpState_Success; }
    }

    class FileDownloader : Downloader
    {
        public readonly List<long> Progress = new List<long>();
        public readonly List<string> Ends = new List<string>();
        public FileDownloader(string url, string path, int timeout) : base(url, path, timeout) { }
        /// <summary>
        /// Records the cumulative size after each chunk, so the last entry is the total received.
        /// </summary>
        protected override void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress) { lock (Progress) Progress.Add(lCurDataSize); }
        /// <summary>
        /// One entry per finished request; an empty message marks success.
        /// </summary>
        protected override void PostDownload(string strMsg) { lock (Ends) Ends.Add(strMsg); }
    }

    public class HttpTests
    {
        /// <summary>
        /// Polls up to 500 times at 10 ms, about five seconds, then asserts, so a hang fails the
        /// test instead of blocking it.
        /// </summary>
        static void WaitFor(Func<bool> done) { for (int i = 0; i < 500 && !done(); i++) Thread.Sleep(10); Assert.True(done()); }

        [Fact]
        public void GetSendsItsQueryAndHeadersAndReadsTheReply()
        {
            using var server = new LoopbackServer((req, body) => req.QueryString["q"] + "|" + req.Headers["X-Key"]);
            var http = new HttpWrapper(server.Url + "find", false);
            Assert.True(http.Connect());
            // The space and ampersand must be encoded in the query, since the server's decoded
            // value has to match the original text exactly.
            http.AddParameter("q", new DataVariant("a b&c"), "", false, "");
            http.ApplyDefaultHeaders();
            http.AddHeader("X-Key", "k9");
            http.WaitForResponse(null);
            Assert.Equal("", http.GetException());
            Assert.Equal("a b&c|k9", Encoding.UTF8.GetString(http.GetData()));
        }

        [Fact]
        public void PostSendsItsFieldsAndHeadersAndReadsTheReply()
        {
            using var server = new LoopbackServer((req, body) => req.ContentType + "|" + req.Headers["X-Token"] + "|" + body);
            var up = new FormUploader(server.Url + "save", null);
            up.Execute();
            Assert.Equal(UploadState.UpState_Success, up.GetState());
            // The form body encodes the space as %20, not as a plus sign.
            Assert.Equal("application/x-www-form-urlencoded|t1|name=Ann%20Lee", up.Reply);
            Assert.True(up.IsFinished());
        }

        [Fact]
        public void UploadSendsItsFormAndFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            File.WriteAllBytes(file, new byte[] { 0x50, 0x4E, 0x47, 0, 1, 2 });
            using var server = new LoopbackServer((req, body) => body);
            var up = new UploadFactory().CreateAsyncUploader<FormUploader>(server.Url + "up", file);
            WaitFor(up.IsFinished);
            File.Delete(file);
            Assert.Equal(UploadState.UpState_Success, up.GetState());
            Assert.Contains("name=\"name\"\r\n\r\nAnn Lee\r\n", up.Reply);
            // The file part must carry its field name, the file name, the content type given to
            // AddFile, and the file's bytes unchanged.
            Assert.Contains("name=\"pic\"; filename=\"" + Path.GetFileName(file) + "\"\r\nContent-Type: image/png\r\n\r\nPNG\0\x01\x02\r\n", up.Reply);
        }

        [Fact]
        public void DownloadWritesItsFileAndReportsProgress()
        {
            string text = new string('x', 200000);
            using var server = new LoopbackServer((req, body) => text);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            var factory = new DownloadFactory<FileDownloader>();
            factory.CreateDownloader(2);
            var down = factory.CreateAsyncDownloader<FileDownloader>(server.Url + "f.bin", path, 5000);
            WaitFor(down.IsFinished);
            // One end call with an empty message: the download finished once, without error.
            Assert.Equal(new[] { "" }, down.Ends);
            Assert.Equal(text, File.ReadAllText(path));
            // No .temp file may be left next to the target once the download is done.
            Assert.False(File.Exists(path + ".temp"));
            Assert.Equal(200000, down.Progress[down.Progress.Count - 1]);
            File.Delete(path);
        }

        [Fact]
        public void RequestPastItsTimeoutEndsWithItsError()
        {
            // The server holds the reply for 1500 ms while the downloader allows 300, so the
            // request has to end early with the error text checked below.
            using var server = new LoopbackServer((req, body) => "late", 1500);
            var down = new FileDownloader(server.Url + "slow", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin"), 300);
            down.Execute();
            Assert.Equal(DownloadState.DownState_ServerError, down.GetState());
            Assert.Equal(new[] { "CURL Failure ID: 28" }, down.Ends);
        }

        [Fact]
        public void AbortedRequestCallsBackOnce()
        {
            using var server = new LoopbackServer((req, body) => "late", 1000);
            var down = new FileDownloader(server.Url + "slow", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin"), 5000);
            int calls = 0;
            // The completion callback counts its calls; ForceFinish is sent only once Seen shows
            // the request reached the server.
            down.ExecuteAsync(op => Interlocked.Increment(ref calls));
            WaitFor(() => server.Seen.Count == 1);
            down.ForceFinish("stop");
            WaitFor(() => down.Ends.Count == 1);
            // The pause gives a late second callback time to arrive before the count is checked.
            Thread.Sleep(100);
            Assert.Equal(1, calls);
            Assert.Equal(new[] { "CURL Failure ID: 42" }, down.Ends);
        }
    }
}
