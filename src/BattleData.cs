/*
 * Holds the two battle sides as lists of crew entries.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace

class CrewModel
{
    public UserData.UserUnit Unit;
    public UserData.UserSupport Support;
    public TrapModel Trap;
    public int TrapPos;

    public CrewModel(UserData.UserUnit unit)
    {
        Unit = unit;
    }

    public CrewModel(UserData.UserSupport support)
    {
        Support = support;
    }

    public CrewModel(TrapModel trap, int pos)
    {
        Trap = trap;
        TrapPos = pos;
    }
    

    public bool IsUnit
    {
        get { return Unit != null; }
    }

    public bool IsSupport
    {
        get { return Support != null; }
    }
}

class BattleData
{
    public List<CrewModel> UserCrew = new List<CrewModel>();
    public List<CrewModel> EnemyCrew = new List<CrewModel>();
}
