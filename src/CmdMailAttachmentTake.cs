// взятие аттачей с письма
using System;

internal class CmdMailAttachmentTake : NetCommand
{
    private readonly UserData.UserMail _mail;

    public CmdMailAttachmentTake(UserData.UserMail mail)
    {
        _mail = mail;
    }

    public override string GetUrl()
    {
        return "mail/take/" + _mail.Type + "/" + _mail.Idx;
    }

    public override void DoIt()
    {
        // The mail's attachment type and value go to GainReward with empty analytics labels, and
        // the mail is flagged as taken before the base call.
        DataStorage.GainReward(_mail.AttachType, _mail.AttachValue, string.Empty, string.Empty, true);

        _mail.IsTookAttach = true;
        base.DoIt();
    }
}
