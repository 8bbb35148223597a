/*
 * Runs the adventure map screen. On show it binds once to the manager's current act, parks the
 * camera spline at the target island, then routes to rewards, daily gifts, the bundle loader or
 * tutorials before refreshing the HUD and any pending story. Adventure clicks store the chosen ID,
 * next star tier and island in static fields and open the info screen. FixedUpdate eases the
 * camera toward _flyPos until it arrives or the player drags.
 */
using UnityEngine;
using UnityEngine.UI;

class Adventures : GuiScreen {
	
	ActView 			_curAct;
	CameraIsland		_camera;
	/// <summary>
	/// Target spline position for the camera flight; FixedUpdate treats values at or below -0.5 as
	/// no flight and sets -1 when a flight ends.
	/// </summary>
	float				_flyPos = 0;
	Transform			_curChest;
	OverHUD				_arrow;
	
	Text				_goldVal;
	Text				_skullVal;
	Image				_notifyInventory;
	
	protected override void OnStart() {
		base.OnStart();
		_arrow = GetChild<OverHUD>("arrow");
		_notifyInventory = Helper.GetChild<Image>(GetButton("btn_inventory").Obj.gameObject, "ico_notification");
		_notifyInventory.gameObject.SetActive(false);
		
		_goldVal = GetChild<Text>("txt_gold_val");
		_skullVal = GetChild<Text>("txt_skull_val");
		
		if (DataLoader.WebGl) {
			GetChild<ButtonAnims>("btn_chat").gameObject.SetActive(false);
		}
	}
	
	public override void OnShow () {
		base.OnShow();
		var manager = _manager as AdventureScreenManager;
		// Runs only while _curAct is null, so the click handler is subscribed and the camera
		// placed once per act.
		if (_curAct == null && manager != null) {
			_curAct = manager.CurAct;
			_curAct.OnAdventureClick += OnAdventureClick;
			_camera = Camera.main.GetComponent<CameraIsland>();
			_curChest = _curAct.GetCurrentChest();
			_flyPos	= _curAct.GetSplinePosForIsland(AdventureScreenManager.NeedIsland);
			if (manager.LockPath) {
				_camera.SetSplineLimit(_curAct.GetSplinePosForNextBoss() + 0.033333335f);
			}
			// Position, time and day lighting are all set to the target, so the first FixedUpdate
			// finds the spline already there and starts no flight.
			_curAct.CameraSpline.SplinePos = _flyPos;
			_curAct.CameraSpline.SetCurrentTime(_flyPos, true);
			_curAct.CameraSpline.ApplyDayTime(_flyPos, false);
		}
		_camera.DragEnabled = true;
		Camera.main.farClipPlane = 500;
		_arrow.Setup(_curChest);
		if (_curChest != null) {
			var col = _curChest.GetComponent<BoxCollider>();
			if (col != null) {
				_arrow.Height = col.size.y - 1.0f;
			}
		}
		
		ScreenManager.Instance.Unit2Texture.gameObject.SetActive(false);
		
		// Routing waits for loaded data; pending chest rewards come first, then the gift tutorial,
		// then a pending bundle, and only the last two return early.
		if (DataLoader.IsLoaded) {
			if (DataStorage.UserChest.Rewards.Count > 0) {
                _manager.SwitchScreen("reward_manager unknown");
			} else {
				if (_manager.GetCurScreen() == this && Tutorial.CheckDopTutorGiftsGod()) {
					_manager.SwitchScreen("daily_reward");
					return;
				}
				if (BundleLoaderWindow.Pack != BundlePack.None) {
					_manager.SwitchScreen("loader");
					return;
				}
				Tutorial.CheckDopTutors();
				Tutorial.CheckDopTutorFirstWin();
				bool quest = false;
				// Stops at the first complete objective with no timer running, e.g. Current 5,
				// Value 5, Timer 0 sets quest.
				for (int i = 0; i < DataStorage.Objectives.Count && !quest; i++) {
					var obj = DataStorage.Objectives[i];
					quest = obj.Current >= obj.Value && obj.Timer == 0;
				}
				if (quest && !Tutorial.IsDopTutorComplete(DopTutors.DailyQuests) && !Tutorial.Instance.HaveDopTutors) {
					Tutorial.Instance.RunDopTutor(DopTutors.DailyQuests);
				}
			}
		}
		Update();
		
		ShowStory();
	}
	
	void OnAdventureClick(AdventureView adventureView) {
		var model = DataStorage.Adventures[adventureView.Adventure.ID];
		var validIsland = (_manager as AdventureScreenManager).ValidIsland;
		if (validIsland != -1 && model.Island != validIsland) {
			return;
		}
		
		BattleScreensManager.AdventureId = adventureView.Adventure.ID;
		var userAdv = System.Linq.Enumerable.FirstOrDefault(DataStorage.UserAdventures, x => x.Model.ID == BattleScreensManager.AdventureId);
		// The info screen aims at the next star tier: a record at First yields Second, and no
		// record starts at First.
		BattleScreensManager.AdventureStars = (userAdv != null ? userAdv.Stars + 1 : StaticData.AdvStars.First);
		
		AdventureScreenManager.NeedIsland = adventureView.Adventure.Island;
		
		_manager.SwitchScreen("adv_info");
	}
	
	public override void OnBtnClick (Button btn) {
		if (btn.name == "btn_inventory") {
			_manager.SwitchScreen("inventory");
		} else if (btn.name.StartsWith("btn_ship")) {
			_manager.SwitchScreen("map_ship");
		} else if (btn.name == "btn_close" || btn.name == "btn_close_bkg") {
			IslandScreenManager.StartScreen = "island";
			Helper.LoadScene("Island");
		} else if (btn.name.StartsWith("act")) {
    		int act = Helper.Parse(btn.name) + 1;
			// The current act only retargets the flight at the user's island; an earlier or
			// reached act reloads the scene at island 1, and later acts are ignored.
			if (act == AdventureScreenManager.NeedAct) {
				AdventureScreenManager.NeedIsland = DataStorage.UserProgress.Island;
				_flyPos	= _curAct.GetSplinePosForIsland(AdventureScreenManager.NeedIsland);
			} else if (act <= DataStorage.UserProgress.Act) {
				_curAct = null;
    			AdventureScreenManager.NeedAct = Helper.Parse(btn.name) + 1;
				AdventureScreenManager.NeedIsland = 1;
                Helper.LoadScene("Adventures");
			}
		} else if (btn.name == "btn_chat") {
				_manager.SwitchScreen("chat");
		} else if (btn.name == "btn_mail") {
				_manager.SwitchScreen("mail");
		} else if (btn.name == "btn_achiev") {
				_manager.SwitchScreen("achiev");
		} else if (btn.name == "btn_friends") {
			_manager.SwitchScreen("friend_list");
        } else if (btn.name == "btn_bank") {
            _manager.SwitchScreen("bank");
		} else if (btn.name == "btn_gold") {
			_manager.SwitchScreen("market gold");
		} else
		base.OnBtnClick(btn);
	}
	
	void Update() {
		if (!DataLoader.IsLoaded || _manager == null) {
			return;
		}
    	
		if (DataStorage.Inventory.Find(x => x.IsNew) != null) {
			_notifyInventory.gameObject.SetActive(true);
		} else {
			_notifyInventory.gameObject.SetActive(false);
		}

		// The chest arrow needs a chest, and shows only when no extra tutorial is queued or the
		// main tutorial runs.
		var isTutorShow = (!Tutorial.Instance.HaveDopTutors || Tutorial.Instance.IsMainTutorial) && _curChest != null;
		_arrow.gameObject.SetActive(isTutorShow);
		
		if (_manager.GetCurScreen() == this && Tutorial.CheckDopTutorGiftsGod()) {
			_manager.SwitchScreen("daily_reward");
		}
		
		_goldVal.text = DataStorage.UserRes.Gold.ToString();
		_skullVal.text = DataStorage.UserRes.Real.ToString();
	}
	
	void FixedUpdate() {
		// A flight runs only while a target is set and the spline is more than 0.001 away; a drag
		// cancels it by clearing the target.
		if (_curAct != null && _flyPos > -0.5f && !Helper.IsEqual(_curAct.CameraSpline.SplinePos, _flyPos, 0.001f)) {
			if (_camera.IsDragging) {
				_flyPos = -1;
				return;
			}
			// Each step covers 3 × dt of the remaining gap, e.g. gap 0.1 at dt 0.02 moves 0.006;
			// the flight ends once a step is under 0.0002.
			var delta = (_flyPos - _curAct.CameraSpline.SplinePos) * 3 * Time.fixedDeltaTime;
			_curAct.CameraSpline.SplinePos += delta;
			if (Mathf.Abs(delta) < 0.0002f) {
				_flyPos = -1;
			}
		}
	}
	
	void ShowStory() {
		// ForStory holds an adventure ID and is cleared before showing, so the story plays once.
		if (AdventureScreenManager.ForStory > 0) {
			var model = DataStorage.Adventures[AdventureScreenManager.ForStory];
			AdventureScreenManager.ForStory = 0;
			StoryLine.ShowStoryFor(model.Act, model.Island);
		}
	}
}
