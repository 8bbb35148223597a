/*
 * Builds the social friends strip from a template item. The first clone is an invite entry that
 * opens the VK invite box. After it comes one clone per friend in sorted order, skipping VkUid
 * "0", and then the template is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class FriendsPanel : ExtMonoBeh
{
    private SocialFriendItem _sample;
    private readonly List<SocialFriendItem> _friends = new List<SocialFriendItem>();

    // Use this for initialization
    void Awake()
    {
        _sample = GetChild<SocialFriendItem>("item");

        //Invite
        _friends.Add(_sample.Clone<SocialFriendItem>());
        _friends[0].Setup(null);
        var btn = _friends[0].GetComponent<Button>();
        btn.onClick.AddListener(OnInviteClick);

        if (DataStorage.UserFriends != null)
        {
            // Sorts DataStorage.UserFriends in place, so the shared list keeps this order
            // afterwards.
            DataStorage.UserFriends.Sort(FriendSort);
            for (int i = 0; i < DataStorage.UserFriends.Count; i++)
            {
                UserData.UserFriend friend = DataStorage.UserFriends[i];
                if (friend.VkUid == "0") continue;
                SocialFriendItem item = _sample.Clone<SocialFriendItem>();
                item.Setup(friend);
                _friends.Add(item);
            }
        }
        _sample.Visible = false;
    }

    void OnInviteClick()
    {
        APIInterface.GetInstance().VK_ShowInviteBox();
    }

    int FriendSort(UserData.UserFriend f0, UserData.UserFriend f1)
    {
        // Sorts descending by Act, then Island, then FriendId. For example, with f0.Act 5 and
        // f1.Act 3 the result is 3 - 5 = -2, so f0 comes first.
        if (f0.Act != f1.Act) return f1.Act - f0.Act;
        if (f0.Island != f1.Island) return f1.Island - f0.Island;
        return f1.FriendId - f0.FriendId;
    }
}
