/*
 * Sends the login request with a parameter string supplied by the caller and passes the raw answer
 * to the caller's callback. It then takes the chat server host and port from the answer when
 * present.
 */
using UnityEngine.Events;
using utils;

// логин, обработка ответа
internal class CmdLogin : NetCommand
{
    private readonly string _url;
    private readonly UnityAction<JSONNode> _cb;

    public CmdLogin(string url, UnityAction<JSONNode> onComplete)
    {
        _url = url;
        _cb = onComplete;
    }

    public override string GetUrl()
    {
        return "login";
    }

    public override string GetParams()
    {
        // The constructor's url argument is sent as the request parameters; the request path is
        // always login.
        return _url;
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        var res = base.OnComplete(answer, errors);
        _cb(answer);

        var chat = answer["ChatServerURI"];
        if (chat != null)
        {
            // The chat settings are applied only after the callback has returned.
            ChatWindow.ServerUrl = chat.GetKey("Host", string.Empty);
            ChatWindow.ServerPort = chat.GetInt("Port");
        }

        return res;
    }
}
