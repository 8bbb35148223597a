// Stand-in for the Unity engine (UnityEngine.Screen): a fixed 1280x720 screen; SetResolution changes the numbers only.
namespace UnityEngine
{
    public sealed class Screen
    {
        private static int _width = 1280;
        private static int _height = 720;
        private static bool _fullScreen = true;
        private static int _sleepTimeout = -2;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        public static bool fullScreen
        {
            get { return _fullScreen; }
            set { _fullScreen = value; }
        }

        public static int sleepTimeout
        {
            get { return _sleepTimeout; }
            set { _sleepTimeout = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once, whereas Unity switches the resolution at the end of the frame.
            _width = width;
            _height = height;
            _fullScreen = fullscreen;
        }
    }
}
