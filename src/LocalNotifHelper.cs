/*
 * Schedules and cancels local Android notifications for game events. SendEnergyNotif and
 * SendGatherNotif work out how many seconds remain until energy or resource storage is full and
 * pass that to SendNotif. SendNotif picks a localized message and sends it with the type's numeric
 * value as its ID. The Upgrade type instead schedules one notification per building with a running
 * timer, using IDs from 2 upward. Every send is skipped when notifications are off in Options.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

internal static class LocalNotifHelper {
    public static void Clear() {
        NotificationManager.CancelAll();
    }

    public static void SendNotif(LocalNotifType type, int timeSpan) {
        if (type == LocalNotifType.Upgrade) {
            SendUpgradeNotifs();
            return;
        }

        String msg;
        if (type == LocalNotifType.Gather) {
            msg = Lang.Get("pushmsg_full_resource_point");
        } else if (type == LocalNotifType.Energy) {
            msg = Lang.Get("pushmsg_full_energy");
        } else if (type == LocalNotifType.Day3) {
            msg = Lang.Get("pushmsg_3_day_gone");
        }
        else { // на всякий слуай :)
            msg = "????";
        }

        // Nothing is scheduled for a zero or negative delay.
        if (timeSpan > 0 && Options.Instance.NotifsOn) {
            NotificationManager.Send((int)type, TimeSpan.FromSeconds(timeSpan), Application.productName, msg, Color.white, NotificationIcon.Bell);
        }
    }

    private static void SendUpgradeNotifs() {
        const int firstId = 2;
        string msg = Lang.Get("pushmsg_lvl_up");
        var mailsData = DataStorage.UserBuildings;
        UserData.UserBuilding mail;

        // The ID advances only when a notification is actually sent, so the sent ones get
        // consecutive IDs starting at 2.
        int id = firstId, i = 0;
        int now = UnixTimeStamp.TimeStamp;
        while (i < mailsData.Count) {
            mail = mailsData[i++];
            if (mail.Timer <= 0)
                continue;

            if (Options.Instance.NotifsOn) {
                // Timer is compared with the current Unix timestamp, so the difference is the
                // number of seconds left.
                int time = 3 + mail.Timer - now; // +3 -- запас, чтобы запланированное вначале не сработало позже того времени, которое назначить сейчас
                NotificationManager.Send(id, TimeSpan.FromSeconds(time), "Rise of Pirates", msg, Color.white, NotificationIcon.Bell);
                ++id;
            }
        }
    }

    public static void SendEnergyNotif() {
        int energy = DataStorage.UserRes.GetEnergy();
        int cap = DataStorage.UserProgress.GetEnergyCap();
        if (energy < cap) {
            int maxHeroLevel = UserData.UserUnit.GetMaxHeroLevel(false);
            // воостановка за энерджи за (полные сутки / количество энерджи)
            int restoreEnergy = DataStorage.GetConstant("EnergyTimeCoef", 600) / (9 + maxHeroLevel);
            // Seconds for all missing points, less the time since EnergyTimer; e.g. 5 missing at
            // 30 s with 40 s elapsed gives 150 + 3 - 40 = 113.
            int energyLeft = (cap - energy) * restoreEnergy + 3 - (UnixTimeStamp.TimeStamp - DataStorage.UserRes.EnergyTimer); // +3 -- запас, чтобы запланированное вначале не сработало позже того времени, которое назначить сейчас
            LocalNotifHelper.SendNotif(LocalNotifType.Energy, energyLeft);
        }
    }

    public static void SendGatherNotif() {
        // calculates both props and uses max one
        int prod = 0;
        UserData.UserRes userRes = DataStorage.UserRes;
        UserData.UserBuilding building = UserData.UserBuilding.Building(StaticData.BuildingType.Sawmill);
        if (building != null && userRes.MineWood < building.Model.CapacityWood) {
            // Time to fill storage from empty, less the time since the last collection; e.g.
            // period 60, capacity 100, amount 10 gives 600, and with 200 s elapsed 400 s remain.
            prod = building.Model.ProductionPeriod * building.Model.CapacityWood / building.Model.ProductionAmount - (UnixTimeStamp.TimeStamp - userRes.WoodTimer);
        }
        building = UserData.UserBuilding.Building(StaticData.BuildingType.Quarry);
        if (building != null && userRes.MineStone < building.Model.CapacityStone) {
            prod = Math.Max(prod, (building.Model.ProductionPeriod * building.Model.CapacityStone / building.Model.ProductionAmount) - (UnixTimeStamp.TimeStamp - userRes.StoneTimer));
        }

        if (prod > 0) {
            LocalNotifHelper.SendNotif(LocalNotifType.Gather, prod);
        }
    }
}
