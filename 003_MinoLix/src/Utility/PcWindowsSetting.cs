using System;
using UnityEngine;

namespace MinoLix.Utility
{
    /// <summary>
    /// The program's desktop window. The desktop is the engine's screen, with no task bar or
    /// caption, and the title is only kept.
    /// </summary>
    public static class PcWindowsSetting
    {
        public static string WindowTitle { get; private set; }

        /// <summary>
        /// No desktop window owns the program's dialogs.
        /// </summary>
        public static IntPtr ParentHandle
        {
            get { return IntPtr.Zero; }
        }

        public static Vector2 GetScreenSize()
        {
            return new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        }

        public static int GetTaskMenuHeight()
        {
            return 0;
        }

        public static int GetCaptionHeight()
        {
            return 0;
        }

        public static void SetWindowTitle(string title)
        {
            WindowTitle = title;
        }

        public static void SetWindowsTopCenter()
        {
        }
    }
}
