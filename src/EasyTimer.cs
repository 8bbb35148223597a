using System;

/// <summary>
/// Calls onDone once, after the given seconds of TimersManager updates; add it with
/// TimersManager.Add.
/// </summary>
internal class EasyTimer : IHaveUpdate
{
    private float _timeLeft;
    private readonly Action _onDone;

    public EasyTimer(float time, Action onDone)
    {
        _timeLeft = time;
        _onDone = onDone;
    }

    public bool IsDone { get; private set; }

    public void DoUpdate(float dt)
    {
        if (IsDone)
        {
            return;
        }
        _timeLeft -= dt;
        if (_timeLeft > 0)
        {
            return;
        }
        // Marked done first, so a callback that throws is not called again.
        IsDone = true;
        if (_onDone != null)
        {
            _onDone();
        }
    }
}
