// Stand-in for the Unity engine (UnityEngine.AnimationState): the playback state of one clip in an
// Animation; holds its values.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationClip Clip;

        public string name { get; set; }

        public float normalizedSpeed { get; set; }

        public float normalizedTime { get; set; }
    }
}
