/*
 * Read-only queries over the DataStorage collections: counting hero units, finding the adventure
 * that follows a given one, and summing the power of an adventure's crew for one star rating.
 */
using System;
using System.Linq;
using UserData;
using UnityEngine;

internal static class HelperDataStorage {
    public static int GetHeroesCount() {
        return DataStorage.UserUnits.Count((unit) => unit.Model.UnitType == StaticData.UnitType.Hero);
    }

    /// <summary>
    /// Tries the next island in the same act, then island 1 of the next act; e.g. act 2 island 5
    /// with no island 6 gives act 3 island 1. If neither exists, or advId is unknown, advId itself
    /// is returned.
    /// </summary>
    public static int GetNextAdventure(int advId) {
        var currentAdventure = DataStorage.Adventures.Values.FirstOrDefault((x) => x.ID == advId);
        if (currentAdventure != null) {
            var adventure = DataStorage.Adventures.Values.FirstOrDefault((x) => x.Act == currentAdventure.Act && x.Island == currentAdventure.Island + 1);
            if (adventure != null) return adventure.ID;

            adventure = DataStorage.Adventures.Values.FirstOrDefault((x) => x.Act == currentAdventure.Act + 1 && x.Island == 1);
            if (adventure != null) return adventure.ID;
        }
        return advId;
    }

    public static float GetAdventurePower(int advId, StaticData.AdvStars stars) {
        float power = 0;
        var crew = DataStorage.AdventuresCrew.Values.Where((x) => x.Adventure == advId && x.Stars == stars).ToList();
        foreach (var entry in crew) {
            // Crew entries whose type is neither Unit nor Support add nothing to the total.
            if (entry.Type == StaticData.CrewType.Unit) {
                var unit = DataStorage.Units[entry.CrewID];
                power += unit.Power;
            } else if (entry.Type == StaticData.CrewType.Support) {
                var support = DataStorage.Supports[entry.CrewID];
                power += support.Power;
            }
        }
        return power;
    }
}
