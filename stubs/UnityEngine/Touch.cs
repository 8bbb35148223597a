// Stand-in for the Unity engine (UnityEngine.Touch): one finger on the screen.
namespace UnityEngine
{
    /// <summary>
    /// Holds only position, rawPosition, deltaPosition and phase; Unity's Touch also carries
    /// fingerId, tapCount and other members.
    /// </summary>
    public struct Touch
    {
        private Vector2 _position;
        private Vector2 _rawPosition;
        private Vector2 _deltaPosition;
        private TouchPhase _phase;

        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 rawPosition
        {
            get { return _rawPosition; }
            set { _rawPosition = value; }
        }

        public Vector2 deltaPosition
        {
            get { return _deltaPosition; }
            set { _deltaPosition = value; }
        }

        public TouchPhase phase
        {
            get { return _phase; }
            set { _phase = value; }
        }
    }
}
