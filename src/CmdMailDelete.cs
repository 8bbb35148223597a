/*
 * Deletes one mail: system mails use the mail/delete/sys path and others use mail/delete. The mail
 * is removed from the local list before the base NetCommand step runs.
 */
using System;

// удаление письма
internal class CmdMailDelete : NetCommand
{
    private readonly UserData.UserMail _mail;

    public CmdMailDelete(UserData.UserMail mail)
    {
        _mail = mail;
    }

    public override string GetUrl()
    {
        return _mail.Type == StaticData.MessageType.Sys
                   ? "mail/delete/sys/" + _mail.Idx
                   : "mail/delete/" + _mail.Idx;
    }

    public override void DoIt()
    {
        DataStorage.UserMails.Remove(_mail);
        base.DoIt();
    }
}
