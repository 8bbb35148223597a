/*
 * Collects a garbage pickup: it grants the reward by its Type and Value, removes it from Garbages
 * and sends its Place in the URL.
 */
using System;
using System.Collections.Generic;
using utils;

internal class CmdCollectGarbage : NetCommand
{
    private readonly UserData.UserGarbage _garbage;

    public CmdCollectGarbage(UserData.UserGarbage garbage) : base()
    {
        _garbage = garbage;
    }

    public override string GetUrl()
    {
        return "garbage/" + _garbage.Place;
    }

    public override void DoIt()
    {
        DataStorage.GainReward(_garbage.Type, _garbage.Value, "garbage", "reward");
        // Removal stops the same pickup from staying in the local list after its reward is
        // granted.
        DataStorage.Garbages.Remove(_garbage);
        base.DoIt();
    }

}
