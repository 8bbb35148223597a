/*
 * Saves a user preference locally through SetUserPrefs and then calls base.DoIt. Integer values
 * are converted to strings, and the name and value form the URL path.
 */
using utils;

internal class CmdSetPrefs : NetCommand
{
    private readonly string _name, _val;

    public CmdSetPrefs(string n, int val)
    {
        _name = n;
        _val = val.ToString();
    }

    public CmdSetPrefs(string n, string val)
    {
        _name = n;
        _val = val;
    }

    public override string GetUrl()
    {
        return "user/prefs/" + _name + "/" + _val;
    }

    public override void DoIt()
    {
        DataStorage.SetUserPrefs(_name, _val);
        base.DoIt();
    }
}
