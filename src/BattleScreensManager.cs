/*
 * Runs a battle scene: OnStart registers the placement, battle and crew-manager screens, and then
 * OnUpdate steps a four-phase preloader that waits for data, loads the island prefab and calls
 * FinalInit. FinalInit picks the battle grid, builds BattleData from static fields that are set
 * before the scene loads (Arena, PvpCrew, EncounterId, BossMode, AdventureId), loads the
 * controller and opens the first screen. The placement window starts the fight through
 * StartBattle, after which the controller is driven from OnUpdate and FixedUpdate. When the
 * controller reports a finish, the result is sent to the server and its answer leads to either the
 * win-and-reward path or the lose screen.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using utils;

[System.Serializable]
class BattleScreensManager : ScreenManager {
	private BattleController _controller = new BattleController();
	/// <summary>
	/// Static mirror of the instance controller, assigned in OnStart and cleared in DoCleanup.
	/// </summary>
	public static BattleController Controller;
	public AudioSource Music;
	
	public static string	AdvScenePrefub = "battle_grid0";
	public static string	BattleGrid = "battle_grid0";
	
	public int				TestUnitId;
	public static int		EncounterId;
	public static int		AdventureId = 89;
	public static StaticData.AdvStars	AdventureStars = StaticData.AdvStars.First;

	public static StaticData.BattleDiff	BattleDiff;

	public static JSONNode	PvpCrew;
	public static JSONArray	EncounterCrew;
	public static string	BattleMode;
	public static JSONNode	Arena;
    public static int       ArenaStartTimer;

	/// <summary>
	/// When set, a finished battle skips the server command and goes straight to OnResultReseive
	/// with a null answer.
	/// </summary>
	public static bool		TestRun;
	public static bool		BossMode;
	public static int		SessionBattleCount;

	[Range(0f, 2f)]
	public float TimeScale = 1.27f;
	public float GCD = 3f;

    public static bool IsTutorAdv { get { return (AdventureId == 151 || AdventureId == 152 || AdventureId == 153); } }

    /// <summary>
    /// True when data was not yet loaded at OnStart; FinalInit then takes the scene and grid from
    /// the adventure's static data.
    /// </summary>
    private bool _needStartAdv = true;

	private BattleCamera _camera;
	private CameraRotate _rotCamera;
	private CameraZoom _zoomCamera;

	private BattleField	_field;

	public	CrewPlacementScreen	PlacementWnd;
	public	BattleScreen		BattleWnd;
	public	CrewManagerWindow	CrewManager;
	public	TutorArrowView		TutorialArrow;

	private bool		_battleResult = false;

	[HideInInspector]
	public	GameObject	Island;

    /// <summary>
    /// Preloader step counter: even values wait for DataLoader, 1 loads the island, 3 runs
    /// FinalInit, and values above 3 mean loading is done.
    /// </summary>
    private int _preloaderPhase;

    private BattleLocView _location;

	protected override void OnStart() {
		base.OnStart();

		Controller = _controller;

        _needStartAdv = !DataLoader.IsLoaded;

		Preloader.gameObject.SetActive(true);

		// A TimeScale equal to 1, as judged by Helper.IsEqual, is replaced by the 1.27 default.
		if (Helper.IsEqual(TimeScale, 1)) {
			TimeScale = 1.27f;
		}
		PlacementWnd.Visible = true;
		Add("placement", PlacementWnd);
		PlacementWnd.Controller = _controller;
		
		BattleWnd.Visible = true;
		Add("battle", BattleWnd);
		BattleWnd.Controller = _controller;
		
		CrewManager.Visible = true;
		Add("crew_manager", CrewManager);

		SessionBattleCount++;
	}

	/// <summary>
	/// Resets TimeScale to 1. A win stores the answer for ShowReward and shows the win view. A loss
	/// sets up the end_lose screen and switches to it after a 1.5 second timer.
	/// </summary>
	private void OnResultReseive(JSONNode answer) {
		TimeScale = 1f;
		if (_battleResult) {
			_answer = answer;
			BattleWnd.ShowWin(_answer);
		} else {
			EndLoseScreen wnd = GetScreen<EndLoseScreen>("end_lose");
			wnd.Setup(answer);
            TimersManager.Add(new EasyTimer(1.5f, OnFinishDelay));
		}
	}

    /// <summary>
    /// Merges the stored answer into DataStorage, hands it to the reward screen, then switches
    /// screens through OnFinishDelay.
    /// </summary>
    public void ShowReward() {
		UpdateUserFromAnswer();
		
		RewardManagerScreen wnd = GetScreen<RewardManagerScreen>("reward_manager");
		wnd.Setup(_answer);
        OnFinishDelay();
    }

    private JSONNode _answer;

    /// <summary>
    /// Does nothing when no answer was stored. Otherwise crew, progress and boss state are updated
    /// before resource timers.
    /// </summary>
    private void UpdateUserFromAnswer() {
		if (_answer != null) {

			UpdateCrew();
			UpdateProgress();
            UpdateBigBoss();
			
			DataStorage.UserRes.UpdateTimers(_answer["UserRes"]);
		}
	}

	/// <summary>
	/// Each returned unit replaces any stored unit with the same Idx, or is appended if none
	/// exists.
	/// </summary>
	private void UpdateCrew() {
		JSONArray crew = _answer.GetArray("ShipCrew");
		for (int i = 0; i < crew.Count; i++) {
			UserData.UserUnit unit = UserData.UserUnit.FromJson(crew[i]);
			UserData.UserUnit u = DataStorage.UserUnits.Find(x => x.Idx == unit.Idx);
			if (u != null) {
				DataStorage.UserUnits.Remove(u);
			}
			DataStorage.UserUnits.Add(unit);
		}
	}

	/// <summary>
	/// Progress is flattened as (Act-1)*30+Island, so Act 2 Island 5 gives 35. The progression
	/// events fire only when this value grows after the update, and they carry the old value.
	/// </summary>
	private void UpdateProgress() {

		if (AdventureId > 0) {
			int oldProgress = (DataStorage.UserProgress.Act - 1) * 30 + DataStorage.UserProgress.Island;
			DataStorage.UserProgress.Update(_answer["UserProgress"]);
			if (oldProgress < (DataStorage.UserProgress.Act - 1) * 30 + DataStorage.UserProgress.Island) {
				Helper.AnaliticsEvent("progression", "adventure", "" + oldProgress, 0);

                AdventureScreenManager.NeedAct = DataStorage.UserProgress.Act;
                AdventureScreenManager.NeedIsland = DataStorage.UserProgress.Island;
                AdventureScreenManager.ForStory = AdventureId;

				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "adventure", "" + oldProgress, string.Empty, 0);
				Facebook.Unity.FB.LogAppEvent("complete_campaign_level_" + oldProgress);
				// The extra tracker event is sent only for old progress 5, 10, 20 or 40.
				if (oldProgress == 5 || oldProgress == 10 || oldProgress == 20 || oldProgress == 40) {
					Kochava.Tracker.SendEvent("complete_campaign_level_" + oldProgress);
				}
			} else {
                // When progress did not advance, the adventure screen is pointed back at the
                // island of the adventure just played.
                StaticData.AdventureModel adventure = DataStorage.Adventures[AdventureId];
                AdventureScreenManager.NeedIsland = adventure.Island;
			}
		} else {
			DataStorage.UserProgress.Update(_answer["UserProgress"]);
			if (EncounterId > 0) {
				Helper.AnaliticsEvent("progression", "encounters", "win:encounter:" + EncounterId, 0);
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "encounters", "" + EncounterId, string.Empty, 0);
			} else if (BossMode) {
				Helper.AnaliticsEvent("progression", "bigboss", "win:" + DataStorage.UserBoss.Boss.Title + DataStorage.UserBoss.Boss.Order, 0);
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "bigboss", DataStorage.UserBoss.Boss.Title + DataStorage.UserBoss.Boss.Order, 0);
            }
        }

		UserData.UserAdventure userAdv = UserData.UserAdventure.FromJson(_answer["UserAdventure"]);
		if (userAdv != null) {
			// Any earlier record for the same adventure model is dropped, so exactly one remains.
			DataStorage.UserAdventures.RemoveAll(x => x.Model.ID == userAdv.Model.ID);
			DataStorage.UserAdventures.Add(userAdv);
		}

        CmdBuildingUpgrade.AddNewUserSupports(UserData.UserBuilding.Armory.Level);

        JSONNode enc = _answer["UserEncounter"];
		if (enc != null) {
			// Encounters are matched by their Encounter number. A known one is updated and its
			// Crew cleared, and an unknown one is added.
			UserData.UserEncounter e = DataStorage.UserEncounters.FirstOrDefault(x => x.Encounter == enc.GetInt("Encounter", 0));
			if (e == null) {
				DataStorage.UserEncounters.Add(UserData.UserEncounter.FromJson(enc));
			}
			else {
				e.Update(enc);
                e.Crew = null;
			}
		}
	}

    private void UpdateBigBoss() {
        JSONNode bigboss = _answer["Bigboss"];
        if (bigboss != null) {
            int boss = bigboss.GetInt("Boss", 0);
            // A boss value of 0 or below (a missing Boss key reads as 0) clears the user's boss.
            if (boss <= 0) {
                DataStorage.UserBoss = null;
            } else {
                DataStorage.UserBoss.Update(bigboss);
            }
		}
    }

    private void OnFinishDelay() {
        BattleWnd.Visible = false;
		// The result flag chooses between the reward and lose screens. An interstitial ad follows
		// only outside the main tutorial.
		SwitchScreen(_battleResult ? "reward_manager" : "end_lose", null);

		if (!Tutorial.Instance.IsMainTutorial) {
			AdsManager.ShowInter();
		}
    }

	/// <summary>
	/// Returns an already registered screen first. The sample prefab is looked up in the scene
	/// storage, then in resources. Only "spoken_head" is cloned here, onto TopCanvas, and given the
	/// controller; every other name goes to the base implementation.
	/// </summary>
	protected override GuiScreen CreateScreen(string screenName, GameObject sample = null) {
		if (Screens.ContainsKey(screenName)) {
			return Screens[screenName];
		}

		GuiScreen s = null;
		if (sample == null) {
			sample = FindScreenInStorage(screenName);
			if (sample == null) {
				sample = ResourcesStorage.GetScreen(screenName);
			}
		}

		if (sample != null) {
			if (screenName == "spoken_head") {
				SpokenHead p = Helper.Clone<SpokenHead>(sample, TopCanvas);
				if (p != null) {
					p.Controller = _controller;
					s = p;
				}
			}
		}

		if (s != null) {
			s.name = screenName;
            Add(screenName, s);
			return s;
		}

		return base.CreateScreen(screenName, sample);
	}

	/// <summary>
	/// Adventures 152, 151 and 153 field only the first ship's captain at a fixed cell and return
	/// early. Adventure 24 rebuilds the tutorial units and then falls through to the normal path.
	/// </summary>
	private void FillUserCrew(BattleData bd) {

		if (AdventureId == 24) {
			GenerateTutorialCrews();
		} else if (AdventureId == 152) {
			UserData.UserShip ship = DataStorage.UserShips[0];
			bd.UserCrew.Add(new CrewModel(ship.GetCaptain()));
			bd.UserCrew[0].Unit.Pos = 370;
			return;
		} else if (AdventureId == 151) {
			UserData.UserShip ship = DataStorage.UserShips[0];
			bd.UserCrew.Add(new CrewModel(ship.GetCaptain()));
			bd.UserCrew[0].Unit.Pos = 370;
			return;
		} else if (AdventureId == 153) {
			UserData.UserShip ship = DataStorage.UserShips[0];
			bd.UserCrew.Add(new CrewModel(ship.GetCaptain()));
			bd.UserCrew[0].Unit.Pos = 7;
			return;
		}

		// A nonzero TestUnitId replaces the whole player crew with that single unit model.
		if (TestUnitId == 0) {

			UserData.UserShip ship = DataStorage.UserShips[0];

			foreach (UserData.UserUnit item in DataStorage.UserUnits) {
				if (item.Ship == ship.Idx) {
					CrewModel cm = new CrewModel(item);
                    if (AdventureId != 24) {
                        // Positions stored for this grid by StartBattle are restored here, except
                        // in adventure 24, which keeps the positions set by GenerateTutorialCrews.
                        cm.Unit.Pos = Options.Instance.GetUnitPoses(BattleGrid, item.Idx);
                    }
					bd.UserCrew.Add(cm);
				}
			}

			// A boss friend's captain joins with Pos -1 and the Friend flag.
			if (BossMode && DataStorage.UserBoss.Friend != null) {
				CrewModel cm = new CrewModel(DataStorage.UserBoss.Friend.Captain);
				cm.Unit.Pos = -1;
				cm.Unit.Friend = true;
				bd.UserCrew.Add(cm);
			}

			foreach (UserData.UserSupport item in DataStorage.UserSupports) {
				if (item.Ship == ship.Idx) {
					bd.UserCrew.Add(new CrewModel(item));
				}
			}
		} else {
			bd.UserCrew.Add(new CrewModel(new UserData.UserUnit() {Model = DataStorage.Units[TestUnitId] }));
		}
	}

	/// <summary>
	/// CrewID serves as both the unit Idx and the model key. A missing Position reads as -1, and
	/// missing gear reads as 0. Support entries are bare model ids, each given its full Capacity.
	/// </summary>
	private void FillPvpCrew(BattleData bd) {
		JSONArray units = PvpCrew.GetArray("EnemyCrew");
		for (int i = 0; i < units.Count; i++) {
			UserData.UserUnit unit = new UserData.UserUnit() {
				Idx = units[i].GetInt("CrewID", 0),
				Model = DataStorage.Units[units[i].GetInt("CrewID", 0)],
				Pos = units[i].GetInt("Position", -1),
				MainHand = units[i].GetInt("MainHand", 0), 
				OffHand = units[i].GetInt("OffHand", 0), 
				Pet = units[i].GetInt("Pet", 0), 
				Cloth = units[i].GetInt("Cloth", 0), 
			};
			bd.EnemyCrew.Add(new CrewModel(unit));
		}
		units = PvpCrew.GetArray("Support");
		for (int i = 0; i < units.Count; i++) {
			UserData.UserSupport sup = new UserData.UserSupport();
			sup.Model = DataStorage.Supports[units[i].AsInt];
			sup.Count = sup.Model.Capacity;
			bd.EnemyCrew.Add(new CrewModel(sup));
		}
	}

	/// <summary>
	/// Each entry is a unit model id, reused as the Idx, and the units get default equipment and
	/// position.
	/// </summary>
	private void FillEncounterCrew(BattleData bd) {
		for (int i = 0; i < EncounterCrew.Count; i++) {
			UserData.UserUnit unit = new UserData.UserUnit();
			unit.Model = DataStorage.Units[EncounterCrew[i].AsInt];
			unit.Idx = unit.Model.ID;
			bd.EnemyCrew.Add(new CrewModel(unit));
		}
	}

    /// <summary>
    /// Takes only the rows for the current adventure and star level. Unit rows carry their own
    /// equipment and position, supports get full capacity, and traps keep their position; any other
    /// type is skipped.
    /// </summary>
    private void FillAdventureCrew(BattleData bd) {
		List<StaticData.AdventureCrewModel> crew = DataStorage.AdventuresCrew.Values.Where(x => x.Adventure == AdventureId && x.Stars == AdventureStars).ToList();
		foreach (var item in crew) {
			if (item.Type == StaticData.CrewType.Unit) {
				UserData.UserUnit unit = new UserData.UserUnit() {
					Model = DataStorage.Units[item.CrewID], 
					Idx = item.ID, 
					MainHand = item.MainHand, 
					OffHand = item.OffHand, 
					Cloth = item.Cloth, 
					Pet = 0,
					Pos = item.Pos 
				};
				bd.EnemyCrew.Add(new CrewModel(unit));
			} else if (item.Type == StaticData.CrewType.Support) {
				UserData.UserSupport sup = new UserData.UserSupport();
				sup.Model = DataStorage.Supports[item.CrewID];
				sup.Count = sup.Model.Capacity;
                bd.EnemyCrew.Add(new CrewModel(sup));
			}
            else if (item.Type == StaticData.CrewType.Trap) {
                TrapModel trap = DataStorage.Traps[item.CrewID];
				bd.EnemyCrew.Add(new CrewModel(trap, item.Pos));
            }
		}
	}

    /// <summary>
    /// Uses the crew rows of the current boss. Rows typed None are skipped, and the rest enter with
    /// no equipment and with their crew type.
    /// </summary>
    private void FillBossCrew(BattleData bd) {
        int boss = DataStorage.UserBoss.Boss.ID;
        List<BigBossCrew> crew = DataStorage.BigBossCrew.Values.Where(x => x.Boss == boss).ToList();
        foreach (var item in crew) {
            if (item.Type != StaticData.BigBossCrewType.None) {
                UserData.UserUnit unit = new UserData.UserUnit() {
                    Model = DataStorage.Units[item.Unit], 
                    Idx = item.ID, 
                    MainHand = 0, 
                    OffHand = 0, 
                    Cloth = 0, 
                    Pet = 0,
                    Pos = item.Position,
                    BossCrewType = item.Type
                };
                bd.EnemyCrew.Add(new CrewModel(unit));
            }
        }
    }


	/// <summary>
	/// With an Arena set, the data stays empty. Otherwise the player crew is filled, and the
	/// enemies come from the first match of PvP, encounter, boss or adventure. A test unit gets no
	/// enemies.
	/// </summary>
	private BattleData GetBattleData() {
		BattleData ret = new BattleData();

		if (Arena == null) {

			FillUserCrew(ret);

			if (TestUnitId == 0) {
                if (PvpCrew != null) {
                    FillPvpCrew(ret);
                }
				else if (EncounterId > 0) {
					FillEncounterCrew(ret);
				}
				else if (BossMode) {
					FillBossCrew(ret);
				}
				else if (AdventureId > 0) {
					FillAdventureCrew(ret);
				}
                
			}

		}

	
		return ret;
	}

	private void LoadIsland() {
		
		_field = Helper.GetRootObject<BattleField>();

        // The island is instantiated only in the "arena_adv" scene. With bundles, any scene name
        // containing "_pvp" shares the "battle_pvp" bundle; without them, the prefab is read from
        // the Islands folder.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "arena_adv") { 
            string preffab;
            if (BuildSettings.UseBundles) {
                preffab = (AdvScenePrefub.Contains("_pvp")) ? "battle_pvp" : AdvScenePrefub;
                            
            } else {
                preffab = "Islands/" + AdvScenePrefub;
            }
        
            GameObject prefab = ResourcesStorage.GetBundlePrefab(preffab, AdvScenePrefub);
		    Island = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (BuildSettings.UseBundles) {
                Helper.HackBundleMaterials(Island);
            }


            if (Island != null) {    
		        _location = Island.GetComponent<BattleLocView>();
            } 
        }

        // Resets the global sound-effect counter before the battle loads.
        FxSwitcherBase.NumSfxes = 0;
	}

	private void FinalInit() {

		// Adventure 24 and the tutorial adventures always use their own grid. Others fall back to
		// default_adv, or to default_boss or default_pvp for boss, arena and PvP fights, only when
		// no grid is set.
		if (AdventureId == 24 || IsTutorAdv) {
			BattleGrid = DataStorage.Adventures[AdventureId].BattleGrid;
		}
        if (!BossMode && Arena == null && PvpCrew == null) {
            if (string.IsNullOrEmpty(BattleGrid)) {
                BattleGrid = "default_adv";
            }
        } else {
            if (string.IsNullOrEmpty(BattleGrid)) {
			    BattleGrid = BossMode ? "default_boss" : "default_pvp";
		    }
        }

		_field.Load(BattleGrid);

		// Outside the main tutorial, the result goes to OnResultReseive, directly on a test run or
		// through CmdBattleFinish. During the main tutorial it is sent only in the ResIsland,
		// SecondAdv and ThirdAdv phases, read from user prefs with Start as the default.
		_controller.OnFinish += delegate (bool b) {
			_battleResult = b;
			if (Tutorial.Instance == null ||  !Tutorial.Instance.IsMainTutorial) {
				if (TestRun) {
					OnResultReseive(null);
				} else {
					CmdBattleFinish battleFinish = new CmdBattleFinish(BattleMode, OnResultReseive);
					battleFinish.DoIt();
                }
			}
			else {
				string phase = DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString());
				if (phase == TutorPhase.ResIsland.ToString() || phase == TutorPhase.SecondAdv.ToString() || phase == TutorPhase.ThirdAdv.ToString()) {
					CmdBattleFinish battleFinish = new CmdBattleFinish(BattleMode, OnResultReseive);
					battleFinish.DoIt();
				}
			}
		};

		if (Music != null) {
			SoundController.PlayMusic(Music.clip.name, Music.GetComponent<AudioSource>());
		}

		_camera = Camera.main.GetComponent<BattleCamera>();
		_rotCamera = _camera.GetComponent<CameraRotate>();
		_zoomCamera = _camera.GetComponent<CameraZoom>();
		PlacementWnd.OnStartBattle += StartBattle;
		PlacementWnd.Field = _field;
		PlacementWnd.Field.gameObject.SetActive(false);
		
		string initScreen;
		// With no mode set, no battle is loaded and an empty screen name is passed on. The PvP
		// placement argument adds the opponent's name and division.
		if (EncounterId == 0 && AdventureId == 0 && PvpCrew == null && Arena == null) {
			initScreen = "";
		} else if (Arena != null) {
			LoadBattle();
			initScreen = "battle";
		} else if (PvpCrew != null) {
			Helper.SetRandomize(UnityEngine.Random.Range(0, int.MaxValue));
			LoadBattle();
			initScreen = "placement " + PvpCrew.GetKey("Name", string.Empty) + " " + PvpCrew.GetInt("Division", 0);
		} else if (EncounterId > 0) {
			Helper.SetRandomize(UnityEngine.Random.Range(0, int.MaxValue));
			LoadBattle();
			initScreen = "placement";
		} else if (_needStartAdv && AdventureId > 0) {
			TestRun = true;
			BattleScreensManager.AdvScenePrefub = DataStorage.Adventures[AdventureId].Scene;
            BattleScreensManager.BattleGrid = DataStorage.Adventures[AdventureId].BattleGrid;
            Helper.SetRandomize(UnityEngine.Random.Range(0, int.MaxValue));
			LoadBattle();
			initScreen = "placement";
		} else {
			Helper.SetRandomize(UnityEngine.Random.Range(0, int.MaxValue));
			LoadBattle();
			initScreen = "placement";
		}

		PlacementWnd.InitUnits();

        // Unit bundles are cleared, and non-bundle unit assets are loaded when either team has
        // supports.
        ResourcesStorage.ClearUnitsBundles();

        if (_controller.PlayerTeam.SupportCount > 0 || _controller.EnemyTeam.SupportCount > 0) {
            ResourcesStorage.LoadUnitsNoneBundle();
        }

		SwitchScreen(initScreen);

		// Outside arena and the main tutorial, owning any support opens the crew manager on top of
		// the first screen.
		if (Arena == null) {
			if (!Tutorial.Instance.IsMainTutorial) {
				if (DataStorage.UserSupports.Count > 0) {
					SwitchScreen("crew_manager");
				}
			}
		}

		AdsManager.HaveVideo();
	}

	/// <summary>
	/// Returns true while loading is still under way, which makes OnUpdate skip the battle update.
	/// From 0, a loaded DataLoader moves through 1 (island) and 2 (wait again) to 3 (FinalInit),
	/// then 4, where the preloader object is destroyed and false is returned from then on.
	/// </summary>
	private bool UpdatePreloader() {
        if (_preloaderPhase > 3) {
            return false;
        }
		if (_preloaderPhase % 2 == 0) {
			if (DataLoader.IsLoaded) {
                Preloader.SetProgress(_preloaderPhase += 1);
			}
			return true;
        } else {
			if (_preloaderPhase == 3) {
				FinalInit();
                _preloaderPhase += 1;
                DestroyImmediate(Preloader.gameObject);
			} else if (_preloaderPhase == 1) {
				LoadIsland();
                _preloaderPhase += 1;
			}
            return true;
		}
    }

	protected override void OnUpdate() {
		base.OnUpdate();

		// Pausing sets a near-zero time scale instead of stopping time outright.
		Time.timeScale = IsPaused ? 0.0001f : TimeScale;

		if (UpdatePreloader()) {
			return;
		}

		// The controller is not advanced while paused or while a fullscreen screen is current.
		if (!GetCurScreen().IsFullscreen && !IsPaused) {
			_controller.Update();
		}
        
	}

    private void FixedUpdate() {
        if (_controller != null) {
            _controller.DoFixedUpdate();
        }
    }

	protected override void OnSwitchScreen(string switchArgs) {
		base.OnSwitchScreen(switchArgs);

		if (CurScreen != null) {
			// Camera dragging is allowed only on the battle and placement screens. Fullscreen
			// screens shrink the far clip plane from 90 to 5.
			Camera.main.GetComponent<BattleCamera>().DragEnabled = (CurScreen.name == "battle" || CurScreen.name == "placement");
			Camera.main.farClipPlane = CurScreen.IsFullscreen ? 5 : 90;
		}
	}

	/// <summary>
	/// The mode string follows the priority arena, pvpa, encounters, bigboss, adventure, and it is
	/// what CmdBattleFinish sends. Arena battles get no placement setup.
	/// </summary>
	private void LoadBattle() {

		if (Arena != null) {
			BattleMode = "arena";
		} else if (PvpCrew != null) {
			BattleMode = "pvpa";
		} else if (EncounterId > 0) {
			BattleMode = "encounters";
		} else if (BossMode) {
			BattleMode = "bigboss";
		} else {
			BattleMode = "adventure";
		}

		_controller.Load(GetBattleData(), _field);

		if (Arena == null) {
			PlacementWnd.SetupTeam(_controller);
		}
        
		BattleWnd.Setup();
	}

	private void StartBattle() {

        // Global cooldowns are cleared first.
        AbilityController.GlobalCooldown.Clear();

        // When the field asks for it outside the main tutorial, each player unit's cell is saved
        // per grid and crew id, so that FillUserCrew can restore it next time.
        if (_field.NeedStorePosition && !Tutorial.Instance.IsMainTutorial) {
            foreach (var item in _controller.PlayerTeam.GetUnit()) {
                int idx = _field.GetUnitItemIdx(item.View);
                Options.Instance.StoreUnitPos(BattleGrid, item.CrewId, idx);
            }
            Saver.DoSave();
        }

		if (_location != null) {
			_location.StartLive();
		}

        _controller.Start();
	}

    /// <summary>
    /// Rebuilds the first ship's supports from DataStorage and refreshes the battle window.
    /// </summary>
    public void UpdateSupports() {
        UserData.UserShip ship = DataStorage.UserShips[0];
        List<CrewModel> supports = new List<CrewModel>();
        foreach (UserData.UserSupport item in DataStorage.UserSupports) {
			if (item.Ship == ship.Idx) {
				supports.Add(new CrewModel(item));
			}
		}

        _controller.PlayerTeam.UpdateSupports(supports);
        BattleWnd.Setup();
	}

	/// <summary>
	/// Releases the controller and both teams, removes the camera's ground object and drops the
	/// window references. After this, FixedUpdate's null check stops the controller calls.
	/// </summary>
	public override void DoCleanup() {
        base.DoCleanup();

		Controller = null;
        AbilityController.GlobalCooldown.Clear();
        _controller.PlayerTeam.DoCleanup();
        _controller.EnemyTeam.DoCleanup();
		_controller = null;

		BattleCamera cam = Camera.main.GetComponent<BattleCamera>();
		if (cam != null) {
			DestroyImmediate(cam.Ground);
			cam.Ground = null;
		}

		PlacementWnd = null;
		BattleWnd = null;
		CrewManager = null;

		TelegraphStorage.Instance.CleanUp();
	}

	/// <summary>
	/// Moves the user's units with models 1 and 6 to fixed cells. Idx 500–504 are removed before
	/// they are re-added, so repeated runs do not duplicate them; the five new units are placed on
	/// ship 1 at fixed cells.
	/// </summary>
	private void GenerateTutorialCrews() {
        UserData.UserUnit user1 = DataStorage.UserUnits.FirstOrDefault(x => x.Model.ID == 1);
        if (user1 != null) {
            user1.Pos = 158;
        }
		UserData.UserUnit user2 = DataStorage.UserUnits.FirstOrDefault(x => x.Model.ID == 6);
        if (user2 != null) {
            user2.Pos = 220;
        }

        DataStorage.UserUnits.RemoveAll(x => x.Idx >= 500 && x.Idx <= 504);
        DataStorage.UserUnits.Add(new UserData.UserUnit() { Model = DataStorage.Units[19], Ship = 1, Idx = 500, Pos = 198 });
		DataStorage.UserUnits.Add(new UserData.UserUnit() { Model = DataStorage.Units[2], Ship = 1, Idx = 501, Pos = 260 });
		DataStorage.UserUnits.Add(new UserData.UserUnit() { Model = DataStorage.Units[48], Ship = 1, Idx = 502, Pos = 300 });
		DataStorage.UserUnits.Add(new UserData.UserUnit() { Model = DataStorage.Units[66], Ship = 1, Idx = 503, Pos = 160 });
		DataStorage.UserUnits.Add(new UserData.UserUnit() { Model = DataStorage.Units[67], Ship = 1, Idx = 504, Pos = 80 });
	}
}
