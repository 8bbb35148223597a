// пометить письмо прочитанным
using System;

internal class CmdMailRead : NetCommand
{
    private readonly UserData.UserMail _mail;

    public CmdMailRead(UserData.UserMail mail)
    {
        _mail = mail;
    }

    public override string GetUrl()
    {
        // System mails use the mail/read/sys path; DoIt marks the mail read locally whatever its
        // type.
        return _mail.Type == StaticData.MessageType.Sys
                   ? "mail/read/sys/" + _mail.Idx
                   : "mail/read/" + _mail.Idx;
    }

    public override void DoIt()
    {
        _mail.Read = true;
        base.DoIt();
    }
}
