/*
 * Lists the user's friends as helper candidates for the boss fight and shows the fight day with a
 * countdown to the next one. Items are pooled clones of a hidden sample, reused across shows.
 * Choosing a friend checks tier and friendship, stores the friend on the boss record and goes
 * back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class BossFriends : GuiScreen {
	
	Text						_bossDay;
	Text						_bossTime;
	Image						_dayIcon;

    FriendHelperItem			_sample;
	UserData.UserBoss			_boss;
	
	readonly List<FriendHelperItem>		_pool = new List<FriendHelperItem>();
    int                         _dayTimer = 0;

    protected override void OnStart() {
		base.OnStart();
		_bossDay = GetChild<Text>("txt_day");
		_bossTime = GetChild<Text>("txt_time");
		_dayIcon = GetChild<Image>("time_boss");
		
		_sample = GetChild<FriendHelperItem>("item");
		GetChild<Button>("btn_info").onClick.AddListener(OnInfoClick);
	}
    void OnInfoClick() {
		ScreenManager.Instance.SwitchScreen(string.Empty);
    }
	
	public override void OnShow () {
		base.OnShow();
		_sample.Visible = true;
		int picked = 0;
		for (int i = 0; i < DataStorage.UserFriends.Count; i++) {
			if (DataStorage.UserFriends[i].UserState == StaticData.FriendState.Removed) {
				continue;
			}
			if (DataStorage.UserFriends[i].UserState == StaticData.FriendState.Ignore) {
				continue;
			}
			// Removed, ignored and captainless friends are skipped; pooled items past the picked
			// count are hidden below.
			if (DataStorage.UserFriends[i].Captain == null || DataStorage.UserFriends[i].Captain.Model == null) {
				continue;
			}
			if (picked >= _pool.Count) {
				_pool.Add(_sample.Clone<FriendHelperItem>());
                // The choice handler is subscribed only when an item is first cloned, so reuse
                // adds no duplicates.
                _pool[picked].OnChoice += OnChoiceFriend;
			}
			_pool[picked].Visible = true;
			_pool[picked].Setup(DataStorage.UserFriends[i]);
			picked++;
		}
		_sample.Visible = false;
		for (int i = picked; i < _pool.Count; i++) {
			_pool[i].Visible = false;
		}
		
		_boss = DataStorage.UserBoss;
		// Days count from boss start in 86400-second steps and cap at 3; e.g. 30 hours after start
		// gives day 2, and _dayTimer then points at start plus 2 days.
		int day = _boss.Start > 0 ? (((UnixTimeStamp.TimeStamp - _boss.Start) / 86400) + 1) : 1;
		if (day > 3) {
			day = 3;
		}
		_bossDay.text = string.Format(Lang.Get("day_number"), day);
		_dayTimer = _boss.Start > 0 ? _boss.Start + day * 86400 : 0;
		_bossTime.text = _boss.Start > 0 ? UnixTimeStamp.GetReadableTimeSpan(_dayTimer) : string.Empty;
		_dayIcon.gameObject.SetActive(day < 3);
	}
	
    void OnChoiceFriend(UserData.UserFriend friend) {
		var captain = DataStorage.UserShips[0].GetCaptain();
		// Tiers group captain levels by tens: levels 1–10 are tier 0, 11–20 tier 1; a friend in a
		// higher tier is refused.
		int tier1 = (captain.Model.Level - 1) / 10;
		
		if (tier1 < (friend.Captain.Model.Level - 1) / 10) {
			MessagesController.ShowMessage(Lang.Get("warning_higher_tier_friend"), 3.0f);
			return;
		}
		
		if (friend.UserState != StaticData.FriendState.Friend) {
			MessagesController.ShowMessage(Lang.Get("warning_friend_not_accept"), 3.0f);
			return;
		}
		
		_boss.Friend = friend;
		
		_manager.MoveScreenBack();
    }
	
	void Update() {
		if (_bossTime.gameObject.activeSelf && _dayTimer > 0) {
			_bossTime.text = UnixTimeStamp.GetReadableTimeSpan(_dayTimer);
			// Once the countdown passes, the icon is refreshed and the timer moves one day on.
			if (_dayTimer <= UnixTimeStamp.TimeStamp) {
                var day = 1 + (UnixTimeStamp.TimeStamp - _boss.Start) / 86400;
				if (day > 3) {
					day = 3;
				}
				_dayIcon.gameObject.SetActive(day < 3);
				_dayTimer += 86400;
			}
		}
	}
}
