/*
 * Drives a native process object through P/Invoke. The constructor creates the native instance,
 * setters forward the path, arguments and startup flags, Start launches it, and WaitForExit,
 * GetExitCode and Terminate act on it afterward. Every instance method checks the handle first and
 * does nothing, or returns -1 or ExitStatus.DEFAULT, whenever it is IntPtr.Zero, as it is after
 * Destroy. The static Start helper either runs a path through a short-lived instance or hands it
 * to Launch when useShell is true. String arguments here are marshaled as Unicode.
 */
using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    public class CppProcess
    {
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateProcessInstance();

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyProcessInstance(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Start(IntPtr id);

        /// <summary>
        /// Takes only a path and no instance, so it runs without any of the flags or arguments an
        /// instance can carry.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int Launch(string path);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void Terminate(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern int WaitForExit(IntPtr id, UInt64 time);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetExitCode(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetCurrentProgressID();

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetCreateFlag(IntPtr id, UInt64 flag);
        
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetStartInfoFlag(IntPtr id, UInt64 flag);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetStartShowWindow(IntPtr id, UInt64 flag);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetInheritHandles(IntPtr id, bool isInheritHandles);
        
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetArguments(IntPtr id, string isCreate);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetPath(IntPtr id, string path);

        /// <summary>
        /// Zero means there is no usable native instance; Destroy resets it to zero so later calls
        /// hit the guards instead of a released handle.
        /// </summary>
        private IntPtr m_ProcessId = IntPtr.Zero;

        public CppProcess()
        {
            m_ProcessId = CreateProcessInstance();
        }

        public void Destroy()
        {
            // Because the field is set to zero after the native release, a second Destroy does
            // nothing.
            if (m_ProcessId != IntPtr.Zero)
            {
                DestroyProcessInstance(m_ProcessId);
                m_ProcessId = IntPtr.Zero;
            }
        }

        public void Terminate()
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                Terminate(m_ProcessId);
            }
        }

        /// <summary>
        /// The default wait is Int64.MaxValue (9223372036854775807) cast to UInt64. The native int
        /// result is cast straight to ExitStatus, so values without a named member still pass
        /// through unchanged.
        /// </summary>
        public ExitStatus WaitForExit(UInt64 time = (UInt64)Int64.MaxValue)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                return ((ExitStatus)WaitForExit(m_ProcessId, time));
            }
            else
            {
                return ExitStatus.DEFAULT;
            }
        }

        public int GetExitCode()
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                return GetExitCode(m_ProcessId);
            }
            else
            {
                // Here -1 only signals a zero handle; a native exit code of -1 would look the
                // same, so callers cannot tell the two apart from the value alone.
                return -1;
            }
        }

        /// <summary>
        /// Static, so it needs no instance and works even after Destroy.
        /// </summary>
        public static int CurrentProgressId
        {
            get
            {
                return GetCurrentProgressID();
            }
        }

        public void SetCreateFlag(Process_Creation_Flags flag)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                // Enum values are widened to UInt64 before crossing to native code; the next two
                // setters do the same.
                SetCreateFlag(m_ProcessId, (UInt64)flag);
            }
        }

        public void SetStartInfoFlag(STARTUPINFOW_FLAGS flag)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                SetStartInfoFlag(m_ProcessId, (UInt64)flag);
            }
        }

        public void SetStartShowWindow(ShowWindowFlags flag)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                SetStartShowWindow(m_ProcessId, (UInt64)flag);
            }
        }

        public void SetInheritHandles(bool isInheritHandles)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                SetInheritHandles(m_ProcessId, isInheritHandles);
            }
        }

        public void SetArguments(string arg)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                SetArguments(m_ProcessId, arg);
            }
        }

        public void SetPath(string path)
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                SetPath(m_ProcessId, path);
            }
        }

        public int Start()
        {
            if (m_ProcessId != IntPtr.Zero)
            {
                return Start(m_ProcessId);
            }
            // Returned without calling native code when the handle is zero.
            return -1;
        }

        public static int Start(string path, bool useShell = false)
        {
            CppProcess process = new CppProcess();
            if(null == process)
            {
                return -1;
            }

            // Without the shell, the temporary instance is destroyed right after Start returns, so
            // this path gives the caller only Start's result, with no way to wait or read the exit
            // code.
            if(!useShell)
            {
                process.SetPath(path);
                var ret = process.Start();
                process.Destroy();
                return ret;
            }
            else
            {
                // Launch skips the instance entirely, so no SetPath call is made and nothing needs
                // destroying.
                return Launch(path);
            }
        }
    }
}
