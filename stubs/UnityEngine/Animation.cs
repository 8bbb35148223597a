// Stand-in for the Unity engine (UnityEngine.Animation): legacy animation player; holds its clips and
// states, plays nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return _states.TryGetValue(name, out state) ? state : null;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.Clip : null;
        }

        public void RemoveClip(string clipName)
        {
            _states.Remove(clipName);
        }

        /// <summary>
        /// Only reports whether a state by that name exists and starts nothing, while Unity plays
        /// the clip; CrossFade and Stop below likewise change no state.
        /// </summary>
        public bool Play(string animation)
        {
            return this[animation] != null;
        }

        public void CrossFade(string animation)
        {
        }

        public void CrossFade(string animation, float fadeLength)
        {
        }

        public AnimationState CrossFadeQueued(string animation)
        {
            return this[animation];
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            return this[animation];
        }

        public void Stop()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(_states.Values).GetEnumerator();
        }
    }
}
