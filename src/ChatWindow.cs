using System.Collections.Generic;
using UnityEngine.UI;
using utils;

/// <summary>
/// The chat: "chat" for the global channel, "chat friend &lt;id&gt;" for the talk with one friend.
/// Connects Server.Chat to the chat server named in the login answer, sends each typed line as
/// {"From","Name","To","Text"} (To 0 for the global channel) and shows the lines of this channel that
/// the server relays.
/// </summary>
internal class ChatWindow : GuiScreen
{
    /// <summary>
    /// Set from the login answer's ChatServerURI (CmdLogin); empty means no chat server.
    /// </summary>
    public static string ServerUrl = string.Empty;
    public static int ServerPort;

    private readonly List<string> _lines = new List<string>();
    private InputField _input;
    private Text _messages;
    private int _friendId;

    protected override void OnStart()
    {
        base.OnStart();
        _input = GetChild<InputField>("edit_box_message");
        _messages = GetChild<Text>("txt_messages");
    }

    public override void OnShow()
    {
        base.OnShow();
        var friendId = _showTag == "friend" ? _showParam : 0;
        if (friendId != _friendId)
        {
            _friendId = friendId;
            _lines.Clear();
            _messages.text = string.Empty;
        }
        if (!string.IsNullOrEmpty(ServerUrl))
            Server.Chat.ConnectToActiveServer(ServerUrl, ServerPort);
    }

    private void Update()
    {
        Server.Chat.DoUpdate();
        while (Server.Chat.HaveData)
        {
            var data = Server.Chat.GetData();
            if (data != null && IsForThisChannel(data))
            {
                _lines.Add(data.GetKey("Name", string.Empty) + ": " + data.GetKey("Text", string.Empty));
                _messages.text = string.Join("\n", _lines.ToArray());
            }
        }
    }

    /// <summary>
    /// The global channel shows the lines sent to nobody in particular; a friend's channel shows the
    /// lines between that friend and the player.
    /// </summary>
    private bool IsForThisChannel(JSONNode data)
    {
        var from = data.GetInt("From");
        var to = data.GetInt("To");
        var me = (int)DataStorage.UserInfo.ID;
        if (_friendId == 0)
            return to == 0;
        return (from == _friendId && to == me) || (from == me && to == _friendId);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_send")
        {
            Send();
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    private void Send()
    {
        var text = _input.text.Trim();
        if (text.Length == 0)
            return;
        _input.text = string.Empty;
        var message = new JSONClass();
        message.Add("From", DataStorage.UserInfo.ID);
        message.Add("Name", DataStorage.UserInfo.Name);
        message.Add("To", _friendId);
        message.Add("Text", text);
        Server.Chat.Push(message.ToString());
    }
}
