/*
 * Tests the file logger by pointing it at a new temporary folder for each test and reading back
 * what reaches the disk. Each test starts with Fresh, which puts the logger's private static state
 * back to that of a new process and sets its mode, sync or async, and its size limit. Read then
 * joins every file in the folder. Dispose moves the logger to s_IdleDir before it deletes the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Security.Tests
{
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, and xUnit makes one instance per test, so tests never share a
        /// log folder.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "logtest-" + Guid.NewGuid().ToString("N"));

        // Where the logger is left between tests, so that a later log line never meets a deleted folder.
        internal static readonly string s_IdleDir = Path.Combine(Path.GetTempPath(), "security-tests-log");

        public void Dispose()
        {
            Fresh(s_IdleDir);
            Directory.Delete(m_Dir, true);
        }

        static FieldInfo Field(string name)
        {
            return typeof(Logger).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        // Back to a fresh process's logger: it keeps its streams across InitialLog_X and Close.
        internal static void Fresh(string dir, LoggerType type = LoggerType.Once, bool async = false, int size = 100)
        {
            // Close runs before Join so that an asynchronous writer thread has been told to stop
            // before the test waits for it. The null-conditionals cover a logger that never
            // started a thread or a stream.
            Logger.Close();
            ((Thread)Field("m_msgThread").GetValue(null))?.Join();
            ((StreamWriter)Field("m_wStream").GetValue(null))?.Dispose();
            foreach (string name in new[] { "m_fStream", "m_wStream", "m_preTime", "m_msgThread" })
            {
                Field(name).SetValue(null, null);
            }
            Logger.InitialLog_X(dir, type, async, size);
        }

        internal static string Read(string dir)
        {
            return string.Concat(Directory.GetFiles(dir).OrderBy(f => f).Select(f =>
            {
                // Shared read, write and delete access lets the file be read while the logger
                // still holds it open.
                using (var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    return new StreamReader(s).ReadToEnd();
                }
            }));
        }

        static void NextSecond()
        {
            int second = DateTime.Now.Second;
            // Polls every 20 ms until the wall-clock second changes, so the next entry falls in a
            // later second.
            while (DateTime.Now.Second == second)
            {
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void SyncWritesTaggedEntriesOnFlush()
        {
            Fresh(m_Dir);
            Logger.Info("hello");
            // In sync mode nothing reaches the file before Flush.
            Assert.Equal("", Read(m_Dir));
            Logger.WarnFormat("w{0}", 7);
            Logger.Error("bad", true);
            Logger.Flush();
            string text = Read(m_Dir);
            Assert.Single(Directory.GetFiles(m_Dir, "*.log"));
            Assert.Contains("[Info] \r\nhello\r\n", text);
            Assert.Contains("[Warn] \r\nw7\r\n", text);
            Assert.Contains("[Error] \r\nbad\r\n  StackTrace :\r\n    class=", text);
        }

        [Fact]
        public void AsyncWriterDrainsQueueAndStopsOnClose()
        {
            Fresh(m_Dir, LoggerType.Day, true);
            Logger.Info("first");
            // Waits up to 60 × 50 ms, about three seconds, for the writer thread to write the
            // first entry.
            for (int i = 0; i < 60 && !Read(m_Dir).Contains("first"); ++i)
            {
                Thread.Sleep(50);
            }
            Assert.Contains("first", Read(m_Dir));
            Logger.Fatal("last");
            Logger.Close();
            // This entry is logged after Close, so it must never reach the file. Joining the
            // thread before reading makes that check final.
            Logger.Info("dropped");
            ((Thread)Field("m_msgThread").GetValue(null)).Join();
            string text = Read(m_Dir);
            Assert.Contains("[Fatal] \r\nlast", text);
            Assert.DoesNotContain("dropped", text);
        }

        [Fact]
        public void FileOverSizeLimitStartsANewFileAtTheNextSecond()
        {
            // With a limit of 100 and two one-letter entries, the file stays under the limit, so
            // the later entry goes to the same file. That file already exists without a Flush.
            Fresh(m_Dir + "/big", LoggerType.Day, false, 100);
            Logger.Info("a");
            NextSecond();
            Logger.Info("b");
            Assert.Single(Directory.GetFiles(m_Dir + "/big"));

            // With a limit of 0, the file is over the limit after the first entry, so the entry in
            // the next second opens a second file.
            Fresh(m_Dir, LoggerType.Day, false, 0);
            Logger.Info("a");
            Logger.Flush();
            NextSecond();
            Logger.Info("b");
            Logger.Flush();
            Assert.Equal(2, Directory.GetFiles(m_Dir, "*.log").Length);
            Assert.Contains("\r\nb\r\n", Read(m_Dir));
        }

        [Fact]
        public void WithoutASizeLimitOneFileTakesThePeriod()
        {
            // A limit of -1 turns the limit off, so entries in different seconds share one file.
            Fresh(m_Dir, LoggerType.Day, false, -1);
            Logger.Info("a");
            NextSecond();
            Logger.Info("b");
            Logger.Flush();
            Assert.Single(Directory.GetFiles(m_Dir, "*.log"));
            Assert.Contains("\r\nb\r\n", Read(m_Dir));
        }
    }
}
