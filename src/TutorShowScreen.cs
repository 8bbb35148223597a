/*
 * Tutorial step that, on start, switches the tutorial UI to the screen named by the Screen key.
 */
using utils;

class TutorShowScreen : TutorAction
{
    private string _screen;

    public TutorShowScreen(JSONNode node)
    {
        _screen = node.GetKey("Screen");
    }

    public override void DoStart()
    {
        base.DoStart();
        Tutorial.Instance.UI.SwitchScreen(_screen);
    }
}
