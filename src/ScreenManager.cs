/*
 * Runs the game's screen navigation across two canvases. Screens are built on first use from a
 * prefab, looked up first in the inspector array and then in resource storage, and cached by short
 * name. SwitchScreen shows a screen and pushes the one it leaves, with its argument string, onto a
 * back list. MoveScreenBack closes the current screen, destroying most of them, and brings back
 * the latest entry with its saved arguments. When bundles are enabled, a screen whose bundle still
 * has to load is put on hold behind a loader screen and opened by the next back step. Awake sets
 * the singleton and canvases before any switching, and Start must finish before the tutorial and
 * command queue are ticked.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// Subclasses extend it through the virtual CreateScreen, OnStart, OnSwitchScreen, OnUpdate and
/// DoCleanup hooks.
/// </summary>
internal class ScreenManager : ExtMonoBeh
{
    /// <summary>
    /// Set in Awake and cleared in DoCleanup; PlayClickSound does nothing while it is null.
    /// </summary>
    private static ScreenManager _instance;
    private Canvas _canvas;
    /// <summary>
    /// Parent for most windows; TopCanvas holds popups such as bank, confirm, waiting and loader,
    /// which sit above them.
    /// </summary>
    protected Transform BaseCanvas;
    protected Transform TopCanvas;
    /// <summary>
    /// Null before the first switch and after backing out of the last screen.
    /// </summary>
    protected GuiScreen CurScreen;

    [SerializeField]
    private DopTutors _dopTutor = DopTutors.None;
    /// <summary>
    /// CreateScreen fills this through Add; MoveScreenBack and DoCleanup remove entries when they
    /// destroy screens.
    /// </summary>
    protected readonly Dictionary<string, GuiScreen> Screens = new Dictionary<string, GuiScreen>();
    /// <summary>
    /// Used as a stack: SwitchScreen appends the screen being left, MoveScreenBack pops from the
    /// end and skips entries whose screen compares equal to null.
    /// </summary>
    private readonly List<BackGuiScreen> _backList = new List<BackGuiScreen>();
    /// <summary>
    /// Full name-and-args string that opened CurScreen, stored with it on the back list so a back
    /// step can restore the same parameters.
    /// </summary>
    private string _lastArgs;
    private bool _inited = false;
    private static Tutorial _tutorial = null;
    private BaseScreen _baseScreen;
    public bool NeedBase = true;
    public PreloaderScreen Preloader;

    public Unit2Texture Unit2Texture;
    public Unit2Texture Unit2TextureUp;

    [Space(10)]
    public GameObject[] ScreensStorage;

    public ScreenManager()
    {
        
    }

    public static ScreenManager Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    /// <summary>
    /// The BaseCanvas child is required because its transform is read without a check, while
    /// TopCanvas is optional.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        _canvas = GetChild<Canvas>("BaseCanvas");
        BaseCanvas = _canvas.transform;
        Canvas tc = GetChild<Canvas>("TopCanvas");
        if (tc != null) TopCanvas = tc.transform;
    }

    private void Start()
    {
        // The drag threshold scales with screen width using integer division: 1080 pixels wide
        // gives 21.
        EventSystem.current.pixelDragThreshold = Screen.width / 50;

        if (NeedBase)
        {
            // The shared "_base" frame is cloned once and hidden, then shown by screens that set
            // ShowBase; its close button is routed to the current screen.
            GameObject baseObj = ResourcesStorage.GetScreen("_base");
            if (baseObj != null)
            {
                _baseScreen = Helper.Clone<BaseScreen>(baseObj, BaseCanvas);
                _baseScreen.gameObject.SetActive(false);
                _baseScreen.OnClose += OnBaseCloseClick;
            }
        }
        OnStart();

        // Reuses an existing tutorial singleton or makes a new one and links it back to this
        // manager; setting _inited afterwards lets Update begin ticking it.
        _tutorial = Tutorial.Instance;
        if (_tutorial == null) _tutorial = new Tutorial();
        _tutorial.UI = this;
        _inited = true;
    }

    private void OnBaseCloseClick(Button button)
    {
        CurScreen.OnBtnClick(button);       
    }

    /// <summary>
    /// If the name is already taken, the first instance stays registered, but the new screen is
    /// still hidden and bound to this manager.
    /// </summary>
    public void Add(string shortName, GuiScreen guiScreen)
    {
        if (!Screens.ContainsKey(shortName)) Screens.Add(shortName, guiScreen);
        guiScreen.Visible = false;
        guiScreen.SetManager(this);
    }

    public Canvas Canvas
    {
        get { return _canvas; }
    }

    /// <summary>
    /// Linear search by exact GameObject name that returns the first match, or null when nothing
    /// matches or the array is unset.
    /// </summary>
    protected GameObject FindScreenInStorage(string screenName)
    {
        if (ScreensStorage != null)
        {
            for (int i = 0; i < ScreensStorage.Length; i++)
            {
                if (ScreensStorage[i].name == screenName) return ScreensStorage[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Prefab lookup order is the given sample, then ScreensStorage, then ResourcesStorage. The
    /// clone's component type and canvas come from the name; "bank", for example, clones a
    /// BankWindow onto TopCanvas. Names absent from the switch, or with no prefab, return null and
    /// cache nothing.
    /// </summary>
    protected virtual GuiScreen CreateScreen(string screenName, GameObject sample = null)
    {
        GuiScreen screen = null;
        if (sample == null)
        {
            sample = FindScreenInStorage(screenName);
            if (sample == null) sample = ResourcesStorage.GetScreen(screenName);
        }
        if (sample != null)
        {
            // Each case sets both the component class and the canvas layer, so a new screen needs
            // its own case here or in a subclass override.
            switch (screenName)
            {
                case "bank":
                    screen = Helper.Clone<BankWindow>(sample, TopCanvas);
                    break;                
                case "not_enought":
                    screen = Helper.Clone<NotEnought>(sample, TopCanvas);
                    break;
                case "not_enought_energy":
                    screen = Helper.Clone<NotEnoughtEnergy>(sample, TopCanvas);
                    break;
                case "confirm":
                    screen = Helper.Clone<ConfirmWindow>(sample, TopCanvas);
                    break;
                case "start_pvp":
                    screen = Helper.Clone<PvpInfo>(sample, BaseCanvas);
                    break;
                case "units":
                    screen = Helper.Clone<UnitsWindow>(sample, BaseCanvas);
                    break;
                case "unit_info_user":
                    screen = Helper.Clone<UserUnitInfoWnd>(sample, BaseCanvas);
                    break;
				case "unit_info":
					screen = Helper.Clone<UnitInfoWindow>(sample, BaseCanvas);
					break;
                case "shields":
                    screen = Helper.Clone<ShieldsWindow>(sample, BaseCanvas);
                    break;
                case "achiev":
                    screen = Helper.Clone<AchievsWindow>(sample, BaseCanvas);
                    break;
                case "voodoo_units":
                    screen = Helper.Clone<VooDooUnits>(sample, BaseCanvas);
                    break;
                case "market":
                    screen = Helper.Clone<Market>(sample, BaseCanvas);
                    break;
                case "armory":
                    screen = Helper.Clone<Armory>(sample, BaseCanvas);
                    break;
                case "adv_info":
                    screen = Helper.Clone<AdventureInfo>(sample, BaseCanvas);
                    break;
                case "inventory":
                    screen = Helper.Clone<Inventory>(sample, BaseCanvas);
                    break;
                case "choise_hero":
                    screen = Helper.Clone<ChoiseHero>(sample, BaseCanvas);
                    break;
                case "spoken_head":
                    screen = Helper.Clone<SpokenHead>(sample, TopCanvas);
                    break;
                case "map_ship":
                    screen = Helper.Clone<Ship>(sample, BaseCanvas);
                    break;
                case "option":
                    screen = Helper.Clone<OptionsWindow>(sample, BaseCanvas);
                    break;
                case "townhall":
                    screen = Helper.Clone<TawnHallWindow>(sample, BaseCanvas);
                    break;
                case "rating":
                    screen = Helper.Clone<RatingWindow>(sample, BaseCanvas);
                    break;
                case "speed_up":
                    screen = Helper.Clone<SpeedupWindow>(sample, BaseCanvas);
                    break;
                case "worker":
                    screen = Helper.Clone<WorkerWindow>(sample, BaseCanvas);
                    break;
                case "achiev_old":
                    screen = Helper.Clone<OldAchievs>(sample, BaseCanvas);
                    break;
                case "choice_adventure":
                    screen = Helper.Clone<GuiScreen>(sample, BaseCanvas);
                    break;
                case "choice_room":
                    screen = Helper.Clone<ChoiceRoom>(sample, BaseCanvas);
                    break;
                case "choice_captain":
                    screen = Helper.Clone<ChoiceCapitan>(sample, BaseCanvas);
                    break;
                case "craft":
                    screen = Helper.Clone<CraftWindow>(sample, BaseCanvas);
                    break;
                case "battle_room":
                    screen = Helper.Clone<BattleRoom>(sample, BaseCanvas);
                    break;
                case "waiting":
                    screen = Helper.Clone<WaitingWindow>(sample, TopCanvas);
                    break;
                case "ability_up":
                    screen = Helper.Clone<UpgradeAbils>(sample, BaseCanvas);
                    break;
                case "garbage_reward":
                    screen = Helper.Clone<GarbageRewardWindow>(sample, BaseCanvas);
                    break;
                case "credits":
                    screen = Helper.Clone<CreditsWindow>(sample, BaseCanvas);
                    break;
                case "chat":
                    screen = Helper.Clone<ChatWindow>(sample, BaseCanvas);
                    break;
                case "opponents_not_found":
                    screen = Helper.Clone<PvpNotFound>(sample, BaseCanvas);
                    break;
                case "daily_reward":
                    screen = Helper.Clone<SharkWindow>(sample, BaseCanvas);
                    break;
                case "grats_social":
                    screen = Helper.Clone<GratsWindow>(sample, BaseCanvas);
                    break;
                case "global_islands":
                    screen = Helper.Clone<GlobalMapScreen>(sample, BaseCanvas);
                    break;

                case "mail":
                    screen = Helper.Clone<MailWindow>(sample, BaseCanvas);
                    break;
                case "friend_list":
                    screen = Helper.Clone<FriendsWindow>(sample, BaseCanvas);
                    break;
                case "voodoo_up":
                    screen = Helper.Clone<VooDooUpgradeInfo>(sample, BaseCanvas);
                    break;
                case "reward_quest":
                    screen = Helper.Clone<TaskRewardWindow>(sample, BaseCanvas);
                    break;
                case "end_lose":
                    screen = Helper.Clone<EndLoseScreen>(sample, BaseCanvas);
                    break;
                case "reward_manager":
                    screen = Helper.Clone<RewardManagerScreen>(sample, BaseCanvas);
                    break;
                case "popup_info":
                    screen = Helper.Clone<GuiScreen>(sample, TopCanvas);
                    break;
                case "inventory_resize":
                    screen = Helper.Clone<InventoryResize>(sample, TopCanvas);
                    break;
                case "tavern":
                    screen = Helper.Clone<TavernWindow>(sample, BaseCanvas);
                    break;
                case "info":
                    screen = Helper.Clone<InfoWindow>(sample, BaseCanvas);
                    break;
                case "upgrade":
                    screen = Helper.Clone<UpgradeWindow>(sample, BaseCanvas);
                    break;
             
                case "loader":
                    screen = Helper.Clone<BundleLoaderWindow>(sample, TopCanvas);
                    break;
                case "start_old_client":
                    screen = Helper.Clone<OldClientWindow>(sample, BaseCanvas);
                    break;
                case "start_low_memory":
                    screen = Helper.Clone<LowMemoryWindow>(sample, BaseCanvas);
                    break;
                case "disc_space_problem":
                    screen = Helper.Clone<DiskSpaceProblemcs>(sample, TopCanvas);
                    break;
                case "hero_level":
                    screen = Helper.Clone<GratsLevelUpWindow>(sample, BaseCanvas);
                    break;
                case "action_notif":
                    screen = Helper.Clone<ActionNotifWindow>(sample, BaseCanvas);
                    break;
                case "boss":
                    screen = Helper.Clone<BossInfo>(sample, BaseCanvas);
                    break;
                case "boss_friends":
                    screen = Helper.Clone<BossFriends>(sample, BaseCanvas);
                    break;
                case "pet_skin":
                    screen = Helper.Clone<PetSkinWindow>(sample, BaseCanvas);
                    break;
                case "voodoo_flaks":
                    screen = Helper.Clone<VooDooFlasks>(sample, BaseCanvas);
                    break;
                    case "rate":
                        screen = Helper.Clone<RateWindow>(sample, TopCanvas);
                        break;
                case "crew_manager":
                    screen = Helper.Clone<CrewManagerWindow>(sample, BaseCanvas);
                    break;      
                case "unit_up_buy":
                        screen = Helper.Clone<LevelupOfferWindow>(sample, TopCanvas);
                        break;

            }
        }
        if (screen != null)
        {
            // The rename matters because MoveScreenBack, OnBackAction and GetPrevScreen identify
            // screens by GameObject name.
            screen.name = screenName;
            Add(screenName, screen);
        }
        return screen;
    }

    protected virtual void OnStart()
    {

    }

    /// <summary>
    /// Gives the name of the screen a back step would return to without popping it, or an empty
    /// string when the history is empty.
    /// </summary>
    public string GetPrevScreen()
    {
        if (_backList.Count > 0)
        {
            BackGuiScreen bs = _backList[_backList.Count - 1];
            return bs.Screen.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// A pending _waitBundleArgs takes priority over the back list, so closing the loader opens the
    /// screen that was waiting for its bundle instead of the previous one.
    /// </summary>
    public void MoveScreenBack()
    {
        if (CurScreen != null)
        {
            CurScreen.OnHide();
            CurScreen.Visible = false;
            // When the closing screen used the base frame, the frame goes back to BaseCanvas
            // hidden and is handed to the nearest earlier screen in the history that also wants
            // it.
            if (_baseScreen != null && CurScreen.ShowBase)
            {
                _baseScreen.transform.SetParent(BaseCanvas);
                _baseScreen.gameObject.SetActive(false);
                for (int i = _backList.Count - 1; i >= 0; i--)
                {
                    if (_backList[i].Screen != null && _backList[i].Screen.ShowBase)
                    {
                        _backList[i].Screen.ShowBaseScreen();
                        break;
                    }
                }
            }
            // Screens with these names stay cached for reuse; every other screen is destroyed on
            // leaving and rebuilt by CreateScreen the next time it is requested.
            if (CurScreen.name != "info" && CurScreen.name != "upgrade" && CurScreen.name != "island" && 
                CurScreen.name != "popup_info" && CurScreen.name != "battle" && CurScreen.name != "result" && CurScreen.name != "adventure")
            {
                string sName = CurScreen.name;
                Screens.Remove(sName);
                DestroyImmediate(CurScreen.gameObject);
                // gui screen has been destroyed, but the other controls maight still hold the ref to their bundles so unloads now       
                ResourcesStorage.UnloadScreenBundle(sName);
            }
        }

        // With no history and nothing deferred, the manager ends up with no current screen.
        if (_backList.Count == 0 && string.IsNullOrEmpty(_waitBundleArgs))
        {
            CurScreen = null;                     
            return;
        }

        if(!string.IsNullOrEmpty(_waitBundleArgs))
        {
            string newArgs = _waitBundleArgs;
            _waitBundleArgs = string.Empty;
            SwitchScreen(newArgs);
            return;
        }

        // Pops past entries whose screen is null; if every entry is null, CurScreen ends up null
        // and nothing is shown.
        BackGuiScreen back = _backList[_backList.Count - 1];
        _backList.Remove(back);
        while (back.Screen == null && _backList.Count > 0)
        {
            back = _backList[_backList.Count - 1];
            _backList.Remove(back);
        }
        CurScreen = back.Screen;
        if (CurScreen != null)
        {
            CurScreen.Visible = true;
            _lastArgs = back.NameAndArgs;
            // Splits the args the same way SwitchScreen does; an empty string yields one empty
            // element, so the parameters fall back to empty and 0.
            ApplyParamsToSreeen(CurScreen, string.IsNullOrEmpty(back.NameAndArgs) ? "".Split(' ') : back.NameAndArgs.Split(' '));
            OnSwitchScreen(back.NameAndArgs);
        }
    }
    /// <summary>
    /// args[0] is the screen name and is skipped. args[1] becomes the string parameter and args[2]
    /// goes through Helper.Parse for the integer one, with later items ignored. For example,
    /// "unit_info tank 3" gives ("tank", 3), and a missing item gives an empty string or 0.
    /// </summary>
    private static void ApplyParamsToSreeen(GuiScreen s, string[] args)
    {
        string param1 = string.Empty;
        int param2 = 0;
        if (args.Length > 1)
        {
            param1 = args[1];
        }
        if (args.Length > 2)
        {
            param2 = Helper.Parse(args[2]);
        }
        s.SetupShowingParams(param1, param2);
        s.OnShow();
    }

    /// <summary>
    /// Returns the cached screen, or builds one through CreateScreen, which can return null.
    /// </summary>
    public GuiScreen GetScreen(string screenName)
    {
        if (Screens.ContainsKey(screenName))
            return Screens[screenName];
        return CreateScreen(screenName); 
    }

    /// <summary>
    /// Casts with "as", so a cached screen of another type gives null instead of throwing.
    /// </summary>
    public T GetScreen<T>(string screenName) where T : GuiScreen
    {
        if (Screens.ContainsKey(screenName))
            return Screens[screenName] as T;
        return CreateScreen(screenName) as T;
    }

    /// <summary>
    /// Request put on hold while its bundle loads; the next MoveScreenBack consumes it.
    /// </summary>
    string _waitBundleArgs;

    /// <summary>
    /// nameAndArgs is a screen name followed by up to two space-separated parameters, or the token
    /// "_back_"; the two handlers are passed to the new screen through SetHandlers.
    /// </summary>
    public void SwitchScreen(string nameAndArgs, System.Action handler0 = null, System.Action handler1 = null)
    {
        if (nameAndArgs == "_back_")
        {
            MoveScreenBack();
            return;
        }
        
        // Switching to one of these scenes first walks back through the whole history, so it
        // starts with an empty back list; each step hides a screen and destroys it unless its name
        // is on the kept list.
        if (nameAndArgs == "island"|| nameAndArgs == "battle" || nameAndArgs == "result" || nameAndArgs == "arena_result" || nameAndArgs == "adventure")
        {
            while (_backList.Count > 0)
            {
                MoveScreenBack();
            }
        }

        string[] args = nameAndArgs.Split(' ');
        string screenName = args[0];
        // An uncached screen whose bundle is listed in Bundles.AfterItems is fetched first: a
        // positive size from AddBundlesFor saves the request and shows the loader with the bundle
        // name as its argument, while a size of 0 continues normally.
        if (BuildSettings.UseBundles && !Screens.ContainsKey(screenName) && Bundles.AfterItems.ContainsKey("screen." + screenName))
        {
            long size = ResourcesStorage.AddBundlesFor(BundlePack.None, null, null, "screen." + screenName);
            if (size > 0)
            {
                _waitBundleArgs = nameAndArgs;
                SwitchScreen("loader screen." + screenName);
                return;
            }
        }

        GuiScreen si = GetScreen(screenName);
        if (si == null)
        {
            si = CreateScreen(args[0]);
            // An unknown name or missing prefab leaves the current screen and the history
            // unchanged.
            if (si == null)
            {
                return;
            }
        }
        // Only a fullscreen screen hides the one underneath; other screens open on top of it, and
        // it stays visible.
        if (CurScreen != null && CurScreen.Visible)
        {
            bool fullscreen = si.IsFullscreen;
            if (fullscreen)
            {
                CurScreen.OnHide();
                CurScreen.Visible = false;
            }
        }
        // The previous screen is pushed whether or not it was hidden, together with the args that
        // opened it.
        if (CurScreen != null)
        {
            _backList.Add(new BackGuiScreen(CurScreen, _lastArgs));
        }

        if (Unit2Texture != null)
            Unit2Texture.HideUnit();
        if (Unit2TextureUp != null)
            Unit2TextureUp.HideUnit();

        _lastArgs = nameAndArgs;
        CurScreen = si;
        CurScreen.Visible = true;
        CurScreen.SetHandlers(handler0, handler1);
        ApplyParamsToSreeen(CurScreen, args);
        OnSwitchScreen(nameAndArgs);
    }

    /// <summary>
    /// Called after every switch, including back steps that restore a screen.
    /// </summary>
    protected virtual void OnSwitchScreen(string switchArgs)
    {

    }

    /// <summary>
    /// Keeps calling Load until the tutorial reports it is loaded, once game data is ready, except
    /// in the scene with build index 0; queued commands are processed every frame.
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (DataLoader.IsLoaded && _tutorial != null && !_tutorial.IsLoaded)
        {
            if (SceneManager.GetActiveScene().buildIndex != 0) _tutorial.Load();       
        }
        
        CommandsQueue.DoUpdate();
    }
           
    /// <summary>
    /// The unit renders update even before Start has finished; the tutorial and OnUpdate wait for
    /// _inited.
    /// </summary>
    void Update()
    {
        if (_inited)
        {
            OnUpdate();           
            if (_tutorial != null) _tutorial.DoUpdate();
        }

        if (Unit2Texture != null) Unit2Texture.DoUpdate();       
        if (Unit2TextureUp != null) Unit2TextureUp.DoUpdate();
        
        if(_dopTutor != DopTutors.None)
        {
            Tutorial.Instance.RunDopTutor(_dopTutor);
            _dopTutor = DopTutors.None;
        }
        
    }

    public GuiScreen GetCurScreen()
    {
        return CurScreen;
    }

    /// <summary>
    /// Prepares for leaving the scene: clears timers, drops the singleton, destroys every cached
    /// screen and empties the sound and sprite caches.
    /// </summary>
    public virtual void DoCleanup()
    {
        TimersManager.Instance.Clear();
        _instance = null;
        foreach (KeyValuePair<string, GuiScreen> gs in Screens)
        {
            DestroyImmediate(gs.Value.gameObject);
        }
        Screens.Clear();
        ResourcesStorage.ClearSounds();
        ResourcesStorage.ClearSprites();
    }

    /// <summary>
    /// Each click type maps to a clip played on the manager's own AudioSource; every value other
    /// than None, Buy, Fight and TaskReward plays the generic click.
    /// </summary>
    public static void PlayClickSound(ClickSound sound)
    {
        if (sound == ClickSound.None) return;
        if (_instance != null)
        {
            if (sound == ClickSound.Buy)
            {
                SoundController.PlaySound("buy_sound", _instance.GetComponent<AudioSource>());
            }
            else if (sound == ClickSound.Fight)
            {
                SoundController.PlaySound("fight_push", _instance.GetComponent<AudioSource>());
            }
            else if (sound == ClickSound.TaskReward)
            {
                SoundController.PlaySound("task_complete", _instance.GetComponent<AudioSource>());
            }
            else
            {
                SoundController.PlaySound("button_click_v2", _instance.GetComponent<AudioSource>());
            }
        }
    }

    public BaseScreen BaseScreen()
    {
        return _baseScreen;
    }

    /// <summary>
    /// Ordinary screens step back, or quit the app when there is no history. Waiting, confirm,
    /// daily_reward, reward_manager and any screen whose name starts with "end_" ignore the action.
    /// In battle it toggles pause instead.
    /// </summary>
    public virtual void OnBackAction()
    {
        if (CurScreen != null && CurScreen.name != "waiting" && !CurScreen.name.StartsWith("end_") && CurScreen.name != "confirm" && CurScreen.name != "daily_reward" && CurScreen.name != "battle" && CurScreen.name != "reward_manager")
        {
            if (_backList.Count == 0) Helper.Quit();
            else MoveScreenBack();
        }
        else if (CurScreen != null && CurScreen.name == "battle") _isPaused = !_isPaused;
    }

    private bool _isPaused = false;

    public bool IsPaused
    {
        get { return _isPaused; }
        set { _isPaused = value; }
    }

    /// <summary>
    /// A battle always stays paused through a background switch, even on resume; on other screens
    /// the flag follows the app's pause state.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) 
	{
        if (CurScreen != null && CurScreen.name == "battle") _isPaused = true;
        else _isPaused = pauseStatus;	
	}           
}
