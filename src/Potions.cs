/*
 * Returns stored potions of one type unlocked by the user's current act, sorting only damage
 * potions by value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Potions
{
    public static List<PotionModel> Get(StaticData.PotionType type, bool toLowSort = false)
    {
        var list = DataStorage.Potions.Values.Where(x => x.Type == type && x.Act <= DataStorage.UserProgress.Act);

        if (type == StaticData.PotionType.Damage)
        {
            // toLowSort sorts by descending value, so values 5, 20, 10 become 20, 10, 5; otherwise
            // ascending.
            return toLowSort ? list.OrderBy(x => -x.Value).ToList() : list.OrderBy(x => x.Value).ToList();
        }

        return list.ToList();
    }
}
