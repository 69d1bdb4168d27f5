// Stand-in for Unity (UnityEngine): Screen, Resolution, QualitySettings and Cursor, plain values a host may set.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        internal Resolution(int width, int height, int refreshRate)
        {
            this.width = width;
            this.height = height;
            this.refreshRate = refreshRate;
        }
    }

    public sealed class Screen
    {
        static Resolution[] s_Resolutions;

        static Screen() { Reset(); }

        // Host-side setter: the resolutions the display offers. The getter gives a copy, as Unity's does.
        public static Resolution[] resolutions
        {
            get { return (Resolution[])s_Resolutions.Clone(); }
            set { s_Resolutions = value == null ? new Resolution[0] : (Resolution[])value.Clone(); }
        }

        // Host-side setter: the desktop's resolution.
        public static Resolution currentResolution { get; set; }

        public static bool fullScreen { get; set; }

        // Host-side setter: the window's width in pixels.
        public static int width { get; set; }

        // Host-side setter: the window's height in pixels.
        public static int height { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        // Restores the defaults (Application.Reset calls it): 1920x1080 at 60 Hz, quality level 3, cursor shown.
        internal static void Reset()
        {
            s_Resolutions = new[] { new Resolution(1280, 720, 60), new Resolution(1600, 900, 60), new Resolution(1920, 1080, 60) };
            currentResolution = new Resolution(1920, 1080, 60);
            width = 1920;
            height = 1080;
            fullScreen = true;
            QualitySettings.Reset();
            Cursor.visible = true;
        }
    }

    public sealed class QualitySettings : Object
    {
        const int HighestLevel = 3;
        static int s_Level = HighestLevel;

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index) { s_Level = System.Math.Clamp(index, 0, HighestLevel); }

        internal static void Reset() { s_Level = HighestLevel; }
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
