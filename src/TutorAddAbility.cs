/*
 * Tutorial step that grants the hero the ability whose id comes from the step's Ability field
 * (default 0), then refreshes the battle screen's hero display. Nothing happens unless the
 * spoken_head screen exists, since the hero is reached through its controller.
 */
using UnityEngine;

internal class TutorAddAbility : TutorAction
{
    private readonly int _ability;

    public TutorAddAbility(utils.JSONNode node)
    {
        _ability = node.GetInt("Ability", 0);
    }

    public override void DoStart()
    {
        base.DoStart();
        var spoken = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
        if (spoken != null)
        {
            spoken.Controller.Hero.AddAbility(_ability);
            var batScreen = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            if (batScreen != null) batScreen.UpdateHero();
        }
    }
}
