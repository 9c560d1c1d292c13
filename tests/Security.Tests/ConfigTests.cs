/*
 * Exercises the INI and XML configs and the config factory on files in a fresh temporary folder
 * per test, reading what they log through LogCapture. Values are written, saved, reloaded through
 * the factory and compared; other tests feed hand-written files, bad paths and broken XML and
 * check both the result and the message. The factory is a shared singleton, so each test's Dispose
 * empties it before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MinoLix.Core;
using MinoLix.Core.Config;
using MinoLix.Core.IO;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    // Collects what the program logs through the engine's Debug, StaticLogger's default output.
    internal sealed class LogCapture : IDisposable
    {
        readonly List<string> m_Lines = new List<string>();

        public LogCapture()
        {
            EngineHost.Reset();
            // The engine raises log events only on the thread that runs the frames.
            EngineHost.RunFrame();
            // A null logger makes StaticLogger use that default output, so messages reach the
            // handler below.
            StaticLogger.logger = null;
            Application.logMessageReceived += OnLog;
        }

        public string Text
        {
            get { return string.Join("\n", m_Lines); }
        }

        void OnLog(string text, string stackTrace, LogType type)
        {
            // Lines read as the log type then the text, such as Error: [ERROR] ...
            m_Lines.Add(type + ": " + text);
        }

        public void Dispose()
        {
            // The event is static; without this the handler would keep collecting for later tests.
            Application.logMessageReceived -= OnLog;
        }
    }

    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own folder.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N"));
        readonly LogCapture m_Log = new LogCapture();

        public ConfigTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            m_Log.Dispose();
            TSingleton<ConfigFactory>.Instance().RemoveAll();
            Directory.Delete(m_Dir, true);
        }

        static void Fill(IConfig config)
        {
            ConfigContent content = config.NewContent("MyContent");
            // The &, < and > must survive XML escaping on the round trip.
            content["Url"] = "http://h/?a=1&b=<2>";
            content.SetValue("Pos", new Vector3(1.5f, -2f, 3f));
            content.SetValue("A", new[] { 1, 2, 3 });
        }

        static void Check(IConfig config)
        {
            ConfigContent content = config["MyContent"];
            Assert.Equal("http://h/?a=1&b=<2>", content["Url"]);
            Assert.True(content.GetVector3("Pos", out Vector3 pos));
            Assert.Equal(new Vector3(1.5f, -2f, 3f), pos);
            Assert.True(content.GetIntArray("A", out int[] a));
            Assert.Equal(new[] { 1, 2, 3 }, a);
        }

        [Fact]
        public void FactoryCreatesSavesAndReadsBackIniAndXml()
        {
            ConfigFactory factory = TSingleton<ConfigFactory>.Instance();
            string ini = Path.Combine(m_Dir, "test.ini");
            // Creating a config for a path also creates the file on disk.
            IConfig config0 = factory.Create<INIConfig>(ini);
            Assert.True(File.Exists(ini));
            Fill(config0);
            Assert.True(config0.Save(ini));
            // The factory keys configs by path, so asking for an XMLConfig on the INI's path
            // returns the INIConfig already made.
            Assert.Same(config0, factory.Create<XMLConfig>(ini));

            string xml = Path.Combine(m_Dir, "cpy.xml");
            IConfig config1 = factory.Create<XMLConfig>(xml);
            config1.Copy(config0);
            Assert.True(config1.Save(xml));
            // With the factory emptied, the next Create calls read the saved files back.
            factory.RemoveAll();
            Assert.Null(factory.Get(ini));
            Check(factory.Create<INIConfig>(ini));
            Check(factory.Create<XMLConfig>(xml));
            // The XML layout: root Config, one element per content, arrays as Item children.
            Assert.Matches(@"<Config>\s*<MyContent>[\s\S]*<A>\s*<Item>1</Item>\s*<Item>2</Item>", File.ReadAllText(xml));
        }

        [Fact]
        public void VectorsReadBackUnderACommaDecimalCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // A Vector3 must read back as written under a comma decimal separator; finally
            // restores the thread's culture for later tests.
            CultureInfo.CurrentCulture = comma;
            try
            {
                var content = new ConfigContent();
                content.SetValue("Pos", new Vector3(1.5f, -2f, 3f));
                Assert.True(content.GetVector3("Pos", out Vector3 pos));
                Assert.Equal(new Vector3(1.5f, -2f, 3f), pos);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FactoryRefusesEmptyAndUnwritablePaths()
        {
            ConfigFactory factory = TSingleton<ConfigFactory>.Instance();
            Assert.Null(factory.Create<INIConfig>(""));
            Assert.Null(factory.Create<XMLConfig>(Path.Combine(m_Dir, "none", "a.xml")));
            // Both refusals are logged at Error level with text starting [ERROR].
            Assert.Contains("Error: [ERROR]", m_Log.Text);

            string ini = Path.Combine(m_Dir, "s.ini");
            File.WriteAllText(ini, "[S]\r\nk = v\r\n");
            using (var reader = new FileReader(ini))
            {
                // With a reader, the first argument is only a key: the INI comes from the reader
                // and is held under that key.
                Assert.Equal("v", factory.Create<INIConfig>("key", reader)["S"]["k"]);
            }
            // A second Create with a held key returns the held config, whatever type is asked for.
            Assert.Same(factory.Get("key"), factory.Create<XMLConfig>("key", null));
        }

        [Fact]
        public void FactoryLeavesAFileItCannotReadAsItIs()
        {
            string xml = Path.Combine(m_Dir, "cut.xml");
            File.WriteAllText(xml, "<Config><MyContent><Url>http://h/</Url>");
            Assert.Null(TSingleton<ConfigFactory>.Instance().Create<XMLConfig>(xml));
            // A failed load leaves the file as it was, not overwritten.
            Assert.Equal("<Config><MyContent><Url>http://h/</Url>", File.ReadAllText(xml));
        }

        [Fact]
        public void IniReadsCommentsHeadersAndArrayLines()
        {
            string ini = Path.Combine(m_Dir, "r.ini");
            // Traced: [ Main ] opens Main, trimmed and with its comment cut; the later k wins,
            // giving 2; +arr lines append 5 then 6; bad line and empty = are logged and skipped;
            // [Next] gets its own arr; the second [Main] reopens Main, where x = y#z keeps y.
            File.WriteAllText(ini, "k = 0\r\n[ Main ]  # comment\r\nk = 1\r\nk = 2\r\n+arr = 5\r\nbad line\r\nempty =\r\n+arr = 6\r\n[Next]\r\n+arr = 7\r\n[Main]\r\nx = y#z\r\n");
            var config = new INIConfig();
            Assert.True(config.Load(ini));
            Assert.Equal("2", config["Main"]["k"]);
            Assert.Equal("y", config["Main"]["x"]);
            Assert.Null(config["Main"]["empty"]);
            Assert.True(config["Main"].GetIntArray("arr", out int[] main));
            Assert.Equal(new[] { 5, 6 }, main);
            Assert.True(config["Next"].GetIntArray("arr", out int[] next));
            Assert.Equal(new[] { 7 }, next);
            Assert.Contains("[INIConfig] wrong content: bad line", m_Log.Text);
            Assert.Contains("[INIConfig] wrong content: empty =", m_Log.Text);
            Assert.False(new INIConfig().Load(Path.Combine(m_Dir, "missing.ini")));
        }

        [Fact]
        public void XmlWithoutRootFailsAndTheNextLoadStartsClean()
        {
            string bad = Path.Combine(m_Dir, "bad.xml");
            File.WriteAllText(bad, "<?xml version=\"1.0\"?>");
            string good = Path.Combine(m_Dir, "good.xml");
            File.WriteAllText(good, "<Root><Login><LoginUrl>http://l/</LoginUrl><List><Item>1</Item><Item>2</Item></List></Login></Root>");
            var config = new XMLConfig();
            // The bad file has a declaration but no root element.
            Assert.False(config.Load(bad));
            Assert.Contains("[XmlConfig.Load] System.Xml.XmlException", m_Log.Text);
            // The same instance then loads cleanly; a root named Root is read as well as Config.
            Assert.True(config.Load(good));
            Assert.Equal("http://l/", config["Login"]["LoginUrl"]);
            Assert.True(config["Login"].GetIntArray("List", out int[] list));
            Assert.Equal(new[] { 1, 2 }, list);
        }
    }
}
