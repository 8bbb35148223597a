using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chain of steps on one transform, run one after another by TimersManager: each builder call
/// appends a step and returns this. The chain registers itself with TimersManager when made and
/// stops when its steps are over, when Stop is called, or when its transform is destroyed.
/// </summary>
internal class Tweens : IHaveUpdate
{
    private readonly Transform _target;
    private readonly List<Step> _steps = new List<Step>();
    private bool _stopped;

    public Tweens(Transform target)
    {
        _target = target;
        TimersManager.Add(this);
    }

    public bool IsDone
    {
        get { return _stopped || _steps.Count == 0; }
    }

    /// <summary>
    /// Scales from the scale the step starts with to scale, over time seconds.
    /// </summary>
    public Tweens ScaleTo(Vector3 scale, float time)
    {
        var from = Vector3.zero;
        return Add(time, () => from = _target.localScale, k => _target.localScale = Lerp(from, scale, k));
    }

    /// <summary>
    /// Moves the local position from from to to, over time seconds.
    /// </summary>
    public Tweens MoveLocalTo(Vector3 to, float time, Vector3 from)
    {
        return Add(time, null, k => _target.localPosition = Lerp(from, to, k));
    }

    /// <summary>
    /// Fades the source's volume from from to to over time seconds; with no time it is set at once.
    /// </summary>
    public Tweens Volume(AudioSource source, float from, float to, float time = 0)
    {
        return Add(time, null, k =>
        {
            if (source != null)
            {
                source.volume = from + (to - from) * k;
            }
        });
    }

    /// <summary>
    /// Waits time seconds, then calls onDone with this chain.
    /// </summary>
    public Tweens Wait(float time, Action<Tweens> onDone = null)
    {
        return Add(time, null, k =>
        {
            if (k >= 1 && onDone != null)
            {
                onDone(this);
            }
        });
    }

    /// <summary>
    /// Ends the chain where it is; the remaining steps do not run.
    /// </summary>
    public void Stop()
    {
        _stopped = true;
    }

    public void DoUpdate(float dt)
    {
        // The time left over by a finished step goes to the next one, so steps of no length run
        // in the same update.
        while (!IsDone)
        {
            if (_target == null)
            {
                _stopped = true;
                return;
            }
            var step = _steps[0];
            if (!step.Started)
            {
                step.Started = true;
                if (step.Begin != null)
                {
                    step.Begin();
                }
            }
            step.Elapsed += dt;
            if (step.Elapsed < step.Time)
            {
                step.Apply(step.Elapsed / step.Time);
                return;
            }
            dt = step.Elapsed - step.Time;
            // Removed before its last apply, so a callback that throws does not run twice.
            _steps.RemoveAt(0);
            step.Apply(1f);
        }
    }

    private Tweens Add(float time, Action begin, Action<float> apply)
    {
        _steps.Add(new Step { Time = time, Begin = begin, Apply = apply });
        return this;
    }

    private static Vector3 Lerp(Vector3 from, Vector3 to, float k)
    {
        return from + (to - from) * k;
    }

    private class Step
    {
        public float Time;
        public float Elapsed;
        public bool Started;
        public Action Begin;
        /// <summary>
        /// Gets the progress, 0 to 1; 1 is given once, when the step ends.
        /// </summary>
        public Action<float> Apply;
    }
}
