/*
 * Shows or hides the child "ico_notification" every frame, depending on whether the data for Type
 * has something pending. Nothing is shown until DataLoader.IsLoaded is true, and types with no
 * case stay false. HaveNotif reads back the icon's current state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class NotifButton : ExtMonoBeh
{
    public NotifButtonType Type;
    private Image _notif;

    private void Awake()
    {
        _notif = GetChild<Image>("ico_notification");
    }

    private void Update()
    {
        UpdateIcon();
    }

    public void UpdateIcon()
    {
        bool haveNotif = false;

        if (DataLoader.IsLoaded)
        {
            switch (Type)
            {
                case NotifButtonType.Mail:
                    // Checks for any mail that is still unread.
                    haveNotif = DataStorage.UserMails.FirstOrDefault(x => x.Read == false) != null;
                    break;
                case NotifButtonType.Friends:
                    if (DataStorage.UserFriends != null)
                    {
                        // The friends list can be null. A match is an entry in Invite state that
                        // also has IsMeFriend set.
                        haveNotif = DataStorage.UserFriends.FirstOrDefault(x => x.UserState == StaticData.FriendState.Invite && x.IsMeFriend) != null;
                    }
                    break;
                case NotifButtonType.Objectives:
                    // Checks for an objective whose Current has reached Value while its Timer is
                    // 0.
                    haveNotif = DataStorage.Objectives.FirstOrDefault(x => x.Current >= x.Value && x.Timer == 0) != null;
                    break;
                case NotifButtonType.Achievs:
                    // Checks for an achievement that is not Done but whose Value has reached its
                    // model's target.
                    haveNotif = DataStorage.UserAchievs.FirstOrDefault(x => !x.Done && x.Value >= x.Model.Value) != null;
                    break;
            }
        }

        if (_notif != null)
        {
            _notif.gameObject.SetActive(haveNotif);
        }
    }

    public bool HaveNotif 
    {
        get 
        {
            // Reflects the last UpdateIcon result, and is false when there is no icon child.
            return _notif != null ? _notif.gameObject.activeSelf : false;
        }
    }
}
