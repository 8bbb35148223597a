/*
 * Toggles a blocking "waiting" screen through the command queue without a URL. SendRequest marks
 * the command complete at once, shows or pops that screen, then runs the optional callback.
 */
using UnityEngine;
using UnityEngine.Events;

internal class CmdGuiLocker : NetCommand
{
    private readonly bool _needLock;
    private UnityAction _cb;

    public CmdGuiLocker(bool needLock, UnityAction cb = null)
    {
        _needLock = needLock;
        _cb = cb;
    }

    public override string GetUrl()
    {
        return string.Empty;
    }

    public override void SendRequest()
    {
        Complete = true;
        if (ScreenManager.Instance != null)
        {
            if (_needLock)
            {
                ScreenManager.Instance.SwitchScreen("waiting");
            }
            else if (ScreenManager.Instance.GetCurScreen().name == "waiting")
            {
                ScreenManager.Instance.MoveScreenBack();
            }
        }
        if (_cb != null) _cb();
    }
}
