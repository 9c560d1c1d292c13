// Engine stand-in: UnityEngine.Screen (the window) and its desktop, sized by EngineHost.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public sealed class Screen
    {
        internal static int s_Width = 1280;
        internal static int s_Height = 720;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen { get; set; }

        // The desktop's size, which a windowed program's own SetResolution leaves as it is.
        public static Resolution currentResolution { get; internal set; } = new Resolution { width = 1280, height = 720 };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
            // The window is the host's: its new size is shown.
            System.Console.WriteLine("Window: " + width + "x" + height);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
