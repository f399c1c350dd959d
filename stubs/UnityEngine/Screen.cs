// Stand-in for the Unity engine: the screen of a phone held in portrait (640x1136 by default), whose resolution and full-screen state are kept as set.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum DeviceOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3
    }

    public static class Screen
    {
        private static readonly Resolution s_display = new Resolution { width = 640, height = 1136 };
        private static int s_width = s_display.width;
        private static int s_height = s_display.height;

        /// <summary>The width the game draws at, in pixels.</summary>
        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        public static bool fullScreen { get; set; } = true;

        /// <summary>The display's own resolution, which SetResolution does not change.</summary>
        public static Resolution currentResolution
        {
            get { return s_display; }
        }

        /// <summary>A phone's display offers only its own resolution.</summary>
        public static Resolution[] resolutions
        {
            get { return new[] { s_display }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            fullScreen = fullscreen;
        }
    }
}
