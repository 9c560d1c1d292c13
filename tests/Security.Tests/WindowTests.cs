/*
 * CheckMultiInstance takes a named process mutex. The first loop gets it, and a second loop in the
 * same run is refused while the first holds it. Once the first releases it through Win32Wrapper,
 * the second succeeds. The second then releases it too, so later runs find the mutex free.
 */
using MinoLix.Game;
using MinoLix.Utility;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class WindowTests
    {
        [Fact]
        public void ASecondStartFindsTheMutexTaken()
        {
            EngineHost.Reset();
            MainGameLoop first = new GameObject("First").AddComponent<MainGameLoop>();
            Assert.True(first.CheckMultiInstance());
            MainGameLoop second = new GameObject("Second").AddComponent<MainGameLoop>();
            Assert.False(second.CheckMultiInstance());

            // Once the first start has let it go, the next start is alone again.
            Win32Wrapper.ReleaseMutex(first.procMutex);
            Assert.True(second.CheckMultiInstance());
            Win32Wrapper.ReleaseMutex(second.procMutex);
        }
    }
}
