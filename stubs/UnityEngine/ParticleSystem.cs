// Stand-in for the Unity engine (UnityEngine.ParticleSystem): emits nothing; holds its settings.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private float _duration = 5f;
        private Color _startColor = Color.white;
        private float _startSpeed = 5f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public Color startColor
        {
            get { return _startColor; }
            set { _startColor = value; }
        }

        public float startSpeed
        {
            get { return _startSpeed; }
            set { _startSpeed = value; }
        }

        public void Play()
        {
        }

        // Unity's modules are views on their particle system, so a copy still reads the system's values.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }
        }
    }
}
