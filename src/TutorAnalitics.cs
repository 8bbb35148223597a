/*
 * Tutorial step that sends one analytics event, built from the step's Event, Arg and Value fields,
 * when it starts. The category is tutorial:hardTutorial during the main tutorial and
 * tutorial:softTutorial otherwise; missing fields become empty strings and 0.
 */
using UnityEngine;

internal class TutorAnalitics : TutorAction
{
    private readonly string _eventName;
    private readonly string _eventArg;
    private readonly float _eventVal;

    public TutorAnalitics(utils.JSONNode node)
    {
        _eventName = node.GetKey("Event", string.Empty);
        _eventArg = node.GetKey("Arg", string.Empty);
        _eventVal = node.GetFloat("Value", 0);
    }

    public override void DoStart()
    {
        base.DoStart();
        if (Tutorial.Instance.IsMainTutorial)
            Helper.AnaliticsEvent("tutorial:hardTutorial", _eventName, _eventArg, _eventVal);
        else
            Helper.AnaliticsEvent("tutorial:softTutorial", _eventName, _eventArg, _eventVal);
    }
}
