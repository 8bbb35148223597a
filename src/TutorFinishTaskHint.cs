/*
 * Tutorial step that, on start, ends the task hint through the tutorial singleton.
 */
using utils;

class TutorFinishTaskHint : TutorAction
{
    public TutorFinishTaskHint(JSONNode node)
    {
        
    }

    public override void DoStart()
    {
        base.DoStart();
        Tutorial.Instance.FinishTaskHint();
    }
}
