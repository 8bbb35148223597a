/*
 * Claims an achievement reward by marking it done, adding its RewardReal to UserRes.Real and its
 * RewardExp to the player's experience, then running the base DoIt; the URL carries the
 * achievement's model ID.
 */
using GameAnalyticsSDK;

internal class CmdAchievReward : NetCommand
{
    private readonly UserData.UserAchiev _achiev;

    public CmdAchievReward(UserData.UserAchiev achiev)
        : base()
    {
        _achiev = achiev;
    }

	public override string GetUrl()
	{
		return "user/achievements/" + _achiev.Model.ID;
	}

    public override void DoIt()
    {
        _achiev.Done = true;
        DataStorage.UserRes.Real += _achiev.Model.RewardReal;
        DataStorage.UserProgress.GainExp(_achiev.Model.RewardExp);
        base.DoIt();
    }

}
