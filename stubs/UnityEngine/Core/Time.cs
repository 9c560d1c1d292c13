// Engine stand-in: UnityEngine.Time, advanced by EngineHost a fixed step per frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        /// <summary>
        /// A fixed step here; in Unity, deltaTime is the measured frame time.
        /// </summary>
        internal static float s_DeltaTime = 1f / 30f;
        internal static int s_FrameCount;
        internal static Stopwatch s_Clock = Stopwatch.StartNew();

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }
    }
}
