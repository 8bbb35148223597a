/*
 * Tutorial step that removes the first ship's captain along with that captain's hero abilities,
 * then trims the user's units to the first two entries.
 */
using UnityEngine;

internal class TutorDeleteShip : TutorAction
{
    public TutorDeleteShip(utils.JSONNode node)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        var row = DataStorage.UserShips[0].GetCaptain();
        if (row != null)
        {
            DataStorage.HeroAbilities.RemoveAll(x => x.UnitIdx == row.Idx);
            DataStorage.UserUnits.Remove(row);
        }
        // Requires at least two units in the list; everything from index 2 onward is dropped.
        DataStorage.UserUnits.RemoveRange(2, DataStorage.UserUnits.Count - 2);
    }
}
