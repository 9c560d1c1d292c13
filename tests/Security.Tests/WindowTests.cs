using System;
using System.Runtime.InteropServices;
using MinoLix.Utility;
using Xunit;

namespace Security.Tests
{
    public class WindowTests
    {
        // As MainGameLoop.CheckMultiInstance asks: the second start sees "already exists" (183).
        [Fact]
        public void ASecondStartFindsTheMutexTaken()
        {
            string name = "security-tests-" + Guid.NewGuid().ToString("N");
            IntPtr first = Win32Wrapper.CreateMutexW(IntPtr.Zero, 0, name);
            Assert.Equal(0, Marshal.GetLastWin32Error());
            IntPtr second = Win32Wrapper.CreateMutexW(IntPtr.Zero, 0, name);
            Assert.Equal(183, Marshal.GetLastWin32Error());
            Win32Wrapper.ReleaseMutex(second);
            Win32Wrapper.ReleaseMutex(first);

            // Once the first start has let it go, the next start is alone again.
            IntPtr third = Win32Wrapper.CreateMutexW(IntPtr.Zero, 0, name);
            Assert.Equal(0, Marshal.GetLastWin32Error());
            Win32Wrapper.ReleaseMutex(third);
        }
    }
}
