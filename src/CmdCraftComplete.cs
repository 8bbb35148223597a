// завершение крафта
using utils;

internal class CmdCraftComplete : NetCommand
{
    private readonly UserData.UserCraft _craft;

    public CmdCraftComplete(UserData.UserCraft craft)
    {
        _craft = craft;
    }

    public override string GetUrl()
    {
        return "craft/complete/" + _craft.Type;
    }

    public override void DoIt()
    {
        // Equip crafts pay out equipment; every other craft type is paid out as a pet reward using
        // the stored item ID.
        if (_craft.Type == StaticData.CraftType.Equip)
            DataStorage.GainReward(StaticData.RewardType.Equip, _craft.Item);
        else
            DataStorage.GainReward(StaticData.RewardType.Pet, _craft.Item);
        DataStorage.ObjectivesAddCraft();
        // The craft leaves the local queue only after its reward and objective progress have been
        // applied.
        DataStorage.Crafts.Remove(_craft);
        base.DoIt();
    }
}
