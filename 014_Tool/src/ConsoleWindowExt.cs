/*
 * Hides or shows a console window found by its exact title through the Win32 FindWindow and
 * ShowWindow calls. The console window class name makes the lookup match only console windows.
 */
using System;
using System.Runtime.InteropServices;

namespace Tool
{
    public class ConsoleWindowExt
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        public static void WindowHide(string consoleTitle)
        {
            // FindWindow returns IntPtr.Zero when no console window has this title, and that case
            // is raised as an exception rather than ignored.
            IntPtr ptr = FindWindow("ConsoleWindowClass", consoleTitle);
            if (ptr != IntPtr.Zero)
            {
                // ShowWindow command 0 hides the window; command 1 in WindowShow shows it in its
                // normal state.
                ShowWindow(ptr, 0);
            }
            else
            {
                throw new Exception("can't hide console window");
            }
        }

        public static void WindowShow(string consoleTitle)
        {
            IntPtr ptr = FindWindow("ConsoleWindowClass", consoleTitle);
            if (ptr != IntPtr.Zero)
            {
                ShowWindow(ptr, 1);
            }
            else
            {
                throw new Exception("can't show console window");
            }
        }
    }
}
