/*
 * Action buttons for one friend. Setup shows or hides each button based on the friend's UserState
 * and captain data. Update keeps the energy-gift cooldown text current while the timer is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;

class FriendItemAction : ExtMonoBeh
{
    private Button _chat;
    private Button _info;
    private Button _confirm;
    private Button _ignore;
    private Button _unignore;
    private ButtonAnims _gift;
    private Text _timer;
    private Image _timerNode;
    private Text _send;
    private Image _energyFlask;

    private UserData.UserFriend _friend;

    // Use this for initialization
    void Awake()
    {
        _chat = GetChild<Button>("btn_chat");
        _info = GetChild<Button>("btn_info");
        _confirm = GetChild<Button>("btn_confirm");
        _ignore = GetChild<Button>("btn_ignore");
        _unignore = GetChild<Button>("btn_unignore");
        _gift = GetChild<ButtonAnims>("btn_gift");
        _timer = GetChild<Text>("txt_timer");
        _timerNode = GetChild<Image>("timer");
        _send = GetChild<Text>("txt_gift");
        _energyFlask = GetChild<Image>("energy");
    }

    public UserData.UserFriend Friend { get { return _friend; } }

    public void Setup(UserData.UserFriend friend)
    {
        _friend = friend;
        _chat.gameObject.SetActive(false);  //For Chat
        // Info needs a captain with a model; confirm appears only for an Invite where IsMeFriend
        // is set.
        _info.gameObject.SetActive((_friend.Captain != null) && (_friend.Captain.Model != null));
        _confirm.gameObject.SetActive((_friend.UserState == FriendState.Invite) && (_friend.IsMeFriend));
        _ignore.gameObject.SetActive((_friend.UserState == FriendState.Friend) || (_friend.UserState == FriendState.Invite));
        _unignore.gameObject.SetActive((_friend.UserState == FriendState.Ignore) || (_friend.UserState == FriendState.Removed));

        // The gift button needs a friend in the Friend state whose EnergyTimer has passed, plus a
        // captain with a model.
        _gift.gameObject.SetActive((_friend.UserState == FriendState.Friend) && (_friend.EnergyTimer < UnixTimeStamp.TimeStamp)
            && (_friend.Captain != null) && (_friend.Captain.Model != null));
        if (_gift.gameObject.activeSelf)
        {
            int giftsLeft = UserData.UserFriend.GiftsCountLeft();
            _send.text = Lang.Get("gift_friends") + " (" + giftsLeft + ")";
            // With no gifts left, or with FriendState Removed, the button stays visible but is
            // painted grey.
            if (giftsLeft > 0 && _friend.FriendState != FriendState.Removed)
                _gift.PaintToGreen();
            else
                _gift.PaintToGrey();
            
            // The flask icon comes from the first energy potion returned, so at least one energy
            // potion must exist.
            PotionModel model = Potions.Get(PotionType.Energy, false)[0];
            _energyFlask.sprite = ResourcesStorage.GetSprite("GUI/Flask/" + model.Icon);
        }
        // The flask and the timer both read the gift button's activeSelf, so the gift button must
        // be set first; activeSelf reflects only the object's own flag, not its parents'.
        _energyFlask.gameObject.SetActive(_gift.gameObject.activeSelf);

        _timerNode.gameObject.SetActive((_friend.UserState == FriendState.Friend) && !_gift.gameObject.activeSelf);
    }

    void Update()
    {
        if (_timerNode.gameObject.activeSelf)
            _timer.text = UnixTimeStamp.GetReadableTimeSpan(_friend.EnergyTimer);
    }
}
