/*
 * One row of the friends list. Awake caches the row's child widgets and forwards its button clicks
 * to OnItemClick. Setup fills the row from a UserFriend record.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using StaticData;

class FriendItem : ExtMonoBeh
{
    private Image _avatar;
    private Image _signClose;
    private Image _signOpen;
    private Text _rating;
    private Text _name;
    private Text _wait;
    private Image _iconRating;
    private UserData.UserFriend _friend;

    /// <summary>
    /// Receives the clicked row so the owner can read its Friend; if no handler is set, clicks do
    /// nothing.
    /// </summary>
    public System.Action<FriendItem> OnItemClick;

	// Use this for initialization
	void Awake () {
        _avatar = GetChild<Image>("avatar");
        _rating = GetChild<Text>("txt_rating");
        _name = GetChild<Text>("txt_name");

        _iconRating = GetChild<Image>("ico_rating");
        _wait = GetChild<Text>("txt_waiting_invite");
        _signClose = GetChild<Image>("bkg_small");
        _signOpen = GetChild<Image>("bkg_big");

        GetComponent<Button>().onClick.AddListener(OnClick);
	}

    void OnClick()
    {
        if (OnItemClick != null)
            OnItemClick(this);
    }

    public UserData.UserFriend Friend { get { return _friend; } }

    public void Setup(UserData.UserFriend friend, bool open)
    {
        _friend = friend;

        _signClose.gameObject.SetActive(!open);
        _signOpen.gameObject.SetActive(open);

        // The name falls back to "id:" plus FriendId when it is empty. A captain with a negative
        // User wraps the name in the old-friend format. A captain without a Model replaces the
        // name with the no-captain text.
        string f0 = string.IsNullOrEmpty(_friend.Name) ? "id:" + _friend.FriendId : _friend.Name;
        if ((_friend.Captain != null) && (_friend.Captain.User < 0))
            _name.text = string.Format(Lang.Get("old_friend_name"), f0);
        else if ((_friend.Captain != null) && (_friend.Captain.Model == null))
            _name.text = Lang.Get("nocap_friend_name");
        else
            _name.text = f0;
        _avatar.sprite = (_friend.Captain == null) || (_friend.Captain.Model == null) ? ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty") : 
            ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _friend.Captain.Model.Prefub);

        _wait.enabled = _friend.UserState == StaticData.FriendState.Invite;
        // The rating shows only for friends who are not ignored and have no pending invite; a
        // friend with no UserRatings entry shows 200.
        _iconRating.gameObject.SetActive((_friend.UserState != StaticData.FriendState.Ignore) && !_wait.enabled);
        if (_iconRating.gameObject.activeSelf)
        {
            UserData.UserRatings ratingData = DataStorage.UserRatings.FirstOrDefault(x => x.User == _friend.FriendId);
            _rating.text = ratingData != null ? ratingData.Rating.ToString() : "200";
        }
        // When the record's Friend field equals the current user's ID, the "waiting_invite_in"
        // text is used; otherwise "waiting_invite" is used.
        if (_wait.enabled)
            _wait.text = Lang.Get(_friend.Friend == DataStorage.UserInfo.ID ? "waiting_invite_in" : "waiting_invite");
    }
}
