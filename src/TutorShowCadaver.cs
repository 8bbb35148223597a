/*
 * Spoken-head step that clears the inherited _arrow to an empty string before the base start uses
 * it.
 */
using utils;

class TutorShowCadaver : TutorSpokenHead
{
    public TutorShowCadaver(JSONNode node) : base(node)
    { }

    public override void DoStart()
    {
        _arrow = string.Empty;
        base.DoStart();
    }
}
