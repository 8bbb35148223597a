/*
 * Fills one friend card with the friend's level, names and avatar, but only when DataLoader.WebGl
 * is set. Names and the avatar come from VKAPI_Social by the friend's VkUid. When the avatar is
 * not ready yet, Update checks again every frame until it arrives.
 */
using UnityEngine;
using UnityEngine.UI;

internal class SocialFriendItem : ExtMonoBeh
{
    private Image _avatar;
    private Image _levelBkg;
    private Text _level;
    private Text _firstName;
    private Text _lastName;
    private Text _invite;
    private UserData.UserFriend _friend;
    private bool _waitAvatar;

    private void Awake()
    {
        _avatar = GetChild<Image>("avatar");
        _levelBkg = GetChild<Image>("level");
        _level = GetChild<Text>("txt_friend_level");
        _firstName = GetChild<Text>("txt_first_name");
        _lastName = GetChild<Text>("txt_second_name");
        _invite = GetChild<Text>("txt_invite");
    }

    public void Setup(UserData.UserFriend friend)
    {
        if (!DataLoader.WebGl)
            return;
        _friend = friend;
        // A null friend hides the avatar, the level background and both names.
        if (_friend == null)
        {
            _avatar.enabled = false;
            _levelBkg.gameObject.SetActive(false);
            _firstName.enabled = false;
            _lastName.enabled = false;
        }
        else
        {
            // The level combines Act and Island. Act 2 with Island 5 gives 2*30+5-30 = 35. Results
            // below zero, as with Act 0, are clamped to 0.
            var level = _friend.Act*30 + _friend.Island - 30;
            if (level < 0)
                level = 0;
            _level.text = level.ToString();
            var socUser = VKAPI_Social.GetUser(_friend.VkUid);
            _firstName.text = socUser.FirstName;
            _lastName.text = socUser.LastName;
            _invite.enabled = false;
            if (socUser.Avatar != null)
                _avatar.sprite = socUser.Avatar;
            else
                _waitAvatar = true;
        }
    }

    private void Update()
    {
        if (_waitAvatar)
        {
            var socUser = VKAPI_Social.GetUser(_friend.VkUid);
            if (socUser.Avatar != null)
            {
                _avatar.sprite = socUser.Avatar;
                _waitAvatar = false;
            }
        }
    }
}
