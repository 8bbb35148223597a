/*
 * Claims a sharing reward. DoIt grants the share's reward and records its ID in UserSharing before
 * base.DoIt, then logs an analytics event.
 */
using utils;

internal class CmdSharingReward : NetCommand
{
    private readonly SharingModel _share;

    public CmdSharingReward(SharingModel share)
    {
        _share = share;
    }

    public override string GetUrl()
    {
        return "user/sharing/" + _share.ID;

    }
    public override void DoIt()
    {
        DataStorage.GainReward(_share.RewardType, _share.RewardValue, "sharing_reward", "reward");
        DataStorage.UserSharing.Add(_share.ID);
        base.DoIt();
        Helper.AnaliticsEvent("other", "sharingReward", _share.Type + ":" + _share.Value);
    }
}
