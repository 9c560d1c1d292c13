/*
 * Exercises the static helpers in the Tool namespace: config settings, a length-prefixed string
 * serializer, directory fan-out, HTTP download, host lookup, JSON, logging and RSA input checks.
 * xUnit builds a new instance for each test. The constructor points the shared file Logger at a
 * folder unique to that instance, and Dispose points it back to the idle folder before deleting
 * the folder. Logged reads back what a test wrote, so a test can assert on its own log lines only.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tool;
using Xunit;

namespace Security.Tests
{
    public class ToolTests : IDisposable
    {
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "tooltest-" + Guid.NewGuid().ToString("N"));

        public ToolTests()
        {
            // The tools log through the file Logger; keep its files in this test's folder.
            LoggerTests.Fresh(Path.Combine(m_Dir, "log"));
        }

        public void Dispose()
        {
            LoggerTests.Fresh(LoggerTests.s_IdleDir);
            Directory.Delete(m_Dir, true);
        }

        string Logged()
        {
            // Flushes so entries still buffered reach the file before it is read.
            Logger.Flush();
            return LoggerTests.Read(Path.Combine(m_Dir, "log"));
        }

        [Fact]
        public void ConfigToolReadsAndChangesTheExeConfig()
        {
            // Writes the test program's own config file; the finally block deletes it and
            // refreshes, so later tests see no settings.
            string path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"Server\" value=\"a\" /></appSettings></configuration>");
            try
            {
                ConfigTool.RefreshAppSettings();
                Assert.Equal("a", ConfigTool.GetValue("Server"));
                Assert.True(ConfigTool.AddKeyValue("Server", "b"));
                Assert.Equal("b", ConfigTool.GetValue("Server"));
                // AddKeyValue changes the value GetValue returns but leaves the file on disk still
                // holding "a".
                Assert.Contains("value=\"a\"", File.ReadAllText(path));
                Assert.Null(ConfigTool.GetAppConfig("NoSuchKey"));
            }
            finally
            {
                File.Delete(path);
                ConfigTool.RefreshAppSettings();
            }
        }

        [Fact]
        public void FieldToByteToolRoundTripsAndStopsAtABadLength()
        {
            // Four inputs come back as three strings. Each record is a 4-byte little-endian length
            // followed by the bytes, so "ab" starts as 2,0,0,0,0x61,0x62.
            byte[] data = FieldToByteTool.Serialize("ab", null, "", "中文");
            Assert.Equal(new byte[] { 2, 0, 0, 0, 0x61, 0x62 }, data.Take(6));
            Assert.Equal(new[] { "ab", "", "中文" }, FieldToByteTool.DeSerialize(data));

            // The first ten bytes hold "ab" and a zero length, which reads as an empty string. A
            // claimed length of 100 with only two bytes left then ends the read, and the strings
            // read so far are returned. A length of -1 ends it the same way.
            byte[] bad = data.Take(10).Concat(BitConverter.GetBytes(100)).Concat(new byte[] { 1, 2 }).ToArray();
            Assert.Equal(new[] { "ab", "" }, FieldToByteTool.DeSerialize(bad));
            Assert.Equal(new[] { "ab" }, FieldToByteTool.DeSerialize(data.Take(6).Concat(BitConverter.GetBytes(-1)).ToArray()));
            Assert.Null(FieldToByteTool.DeSerialize(null));
        }

        [Fact]
        public void GuidDirectoryFansOutOnTheFirstThreeCharacters()
        {
            string dir = FileExt.GetGuidDirectory(m_Dir, "abc123");
            // "abc123" gives one folder for the first character and a sub-folder for the next two,
            // joined with "/", and the folders are created.
            Assert.Equal(m_Dir + "/a/bc", dir);
            Assert.True(Directory.Exists(dir));
            // Fewer than three characters throws IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => FileExt.GetGuidDirectory(m_Dir, "ab"));
        }

        [Fact]
        public void DownloadFileSavesBinaryRepliesOnly()
        {
            // Binding port 0 gets a free port from the system; it is released at once so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            byte[] body = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                var serving = new Thread(() =>
                {
                    // Answers exactly three requests with the same body: 404 for /missing,
                    // text/html for /page, and a 200 binary reply otherwise.
                    for (int i = 0; i < 3; ++i)
                    {
                        HttpListenerContext c = server.GetContext();
                        string name = c.Request.Url.AbsolutePath;
                        c.Response.StatusCode = name == "/missing" ? 404 : 200;
                        c.Response.ContentType = name == "/page" ? "text/html" : "application/octet-stream";
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                });
                serving.Start();
                string save = Path.Combine(m_Dir, "f.bin");
                Assert.True(FileNetOperation.DownloadFile(url + "file", save, 5000));
                Assert.Equal(body, File.ReadAllBytes(save));
                // An HTML reply returns false and no file is written, even though its status is
                // 200.
                Assert.False(FileNetOperation.DownloadFile(url + "page", save + "2"));
                Assert.False(File.Exists(save + "2"));
                Assert.False(FileNetOperation.DownloadFile(url + "missing", save + "3"));
                Assert.True(serving.Join(5000));
            }
            // At least one of the failed downloads is logged at exception level.
            Assert.Contains("[Exception] \r\n[EXCEPTION]", Logged());
        }

        [Fact]
        public void IPToolPicksTheAskedAddressFamily()
        {
            Assert.Equal("127.0.0.1", IPTool.GetIPV4ByHost("127.0.0.1"));
            Assert.Equal("::1", IPTool.GetIPV6ByHost("::1"));
            Assert.Null(IPTool.GetIPV4ByHost("::1"));
            string local = IPTool.LocalIP;
            // LocalIP is either empty or an IPv4 address.
            Assert.True(local == "" || IPAddress.Parse(local).AddressFamily == AddressFamily.InterNetwork);
            Assert.Null(IPTool.GetIPV4ByHost(null));
            // A null host returns null and logs the ArgumentNullException text.
            Assert.Contains("[IPTool] [GetIPV4ByHost] Host :  ex : System.ArgumentNullException", Logged());
        }

        [Fact]
        public void JsonToolLeavesOutNulls()
        {
            string json = JsonTool.Serialize(new { a = 1, b = (string)null, c = new[] { "x" } });
            Assert.Equal("{\"a\":1,\"c\":[\"x\"]}", json);
            Assert.Null(JsonTool.Serialize(null));
            Assert.Equal("x", JsonTool.Deserialize<Dictionary<string, string[]>>("{\"c\":[\"x\"]}")["c"][0]);
            Dictionary<string, object> map = JsonTool.Deserialize(json);
            // Whole numbers come back as long and arrays as JArray, the types Json.NET gives for
            // untyped values.
            Assert.Equal(1L, map["a"]);
            Assert.IsType<Newtonsoft.Json.Linq.JArray>(map["c"]);
        }

        [Fact]
        public void LogToolWritesEachLevelToTheLog()
        {
            LogTool.Info("i{0}", 1);
            LogTool.Warning("w");
            LogTool.Error("e{0}", "!");
            LogTool.Exception("ex", new InvalidOperationException("why"), false);
            Console.ResetColor();
            string text = Logged();
            Assert.Contains("[Info] \r\ni1\r\n", text);
            Assert.Contains("[Warn] \r\nw\r\n", text);
            Assert.Contains("[Error] \r\ne!\r\n", text);
            // A pattern is used because the bracketed field after [EXCEPTION] is not fixed.
            Assert.Matches(@"\[Exception\] \r\n\[EXCEPTION\]\[[^\]]+\] ex\r\nex : why\r\n", text);
        }

        [Fact]
        public void RSAProviderGivesNullForBlankOrBadInput()
        {
            // Whitespace-only, null and non-Base64 input all give null instead of throwing.
            Assert.Null(RSAProvider.Encryption(" "));
            Assert.Null(RSAProvider.Decrypt(null));
            Assert.Null(RSAProvider.Decrypt("not base64!"));
        }
    }
}
