using System.Linq;

/// <summary>
/// Raises one of a hero's abilities to its next level, paid with the hero's talents.
/// </summary>
internal class CmdUnitUpAbils : NetCommand
{
    private readonly UserData.UserUnit _hero;
    private readonly int _avatar;

    public CmdUnitUpAbils(UserData.UserUnit hero, int avatar) : base()
    {
        _hero = hero;
        _avatar = avatar;
    }

    public override string GetUrl()
    {
        return "user/heroabilities/up/" + _hero.Idx + "/" + _avatar;
    }

    public override void DoIt()
    {
        var heroAbility = DataStorage.HeroAbilities.Find(x => x.UnitIdx == _hero.Idx && DataStorage.Abilities[x.Ability].Avatar == _avatar);
        if (heroAbility != null)
        {
            var model = DataStorage.Abilities[heroAbility.Ability];
            var next = DataStorage.Abilities.Values.FirstOrDefault(x => x.Avatar == _avatar && x.Level == model.Level + 1);
            if (next != null)
            {
                // The price UpAbilItem shows for the next level: 1 + Level / 2 of the current one.
                _hero.Talents -= 1 + model.Level / 2;
                heroAbility.Ability = next.ID;
            }
        }
        base.DoIt();
    }
}
