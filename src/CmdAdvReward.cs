/*
 * Grants a rewarded-video bonus of Real or Gold, chosen by the mode given at construction, and
 * then logs one more watched video.
 */
using System;
using GameAnalyticsSDK;

internal class CmdAdvReward : NetCommand
{
    private readonly StaticData.RewardType _mode;

    public CmdAdvReward(StaticData.RewardType mode)
    {
        _mode = mode;
    }

	public override string GetUrl()
	{
        // The enum name is lowercased, so RewardType.Real gives "videoreward/real".
        return "videoreward/" + _mode.ToString().ToLowerInvariant();
	}

    public override void DoIt()
    {
        // Any mode other than Real is paid out as Gold.
        if (_mode == StaticData.RewardType.Real)
        {
            DataStorage.GainReward(StaticData.RewardType.Real, DataStorage.GetConstant("VideoRewardReal", 5), "video_adv", "ad");
        }
        else
        {
            DataStorage.GainReward(StaticData.RewardType.Gold, DataStorage.GetConstant("VideoRewardGold", 50), "video_adv", "ad");
        }

        base.DoIt();
        // The counter is raised and saved before it goes into the event name, so the third video
        // logs "watched_rewarded_ads_3".
        Options.Instance.RewardedVideo++;
        Saver.DoSave();
        Facebook.Unity.FB.LogAppEvent("watched_rewarded_ads_" + Options.Instance.RewardedVideo);
    }
}
