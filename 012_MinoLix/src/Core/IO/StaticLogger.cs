/*
 * Builds log lines with a level tag and the local time of day. Each line goes to a settable
 * LoggerObject or, when none is set, to Unity's Debug log. Every message is assembled in one
 * shared static StringBuilder that each call clears and refills before handing the text on, so
 * calls must not run concurrently from several threads. Each level has two forms: a format-string
 * form whose arguments are applied by the receiver, and an object form that also records the
 * calling member, file and line supplied by the compiler.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MinoLix.Core.IO
{
    public static class StaticLogger
    {
        /// <summary>
        /// When null, all output goes to UnityEngine.Debug; assigning a LoggerObject redirects
        /// every level to it. The getter is internal, so outside code can set the logger but not
        /// read it back.
        /// </summary>
        public static LoggerObject logger { internal get; set; } = null;
        private static StringBuilder mMsgBuilder = new StringBuilder();

        private const string INFO = "INFO";
        private const string WARNING = "WARNING";
        private const string ERROR = "ERROR";

        private static void InitBuilder(string tag)
        {
            // Clears the shared builder, then writes the prefix. Hours, minutes and seconds are
            // not zero-padded, so 9:05:03 appears as "[INFO][9:5:3]".
            mMsgBuilder.Clear();
            var now = DateTime.Now.ToLocalTime();
            mMsgBuilder.AppendFormat("[{3}][{0}:{1}:{2}]", now.Hour
                                        , now.Minute
                                        , now.Second
                                        , tag);
        }

        /// <summary>
        /// 打印信息log;
        /// [注:format前拼接[INFO][时分秒]]
        /// [Only Default-Logger Use] 
        /// </summary>
        /// <param name="format">string format("aaa{0}bbb",obj1);</param>
        /// <param name="args"></param>
        public static void Info(string format, params System.Object[] args)
        {
            InitBuilder(INFO);
            // The prefix is joined to format before any formatting, so the whole line becomes the
            // format string. Text with literal braces must double them ('{{', '}}') even when no
            // args are passed.
            mMsgBuilder.Append(format);

            if (null == logger)
            {
                Debug.LogFormat(mMsgBuilder.ToString(), args);
            }
            else
            {
                logger.Info(mMsgBuilder.ToString(), args);
            }
        }

        /// <summary>
        /// 打印信息Log
        /// [注:内容调试函数名信息及所在文件]
        /// [Only Default-Logger Use] 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="memberName">调用者函数</param>
        /// <param name="sourceFilePath">调用者脚本</param>
        /// <param name="sourceLineNumber">调用者脚本行号</param>
        public static void Info(object message
            , [CallerMemberName] string memberName = ""
            , [CallerFilePath] string sourceFilePath = ""
            , [CallerLineNumber] int sourceLineNumber = 0)
        {
            // A string argument selects the format overload instead, because string matches it
            // exactly, so this form runs for other message objects. Its caller parameters are
            // filled in by the compiler at the call site.
            InitBuilder(INFO);

            // Yields, for example, "[INFO][12:3:7][Start][/src/Game.cs:42]" ahead of the message.
            mMsgBuilder.AppendFormat("[{0}][{1}:{2}]"
                                    , memberName
                                    , sourceFilePath
                                    , sourceLineNumber);
            // Appending through "{0}" calls the message's ToString, and a null message adds
            // nothing. Debug.Log does no further formatting, so braces in the message stay as
            // written.
            mMsgBuilder.AppendFormat("{0}", message);

            if (null == logger)
            {
                Debug.Log(mMsgBuilder.ToString());
            }
            else
            {
                logger.Info(mMsgBuilder.ToString());
            }
        }

        /// <summary>
        /// 打印警告信息
        /// [注:内容调试函数名信息及所在文件]
        /// [Only Default-Logger Use] 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="memberName">调用者函数</param>
        /// <param name="sourceFilePath">调用者脚本</param>
        /// <param name="sourceLineNumber">调用者脚本行号</param>
        public static void Warning(object message
            , [CallerMemberName] string memberName = ""
            , [CallerFilePath] string sourceFilePath = ""
            , [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Same layout as the object form of Info, tagged WARNING and sent to Debug.LogWarning
            // or the logger's Warning.
            InitBuilder(WARNING);

            mMsgBuilder.AppendFormat("[{0}][{1}:{2}]"
                                    , memberName
                                    , sourceFilePath
                                    , sourceLineNumber);
            mMsgBuilder.AppendFormat("{0}", message);

            if (null == logger)
            {
                Debug.LogWarning(mMsgBuilder.ToString());
            }
            else
            {
                logger.Warning(mMsgBuilder.ToString());
            }
        }

        /// <summary>
        /// 打印警告信息
        /// [注:format前拼接[WARNING][时分秒]]
        /// [Only Default-Logger Use] 
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Warning(string format, params System.Object[] args)
        {
            InitBuilder(WARNING);
            mMsgBuilder.Append(format);

            if (null == logger)
            {
                Debug.LogWarningFormat(mMsgBuilder.ToString(), args);
            }
            else
            {
                logger.Warning(mMsgBuilder.ToString(), args);
            }
        }

        /// <summary>
        /// 打印错误信息
        /// [注:内容调试函数名信息及所在文件]
        /// [Only Default-Logger Use] 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="memberName">调用者函数</param>
        /// <param name="sourceFilePath">调用者脚本</param>
        /// <param name="sourceLineNumber">调用者脚本行号</param>
        public static void Error(object message
            , [CallerMemberName] string memberName = ""
            , [CallerFilePath] string sourceFilePath = ""
            , [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Same layout as the object form of Info, tagged ERROR and sent to Debug.LogError or
            // the logger's Error.
            InitBuilder(ERROR);

            mMsgBuilder.AppendFormat("[{0}][{1}:{2}]"
                                    , memberName
                                    , sourceFilePath
                                    , sourceLineNumber);
            mMsgBuilder.AppendFormat("{0}", message);

            if (null == logger)
            {
                Debug.LogError(mMsgBuilder.ToString());
            }
            else
            {
                logger.Error(mMsgBuilder.ToString());
            }
        }

        /// <summary>
        /// 打印错误信息
        /// [注:format前拼接[ERROR][时分秒]]
        /// [Only Default-Logger Use] 
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Error(string format, params System.Object[] args)
        {
            InitBuilder(ERROR);
            mMsgBuilder.Append(format);

            if (null == logger)
            {
                // Debug.LogErrorFormat formats the whole line with args as string.Format does, so
                // a placeholder without a matching argument raises a FormatException.
                Debug.LogErrorFormat(mMsgBuilder.ToString(), args);
            }
            else
            {
                logger.Error(mMsgBuilder.ToString(), args);
            }
        }
    }
}
