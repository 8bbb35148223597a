/*
 * Drives the energy-gift part of a mail through four nodes, of which Setup turns on at most one.
 * Before the attachment is taken, it shows the take node with the potion icon and the count. After
 * that it shows one of three nodes: a done node counting down to the sender friend's EnergyTimer,
 * a gift-back node when gifts are left and the friend exists, or a wait node counting down to
 * GiftsMinTimer. Setup stores the text to tick in _timer, and Update rewrites it every frame from
 * whichever source fits the active node.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;

internal class MailEnergyGift : ExtMonoBeh
{
    public GameObject TakeNode;
    public GameObject GiftNode;
    public GameObject GiftDoneNode;
    public GameObject WaitNode;
    private UserData.UserMail _mail;
    /// <summary>
    /// Countdown text that Update refreshes. It is null when nothing should tick.
    /// </summary>
    private Text _timer;

    public void Setup(UserData.UserMail mail)
    {
        _mail = mail;
        TakeNode.SetActive(false);
        GiftNode.SetActive(false);
        GiftDoneNode.SetActive(false);
        WaitNode.SetActive(false);
        // potion stays null when AttachValue is not a known potion, and the icon sprite is then
        // set to null.
        PotionModel potion = null;
        if (DataStorage.Potions.ContainsKey(_mail.AttachValue))
            potion = DataStorage.Potions[_mail.AttachValue];
        if (!_mail.IsTookAttach)
        {
            TakeNode.SetActive(true);
            Helper.GetChild<Image>(TakeNode, "energy_icon").sprite = potion != null
                ? ResourcesStorage.GetSprite("GUI/Flask/" + potion.Icon)
                : null;
            Helper.GetChild<Text>(TakeNode, "txt_energy_val").text = _mail.Count.ToString();
        } else
        {
            var friend = UserData.UserFriend.Get((int)DataStorage.UserInfo.ID, _mail.SenderID);
            // A future EnergyTimer means energy was already sent to this friend, so the time left
            // on it is shown.
            if (friend != null && friend.EnergyTimer > UnixTimeStamp.TimeStamp)
            {
                GiftDoneNode.SetActive(true);
                _timer = Helper.GetChild<Text>(GiftDoneNode, "txt_timer");
                _timer.text = UnixTimeStamp.GetReadableTimeSpan(friend.EnergyTimer);
            }
            else
            {
                // Gifting back needs both gifts left and a known friend. Otherwise the wait node
                // is shown.
                var giftsAllowed = UserData.UserFriend.GiftsCountLeft();
                if(giftsAllowed > 0 && friend != null)
                {
                    GiftNode.SetActive(true);
                    Helper.GetChild<Image>(GiftNode, "energy_icon").sprite = potion != null
                        ? ResourcesStorage.GetSprite("GUI/Flask/" + potion.Icon)
                        : null;
                    // A removed friend still gets the gift button, painted grey instead of green.
                    if (friend.FriendState == FriendState.Removed)
                        Helper.GetChild<ButtonAnims>(GiftNode, "btn_gift").PaintToGrey();
                    else
                        Helper.GetChild<ButtonAnims>(GiftNode, "btn_gift").PaintToGreen();
                } else
                {
                    WaitNode.SetActive(true);
                    // The timer text is taken from WaitNode in the wait state. With no
                    // friend, Update stops refreshing it.
                    _timer = Helper.GetChild<Text>(WaitNode, "txt_timer");
                    _timer.text = friend != null
                        ? UnixTimeStamp.GetReadableTimeSpan(UserData.UserFriend.GiftsMinTimer())
                        : string.Empty;
                    if (friend == null)
                        _timer = null;
                }
            }
        }
    }

    private void Update()
    {
        if (_timer != null)
        {
            // In the wait state the text tracks GiftsMinTimer. Otherwise _timer belongs to the
            // done node, and the friend is looked up again each frame to read its EnergyTimer.
            if (WaitNode.activeSelf)
            {
                _timer.text = UnixTimeStamp.GetReadableTimeSpan(UserData.UserFriend.GiftsMinTimer());
            }
            else
            {
                var friend = UserData.UserFriend.Get((int)DataStorage.UserInfo.ID, _mail.SenderID);
                _timer.text = UnixTimeStamp.GetReadableTimeSpan(friend.EnergyTimer);
            }
        }
    }
}
