// Stand-in for the Unity engine (UnityEngine.Time): simulated game time, advanced by EngineLoop.Frame().
namespace UnityEngine
{
    public class Time
    {
        private static float _time;
        private static float _deltaTime;
        private static float _realtimeSinceStartup;
        private static float _levelLoadTime;
        private static float _timeScale = 1f;
        private static float _fixedDeltaTime = 0.02f;
        private static int _frameCount;
        private static float _fixedAccumulator;
        private static bool _inFixedStep;

        /// <summary>
        /// Unity returns fixedTime here when called inside FixedUpdate; this stub gives the frame's
        /// time throughout.
        /// </summary>
        public static float time { get { return _time; } }
        // Inside FixedUpdate, as in Unity, deltaTime is the fixed step.
        public static float deltaTime { get { return _inFixedStep ? _fixedDeltaTime : _deltaTime; } }
        public static float realtimeSinceStartup { get { return _realtimeSinceStartup; } }
        public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
        /// <summary>
        /// Internal here, while Unity's frameCount is public.
        /// </summary>
        internal static int frameCount { get { return _frameCount; } }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }

        internal static void Advance(float step)
        {
            _frameCount++;
            // Here no cap applies, whereas Unity limits a frame's deltaTime to maximumDeltaTime, a
            // third of a second by default.
            _deltaTime = step * _timeScale;
            _time += _deltaTime;
            _realtimeSinceStartup += step;
            _fixedAccumulator += _deltaTime;
        }

        // Whether another FixedUpdate step is due in this frame (each takes fixedDeltaTime of scaled time).
        internal static bool TakeFixedStep()
        {
            if (_fixedDeltaTime <= 0f || _fixedAccumulator < _fixedDeltaTime)
            {
                return false;
            }
            _fixedAccumulator -= _fixedDeltaTime;
            return true;
        }

        internal static bool InFixedStep
        {
            get { return _inFixedStep; }
            set { _inFixedStep = value; }
        }

        internal static void MarkLevelLoad()
        {
            _levelLoadTime = _time;
        }

        internal static void Reset()
        {
            _time = 0f;
            _deltaTime = 0f;
            _realtimeSinceStartup = 0f;
            _levelLoadTime = 0f;
            _timeScale = 1f;
            _fixedDeltaTime = 0.02f;
            _frameCount = 0;
            _fixedAccumulator = 0f;
            _inFixedStep = false;
        }
    }
}
