/*
 * One row of the mail list. It shows the topic, the sender, a type icon and a delete button, and
 * passes row and delete clicks on through OnClick and OnDelete. Awake caches the children and
 * wires the buttons, so it has to run before Setup. Setup picks which of the five icons to enable
 * from the invite flag, the kind of attachment and whether the mail counts as read.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using StaticData;

internal class MailItem : ExtMonoBeh
{
    private Text _title;
    private Text _sender;
    private Button _delete;
    /// <summary>
    /// The slots are 0 plain, 1 gift, 2 energy, 3 invite and 4 read. Awake fills them out of order,
    /// so only the index matters.
    /// </summary>
    private readonly Image[] _typeIcons = new Image[5];
    public Action<MailItem> OnDelete;
    public Action<MailItem> OnClick;
    public UserData.UserMail Mail { get; private set; }

    private void Awake()
    {
        _title = GetChild<Text>("txt_topic");
        _sender = GetChild<Text>("txt_name");
        _delete = GetChild<Button>("btn_delete");
        _typeIcons[0] = GetChild<Image>("pic_mail");
        _typeIcons[2] = GetChild<Image>("pic_mail_energy");
        _typeIcons[1] = GetChild<Image>("pic_mail_gift");
        _typeIcons[3] = GetChild<Image>("pic_mail_invite");
        _typeIcons[4] = GetChild<Image>("pic_mail_readed");
        _delete.onClick.AddListener(OnDeleteClick);
        GetComponent<Button>().onClick.AddListener(OnBkgClick);
    }

    private void OnBkgClick()
    {
        if (OnClick != null)
            OnClick(this);
    }

    private void OnDeleteClick()
    {
        if (OnDelete != null)
            OnDelete(this);
    }

    public void Setup(UserData.UserMail mail, bool opened)
    {
        Mail = mail;

        // With opened true, icons are not cleared and slots 0 to 3 are not turned on. Only the
        // read icon in slot 4 can still be enabled.
        if (!opened)
        {
            for (int i = 0; i < _typeIcons.Length; i++)
                _typeIcons[i].enabled = false;
        }
        var read = Mail.Read;

        if (Mail.IsFriendInvite)
        {
            if (!opened && !Mail.Read)
                _typeIcons[3].enabled = true;
            _title.text = Lang.Get("txt_topic") + " " + Lang.Get("invite_subject");
        }
        else
        {
            // A mail with an attachment counts as read only when it is read and the attachment has
            // been taken. For example, Read true with an untaken gift gives read false: there is
            // no read icon and no delete button.
            read = Mail.Read && (Mail.IsTookAttach || Mail.AttachType == RewardType.None);
            _title.text = Lang.Get("txt_topic") + " " + Lang.Get(Mail.Theme);
            // && binds tighter than ||, so the potion test includes its Energy-type check. Energy
            // rewards and energy potions share the energy icon, but only while the attachment is
            // untaken.
            if ((Mail.AttachType == RewardType.Energy || Mail.AttachType == RewardType.Potion && DataStorage.Potions[Mail.AttachValue].Type == PotionType.Energy) && !Mail.IsTookAttach)
            {
                if (!opened && !read)
                    _typeIcons[2].enabled = true;
            }
            else if (Mail.AttachType != RewardType.None && !Mail.IsTookAttach)
            {
                if (!opened && !read)
                    _typeIcons[1].enabled = true;
            }
            else if (!opened && !read)
                _typeIcons[0].enabled = true;
            if (read)
                _typeIcons[4].enabled = true;
        }

        _sender.text = !String.IsNullOrEmpty(Mail.Sender)
            ? Lang.Get("txt_from") + " " + Mail.Sender
            : string.Empty;
        // Delete is shown only for mails that count as read. For an invite, that is just
        // Mail.Read.
        _delete.gameObject.SetActive(read);
    }
}
