// обмен на сервере с клиентом
using System;
using GameAnalyticsSDK;
using UnityEngine;
using utils;

internal class CmdMarketChange : NetCommand
{
    /// <summary>
    /// Callback signature for handlerComplete.
    /// </summary>
    public delegate void lw(JSONNode node);

    private readonly string _giveRes;
    private readonly string _getRes;
    private readonly int _val;

    public CmdMarketChange(string giveRes, string getRes, int val)
    {
        _giveRes = giveRes;
        _getRes = getRes;
        _val = val;
    }

    public override string GetUrl()
    {
        return "market/" + _giveRes + "/" + _getRes + "/" + _val;
    }

    public override void DoIt()
    {
        // This is the unit price for give to get, rounded to int. The wood, stone or gold cost is
        // val times it, so price 3 and val 10 cost 30; the gem branch does not use it.
        int price = Helper.RoundToInt(DataStorage.GetConversationPrice(_giveRes, _getRes));
        // First the bought resource is granted: val units of get, labelled by the resource given.
        // Any get other than wood, stone or gold is granted as Real, and in each branch the last
        // else covers every remaining give value.
        if (_getRes == "wood")
        {
            if (_giveRes == "real")
                DataStorage.GainReward(StaticData.RewardType.Wood, _val, "exchange_crystals", "market");
            else if (_giveRes == "gold")
                DataStorage.GainReward(StaticData.RewardType.Wood, _val, "exchange_gold", "market");
            else
                DataStorage.GainReward(StaticData.RewardType.Wood, _val, "exchange_stone", "market");
        }
        else if (_getRes == "stone")
        {
            if (_giveRes == "real")
                DataStorage.GainReward(StaticData.RewardType.Stone, _val, "exchange_crystals", "market");
            else if (_giveRes == "gold")
                DataStorage.GainReward(StaticData.RewardType.Stone, _val, "exchange_gold", "market");
            else
                DataStorage.GainReward(StaticData.RewardType.Stone, _val, "exchange_wood", "market");
        }
        else if (_getRes == "gold")
        {
            if (_giveRes == "real")
                DataStorage.GainReward(StaticData.RewardType.Gold, _val, "exchange_crystals", "market");
            else if (_giveRes == "wood")
                DataStorage.GainReward(StaticData.RewardType.Gold, _val, "exchange_wood", "market");
            else
                DataStorage.GainReward(StaticData.RewardType.Gold, _val, "exchange_stone", "market");
        }
        else if (_giveRes == "stone")
            DataStorage.GainReward(StaticData.RewardType.Real, _val, "exchange_stone", "market");
        else if (_giveRes == "wood")
            DataStorage.GainReward(StaticData.RewardType.Real, _val, "exchange_wood", "market");
        else
            DataStorage.GainReward(StaticData.RewardType.Real, _val, "exchange_gold", "market");
        // Then the given resource is charged: wood and stone are lowered directly with a manual
        // sink event, and gold goes through DecGold.
        if (_giveRes == "wood")
        {
            int par = _val*price;
            DataStorage.UserRes.Wood -= par;
            if (_getRes == "real")
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "wood", par, "exchange_crystals", "market");
            else if (_getRes == "stone")
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "wood", par, "exchange_stone", "market");
            else
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "wood", par, "exchange_gold", "market");
        }
        else if (_giveRes == "stone")
        {
            int par = _val*price;
            DataStorage.UserRes.Stone -= par;
            if (_getRes == "real")
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "stone", par, "exchange_crystals", "market");
            else if (_getRes == "wood")
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "stone", par, "exchange_wood", "market");
            else
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "stone", par, "exchange_gold", "market");
        }
        else if (_giveRes == "gold")
        {
            int par = _val*price;
            if (_getRes == "stone")
                DataStorage.UserRes.DecGold(par, "exchange_stone", "market");
            else if (_getRes == "wood")
                DataStorage.UserRes.DecGold(par, "exchange_wood", "market");
            else
                DataStorage.UserRes.DecGold(par, "exchange_gold", "market");
        }
        else
        {
            // Any other give is paid in Real. The count x solves x²/a² + b·x = val by the
            // quadratic formula, and adding 1 − 1/b before truncating rounds most fractions up.
            // For example, with a 7, b 31 and val 31: x ≈ 0.999, plus 0.968 gives 1.967, so the
            // charge is 1.
            double a = DataStorage.GetConstant("CrystalResCoef2", 7f);
            double b = DataStorage.GetConstant("CrystalResCoef1", 31f);
            double A = 1 / a / a;
            double B = b;
            double C = _val;
            double D = B * B + 4 * A * C; // Дискриминант
            double realDurable = (Math.Sqrt(D) - B) / 2 / A;
            int realDur = (int)(realDurable + (1 - 1 / b));
            if (_getRes == "stone")
                DataStorage.UserRes.DecReal(realDur, "exchange_stone", "market");
            else if (_getRes == "wood")
                DataStorage.UserRes.DecReal(realDur, "exchange_wood", "market");
            else
                DataStorage.UserRes.DecReal(realDur, "exchange_gold", "market");
        }
        base.DoIt();
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        Debug.Log("===>>>> Debug of server answer : \n " + answer.ToString());

        // handlerComplete is called without a null check, so the caller must set it before the
        // answer arrives.
        handlerComplete(answer);
        base.OnComplete(answer, errors);
        return base.OnComplete(answer, errors);
    }

    public lw handlerComplete;
}
