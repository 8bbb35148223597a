// загрузка писем и очистка старого списка
using System;
using System.Collections.Generic;
using System.Linq;
using utils;

internal class CmdMailGet : NetCommand
{
    private readonly Action _onCollectFinish;

    public CmdMailGet(Action onCollectFinish = null)
    {
        _onCollectFinish = onCollectFinish;
    }

    public override string GetUrl()
    {
        return "mail/get";
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        // A new list replaces UserMails, so mails absent from the answer disappear, and any code
        // still holding the old list keeps stale data.
        DataStorage.UserMails = new List<UserData.UserMail>();
        var mails = answer.GetArray("UserMails");
        for (int i = 0; i < mails.Count; i++)
        {
            var um = new UserData.UserMail();
            um.Update(mails[i]);
            DataStorage.UserMails.Add(um);
        }
        // Mails are sorted ascending by When; OrderBy is stable, so ties keep the server's order.
        DataStorage.UserMails = DataStorage.UserMails.OrderBy(o => (o.When) ).ToList();
        // The callback is optional here, unlike in CmdFriendsGet.
        if (_onCollectFinish != null)
            _onCollectFinish();
        return base.OnComplete(answer, errors);
    }
}
