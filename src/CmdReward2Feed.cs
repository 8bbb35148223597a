/*
 * Only builds a URL from the chest index _idx; this class changes no local state itself.
 */
using utils;

internal class CmdReward2Feed : NetCommand
{
    private int _idx;

    public CmdReward2Feed(int idx)
    {
        _idx = idx;
    }

    public override string GetUrl()
    {
        return "user/chest/dis/" + _idx;
    }
}
