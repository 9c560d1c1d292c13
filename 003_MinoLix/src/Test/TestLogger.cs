/*
 * On-screen test logger that keeps up to ten colored messages. Error, Info and Warning get an
 * entry from BeginAdd, which reuses a free entry from a fixed pool of ten or else takes back the
 * oldest shown message. EndAdd then writes the text inside a rich-text color tag and appends the
 * entry to the shown list. OnGUI draws each shown message, starts its stopwatch on the first frame
 * it is drawn, and after more than a second returns its slot to the free list. Init must run first
 * to fill the pool.
 */
using UnityEngine;
using MinoLix.Core.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace MinoLix.Test
{
    public class TestLogger : LoggerObject
    {
        private class LogInfo{
            public int type = 0;
            public int index = -1;
            public Color color = Color.white;
            public StringBuilder text = new StringBuilder();
            public Stopwatch watch = new Stopwatch();
        }

        /// <summary>
        /// Fixed pool of ten entries filled by Init; entries are reused, never reallocated.
        /// </summary>
        LogInfo[] staticLogs = new LogInfo[10];
        /// <summary>
        /// Indices of pool entries not currently shown; BeginAdd takes from the front, and OnGUI
        /// appends the expired ones.
        /// </summary>
        List<int> availableIndex = new List<int>();
        /// <summary>
        /// Shown messages in insertion order, oldest first.
        /// </summary>
        List<LogInfo> Logs = new List<LogInfo>();
        const int totalLogs = 10;
        // Use this for initialization
        public override bool Init()
        {
            for (int i = 0; i < staticLogs.Length; ++i)
            {
                staticLogs[i] = new LogInfo() { index = i};
                availableIndex.Add(i);
            }
            return true;
        }
        public override void UnInit()
        {
            
        }
        void OnGUI()
        {
            for (int i = 0; i < Logs.Count; ++i)
            {
                GUILayout.Label(Logs[i].text.ToString());
                // EndAdd stops the watch, so Restart here resets it to zero on the first draw; the
                // one-second lifetime counts from first display, not from logging.
                if (!Logs[i].watch.IsRunning)
                    Logs[i].watch.Restart();
                else if(Logs[i].watch.ElapsedMilliseconds > 1000)
                {
                    availableIndex.Add(Logs[i].index);
                    Logs.RemoveAt(i);
                    // Steps back because RemoveAt shifts the next entry into index i.
                    --i;
                }
            }
        }

        LogInfo BeginAdd(int type)
        {
            LogInfo info;

            if (availableIndex.Count > 0)
            {
                info = staticLogs[availableIndex[0]];
                availableIndex.RemoveAt(0);
            }
            else
            {
                // When all ten slots are shown, the oldest shown message is reused; its index is
                // not freed because the entry stays in use.
                info = Logs[0];
                Logs.RemoveAt(0);
            }

            info.type = type;
            return info;
        }

        void EndAdd(LogInfo log, object message)
        {
            // Clears the text left from this entry's previous use.
            log.text.Clear();
            // Type 1 comes from Warning and 2 from Error; any other value, such as Info's 0, gets
            // the white tag.
            switch (log.type)
            {
                case 1:
                    log.text.AppendFormat("<color=\"#fdc100\"> {0} </color>", message);
                    break;
                case 2:
                    log.text.AppendFormat("<color=\"#ff001a\"> {0} </color>", message);
                    break;
                default:
                    log.text.AppendFormat("<color=\"#ffffff\"> {0} </color>", message);
                    break;
            }
            Logs.Add(log);
            // Stops the watch so that OnGUI restarts it from zero on the first draw.
            log.watch.Stop();
        }

        /// <summary>
        /// Same as the overload above, but the text is built with AppendFormat, which throws
        /// FormatException if the format does not match the arguments.
        /// </summary>
        void EndAdd(LogInfo log, string format, params object[] args)
        {
            log.text.Clear();
            switch (log.type)
            {
                case 1:
                    log.text.Append("<color=\"#fdc100\"> ");
                    log.text.AppendFormat(format, args);
                    log.text.Append(" </color>");
                    break;
                case 2:
                    log.text.Append("<color=\"#ff001a\"> ");
                    log.text.AppendFormat(format, args);
                    log.text.Append(" </color>");
                    break;
                default:
                    log.text.Append("<color=\"#ffffff\"> ");
                    log.text.AppendFormat(format, args);
                    log.text.Append(" </color>");
                    break;
            }
            Logs.Add(log);
            log.watch.Stop();
        }

        public override void Error(string format, params object[] args)
        {
            var log = BeginAdd(2);
            EndAdd(log, format, args);
        }
        public override void Error(object message)
        {
            var log = BeginAdd(2);
            EndAdd(log, message);
        }
        public override void Info(string format, params object[] args)
        {
            var log = BeginAdd(0);
            EndAdd(log, format, args);
        }
        public override void Info(object message)
        {
            var log = BeginAdd(0);
            EndAdd(log, message);
        }
        public override void Warning(string format, params object[] args)
        {
            var log = BeginAdd(1);
            EndAdd(log, format, args);
            // Warnings also go to the Unity console, color tag included.
            UnityEngine.Debug.LogWarning(log.text.ToString());
        }
        public override void Warning(object message)
        {
            var log = BeginAdd(1);
            EndAdd(log, message);
            UnityEngine.Debug.LogWarning(log.text.ToString());
        }
    }
}
