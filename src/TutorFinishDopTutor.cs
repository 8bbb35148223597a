/*
 * Tutorial step that, on start, marks one optional side tutorial as completed and can launch a
 * follow-up side tutorial straight away.
 */
using utils;

class TutorFinishDopTutor : TutorAction
{
    private readonly DopTutors _type;
    private readonly DopTutors _next;

    public TutorFinishDopTutor(JSONNode node)
    {
        // If the keys are missing, the finished tutorial defaults to Equip and the follow-up
        // defaults to None, which launches nothing.
        _type = node.GetEnum<DopTutors>("Type", DopTutors.Equip);
        _next = node.GetEnum<DopTutors>("RunTutor", DopTutors.None);
    }

    public override void DoStart()
    {
        base.DoStart();
        Tutorial.SetDopTutorCompleted(_type);
        if (_next != DopTutors.None)
        {
            Tutorial.Instance.RunDopTutor(_next);
        }
    }
}
