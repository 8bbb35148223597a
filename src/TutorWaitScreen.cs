/*
 * Waits until the current UI screen's name equals the Screen key; names starting with "comics"
 * instead wait for the active comics screen to report finished.
 */
using UnityEngine;
using utils;

class TutorWaitScreen : TutorAction
{
    readonly string _name;

    public TutorWaitScreen(JSONNode node)
    {
        _name = node.GetKey("Screen", string.Empty);
    }
    public override bool IsFinished()
    {
        if (_name.StartsWith("comics"))
        {
            return ComicsGui.Screen != null && ComicsGui.Screen.IsFinished;
        }
        if (Tutorial.Instance.UI != null && Tutorial.Instance.UI.GetCurScreen() != null)
        {
            return Tutorial.Instance.UI.GetCurScreen().name == _name;
        }
        return false;
    }
}
