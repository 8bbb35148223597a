// Stand-in for the Unity engine (UnityEngine.AudioClip): a blank, silent clip of no length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }
}
