/*
 * Upgrades a building either instantly for Real or on a timer for gold, stone and wood. It also
 * holds AddNewUserSupports, the shared routine that unlocks and levels supports when the Armory
 * levels up, which CmdBuildingComplete and CmdBuildingSpeedup call too.
 */
using System;
using System.Linq;
using GameAnalyticsSDK;

internal class CmdBuildingUpgrade : NetCommand
{
    private readonly UserData.UserBuilding _building;
    private readonly bool _real;

    private readonly int _oldId;

    public CmdBuildingUpgrade(UserData.UserBuilding building, bool real) : base()
    {
        _building = building;
        _oldId = _building.Model.ID;
        _real = real;
    }

    /// <summary>
    /// Runs three passes over the static supports: unlock by armory level, unlock by a completed
    /// adventure, then move every owned support to the max hero level.
    /// </summary>
    public static void AddNewUserSupports(int armoryLevel)
    {
        // The first pass takes supports whose RestrictionValue is from 1 up to armoryLevel. Zero
        // or negative values are left out here.
        var allSupports = DataStorage.Supports.Values.Where(x => x.RestrictionValue > 0
                    && x.RestrictionValue <= armoryLevel);
        foreach (var support in allSupports)
        {
            var avatar = support.Avatar;
            // Ownership is checked by Avatar, so each avatar is added at most once, starting with
            // Count equal to its Capacity.
            var existSupport = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == avatar);
            if (existSupport == null)
            {
                DataStorage.UserSupports.Add(new UserData.UserSupport
                {
                    Model = support,
                    Count = support.Capacity
                });
                Helper.AnaliticsEvent("other", "support_unlocked", support.Title);
            }
        }

        // The second pass covers adventure-granted supports at any RestrictionValue up to
        // armoryLevel, including zero.
        allSupports = DataStorage.Supports.Values.Where(x => x.GiveAdventure > 0
                    && x.RestrictionValue <= armoryLevel);
        foreach (var support in allSupports)
        {
            var advUser = DataStorage.UserAdventures.FirstOrDefault(x => x.Model.ID == support.GiveAdventure
                && x.Stars != StaticData.AdvStars.None);
            // A support is granted only when the player has its GiveAdventure with stars other
            // than None.
            if (advUser == null) continue;

            var avatar = support.Avatar;
            var existSupport = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == avatar);
            if (existSupport == null)
            {
                DataStorage.UserSupports.Add(new UserData.UserSupport
                {
                    Model = support,
                    Count = support.Capacity
                });
                Helper.AnaliticsEvent("other", "support_unlocked", support.Title);
            }
        }

        // The third pass swaps each owned support's model for the same-avatar model at the max
        // hero level. A support keeps its model when no such model exists.
        var maxHeroLevel = UserData.UserUnit.GetMaxHeroLevel(true);
        foreach (var support in DataStorage.UserSupports)
        {
            if (support.Model.Level != maxHeroLevel)
            {
                var upSup = DataStorage.Supports.Values.FirstOrDefault(
                    x => x.Avatar == support.Model.Avatar && x.Level == maxHeroLevel);
                if (upSup != null) support.Model = upSup;
            }
        }
    }

    public override void DoIt()
    {
        var nextModel = _building.NextModel;
        // On a first build from level 0, the quarry or sawmill production timer starts 5 seconds
        // from now.
        if (_building.Model.Level == 0)
        {
            if (_building.Model.Type == StaticData.BuildingType.Quarry)
            {
                DataStorage.UserRes.StoneTimer = UnixTimeStamp.TimeStamp + 5;
            }
            if (_building.Model.Type == StaticData.BuildingType.Sawmill)
            {
                DataStorage.UserRes.WoodTimer = UnixTimeStamp.TimeStamp + 5;
            }
        }
        if (_real)
        {
            // Experience comes from the next model, read before the swap.
            DataStorage.UserProgress.GainExp(nextModel.PlayerExp);

            // _oldId was taken in the constructor, so the URL still names the level being left.
            _building.Model = nextModel;
            DataStorage.ObjectivesBuildingUpgrade(_building.Model.ID);
            DataStorage.UserRes.DecReal(nextModel.RealCost, "island", "upgrade_building-" + _building.Model.Type);
            if (_building.Model.Type == StaticData.BuildingType.Armory) AddNewUserSupports(_building.Model.Level);
            if (_building.Model.Type == StaticData.BuildingType.Main)
            {
                var achiev = DataStorage.UserAchievs.Find(x => x.Model.Type == "UpgradeTownHall"); 
                if (achiev != null) achiev.Value++;
            }
            if (_building.Model.Type == StaticData.BuildingType.Inn)
            {
                var achiev = DataStorage.UserAchievs.Find(x => x.Model.Type == "UpgradeTavern");
                if (achiev != null) achiev.Value++;
            }

        }
        else
        {
            // Gold always goes through DecGold, while stone and wood are spent and logged as
            // GameAnalytics sinks only when their cost is positive.
            DataStorage.UserRes.DecGold(nextModel.GoldCost, "island", "building-" + nextModel.Type);
            if (nextModel.StoneCost > 0)
            {
                DataStorage.UserRes.Stone -= nextModel.StoneCost;
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "stone", nextModel.StoneCost,
                    "island", "building-" + nextModel.Type);
            }
            if (nextModel.WoodCost > 0)
            {
                DataStorage.UserRes.Wood -= nextModel.WoodCost;
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "wood", nextModel.WoodCost,
                    "island", "building-" + nextModel.Type);
            }
            // The timer is an absolute timestamp 5 seconds past the build time, so BuildingTime
            // 600 started at 1000 ends at 1605.
            _building.Timer = UnixTimeStamp.TimeStamp + nextModel.BuildingTime + 5;
        }
        DataLoader.UpdateLocalNotifs();
        base.DoIt();
    }

    public override string GetUrl()
    {
        // "/2" marks the instant Real upgrade and "/1" the timed resource upgrade.
        return "user/buildings/upgrade/" + _oldId + (_real ? "/2" : "/1");
    }



}
