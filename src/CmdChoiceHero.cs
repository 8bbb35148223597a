/// <summary>
/// Grants the chosen unit through "inn/buy/{ID}" with no analytics labels and, unlike CmdBuyUnits,
/// charges no price locally.
/// </summary>
internal class CmdChoiceHero : NetCommand
{
    private StaticData.UnitModel _model;
    
    public CmdChoiceHero(StaticData.UnitModel model) : base()
    {
        _model = model;
    }

    public override string GetUrl()
	{
		return "inn/buy/" + _model.ID;
	}
    
    public override void DoIt()
    {
        DataStorage.GainReward(StaticData.RewardType.Unit, _model.ID, string.Empty, string.Empty);
        base.DoIt();
    }
}
