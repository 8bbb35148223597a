/*
 * Resets a friend's big-boss support timer for the FriendSupportCost constant, so that friend can
 * be invited again.
 */
using System;
using Random = System.Random;

internal class CmdBossFriendReset : MainNetCommand
{
    private readonly UserData.UserFriend _friend;

    public CmdBossFriendReset(UserData.UserFriend friend) : base()
    {
        _friend = friend;
    }

    public override string GetUrl()
	{
        return "friends/bigboss/reset/" + _friend.FriendId;
	}

    public override void DoIt()
    {
        DataStorage.UserRes.DecReal(DataStorage.GetConstant("FriendSupportCost", 100),
            "war", "boss_friend");
        // CmdBossStart sets this timer to the current timestamp when the friend is invited, and
        // zero clears it.
        _friend.BossTimer = 0;
        base.DoIt();
    }
}
