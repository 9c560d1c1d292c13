// An example caller of the helper parts that the designer itself doesn't call: 005's blocking
// login, 008's file Logger, 012's config files and 014's tools. Run by hand against the server
// stand-in (README: "The helper parts").
using System;
using System.Collections.Generic;
using System.IO;
using MinoLix.Core;
using MinoLix.Core.Config;
using PritaDex.Http;
using Tool;

namespace Tools.Example
{
    public static class Program
    {
        public static int Main()
        {
            // 008: one log file in ./LogInfo, written by the Logger's own thread.
            Logger.InitialLog_X(LoggerType.Once);

            // 014: this program's settings (App.config).
            string loginUrl = ConfigTool.GetValue("LoginUrl");
            string user = ConfigTool.GetValue("User");

            // 005: blocks until the server signs the user in, trying again for up to 10 s.
            try
            {
                LoginHelper.Login(loginUrl, user, ConfigTool.GetValue("Password"), 10);
            }
            catch (Exception e)
            {
                LogTool.Exception("login at " + loginUrl, e, false);
                LogTool.Close();
                return 1;
            }
            LogTool.Info("uid {0}, token {1}", LoginHelper.UID, LoginHelper.Token);

            // 012: a value written to an ini file, and read back from the file.
            string ini = Path.GetFullPath("example.ini");
            INIConfig config = new INIConfig();
            config.NewContent("Session")["uid"] = LoginHelper.UID;
            config.Save(ini);
            int uid;
            TSingleton<ConfigFactory>.Instance().Create<INIConfig>(ini)["Session"].GetInt("uid", out uid);
            LogTool.Info("{0}: [Session] uid = {1}", ini, uid);

            // 014: a few tools.
            string[] fields = FieldToByteTool.DeSerialize(FieldToByteTool.Serialize(user, LoginHelper.Token));
            LogTool.Info("fields packed and unpacked: {0}", string.Join(", ", fields));
            string json = JsonTool.Serialize(new Dictionary<string, object> { ["user"] = user, ["uid"] = uid });
            LogTool.Info("json {0}, its user read back: {1}", json, JsonTool.Deserialize(json)["user"]);
            LogTool.Info("the server's address: {0}", IPTool.GetIPV4ByHost(new Uri(loginUrl).Host));

            LogTool.Close();
            Console.ResetColor();
            Console.WriteLine("log written to " + Path.GetFullPath("LogInfo"));
            return 0;
        }
    }
}
