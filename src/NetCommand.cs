using System.Collections.Generic;
using utils;

/// <summary>
/// A server request run through CommandsQueue: DoIt queues it, the queue calls SendRequest when
/// every earlier command has completed, and the answer comes to OnComplete with the answer's
/// "Errors" array (empty when it has none), also when the answer carries errors. After OnComplete
/// the command is Complete and the queue moves on. A subclass that sets Complete itself instead
/// of sending (in DoIt or SendRequest) ends without an answer.
/// </summary>
internal class NetCommand
{
    /// <summary>
    /// Shows the "waiting" screen from the send until the answer; it is taken away after OnComplete
    /// only if NeedLock is still true then.
    /// </summary>
    public bool NeedLock;

    /// <summary>
    /// True sends to the current server (the player's shard), false to the main server.
    /// </summary>
    public bool ShardCommand = true;

    /// <summary>
    /// Error codes from the last ParseErrors; null when there were none.
    /// </summary>
    public int[] Errors;

    private bool _dropped;

    public bool Complete { get; set; }

    /// <summary>
    /// Path relative to the server's base URL.
    /// </summary>
    public virtual string GetUrl()
    {
        return string.Empty;
    }

    /// <summary>
    /// Extra query, starting with "&amp;".
    /// </summary>
    public virtual string GetParams()
    {
        return string.Empty;
    }

    /// <summary>
    /// Null sends a GET; any other text, even empty, is POSTed.
    /// </summary>
    public virtual string GetPostData()
    {
        return null;
    }

    /// <summary>
    /// True posts the body as JSON instead of as a form.
    /// </summary>
    public virtual bool IsJsonPostData()
    {
        return false;
    }

    /// <summary>
    /// When not empty it goes with the POST as the HTTP header "Signature".
    /// </summary>
    public virtual string GetSignature()
    {
        return null;
    }

    public virtual void DoIt()
    {
        CommandsQueue.Add(this);
    }

    public virtual void SendRequest()
    {
        if (NeedLock && ScreenManager.Instance != null)
        {
            ScreenManager.Instance.SwitchScreen("waiting");
        }

        Dictionary<string, string> headers = null;
        var signature = GetSignature();
        if (!string.IsNullOrEmpty(signature))
        {
            headers = new Dictionary<string, string>();
            headers["Signature"] = signature;
        }

        if (ShardCommand)
        {
            Net.Request(GetUrl(), OnAnswer, GetParams(), headers, GetPostData(), false, IsJsonPostData());
        }
        else
        {
            Net.RequestToMain(GetUrl(), OnAnswer, GetParams(), headers, GetPostData(), false, IsJsonPostData());
        }
    }

    /// <summary>
    /// Returns true when the answer has no errors.
    /// </summary>
    public virtual bool OnComplete(JSONNode answer, JSONArray errors)
    {
        if (errors != null && errors.Count > 0)
        {
            Helper.Log(GetType().Name + " errors: " + errors.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fills Errors with the codes, or null when there are none.
    /// </summary>
    public void ParseErrors(JSONArray errors)
    {
        if (errors == null || errors.Count == 0)
        {
            Errors = null;
            return;
        }
        Errors = new int[errors.Count];
        for (var i = 0; i < errors.Count; i++)
        {
            Errors[i] = errors[i] != null ? errors[i].AsInt : 0;
        }
    }

    /// <summary>
    /// Called by CommandsQueue.Clear: a later answer is ignored.
    /// </summary>
    internal void Drop()
    {
        _dropped = true;
    }

    private void OnAnswer(JSONNode answer)
    {
        if (_dropped)
        {
            return;
        }
        try
        {
            OnComplete(answer, answer.GetArray("Errors"));
        }
        finally
        {
            // Set even when OnComplete throws, so the queue does not stall.
            Complete = true;
            if (NeedLock && ScreenManager.Instance != null)
            {
                var cur = ScreenManager.Instance.GetCurScreen();
                if (cur != null && cur.name == "waiting")
                {
                    ScreenManager.Instance.MoveScreenBack();
                }
            }
        }
    }
}
