// Engine stand-in: UnityEngine.Application (paths under the data root, OpenURL, Quit, the log event).
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath
        {
            get { return EngineHost.DataRoot + "/Assets"; }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        // The system browser is the host's: the URL is recorded (EngineHost.BrowserUrls) and printed.
        public static void OpenURL(string url)
        {
            EngineHost.OpenUrl(url);
            System.Console.WriteLine("System browser: " + url);
        }

        public static void Quit()
        {
            EngineHost.s_Quit = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
