/*
 * Runs the crafting queue. CmdCraft spends gold, plus stone and wood when the recipe needs them,
 * queues a timed equipment craft in DataStorage.Crafts and consumes three copies of the source
 * item. CmdCraftBoost charges gems based on the seconds left on a queued craft and sets its timer
 * to now. Both apply their changes to DataStorage locally in DoIt and then call the NetCommand
 * base.
 */
using System;
using GameAnalyticsSDK;
using utils;

// создание крафта
internal class CmdCraft : NetCommand
{
    private readonly EquipModel _source;
    private readonly EquipModel _craft;

    public CmdCraft(EquipModel source, EquipModel craft)
    {
        _source = source;
        _craft = craft;
    }

    public override string GetUrl()
    {
        // The URL carries the source item being consumed, not the crafted result; the result's ID
        // only goes into the local UserCraft below.
        return "craft/create/Equip/" + _source.ID;
    }

    public override void DoIt()
    {
        // покупаем золото и ресурсы для крафта
        DataStorage.UserRes.DecGold(_craft.GoldCost, "island", "crafting-" + _craft.Title);
        // Stone and wood are deducted and logged as sinks only when the recipe asks for them, so a
        // zero-cost resource sends no analytics event.
        if (_craft.StoneCost > 0)
        {
            DataStorage.UserRes.Stone -= _craft.StoneCost;
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "stone", _craft.StoneCost, "island", "building-" + _craft.Title);
        }
        if (_craft.WoodCost > 0)
        {
            DataStorage.UserRes.Wood -= _craft.WoodCost;
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "wood", _craft.WoodCost, "island", "building-" + _craft.Title);
        }

        // стартуем крафт
        var craft = new UserData.UserCraft
        {
            Item = _craft.ID,
            Timer = UnixTimeStamp.TimeStamp + _craft.CraftTimer + 5, // 5 - делаем поправку на время прохождения команды к серверу
            Type = StaticData.CraftType.Equip
        };
        DataStorage.Crafts.Add(craft);

        // списываем 3 предмета в котел
        var remove = UserData.UserEquip.FindWear(_source.ID);
        // The stack is found by the same source ID that the URL sends.
        remove.Count -= 3;
        remove.IsNew = false;
        Tutorial.SetDopTutorCompleted(DopTutors.Craft);
        base.DoIt();
    }
}


// ускорение крафта за гемы
internal class CmdCraftBoost : NetCommand
{
    private readonly UserData.UserCraft _craft;

    public CmdCraftBoost(UserData.UserCraft craft)
    {
        _craft = craft;
    }

    public override string GetUrl()
    {
        return "craft/boost/" + _craft.Type;
    }

    public override void DoIt()
    {
        // Seconds still left on the craft; this is zero or negative if the timer has already
        // passed.
        var timerSecs = _craft.Timer - UnixTimeStamp.TimeStamp;
        var coef =DataStorage.GetConstant("CraftCostCoef", 1f);
        // The cost is piecewise linear in the seconds left: coef per second for the first 21600
        // seconds, a quarter of that up to 86400, and an eighth beyond. The 16200 term is the
        // quarter-rate cost of the 64800 seconds between the two bounds, so the pieces meet. With
        // coef 1 and 30000 seconds left: 21600 + 8400 / 4 = 23700, truncated by the int cast.
        var cost = (int)(timerSecs < 21600
                             ? timerSecs * coef
                             : timerSecs < 86400
                                   ? coef * 21600 + (timerSecs - 21600) * coef / 4
                                   : coef * 21600 + coef * 16200 + (timerSecs - 86400) * coef / 8);
        // An expired or nearly finished craft would cost zero or less, so it is raised to a
        // minimum of one.
        if (cost < 1)
            cost = 1;
        DataStorage.UserRes.DecReal(cost, "shopping", "speedup_craft");
        // Setting Timer to the current time leaves no time remaining on the craft.
        _craft.Timer = UnixTimeStamp.TimeStamp;
        base.DoIt();
    }
}
