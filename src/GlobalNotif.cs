/*
 * Data record for a global notification: its mode, a timer, and an optional reward type and value.
 * The constructor leaves Big unset.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitsNamespace;
using UserData;

internal class GlobalNotif
{
    public GlobalNotifMode Mode;
    public StaticData.RewardType Type;
    public int Value;
    public bool Big;
    public int Timer;

    public GlobalNotif(GlobalNotifMode mode, int timer, int val = 0, StaticData.RewardType type = StaticData.RewardType.None)
    {
        Mode = mode;
        Value = val;
        Type = type;
        Timer = timer;
    }
}
