/// <summary>
/// Shows the defeat screen after a lost battle, works out what a retry costs in energy, and plays
/// an energy-drain animation before it restarts the same battle. OnShow runs its body only once per
/// instance. It applies the server answer passed through Setup, then takes the price from the PvP
/// crew, the encounter or the adventure; boss battles leave the price at zero. It also sends fail
/// analytics and plays the defeat splash and sound. A restart click checks energy and sets
/// _waitStart, so that Update animates the energy bar for one second and then calls RestartBattle;
/// other buttons leave the battle for the screen that matches the battle type.
/// </summary>
internal class EndLoseScreen : GuiScreen {
    private UnityEngine.UI.Text _priceVal; 
    private UnityEngine.AudioSource _soundDefeat;
    private ButtonAnims _restartBtn;
    private UnityEngine.GameObject _tryPrice;
    private UnityEngine.UI.Image _energyVal;
    private UnityEngine.UI.Image _energyLost;
    private UnityEngine.UI.Text _energyText;
    private UnityEngine.Animator _splash;

    private int _restartPrice;
    private utils.JSONNode _answer;
    /// <summary>
    /// Timer state read by Update. A value of -1 means idle, where the bar shows current energy. A
    /// positive value is the drain countdown. A value of -10 means the restart was already sent,
    /// and Update then leaves the bar alone.
    /// </summary>
    private float _waitStart = -1;

    /// <summary>
    /// Makes OnShow skip its body when the screen is shown again, so analytics, the AdvLose
    /// increment, the splash and the sounds happen once.
    /// </summary>
    private bool _wasShowed = false;

    protected override void OnStart() {
        base.OnStart();
        _priceVal = GetChild<UnityEngine.UI.Text>("txt_price_restart");
        _soundDefeat = GetChild<UnityEngine.AudioSource>("sound_defeat");
        _restartBtn = GetChild<ButtonAnims>("btn_restart_adv");
        _tryPrice = GetChild<UnityEngine.UI.Image>("fon_price_restart").gameObject;
        _energyVal = GetChild<UnityEngine.UI.Image>("pb_energy");
        _energyLost = GetChild<UnityEngine.UI.Image>("pb_energy_lost");
        _energyText = GetChild<UnityEngine.UI.Text>("txt_energy_lost");
        _splash = GetChild<UnityEngine.Animator>("splash");
    }

    /// <summary>
    /// For the answer's UserProgress to be applied, Setup has to be called before the first OnShow;
    /// a null answer skips that update.
    /// </summary>
    public void Setup(utils.JSONNode answer) {
        _answer = answer;
    }

    public override void OnShow() {
        base.OnShow();
        if (_wasShowed) {
            return;
        }
        _wasShowed = true;

        GetNode("energy_fx").SetActive(false);
        _splash.gameObject.SetActive(true);
        _splash.Play("splashDefeat");
        
        if (_answer != null) {
            // Progress is updated here, before the adventure branch below compares the lost
            // adventure with the player's current act and island.
            DataStorage.UserProgress.Update(_answer["UserProgress"]);
        }

        _restartPrice = 0;
        if (BattleScreensManager.PvpCrew != null) {
            _restartPrice = BattleScreensManager.PvpCrew.GetInt("Energy", 0);
            // In PvP the restart button is hidden; the price read from the crew still fills the
            // price label and Update's energy preview.
            _restartBtn.gameObject.SetActive(false);
        } else {
            Tutorial.CheckDopTutorDefeat();
            
            if (BattleScreensManager.EncounterId > 0) {
                int encounter = BattleScreensManager.EncounterId;
                EncounterModel m = DataStorage.Encounters[encounter];
                _restartPrice = m.Energy;

                Helper.AnaliticsEvent("progression", "encounters", "lose:encounter:" + encounter, 0);

                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "encounters", encounter.ToString(), string.Empty, 0);
            } else if (BattleScreensManager.BossMode) {                
                DataStorage.UserBoss.Friend = null;

                Helper.AnaliticsEvent("progression", "bigboss", "lose:" + DataStorage.UserBoss.Boss.Title + DataStorage.UserBoss.Boss.Order, 0);

                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "bigboss", DataStorage.UserBoss.Boss.Title + DataStorage.UserBoss.Boss.Order, 0);
            } else {
                StaticData.AdventureModel adv = DataStorage.Adventures[BattleScreensManager.AdventureId];

                // Flattens act and island into one number, counting 30 islands per act: act 2
                // island 5 gives (2-1)*30+5 = 35.
                int adventId = (adv.Act - 1) * 30 + adv.Island;
                int currAdventId = (DataStorage.UserProgress.Act - 1) * 30 + DataStorage.UserProgress.Island;

                // Fail events are sent only when the lost adventure matches the player's current
                // progress; every adventure loss still increments AdvLose.
                if (currAdventId == adventId) {
                    Helper.AnaliticsEvent("progression", "fail_adv", adventId.ToString(), 0);

                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "adventure", adventId.ToString(), string.Empty, 0);
                }

                DataStorage.UserStats.AdvLose++;
                _restartPrice = adv.Energy;
            }                    
        }

        _priceVal.text = _restartPrice.ToString();
        // The price badge is hidden when the retry costs nothing, as in boss battles.
        _tryPrice.SetActive(_restartPrice > 0);

        if (Options.Instance.SoundsOn) {
            if (Options.Instance.MusicOn) {
                BattleScreensManager mm = _manager as BattleScreensManager;
                if (mm != null) {
                    // Tweens the battle music volume between 0.5 and 0.1, waits 9.3 s, then tweens
                    // it back between 0.1 and 0.5. This only happens with sounds and music both on
                    // and a BattleScreensManager as manager.
                    TimersManager.Add(new Tweens(transform).Volume(mm.Music, 0.5f, 0.1f, 0.3f).Wait(9.3f).Volume(mm.Music, 0.1f, 0.5f, 1));                    
                }
            }
            if (_soundDefeat != null) {
                SoundController.PlaySound(_soundDefeat.clip.name, _soundDefeat);
            }            
        }
    }

    /// <summary>
    /// Called by Update once the drain countdown ends. PvP does nothing here. Encounters and
    /// adventures send start commands carrying the same price and difficulty, and the adventure
    /// uses the first user ship. Boss mode instead reloads the Island scene on its boss screen.
    /// </summary>
    private void RestartBattle() {
        if (BattleScreensManager.PvpCrew != null) {
        } else {
            if (BattleScreensManager.EncounterId > 0) {
                new CmdEncounterStart(BattleScreensManager.EncounterId, _restartPrice, BattleScreensManager.BattleDiff).DoIt();
            } else if (BattleScreensManager.BossMode) {
                IslandScreenManager.StartScreen = "boss";
                Helper.LoadScene("Island");
            } else {
                new CmdAdventureStart(DataStorage.UserShips[0], BattleScreensManager.AdventureId, _restartPrice, BattleScreensManager.BattleDiff).DoIt();
            }
        }
    }

    public override void OnBtnClick(UnityEngine.UI.Button btn) {
        if (btn.name == "btn_restart_adv") {
            // The check uses the price set in OnShow; a player short of energy is sent to the
            // energy screen and the button stays clickable.
            if (DataStorage.UserRes.GetEnergy() < _restartPrice) {
                _manager.SwitchScreen("not_enought_energy");
            } else {
                if (BattleScreensManager.PvpCrew != null) {
                } else {
                    // Disabling the button stops a second click from starting a second restart;
                    // the one-second countdown is then run down by Update.
                    btn.interactable = false;
                    GetNode("energy_fx").SetActive(true);
                    _waitStart = 1;
                }
            }
        } else if (btn.name == "bkg_energy") {
            // Tapping the energy bar opens the energy screen unless the lost-energy bar is full,
            // within 0.001.
            if (!Helper.IsEqual(_energyLost.fillAmount, 1, 0.001f)) {
                ScreenManager.Instance.SwitchScreen("not_enought_energy");
            }
        } else {
            // While any tutorial is active, every other button returns to the Island scene.
            if (Tutorial.Instance.HaveDopTutors || Tutorial.Instance.IsMainTutorial) {
                IslandScreenManager.StartScreen = Tutorial.Instance.HaveDopTutors || Tutorial.Instance.IsMainTutorial ? "island" : "choice_event";
                Helper.LoadScene("Island");
            } else {
                if (BattleScreensManager.EncounterId > 0) {
                    // Map scenes are numbered from zero, so an encounter in act 3 loads
                    // global_map2.
                    int idx = DataStorage.Encounters[BattleScreensManager.EncounterId].Act - 1;
                    Helper.LoadScene("global_map" + idx);
                } else if (BattleScreensManager.PvpCrew != null) {
                    IslandScreenManager.StartScreen = Tutorial.Instance.HaveDopTutors ? "island" : "choice_pvp";
                    Helper.LoadScene("Island");
                } else if (BattleScreensManager.BossMode) {
                    if (DataStorage.UserBoss != null) {
                        DataStorage.UserBoss.Friend = null;
                    }
                    IslandScreenManager.StartScreen = "island";
                    Helper.LoadScene("Island");
                } else {
                    StaticData.AdventureModel adv = DataStorage.Adventures[BattleScreensManager.AdventureId];
                    // Opens the adventure map on the act and island of the adventure that was
                    // lost.
                    AdventureScreenManager.NeedAct = adv.Act;
                    AdventureScreenManager.NeedIsland = adv.Island;
                    Helper.LoadScene("Adventures");
                }
            }
        }
    }

    void Update() {
        int energy = DataStorage.UserRes.GetEnergy();
        int cap = DataStorage.UserProgress.GetEnergyCap();
        // The price is read back from the label, so it matches what OnShow displayed; the result
        // is clamped at zero below.
        int newEnergy = energy - Helper.Parse(_priceVal.text);        
        if (newEnergy < 0) {
            newEnergy = 0;
        }

        if (_waitStart > -0.5f) {
            _waitStart -= UnityEngine.Time.deltaTime;
            if (_waitStart < 0) {
                // Countdown over: both bars show the energy left after paying, the timer is parked
                // at -10 so that this block runs once, and then the battle restarts.
                _energyLost.fillAmount = (float)newEnergy / cap;
                _energyVal.fillAmount = (float)newEnergy / cap;
                _energyText.text = newEnergy + "/" + cap;
                _waitStart = -10;

                RestartBattle();
            } else {
                // During the countdown the lost bar falls linearly from energy to newEnergy. For
                // example, energy 50, price 10, cap 100 and _waitStart 0.25 give (40 +
                // 10*0.25)/100 = 0.425.
                _energyLost.fillAmount = (newEnergy + (energy - newEnergy) * _waitStart) / cap;
                _energyVal.fillAmount = (float)newEnergy / cap;
                _energyText.text = Helper.RoundToInt(newEnergy + (energy - newEnergy) * _waitStart) + "/" + cap;
            }
        } else if (_waitStart > -5) {
            // Idle preview: the lost bar shows current energy and the value bar shows what would
            // remain, so the gap between them is the retry cost.
            _energyLost.fillAmount = (float)energy / cap;
            _energyVal.fillAmount = (float)newEnergy / cap;
            _energyText.text = energy + "/" + cap;
        }
    }
}
