/*
 * Spoken-head step that, after the base update runs, scans the player's units each frame and
 * completes once any of them is a hero, then switches to the island screen.
 */
using utils;

class TutorHero : TutorSpokenHead
{
    public TutorHero(JSONNode node) : base(node)
    {
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // _finished is inherited from TutorSpokenHead and stops the scan once a hero has been
        // found.
        if (!_finished)
        {
            foreach (UserData.UserUnit userUnit in DataStorage.UserUnits)
            {
                if (userUnit.Model.UnitType == StaticData.UnitType.Hero)
                {
                    DoFinish();
                    Tutorial.Instance.UI.SwitchScreen("island");
                    _finished = true;
                }
            }
        }
    }
}
