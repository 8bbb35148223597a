/*
 * At construction, builds a JSON snapshot of each boss crew member's ID and HP and posts it as a
 * JSON body to "bigboss/savehp".
 */
using Facebook.MiniJSON;
using UnityEngine;

internal class CmdBossHealth : NetCommand
{
    private readonly utils.JSONClass _post;

    public CmdBossHealth()
        : base()
    {
        _post = new utils.JSONClass();
        var arr = new utils.JSONArray();
        // Crew and Hp are read by the same index, so Hp must be at least as long as Crew. The body
        // looks like {"Crew":[{"ID":…,"Hp":…}]}.
        for (var i = 0; i < DataStorage.UserBoss.Crew.Length; i++)
        {
            var node = new utils.JSONClass();
            node.Add("ID", DataStorage.UserBoss.Crew[i]);
            node.Add("Hp", DataStorage.UserBoss.Hp[i]);
            arr.Add(node);
        }
        _post.Add("Crew", arr);
        Helper.Log(_post.ToString());
    }

    public override string GetPostData()
    {
        return _post.ToString();
    }

    public override bool IsJsonPostData()
    {
        return true;
    }

	public override string GetUrl()
	{
        return "bigboss/savehp";
	}

}
