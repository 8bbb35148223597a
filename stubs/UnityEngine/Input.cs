// Stand-in for the Unity engine (UnityEngine.Input): nobody touches the screen, presses a key or moves the mouse.
namespace UnityEngine
{
    public sealed class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return Vector2.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        /// <summary>
        /// Fixed at true here, unlike Unity, which reports whether the device supports touch;
        /// touchCount stays 0.
        /// </summary>
        public static bool touchSupported
        {
            get { return true; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static Touch GetTouch(int index)
        {
            throw new UnityException("Index out of bounds.");
        }
    }
}
