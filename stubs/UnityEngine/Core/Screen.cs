// Stand-in for the Unity engine: UnityEngine.Screen, a fixed 1920x1080 display that is never drawn to.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static float dpi
        {
            get { return 96f; }
        }

        public static ScreenOrientation orientation
        {
            // Orientation is only read here and comes from the fixed 1920x1080 size, so it is
            // always LandscapeLeft; in Unity, Screen.orientation can also be set.
            get { return width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }
}
