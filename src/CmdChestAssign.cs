/// <summary>
/// Null or empty ids give the bare assign path. Otherwise the ids string is appended as given.
/// </summary>
internal class CmdChestAssign : NetCommand
{
    private readonly string _ids;

    public CmdChestAssign(string ids)
        : base()
    {
        _ids = ids;
    }

    public override string GetUrl()
    {
        if (string.IsNullOrEmpty(_ids)) return "user/chest/assign";

        return "user/chest/assign/" + _ids;
    }

}
