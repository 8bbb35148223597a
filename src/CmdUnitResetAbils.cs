using System.Linq;

/// <summary>
/// Returns a hero's abilities to their first level and gives back the spent talents, for crystals.
/// </summary>
internal class CmdUnitResetAbils : NetCommand
{
    private readonly UserData.UserUnit _hero;

    public CmdUnitResetAbils(UserData.UserUnit hero) : base()
    {
        _hero = hero;
    }

    public override string GetUrl()
    {
        return "user/heroabilities/reset/" + _hero.Idx;
    }

    public override void DoIt()
    {
        // The price UpgradeAbils shows: the per-level constant times the levels above the first.
        var level = _hero.Model.Level;
        DataStorage.UserRes.DecReal(DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (level - 1), "hero", "reset_talents");

        foreach (var heroAbility in DataStorage.HeroAbilities.Where(x => x.UnitIdx == _hero.Idx))
        {
            var avatar = DataStorage.Abilities[heroAbility.Ability].Avatar;
            heroAbility.Ability = DataStorage.Abilities.Values.Where(x => x.Avatar == avatar).OrderBy(x => x.Level).First().ID;
        }

        // Five talents per level above the first plus the bought ones, the full amount UpgradeAbils
        // takes as "nothing spent".
        _hero.Talents = _hero.BoughtTalents + (level - 1) * 5;
        base.DoIt();
    }
}
