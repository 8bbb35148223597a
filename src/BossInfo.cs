/*
 * Shows the user's big boss: crew health, try buttons, day-dependent rewards, the chosen helper
 * friend and a countdown to the next fight day. _popupMode remembers the open popup so OnShow,
 * which reruns ShowBoss, can reopen it after returning from another screen. Battle, paid try and
 * rewarded video each send boss commands, and the paid path refreshes the view between buying and
 * starting. Update advances the day countdown and, once the try timer passes, refills tries
 * locally and requests a boss sync.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

class BossInfo : GuiScreen {
	
	Text						_bossDay;
	Text						_bossRewardDay;
	Text						_bossTime;
	Image						_dayIcon;

	Image						_bossIcon;
	Image						_bossHealthBar;
	Text						_bossHealthVal;
	Text						_bestLevel;
	Text						_bossName;
	BossCrewItem				_crewSample;

	GameObject					_speedup;
	GameObject					_speedupVad;
	GameObject					_battle;
	Text						_speedupPrice;
	
	Image						_friendAvatar;
	Image						_friendPlus;
	Image						_friendLevelBkg;
	Text						_friendLevelVal;
	
	UserData.UserBoss			_boss;

    readonly RewardItem[]       _rewards = new RewardItem[3];           // for normal day
    readonly RewardItem[]       _allRewards = new RewardItem[3 * 3];    // for popup
    readonly List<BossCrewItem> _crewPool = new List<BossCrewItem>();
	
    int                         _dayTimer = 0;
    /// <summary>
    /// 0 is the main boss node, 1 the rewards popup, 2 the info popup.
    /// </summary>
    int							_popupMode = 0;

	protected override void OnStart() {
		base.OnStart();
		_bossDay = GetChild<Text>("txt_day");
		_bossRewardDay = GetChild<Text>("txt_day_reward");
		_bossTime = GetChild<Text>("txt_time");
		
		_dayIcon = GetChild<Image>("time_boss");
		
		_bossIcon = GetChild<Image>("boss_icon");
		_bossHealthBar = GetChild<Image>("hp_bar");
		_bossHealthVal = GetChild<Text>("txt_hp");
		_bestLevel = GetChild<Text>("txt_recommended_level");
		
		_speedup = GetChild<Button>("btn_buy_real").gameObject;
		_speedupVad = GetChild<Button>("btn_battle_video").gameObject;
		_battle = GetChild<Button>("btn_battle").gameObject;
		_speedupPrice = GetChild<Text>("txt_real");
		
		for (int i = 0; i < _rewards.Length; i++) {
			_rewards[i] = GetChild<RewardItem>("item" + (i + 1));
		}
		for (int i = 0; i < _allRewards.Length; i++) {
			// Slots are named item{day}_{slot}, so index 4 maps to item2_2, the second slot of day
			// 2.
			_allRewards[i] = GetChild<RewardItem>("item" + (i / 3 + 1) + "_" + (i % 3 + 1));
		}
		_bossName = GetChild<Text>("txt_name_boss");
        _crewSample = GetChild<BossCrewItem>("item");
		_friendAvatar = GetChild<Image>("icon_friend");
		_friendPlus = GetChild<Image>("plus");
		_friendLevelBkg = GetChild<Image>("level_friend");
		_friendLevelVal = GetChild<Text>("txt_level_friend");
	}
	
	public override void OnBtnClick(Button btn) {
		if (btn.name == "btn_more") {
			_popupMode = 1;
			ShowNode("popup_rewadrs");
		} else if (btn.name == "btn_battle") {
			if (_boss.Try > 0) {
				new CmdBossStart().DoIt();
			}
		} else if (btn.name == "btn_buy_real") {
			// The discounted cost applies while discounted tries remain; too little Real shows the
			// price message instead of buying.
			bool discount = _boss.TryWithDiscount > 0;
			int real = discount ? _boss.Boss.TryWithDiscountCost : _boss.Boss.TryCost;
			if (DataStorage.UserRes.Real < real) {
				MessagesController.ShowNotEnoughtForPrice(0, 0, 0, real);
			} else {
				new CmdBossBuyTry(false).DoIt();
				// OnShow rebuilds the view after the purchase command and before the battle
				// starts.
				OnShow();
				new CmdBossStart().DoIt();
			}
		} else if (btn.name == "btn_battle_video") {
			this.ShowRewardedAd();
		} else if (btn.name == "btn_invite") {
			_manager.SwitchScreen("boss_friends");
		} else if (btn.name == "btn_close_bkg") {
			_popupMode = 0;
			ShowNode("node_boss");
		} else if (btn.name == "btn_close") {
			_popupMode = 0;
			// Closing the screen clears the chosen friend so the next visit starts without a
			// helper; closing only a popup keeps it.
			_boss.Friend = null;
			_manager.MoveScreenBack();
		} else if (btn.name == "btn_info_boss") {
			_popupMode = 2;
			ShowNode("popup_info");
		} else {
			base.OnBtnClick(btn);
		}
	}

    public void ShowRewardedAd() {
        // The video button is hidden first so it can't be pressed again while the ad plays.
        _speedupVad.gameObject.SetActive(false);
        AdsManager.ShowVideo(OnCompleteVideo);
    }

    void OnCompleteVideo() {
        Helper.AnaliticsEvent("other", "showBossRewardVideo", string.Empty);
        new CmdBossBuyTry(true).DoIt();
        new CmdBossStart().DoIt();
        // The count starts at 1 when unset; milestone events fire on the 5th, 10th, 50th and 100th
        // video before the stored count is raised.
        var watched = DataStorage.GetUserPrefs("watched_rewarded_ads", 1);
        if (watched == 5 || watched == 10 || watched == 50 || watched == 100) {
            Kochava.Tracker.SendEvent("watched_rewarded_ads_" + watched);
        }
        new CmdSetPrefs("watched_rewarded_ads", watched + 1).DoIt();
    }

    public override void OnShow() {
        base.OnShow();
        _boss = DataStorage.UserBoss;
		ShowBoss();
		if (_popupMode == 1) {
			ShowNode("popup_rewadrs");
		} else if (_popupMode == 2) {
			ShowNode("popup_info");
		}
        if (!Tutorial.IsDopTutorComplete(DopTutors.BigBoss)) {
            Tutorial.Instance.AddDopTutor(DopTutors.BigBoss);
        }
	}
	
	void ShowNode(string nodeName) {
		GetNode("popup_rewadrs").SetActive(nodeName == "popup_rewadrs");
		GetNode("popup_info").SetActive(nodeName == "popup_info");
		// Every node name except node_boss shows the background close button.
		GetNode("btn_close_bkg").SetActive(nodeName != "node_boss");
	}
	
	void ShowBoss() {
		ShowNode("node_boss");

		StaticData.UnitModel bossUnit = null;
		int maxHp = 0;
		int hp = 0;
		// The pool grows to crew size once; the boss always fills slot 0 and the other crew fill
		// slots from 1 in crew order.
		if (_crewPool.Count < _boss.Crew.Length) {
			_crewSample.Visible = true;
			for (int i = 0; i < _boss.Crew.Length; i++) {
				var crewItem = _crewSample.Clone<BossCrewItem>();
				_crewPool.Add(crewItem);
			}
			_crewSample.Visible = false;
		}
		int slave = 1;
		for (int i = 0; i < _boss.Crew.Length; i++) {
			var unit = DataStorage.BigBossCrew[DataStorage.UserBoss.Crew[i]];
			var unitModel = DataStorage.Units[unit.Unit];
			if (unit.Type == StaticData.BigBossCrewType.Boss) {
				bossUnit = unitModel;
			    ScreenManager.Instance.BaseScreen().SetRibbonKey(unitModel.Title);
				_crewPool[0].Setup(i);
			} else {
				_crewPool[slave].Setup(i);
				++slave;
			}
			// Totals cover every crew member, e.g. unit HPs 100 and 50 with current hp 40 and 50
			// show 90/150 and a 0.6 bar.
			maxHp += unitModel.HP;
			hp += _boss.Hp[i];
		}

		_bossHealthVal.text = hp + "/" + maxHp;
		_bossHealthBar.fillAmount = (float)hp / (float)maxHp;
		
		int bossLeft = _boss.Try;
        bool discount = _boss.TryWithDiscount > 0;
        _speedupPrice.text = discount ? _boss.Boss.TryWithDiscountCost.ToString() : _boss.Boss.TryCost.ToString();
		// With tries left only Battle shows; with none only the paid button, and Update may reveal
		// the video button.
		_speedup.SetActive(bossLeft == 0);
		_speedupVad.SetActive(false);
		_battle.SetActive(bossLeft > 0);

		if (bossUnit != null) {
			_bossIcon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + bossUnit.Prefub + "_boss");
			_bossName.text = Lang.Get(bossUnit.Title);
		}
		_bestLevel.text = _boss.Boss.Minlvl + " - " + _boss.Boss.Maxlvl;
		
		int day = _boss.Start > 0 ? (((UnixTimeStamp.TimeStamp - _boss.Start) / 86400) + 1) : 1;
		if (day > 3) {
			day = 3;
		}
		var reward = DataStorage.BigBossReward.Values.Where(x => x.Boss == _boss.Boss.ID).ToList();
		// pick[0] counts today's row; pick[1..3] count each day's slots, giving index
		// Try*3-3+count, so the second day-2 reward lands at 4.
		int[] pick = {0, 0, 0, 0};
		for (int i = 0; i < reward.Count; i++) {
			var rewardType = reward[i].Type;
			var rewardValue = reward[i].Value;
			if (rewardType == StaticData.RewardType.Pet) {
				rewardValue = UserData.UserEquip.GetRewardPet(rewardValue).ID;
			}
			if (reward[i].Try == day) {
				_rewards[pick[0]].Setup(rewardType, rewardValue, true);
				++pick[0];
			}
			_allRewards[pick[reward[i].Try] + reward[i].Try * 3 - 3].Setup(rewardType, rewardValue, true);
			++pick[reward[i].Try];
		}
		
		_bossDay.text = string.Format(Lang.Get("day_number"), day);
		_bossRewardDay.text = Lang.Get("day_reward_number" + day);
		// The countdown targets the end of the current day; before the boss starts (Start 0) there
		// is no timer.
		_dayTimer = _boss.Start > 0 ? _boss.Start + day * 86400 : 0;
		_bossTime.text = _dayTimer > 0 ? UnixTimeStamp.GetReadableTimeSpan(_dayTimer) : string.Empty;
		_dayIcon.gameObject.SetActive(day < 3);
		
		_friendAvatar.sprite = _boss.Friend == null ? ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty") : ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _boss.Friend.Captain.Model.Prefub);
		_friendPlus.enabled = _boss.Friend == null;
		_friendLevelBkg.gameObject.SetActive(_boss.Friend != null);
		if (_boss.Friend != null) {
			_friendLevelVal.text = _boss.Friend.Captain.Model.Level.ToString();
		}
	}
	
	void Update() {
		if (_dayIcon.gameObject.activeSelf && _dayTimer > 0) {
			_bossTime.text = UnixTimeStamp.GetReadableTimeSpan(_dayTimer);
			if (_dayTimer <= UnixTimeStamp.TimeStamp) {
				int day = 1 + (UnixTimeStamp.TimeStamp - _boss.Start) / 86400;
				if (day > 3) {
					day = 3;
				}
				_dayIcon.gameObject.SetActive(day < 3);
				_dayTimer += 86400;
			}
		}
		// When the try timer passes, both try counts refill locally, the timer moves a day on and
		// fresh boss data is requested.
		if (_boss.Trytimer > 0 && _boss.Trytimer < UnixTimeStamp.TimeStamp) {
			_boss.Try = _boss.Boss.Tries;
            _boss.TryWithDiscount = _boss.Boss.TriesWithDiscount;
			_boss.Trytimer = UnixTimeStamp.TimeStamp + 86400;
			int bossLeft = _boss.Try;
            bool discount = _boss.TryWithDiscount > 0;
            _speedupPrice.text = discount ? _boss.Boss.TryWithDiscountCost.ToString() : _boss.Boss.TryCost.ToString();
            _speedup.SetActive(bossLeft == 0);
			_speedupVad.SetActive(bossLeft == 0 && discount);
			_battle.SetActive(bossLeft > 0);
			new CmdRequestUser(UserSync.Boss).DoIt();
		}
		// With no tries but discounted ones left, the video button follows ad availability each
		// frame.
		if (_boss.Try == 0 && _boss.TryWithDiscount > 0) {
			_speedupVad.SetActive(AdsManager.HaveVideo());
		}
	}
}
