/*
 * Turns fatal errors into a crash report. Awake sets the shared paths beside the data folder,
 * creates LogInfo and hooks Unity's log stream, and Handler answers exceptions and failed asserts:
 * it starts an auto-save, writes exception.log and a per-house crash.log, launches BugReporter.exe
 * and quits. SetUnhandledExceptionFilter installs a native filter that does the same for crashes
 * outside managed code, also writing a minidump before it terminates the process. Both routes read
 * the static paths, which only Awake sets.
 */
using System;
using System.Text;
using UnityEngine;
using PritaDex.Exporter;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.Game.States;
using System.Runtime.InteropServices;
using MinoLix.Game.HouseManager;
using System.IO;
using MinoLix.Manager.ConfigMgr;
using MinoLix.DataMgr;
using MinoLix.Utility;

namespace MinoLix
{
    public class ExceptionHandler : MonoBehaviour
    {
        private static string s_rootPath = string.Empty;
        private static string s_BugReporterExePath = string.Empty;
        private static string s_ExceptionLogPath = string.Empty;
        private static string s_VersionInfoPath = string.Empty;
        private static string s_DumpFilePath = string.Empty;
        private static string s_CrashLogPath = string.Empty;
        //只允许一次启动小程序
        private static bool m_bStartOnce = true;
        /// <summary>
        /// Kept in a static field so the delegate stays reachable while native code holds the
        /// function pointer made from it; if the delegate were collected, that pointer would
        /// dangle.
        /// </summary>
        private static Win32Wrapper.UnhandledExceptionCallBack s_filterCallback;
        private void Awake()
        {
            // Re-armed on every Awake, so each new instance can launch the reporter once more.
            m_bStartOnce = true;
            // Cuts the data path at its last slash, so a data folder ".../App/App_Data" gives the
            // root ".../App".
            s_rootPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/"));
            string strExceptionLogDir = Path.Combine(s_rootPath, "LogInfo");
            if( false == Directory.Exists(strExceptionLogDir) )
            {
                Directory.CreateDirectory(strExceptionLogDir);
            }
            s_BugReporterExePath = Path.Combine(s_rootPath, "BugReporter.exe");
            s_ExceptionLogPath = Path.Combine(strExceptionLogDir, "exception.log");
            s_VersionInfoPath = TSingleton<UserHelper>.Instance().VersionFile;

            // The dump name is fixed here from the local time (year-month-day-hour-minute-second),
            // so every crash in this run targets the same file.
            string dumpFileName = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".dmp";
            s_DumpFilePath = Path.Combine(strExceptionLogDir, dumpFileName);

            Application.logMessageReceived += Handler;
        }
        private void OnDestroy()
        {
            Application.logMessageReceived -= Handler;
        }
        private void Handler(string logString, string stackTrace, LogType type)
        {
            // Errors, warnings and plain logs are ignored; only exceptions and asserts end the
            // run.
            if (type == LogType.Exception || type == LogType.Assert)
            {
                stackTrace = stackTrace.Replace("\r", "\r\n");
                // The auto-save coroutine is started first. The logs are written before the
                // reporter is launched, so it can pick them up, and Quit comes last.
                AutoSaveBeforeCrash();
                PrintErrorInfoToExceptionLog(logString, stackTrace, type);
                PrintInfoToCrashLog();
                StartUpBugReporterExe();
                Application.Quit();
            }
        }
        private void PrintErrorInfoToExceptionLog(string logString, string stackTrace, LogType type)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[time]:" + System.DateTime.Now.ToString());
            sb.AppendLine("[type]:" + type.ToString());
            sb.AppendLine("[exception message]:" + logString);
            sb.AppendLine("[stack trace]:" + stackTrace);

            sb.AppendLine();
            sb.AppendLine("UserName : " + TSingleton<UserHelper>.Instance().GetUserName());
            sb.AppendLine("Uid : " + TSingleton<UserHelper>.Instance().GetUid());
            sb.AppendLine();

            // WriteAllText overwrites the file, so exception.log holds only the latest report.
            File.WriteAllText(s_ExceptionLogPath, sb.ToString());
        }
        //错误信息记录到crash.log中
        private static void PrintInfoToCrashLog()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("time :" + System.DateTime.Now.ToString("yyyy年MM月dd日HH时mm分ss秒"));
            sb.AppendLine();
            sb.AppendLine("UserName :" + TSingleton<UserHelper>.Instance().GetUserName());
            sb.AppendLine("Uid :" + TSingleton<UserHelper>.Instance().GetUid());

            //户型信息
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            string strGuid = "";
            // The house id comes from the saved file's guid when there is one. Otherwise a 2D
            // house uses its initial house guid and a 3D house its initial plan guid, and any
            // other type leaves the id empty.
            if (!string.IsNullOrEmpty(info.m_strFileGuid))
            {
                strGuid = info.m_strFileGuid;
            }
            else if (HouseType.e_2DType == TSingleton<House>.Instance().GetHouseType())
            {
                strGuid = info.m_strInitHouseGuid;
            }
            else if (HouseType.e_3DType == TSingleton<House>.Instance().GetHouseType())
            {
                strGuid = info.m_strInitPlanGuid;
            }
            sb.AppendLine("HouseId :" + strGuid);
            // With an empty id nothing is written. Otherwise the log goes to <auto-save
            // dir>/<id>/crash.log, and only if that folder already exists.
            if( !string.IsNullOrEmpty(strGuid) )
            {
                s_CrashLogPath = TSingleton<UserHelper>.Instance().GetAutoSaveDirectory();
                s_CrashLogPath = Path.Combine(s_CrashLogPath, string.Format("{0}", strGuid));
                if( false == Directory.Exists(s_CrashLogPath) )
                {
                    return;
                }
                s_CrashLogPath = Path.Combine(s_CrashLogPath, string.Format("crash.log"));
                File.WriteAllText(s_CrashLogPath, sb.ToString());
            }
        }
        /// <summary>
        /// Takes the first argument after the executable path as the output log path and falls back
        /// to a fixed relative path when there is none.
        /// </summary>
        static string GetOutputLogPath()
        {
            string [] args = System.Environment.GetCommandLineArgs();
            if (args != null && args.Length > 1)
            {
                return args[1];
            }
            return "EmHome_Data\\output_log.txt";
        }
        //启动小程序使之收集dump文件上传到服务器
        private static void StartUpBugReporterExe()
        {
            // Skipped without notice when the reporter executable is missing. The flag stops a
            // second launch within one run from Handler or the native filter.
            if (File.Exists(s_BugReporterExePath) && m_bStartOnce)
            {
                m_bStartOnce = false;
                // Five quoted, space-separated arguments in this order: upload URL, exception log,
                // output log, version file, dump file.
                string strArguments = "\"" + TSingleton<URLconfig>.Instance().BugReportUploadUrl + "\" "
                                        + "\"" + s_ExceptionLogPath + "\" "
                                        + "\"" + GetOutputLogPath() + "\" "
                                        + "\"" + s_VersionInfoPath + "\" "
                                        + "\"" + s_DumpFilePath + "\"";

                var proc = new PritaDex.Exporter.CppProcess();
                proc.SetStartInfoFlag(PritaDex.Exporter.STARTUPINFOW_FLAGS.STARTF_USESHOWWINDOW);
                proc.SetStartShowWindow(PritaDex.Exporter.ShowWindowFlags.SW_SHOWNORMAL);
                proc.SetPath(s_BugReporterExePath);
                proc.SetArguments(strArguments);
                proc.Start();
            }
        }

        /// <summary>
        /// Overwrites exception.log with only the time and the user identity; the native crash path
        /// calls it because it has no managed message or stack trace.
        /// </summary>
        private static void PrintUserInfoToExceptionLog()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[time]:" + System.DateTime.Now.ToString());
            sb.AppendLine();
            sb.AppendLine("UserName : " + TSingleton<UserHelper>.Instance().GetUserName());
            sb.AppendLine("Uid : " + TSingleton<UserHelper>.Instance().GetUid());
            sb.AppendLine();

            File.WriteAllText(s_ExceptionLogPath, sb.ToString());
        }
        private static void AutoSaveBeforeCrash()
        {
            // Saves as a 3D state to a newly generated auto-save path. The save runs as a
            // coroutine on SystemManager, so this call only starts it.
            string autoFilePath = TSingleton<UserHelper>.Instance().GenerateAutoSaveFilePath();
            SavingOptions options = new SavingOptions(typeof(ThreeDState), HouseType.e_3DType, autoFilePath, false, null);
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(SaveState.AutoSave(options));
        }
        public static void SetExceptionHandlingState()
        {
            // Does nothing unless exception handling is switched on and a GameObject named
            // "ExceptionHandler" exists; in that case it enables this component on that object.
            if (DefaultProperty.OPEN_EXCEPTION_HANDLING)
            {
                GameObject exceptionHandler = GameObject.Find("ExceptionHandler");
                if (exceptionHandler != null)
                {
                    exceptionHandler.GetComponent<ExceptionHandler>().enabled = true;
                }
            }
        }

        public static void SetUnhandledExceptionFilter()
        {
            s_filterCallback = MyUnhandledExceptionFilter;
            Win32Wrapper.SetUnhandledExceptionFilter( 
                Marshal.GetFunctionPointerForDelegate<Win32Wrapper.UnhandledExceptionCallBack>(s_filterCallback));
        }

        /// <summary>
        /// Marked as a reverse P/Invoke callback so ahead-of-time compiled builds can call it from
        /// native code.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Win32Wrapper.UnhandledExceptionCallBack))]
        protected static System.Int64 MyUnhandledExceptionFilter(System.IntPtr p)
        {
            AutoSaveBeforeCrash();
            PrintInfoToCrashLog();
            PrintUserInfoToExceptionLog();
            PritaDex.Utility.StaticFuncs.MiniDump(p, s_DumpFilePath);
            StartUpBugReporterExe();
            // The process ends here with exit code uint.MaxValue, since TerminateProcess on the
            // current process does not return.
            Win32Wrapper.TerminateProcess(MinoLix.Utility.Win32Wrapper.GetCurrentProcess(), uint.MaxValue);
            return 0;
        }

        /// <summary>
        /// Console commands that exercise the crash path: an uncaught exception, an integer
        /// division by zero, and a plain quit that produces no report.
        /// </summary>
        [Console]
        private static void ThrowException()
        {
            throw new System.Exception("test throw a exception");
        }

        [Console]
        private static void Crash()
        {
            int a = 0;
            Debug.Log(1 / a);
        }

        [Console]
        private static void ExitImmediately()
        {
            Application.Quit();
        }
    }
}
