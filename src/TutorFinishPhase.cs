/*
 * Tutorial step that, on start, marks one tutorial phase as completed and, if a next phase is
 * configured, starts it at once.
 */
using utils;

class TutorFinishPhase : TutorAction
{
    private readonly TutorPhase _type;
    private readonly TutorPhase _nextPhase;

    public TutorFinishPhase(JSONNode node)
    {
        _type = node.GetEnum<TutorPhase>("Type", TutorPhase.Start);
        // The next phase defaults to None, which skips the StartPhase call; the phase is started
        // with an empty second argument.
        _nextPhase = node.GetEnum<TutorPhase>("NextPhase", TutorPhase.None);
    }

    public override void DoStart()
    {
        base.DoStart();
        Tutorial.SetPhaseCompleted(_type);
        if (_nextPhase != TutorPhase.None)
        {
            Tutorial.Instance.StartPhase(_nextPhase, string.Empty);
        }
    }
}
