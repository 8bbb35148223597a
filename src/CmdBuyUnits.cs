/// <summary>
/// Buys a unit from the inn. The unit is granted first, and then the price is charged in crystals
/// through DecReal or in gold through DecGold.
/// </summary>
internal class CmdBuyUnits : NetCommand
{
    private readonly int _unitId;
    private readonly bool _real;

    public CmdBuyUnits(int unitId, bool real) : base()
    {
        _unitId = unitId;
        _real = real;
    }

	public override string GetUrl()
	{
        // Crystal purchases use the buyhero path, and gold purchases use the plain buy path.
        return _real ? "inn/buyhero/" + _unitId : "inn/buy/" + _unitId;
	}

    public override void DoIt()
    {
        DataStorage.GainReward(StaticData.RewardType.Unit, _unitId, string.Empty, string.Empty);
        var model = DataStorage.Units[_unitId];
        // If a bought hero is one of the current action's unit rewards, the action model is
        // cleared. The loop stops at the first match.
        if (model.UnitType == StaticData.UnitType.Hero && DataStorage.UserAction.Model != null)
        {
            var rewnum = DataStorage.UserAction.Model.Rewards.Count;
            for (int i = 0; i < rewnum; i++)
            {
                var rew = DataStorage.UserAction.Model.Rewards[i];
                if (rew.Type == StaticData.RewardType.Unit && rew.Value == _unitId)
                {
                    DataStorage.UserAction.Model = null;
                    break;
                }
            }
        }

        // Buying any non-hero InnSoldiers unit completes the BuyUnit side tutorial.
        if (model.UnitType != StaticData.UnitType.Hero && model.ShopType == StaticData.ShopType.InnSoldiers)
            Tutorial.SetDopTutorCompleted(DopTutors.BuyUnit);

        if (_real) DataStorage.UserRes.DecReal(model.PriceCrystals, "shopping", "buy_unit-" + model.Title);
        else DataStorage.UserRes.DecGold(model.PriceGold, "shopping", "buy_unit-"+model.Title);
        base.DoIt();
    }
}
