/*
 * Sends "{mode}/end" and passes the server answer to an optional callback.
 */
using System;

/// <summary>
/// Эта команда отсылается при любом конце боя
/// </summary>
internal class CmdBattleFinish : NetCommand
{
    private readonly string _battleMode;
    private readonly Action<utils.JSONNode> _onComplete;

    public CmdBattleFinish(string mode, Action<utils.JSONNode> onComplete) : base()
    {
        _battleMode = mode;
        _onComplete = onComplete;
    }

    public override string GetUrl()
	{
		return _battleMode + "/end";
	}

    public override bool OnComplete(utils.JSONNode answer, utils.JSONArray errors)
    {
        var succ = base.OnComplete(answer, errors);
        // The callback runs even when the base reports failure, and the base result is still
        // returned.
        if (_onComplete != null) _onComplete(answer);

        return succ;
    }

}
