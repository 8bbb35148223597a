/*
 * Sets the player's name, storing it locally and posting it URL-escaped. A null or empty name only
 * marks the command complete, without calling base.DoIt.
 */
using UnityEngine;
using utils;

internal class CmdPlayerSetName : MainNetCommand
{
    private readonly string _name;

    public CmdPlayerSetName(string n)
    {
        _name = n;
    }

    public override string GetUrl()
    {
        return "setname";
    }

    public override void DoIt()
    {
        if (!string.IsNullOrEmpty(_name))
        {
            DataStorage.UserInfo.Name = _name;
            base.DoIt();
        }
        else
        {
            Complete = true;
        }
    }

    public override string GetPostData()
    {
        return "name=" + WWW.EscapeURL(_name);
    }
}
