using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

namespace MinoLix.Utility
{
    /// <summary>
    /// The Windows calls the program makes, done with .NET where .NET has them (named mutex,
    /// process, memory, crash filter); the desktop's dialogs are plain: a message box is written
    /// to the console and a colour dialog is cancelled.
    /// </summary>
    public static class Win32Wrapper
    {
        public const int WM_CLOSE = 0x0010;
        const int ERROR_ALREADY_EXISTS = 183;

        public delegate bool WndProcCallBack(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public delegate long UnhandledExceptionCallBack(IntPtr exceptionPointers);

        class MutexHandle
        {
            public Mutex mutex;
            public bool owned;
        }

        static readonly Dictionary<IntPtr, MutexHandle> s_Mutexes = new Dictionary<IntPtr, MutexHandle>();
        static int s_LastHandle;
        static WndProcCallBack s_WndProc;
        static UnhandledExceptionCallBack s_ExceptionFilter;

        /// <summary>
        /// Opens or creates the named mutex; when another handle, of this process or another,
        /// already has it, the last error is ERROR_ALREADY_EXISTS (183) and no ownership is taken.
        /// </summary>
        public static IntPtr CreateMutexW(IntPtr lpMutexAttributes, int bInitialOwner, string lpName)
        {
            bool createdNew;
            var mutex = new Mutex(bInitialOwner != 0, lpName, out createdNew);
            IntPtr handle = new IntPtr(++s_LastHandle);
            s_Mutexes[handle] = new MutexHandle { mutex = mutex, owned = bInitialOwner != 0 && createdNew };
            Marshal.SetLastPInvokeError(createdNew ? 0 : ERROR_ALREADY_EXISTS);
            return handle;
        }

        /// <summary>
        /// Gives up ownership and closes the handle, so the name is free once no other handle has
        /// it (the program never closes mutex handles itself).
        /// </summary>
        public static void ReleaseMutex(IntPtr hMutex)
        {
            MutexHandle h;
            if (!s_Mutexes.TryGetValue(hMutex, out h))
                return;
            s_Mutexes.Remove(hMutex);
            if (h.owned)
                h.mutex.ReleaseMutex();
            h.mutex.Dispose();
        }

        public static void ShowMessageBox(string title, string text, MB_DialogType type = MB_DialogType.MB_OK)
        {
            Console.WriteLine("[" + title + "] " + text);
        }

        /// <summary>
        /// There is no colour dialog here: it answers cancelled and leaves the colour as it was.
        /// </summary>
        public static bool ColorDialog(IntPtr hWndParent, uint initColor, ref uint resultColor)
        {
            return false;
        }

        /// <summary>
        /// The filter runs when an exception nothing catches is about to end the process.
        /// </summary>
        public static void SetUnhandledExceptionFilter(IntPtr filter)
        {
            if (s_ExceptionFilter == null)
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            s_ExceptionFilter = Marshal.GetDelegateForFunctionPointer<UnhandledExceptionCallBack>(filter);
        }

        static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            s_ExceptionFilter(IntPtr.Zero);
        }

        /// <summary>
        /// A process is named by its id.
        /// </summary>
        public static IntPtr GetCurrentProcess()
        {
            return new IntPtr(Environment.ProcessId);
        }

        public static void TerminateProcess(IntPtr hProcess, uint uExitCode)
        {
            if (hProcess.ToInt32() == Environment.ProcessId)
                Environment.Exit(unchecked((int)uExitCode));
            Process.GetProcessById(hProcess.ToInt32()).Kill();
        }

        public static MEMORYSTATUSEX GetGlobalMemoryStatus()
        {
            var status = new MEMORYSTATUSEX();
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            status.ullTotalPhys = (ulong)info.TotalAvailableMemoryBytes;
            status.ullAvailPhys = status.ullTotalPhys - (ulong)info.MemoryLoadBytes;
            // The GC measures the load only when it runs; Linux tells it at any time.
            if (File.Exists("/proc/meminfo"))
            {
                foreach (string line in File.ReadLines("/proc/meminfo"))
                {
                    if (line.StartsWith("MemAvailable:"))
                        status.ullAvailPhys = Math.Min(status.ullTotalPhys, ulong.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) * 1024);
                }
            }
            status.dwMemoryLoad = (uint)(100 - status.ullAvailPhys * 100 / Math.Max(1, status.ullTotalPhys));
            return status;
        }

        /// <summary>
        /// The hook sees the window's messages before the window does.
        /// </summary>
        public static void InterceptMessage(WndProcCallBack wndProc)
        {
            s_WndProc = wndProc;
        }

        public static void RecoverHook()
        {
            s_WndProc = null;
        }

        /// <summary>
        /// The window's close button: the hook gets WM_CLOSE first; a message it leaves unhandled
        /// closes the window, which quits the program.
        /// </summary>
        public static void SendCloseMessage()
        {
            WndProcCallBack hook = s_WndProc;
            if (hook == null || !hook(PcWindowsSetting.ParentHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero))
                Application.Quit();
        }
    }
}
