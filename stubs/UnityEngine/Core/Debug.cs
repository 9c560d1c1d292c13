// Engine stand-in: UnityEngine.Debug, writing to the console and raising Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        [ThreadStatic]
        static bool s_InHandler;

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            if (exception == null)
                return;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log:
                    Console.Out.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.Out.WriteLine("Warning: " + text);
                    break;
                default:
                    Console.Error.WriteLine(type + ": " + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
                    break;
            }
            if (s_InHandler || !EngineHost.OnMainThread)
                return;
            s_InHandler = true;
            try
            {
                // Log and LogWarning pass an empty stack trace to Application.logMessageReceived
                // in this stub, while the engine normally supplies one for those types as well.
                Application.RaiseLog(text, stackTrace ?? "", type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a log handler: " + e);
            }
            finally
            {
                s_InHandler = false;
            }
        }
    }
}
