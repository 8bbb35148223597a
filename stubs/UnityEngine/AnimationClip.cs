// Stand-in for the Unity engine (UnityEngine.AnimationClip): a blank clip of no length.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length
        {
            get { return 0f; }
        }

        public WrapMode wrapMode { get; set; }
    }
}
