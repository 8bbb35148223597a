/*
 * Tutorial step that, on start, strips the active abilities from the hero of the battle screen's
 * controller. It does nothing if the battle screen is not open.
 */
using utils;

class TutorHideHeroAbilities : TutorAction
{
    public TutorHideHeroAbilities(JSONNode node)
    {
    }

    public override void DoStart()
    {
        BattleScreen battleScreen = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
        if (battleScreen != null)
        {
            battleScreen.Controller.Hero.RemoveActiveAbilities();
        }
    }
}
