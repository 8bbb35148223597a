/*
 * Shows the player's mail as a list filtered by the selected tab, plus an open view for one mail.
 * OnShow resets to the User tab and requests mail with CmdMailGet, whose callback ParseMails fills
 * the list from DataStorage.UserMails by reusing cloned row widgets kept in _items. Clicking a row
 * fills the shared _head and _body widgets and stores the mail in _mail, which the ok and gift
 * buttons then act on. CloseMail returns to the list, and most actions follow it with ParseMails
 * so the list matches the local data.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

class MailWindow : GuiScreen
{
    /// <summary>
    /// Indexed by (int)MailTabs; OnStart fills all four slots, one per tab highlight image.
    /// </summary>
    readonly Image[] _tabs = new Image[4];
    MailItem _itemSample;
    ScrollRect _scroller;
    MailItem _head;
    MailBodyItem _body;

    /// <summary>
    /// Row widgets are only ever added here, never removed; rows beyond the current tab's mail
    /// count are hidden instead.
    /// </summary>
    readonly List<MailItem> _items = new List<MailItem>();
    MailTabs _curTab;

    protected override void OnStart()
    {
        base.OnStart();
        _itemSample = GetChild<MailItem>("mail_item");
        _tabs[(int)MailTabs.Action] = GetChild<Image>("pic_tab_action");
        _tabs[(int)MailTabs.System] = GetChild<Image>("pic_tab_system");
        _tabs[(int)MailTabs.User] = GetChild<Image>("pic_tab_user");
        _tabs[(int)MailTabs.Clans] = GetChild<Image>("pic_tab_clans");
        _scroller = GetChild<ScrollRect>("scroller");
        _head = GetChild<MailItem>("mail_head");
        _body = GetChild<MailBodyItem>("mail_body");
        // The open-mail header is also a MailItem, so its delete button goes through OnDeleteMail,
        // which tells it apart from list rows by comparing with _head.
        _head.OnDelete += OnDeleteMail;
    }

    public override void OnShow()
    {
        base.OnShow();
        GetNode("node_open").SetActive(false);
        _curTab = MailTabs.User;
        UpdateTabs();
        new CmdMailGet(ParseMails).DoIt();
    }

    /// <summary>
    /// Returns true when a mail of this type belongs in the current tab: User to User, Clan to
    /// Clans, Game to Action, and every other type to System.
    /// </summary>
    bool IsMailFiltered(StaticData.MessageType type)
    {
        if (type == StaticData.MessageType.User) return _curTab == MailTabs.User;
        if (type == StaticData.MessageType.Clan) return _curTab == MailTabs.Clans;
        if (type == StaticData.MessageType.Game) return _curTab == MailTabs.Action;
        return _curTab == MailTabs.System;
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }

    void ParseMails()
    {
        // The sample row is visible only while clones are made from it and is hidden after the
        // loop, so it never shows as a list entry itself.
        _itemSample.Visible = true;

        // moved counts the mails listed so far and is the index of the next row to use; with 5
        // mails of which 3 match the tab and 4 pooled rows, rows 0 to 2 are set up and row 3 is
        // hidden.
        int moved = 0;
        for (int i = 0; i < DataStorage.UserMails.Count; i++)
        {
            if (IsMailFiltered(DataStorage.UserMails[i].Type))
            {
                // A new clone is made only when the pool is exhausted, and its handlers are
                // subscribed once here, so reused rows never get duplicate subscriptions.
                if (moved >= _items.Count)
                {
                    _items.Add(_itemSample.Clone<MailItem>());
                    _items[moved].OnClick += OnItemClick;
                    _items[moved].OnDelete += OnDeleteMail;
                }
                _items[moved].Visible = true;
                _items[moved].Setup(DataStorage.UserMails[i], false);
                moved++;
            }
        }
        _itemSample.Visible = false;
        for (int i = moved; i < _items.Count; i++)
        {
            _items[i].Visible = false;
        }
    }

    /// <summary>
    /// Deleting from the open view closes it and rebuilds the list; deleting from a list row only
    /// hides that row, and the rows are repacked on the next ParseMails.
    /// </summary>
    private void OnDeleteMail(MailItem item)
    {
        new CmdMailDelete(item.Mail).DoIt();
        if (item == _head)
        {
            CloseMail();
            ParseMails();
        }
        else
        {
            item.Visible = false;
        }
    }

    void OnItemClick(MailItem item)
    {
        // The read command is sent only for unread mail, so reopening a read mail sends nothing.
        if (!item.Mail.Read)
        {
            new CmdMailRead(item.Mail).DoIt();
        }
        _scroller.gameObject.SetActive(false);
        GetNode("node_open").SetActive(true);
        _head.Setup(item.Mail, true);
        _body.Setup(item.Mail);
        // _mail is assigned only here, and the ok and gift handlers use it, so they rely on a mail
        // having been opened first.
        _mail = item.Mail;
    }

    UserData.UserMail _mail;

    /// <summary>
    /// Counts the unequipped-item slots the attachment would take: it adds the attached equip or
    /// potion to the inventory, counts unequipped items, then removes it again. With 10 before and
    /// 11 after it returns 1; for other attachment types nothing is added and it returns 0.
    /// </summary>
    private int GetMailRewardSlots()
    {
        var cnt = DataStorage.CountUnequipedItems();
        if (_mail.AttachType == StaticData.RewardType.Equip)
        {
            UserData.UserEquip.Add(StaticData.BagItemType.Equip,
                _mail.AttachValue, 1, false);
        }
        else if (_mail.AttachType == StaticData.RewardType.Potion)
        {
            UserData.UserEquip.Add(StaticData.BagItemType.Potion,
                _mail.AttachValue, 1, false);
        }
        var after = DataStorage.CountUnequipedItems();
        if (_mail.AttachType == StaticData.RewardType.Equip)
        {
            UserData.UserEquip.Remove(StaticData.BagItemType.Equip, 
                _mail.AttachValue);
        }
        else if (_mail.AttachType == StaticData.RewardType.Potion)
        {
            UserData.UserEquip.Remove(StaticData.BagItemType.Potion, 
                _mail.AttachValue);
        }
        return after - cnt;
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_tab_system")
        {
            _curTab = MailTabs.System;
            UpdateTabs();
        }
        else if (btn.name == "btn_tab_clans")
        {
            _curTab = MailTabs.Clans;
            UpdateTabs();
        }
        else if (btn.name == "btn_tab_action")
        {
            _curTab = MailTabs.Action;
            UpdateTabs();
        }
        else if (btn.name == "btn_tab_user")
        {
            _curTab = MailTabs.User;
            UpdateTabs();
        }
        else if (btn.name.StartsWith("mail_head") || btn.name == "btn_back")
        {
            CloseMail();
            ParseMails();
        }
        else if (btn.name == "btn_ok")
        {
            // A taken attachment shows a message; otherwise, if current items plus needed slots
            // exceed the inventory size, the inventory_resize screen opens instead of taking it.
            // For example, 29 items, 1 needed slot and a size of 29 gives 30 > 29, so it resizes
            // first.
            if (_mail.AttachType != StaticData.RewardType.None)
            {
                if (_mail.IsTookAttach)
                {
                    MessagesController.ShowMessage(Lang.Get("error_energy_gift1"));
                }
                else
                {
                    if (DataStorage.CountUnequipedItems()
                        + GetMailRewardSlots() > DataStorage.UserRes.Inventory)
                    {
                        _manager.SwitchScreen("inventory_resize", null, null);
                    }
                    else
                    {
                        new CmdMailAttachmentTake(_mail).DoIt();
                        _body.Setup(_mail);
                        ParseMails();
                    }
                }
            }
            else
            {
                // For a friend invite, the friend is looked up by the id in AttachValue; only when
                // found is it confirmed and the mail deleted, otherwise the click does nothing.
                if (_mail.IsFriendInvite)
                {
                    var fr = DataStorage.UserFriends.FirstOrDefault(
                        x => x.FriendId == _mail.AttachValue);
                    if (fr != null)
                    {
                        CloseMail();
                        new CmdFriendsAction(fr, FriendCommand.Confirm).DoIt();
                        new CmdMailDelete(_mail).DoIt();
                        ParseMails();
                    }
                }
                else
                {
                    CloseMail();
                    ParseMails();
                }
            }
        }
        else if (btn.name == "btn_gift")
        {
            // A gift needs gifts left; it is refused only when a friend record exists in the
            // Removed state, so a missing record still reaches CmdFriendsAction.
            var giftCnt = UserData.UserFriend.GiftsCountLeft();
            if (giftCnt > 0)
            {
                var fr = UserData.UserFriend.Get((int)DataStorage.UserInfo.ID, _mail.SenderID);
                if (fr != null && fr.FriendState == StaticData.FriendState.Removed)
                {
                    MessagesController.ShowMessage(Lang.Get("msg_gift_notfriend"));
                }
                else
                {
                    new CmdFriendsAction(UserData.UserFriend.Get((int)DataStorage.UserInfo.ID,
                        _mail.SenderID), FriendCommand.Gift).DoIt();
                    _body.Setup(_mail);
                }
            }
            else
            {
                MessagesController.ShowMessage(Lang.Get("error_energy_gift2"));
            }

        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Changing tab closes any open mail, shows only the selected tab's image and refills the list
    /// for that tab.
    /// </summary>
    void UpdateTabs()
    {
        CloseMail();
        for (int i = 0; i < _tabs.Length; i++)
        {
            _tabs[i].gameObject.SetActive(i == (int)_curTab);
        }
        ParseMails();
    }

    void CloseMail()
    {
        GetNode("node_open").SetActive(false);
        _scroller.gameObject.SetActive(true);
    }
}
