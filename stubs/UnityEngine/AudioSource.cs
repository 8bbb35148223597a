// Stand-in for the Unity engine (UnityEngine.AudioSource): holds its clip and settings, plays no sound.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float _volume = 1f;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public void Play()
        {
        }

        public void PlayDelayed(float delay)
        {
        }

        public void Stop()
        {
        }
    }
}
