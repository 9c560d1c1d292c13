/*
 * Writes each message both to the console and to Logger at the matching level; console lines are
 * colored by level and stamped with the current time. The format overloads run string.Format first
 * and then delegate to the plain-string versions.
 */
using System;

namespace Tool
{
    public static class LogTool
    {
        public static void Info(string info)
        {
            // The foreground color is set and left in place, so later console output keeps the
            // color of the last level logged.
            Console.ForegroundColor = ConsoleColor.Green;//设置文字颜色
            Console.WriteLine(string.Format("[INFO][{0}] {1}", System.DateTime.Now, info));
            // false is passed as Logger's second argument here, while Exception passes its
            // bRecordStackTrace flag instead.
            Logger.Info(info, false);
        }

        public static void Info(string format, params object[] args)
        {
            // args fill the {0}, {1} placeholders in format; a placeholder without a matching
            // argument makes string.Format throw FormatException.
            var info = string.Format(format, args);
            Info(info);
        }

        public static void Warning(string info)
        {
            Console.ForegroundColor = ConsoleColor.Yellow;//设置文字颜色
            Console.WriteLine(string.Format("[WARNING][{0}] {1}", System.DateTime.Now, info));
            Logger.Warn(info, false);
        }

        public static void Warning(string format, params object[] args)
        {
            var info = string.Format(format, args);
            Warning(info);
        }

        public static void Error(string info)
        {
            Console.ForegroundColor = ConsoleColor.Red;//设置文字颜色
            Console.WriteLine(string.Format("[ERROR][{0}] {1}", System.DateTime.Now, info));
            Logger.Error(info, false);
        }

        public static void Error(string format, params object[] args)
        {
            var info = string.Format(format, args);
            Error(info);
        }

        public static void Exception(string info, Exception ex, bool bRecordStackTrace = true)
        {
            string message = string.Format("[EXCEPTION][{0}] {1}", System.DateTime.Now, info);
            // Only ex.Message is appended, not the stack trace, and a null ex leaves "ex : " with
            // nothing after it.
            string exception = ex == null ? "" : ex.Message;
            message = message + "\r\nex : " + exception;
            // Logger gets the message before the console, the reverse of the order used by the
            // other levels.
            Logger.Exception(message, bRecordStackTrace);

            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(message);
        }

        public static void Close()
        {
            Logger.Close();
        }
    }
}
