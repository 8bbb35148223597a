/*
 * Runs the friends screen, which has four tabs: friends, clans, ignored and add. OnShow draws the
 * friends tab from cached DataStorage data, then fetches the friend list, then the user rating,
 * and redraws. UpdateFriends filters the cached list for the current tab and lays it out with a
 * growing pool of cloned rows. Clicking a row opens or closes a single shared action panel just
 * below it. That row's friend is then the target of the confirm, ignore, gift, chat and info
 * buttons in OnBtnClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class FriendsWindow : GuiScreen
{
    /// <summary>
    /// Indexed by the int value of _curTab: 0 friends, 1 clans, 2 ignore, 3 add. UpdateTabs
    /// activates only the matching image.
    /// </summary>
    private readonly Image[] _tabs = new Image[4];
    /// <summary>
    /// Row pool that only grows. UpdateFriends reuses rows by list position and hides any rows
    /// beyond the current list length.
    /// </summary>
    private readonly List<FriendItem> _items = new List<FriendItem>();
    private FriendItem _sampleItem;
    private FriendItemAction _action;
    /// <summary>
    /// List position of the row whose action panel is open, or -1 when no panel is open.
    /// </summary>
    private int _actionPos = -1;
    private InputField _inviteField;

    private FriendTab _curTab;

    /// <summary>
    /// The friend that the action buttons act on. It is set by a row click, or replaced by the new
    /// invite record in btn_add.
    /// </summary>
    private UserData.UserFriend _friend;

    protected override void OnStart()
    {
        base.OnStart();

        _tabs[0] = GetChild<Image>("pic_tab_friends");
        _tabs[1] = GetChild<Image>("pic_tab_clans");
        _tabs[2] = GetChild<Image>("pic_tab_ignore");
        _tabs[3] = GetChild<Image>("pic_tab_add");
        _sampleItem = GetChild<FriendItem>("friend_item");
        _action = GetChild<FriendItemAction>("friend_item_action");
        _inviteField = GetChild<InputField>("edit_box_insert");

        var vkbtn = GetChild<ButtonAnims>("btn_vk");
        vkbtn.gameObject.SetActive(DataLoader.WebGl);
    }

    public override void OnShow()
    {
        base.OnShow();

        _sampleItem.Visible = false;
        _action.Visible = false;
        _curTab = FriendTab.Friends;
        UpdateTabs();
        // The cached list is already drawn at this point. InitFriends runs after the fetch and
        // chains the rating request, whose callback redraws the list.
        new CmdFriendsGet(InitFriends).DoIt();
    }

    private void UpdateTabs()
    {
        // Changing tabs always closes an open action panel.
        _actionPos = -1;

        for (var index = 0; index < _tabs.Length; index++)
        {
            _tabs[index].gameObject.SetActive(index == (int) _curTab);
        }

        UpdateFriends();
    }

    /// <summary>
    /// Picks rows for the current tab. Friends shows Friend and Invite states, Ignored shows Ignore
    /// and Removed, and Clan and Add hide the list node. If the cached list is null on a filtering
    /// tab, the method returns and leaves the rows unchanged.
    /// </summary>
    private void UpdateFriends()
    {
        List<UserData.UserFriend> list;
        if (_curTab == FriendTab.Friends && DataStorage.UserFriends != null)
        {
            list =
                DataStorage.UserFriends.Where(
                    x => x.UserState == StaticData.FriendState.Friend || x.UserState == StaticData.FriendState.Invite)
                    .ToList();
            GetNode("list_friends").gameObject.SetActive(true);
        }
        else if (_curTab == FriendTab.Clan || _curTab == FriendTab.Add)
        {
            list = new List<UserData.UserFriend>();
            GetNode("list_friends").gameObject.SetActive(false);
        }
        else if (DataStorage.UserFriends != null)
        {
            list =
                DataStorage.UserFriends.Where(
                    x => x.UserState == StaticData.FriendState.Ignore || x.UserState == StaticData.FriendState.Removed).
                    ToList();
            GetNode("list_friends").gameObject.SetActive(true);
        }
        else
        {
            return;
        }

        if (_actionPos == -1)
        {
            _action.Visible = false;
        }

        // Parks the action panel at sibling 1, so row i sits at sibling i + 2 during layout.
        _action.transform.SetSiblingIndex(1);

        // The template is made visible only while rows are cloned from it. It is hidden again
        // after the loop.
        _sampleItem.Visible = true;
        var i = 0;
        foreach (var friend in list)
        {
            if (i >= _items.Count)
            {
                var item = _sampleItem.Clone<FriendItem>();
                item.OnItemClick += OnItemClick;
                _items.Add(item);
            }
            _items[i].Visible = true;
            _items[i].Setup(friend, _actionPos == i);

            if (_actionPos == i)
            {
                _action.Visible = true;
                // Moving the panel out of slot 1 shifts rows up by one, so index i + 2 places it
                // directly after row i. For i = 0, row 0 moves to sibling 1 and the panel goes to
                // sibling 2.
                _action.transform.SetSiblingIndex(i + 2);
            }
            i++;
        }
        _sampleItem.Visible = false;
        for (var j = i; j < _items.Count; j++)
        {
            _items[j].Visible = false;
        }
    }

    /// <summary>
    /// Toggles the panel under the clicked row. Example: the row at list position 3 has sibling 5,
    /// so _actionPos becomes 3. A second click on that row matches and resets it to -1.
    /// </summary>
    private void OnItemClick(FriendItem item)
    {
        _friend = item.Friend;
        // Parking the panel first keeps it from sitting before the row. A row below an open panel
        // would otherwise read one index too high.
        _action.transform.SetSiblingIndex(1);
        int sib = item.transform.GetSiblingIndex();
        if (_actionPos == sib - 2)
            _actionPos = -1;
        else
        {
            _actionPos = sib - 2;
            _action.Setup(_friend);
        }
        UpdateFriends();
    }

    private void InitFriends()
    {
        new CmdUserRating(UpdateFriends).DoIt();
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }

    /// <summary>
    /// Returns the user ID as uppercase hex, left-padded with zeros to eight characters. Example:
    /// ID 255 gives "FF", which becomes "000000FF".
    /// </summary>
    private string GetInviteCode()
    {
        var id = (int) DataStorage.UserInfo.ID;
        var s = id.ToString("X");
        if (s.Length < 8)
        {
            s = "00000000".Substring(0, 8 - s.Length) + s;
        }
        return s;
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_tab_friends")
        {
            _curTab = FriendTab.Friends;
            UpdateTabs();
        }
        else if (btn.name == "btn_tab_clans")
        {
            _curTab = FriendTab.Clan;
            UpdateTabs();
        }
        else if (btn.name == "btn_tab_delete")
        {
            _curTab = FriendTab.Ignored;
            UpdateTabs();
        }
        else if (btn.name == "btn_tab_add")
        {
            _curTab = FriendTab.Add;
            UpdateTabs();
            Helper.AnaliticsEvent("other", "friendAddShow");
        }
        else if (btn.name == "btn_chat")
        {
            // Opens chat with the friend from the last row click.
            _manager.SwitchScreen("chat friend " + _friend.FriendId);
        }
        else if (btn.name == "btn_add")
        {
            // An empty field does nothing. A non-positive number is ignored but stays in the
            // field.
            if (string.IsNullOrEmpty(_inviteField.text)) return;

            var userId = int.Parse(_inviteField.text);
            if (userId > 0)
            {
                _inviteField.text = string.Empty;
                // The field is cleared before validation, so a rejected ID must be typed again.
                if (DataStorage.UserInfo.ID == userId)
                {
                    MessagesController.ShowMessage(Lang.Get("friend_add_error1"), 3);
                    return;
                }
                if (DataStorage.UserFriends.FirstOrDefault(x => x.FriendId == userId) != null)
                {
                    MessagesController.ShowMessage(Lang.Get("friend_add_error2"), 3);
                    return;
                }
                // The cap is read from the MaxFriendsCount constant, falling back to 25.
                if (UserData.UserFriend.GetFriendsCount() >= DataStorage.GetConstant("MaxFriendsCount", 25))
                {
                    MessagesController.ShowMessage(Lang.Get("msg_friend_limit_in"), 3f);
                    return;
                }
                // A new record stands in as the action target for the invite command.
                _friend = new UserData.UserFriend
                {
                    Friend = userId,
                    User = (int) DataStorage.UserInfo.ID
                };
                new CmdFriendsAction(_friend, FriendCommand.Invite).DoIt();
                MessagesController.ShowMessage(Lang.Get("invite_send"), 3);
            }
        }
        else if (btn.name == "btn_confirm")
        {
            new CmdFriendsAction(_friend, FriendCommand.Confirm).DoIt();
            _actionPos = -1;
            UpdateFriends();
        }
        else if (btn.name == "btn_ignore")
        {
            // Friends, and invites where IsMeFriend is false, are removed. Every other state is
            // ignored instead.
            if (_friend.UserState == StaticData.FriendState.Friend ||
                (_friend.UserState == StaticData.FriendState.Invite && !_friend.IsMeFriend))
            {
                new CmdFriendsAction(_friend, FriendCommand.Remove).DoIt();
            }
            else
            {
                new CmdFriendsAction(_friend, FriendCommand.Ignore).DoIt();
            }
            _actionPos = -1;
            UpdateFriends();
        }
        else if (btn.name == "btn_unignore")
        {
            // Reverses the ignore tab's two states: Removed entries get Unremove, and all others
            // get Unignore.
            if (_friend.UserState == StaticData.FriendState.Removed)
            {
                new CmdFriendsAction(_friend, FriendCommand.Unremove).DoIt();
            }
            else
            {
                new CmdFriendsAction(_friend, FriendCommand.Unignore).DoIt();
            }
            _actionPos = -1;
            UpdateFriends();
        }
        else if (btn.name == "btn_gift")
        {
            var giftleft = UserData.UserFriend.GiftsCountLeft();
            if (giftleft > 0)
            {
                // This check reads FriendState, while the other branches read UserState.
                if (_friend.FriendState == StaticData.FriendState.Removed)
                {
                    MessagesController.ShowMessage(Lang.Get("msg_gift_notfriend"), 3f);
                    return;
                }
                new CmdFriendsAction(_friend, FriendCommand.Gift).DoIt();
                // Redraws the open panel after the gift command.
                _action.Setup(_friend);
            }
            else
            {
                MessagesController.ShowMessage(Lang.Get("error_energy_gift2"), 3f);
            }
        }
        else if (btn.name == "btn_share_invite")
        {
            Helper.ShareText(string.Format(Lang.Get("invite_share"), GetInviteCode()));
            Helper.AnaliticsEvent("other", "friendShareInvite");
        }
        else if (btn.name == "btn_info" && _friend.Captain != null)
        {
            // The captain becomes the only enemy unit, so the unit info screen is opened for enemy
            // index 0.
            DataStorage.EnemyUnits = new List<UserData.UserUnit> { _friend.Captain };
            DataStorage.EnemyAbilities = _friend.CapAbils;
            _manager.SwitchScreen("unit_info enemy 0");
        }
        else if (btn.name == "btn_vk")
        {
            APIInterface.GetInstance().VK_ShowInviteBox();
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
