/*
 * Tutorial step that saves which tutorial action comes next. It stores the value in
 * UserProgress.Tutor and sends it as the CurTutorStep preference.
 */
using utils;

class TutorSaveProgress : TutorAction
{
    public TutorSaveProgress(JSONNode node)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        string nextAction = Tutorial.Instance.GetNextAction();
        if (string.IsNullOrEmpty(nextAction))
        {
            // An empty or missing next action is stored as "-" instead.
            nextAction = "-";
        }
        DataStorage.UserProgress.Tutor = nextAction;
        new CmdSetPrefs("CurTutorStep", nextAction).DoIt();
    }
}
