/*
 * Drives the game's startup: it logs the player in, downloads the static game tables and the
 * per-user data, fetches any missing asset bundles, and then marks the game as loaded. Two
 * counters gate the sequence. The static counter falls as the 34 static chunks arrive, and Update
 * then parses and caches them, calls OnStaticLoaded and starts the 27 user requests in
 * StartSession. When the user counter reaches zero, Update checks for bundles to download and,
 * once none are pending, sets the user counter to -1, which is what IsLoaded reports. The same
 * component also receives Unity IAP callbacks, reports exceptions to the server, and handles the
 * platform login, Tele2 login and Facebook hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ideaworks.Extensions;
using gamer;
using utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
public class DataLoader : MonoBehaviour, IStoreListener
{
    public static bool Tele2 = false;
    public static bool Zenbevik = false;
    private const int UserDataCount = 27;
    private const int StaticDataCount = 34;
    /// <summary>
    /// Counter semantics shared by both counters: a positive value is the number of chunks still
    /// awaited, 0 means every chunk has arrived but finishing is still pending, and -1 means that
    /// stage is complete. The start value of 27 equals the number of CmdRequestUser calls in
    /// StartSession.
    /// </summary>
    private static int _loadDataCounter = UserDataCount;
    /// <summary>
    /// Starts at 34, the number of CmdRequestStatic calls in LoadStatics. Update treats 0 as the
    /// trigger to run DidFinishLoadStatic exactly once.
    /// </summary>
    private static int _loadStaticDataCounter = StaticDataCount;
    public static int MemoryLimit = 200;
    private static DataLoader _loader;
    /// <summary>
    /// True while LoadingBundles is running. Update will not declare the game loaded while this is
    /// set, and Start treats a scene reload in this state like a reload after loading.
    /// </summary>
    private static bool _waitBundles;
    /// <summary>
    /// Holds the last reported exception text, so a run of identical consecutive exceptions is sent
    /// to the server only once.
    /// </summary>
    private static string _prevException = string.Empty;
    private static VkApi _vkApi;
    /// <summary>
    /// Collects the static tables during loading. It is saved to the params file and replaced with
    /// an empty node once Params has consumed it.
    /// </summary>
    private static JSONNode _staticData = new JSONClass();
    public static bool WebGl;
    public static bool IsLocalBundles;
    [SerializeField]
    private bool _isLocalBundles;
    public bool CleanCache;
    public static long BundleWeight;
    public static float BundleProgress;
    public static long BundleLoaded;
    public static long CurBundleWeight;
    public static bool BundlesLoadError;
    public static string CurBundleLangKey = string.Empty;
    /// <summary>
    /// The download in progress, kept so Update can read its progress for BundleProgress.
    /// </summary>
    private WWW _www;
    /// <summary>
    /// Bundle key to bundle info for every bundle that still has to be downloaded, filled by
    /// CheckBundles and consumed by LoadingBundles.
    /// </summary>
    private Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();
    public static float Progress
    {
        // Clamps negative counters to zero so finished stages count as complete. Example: with
        // statics done (-1 becomes 0) and 27 user chunks pending, the result is 1 - 27/61 ≈ 0.56;
        // with nothing started it is 1 - 61/61 = 0.
        get { return 1 - (Math.Max(_loadDataCounter, 0) + Math.Max(_loadStaticDataCounter, 0)) / (float)(UserDataCount + StaticDataCount); }
    }
    public static bool IsLoaded
    {
        // Only true after Update or MarkLoaded sets the user counter to -1, not merely when it
        // reaches 0.
        get { return _loadDataCounter < 0; }
    }
    public static bool IsParamsLoaded
    {
        get { return _loadDataCounter <= 0; }
    }
    public static bool IsStaticLoaded
    {
        get { return _loadStaticDataCounter < 0; }
    }
    public static IStoreController InApp { get; private set; }
    public static IExtensionProvider InAppExt { get; private set; }
    /// <summary>
    /// The first instance becomes the singleton and copies its serialized settings into the
    /// statics. Later instances created by reloading scene 0 skip that block, but the WebGL
    /// override still applies to every instance.
    /// </summary>
    private void Awake()
    {
        if (_loader == null)
        {
            IsLocalBundles = _isLocalBundles;
            _loader = this;
            if (CleanCache)
            {
                Caching.ClearCache();
            }
            gameObject.AddComponent<AdsManager>();
        }
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            IsLocalBundles = false;
        }
    }
    private void Start()
    {
        WakeLock();
        // A DataLoader in a reloaded scene finds loading already done or bundles in progress. It
        // reschedules notifications and destroys its own GameObject, leaving the persistent first
        // instance in charge.
        if (IsLoaded || _waitBundles)
        {
            UpdateLocalNotifs();
            BundleProgress = 0;
            DestroyObject(gameObject);
            if (BuildSettings.UseBundles || WebGl)
            {
                var goList = SceneManager.GetActiveScene().GetRootGameObjects();
                foreach (var go in goList)
                {
                    Helper.HackBundleMaterials(go);
                }
                // Reassigns the skybox shader by looking up a shader with the same name in the
                // running player, applied only when bundles or WebGL are in use.
                RenderSettings.skybox.shader = Shader.Find(RenderSettings.skybox.shader.name);
            }
        }
        else
        {
            // This branch is the first run: it hooks exception reporting, makes this instance
            // survive scene loads and hands it to Net for running requests.
            Application.logMessageReceived += HandleException;
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            GooglePlayGames.PlayGamesPlatform.Activate();
            LocalNotifHelper.Clear();
            Net.MonoObject = this;
            DontDestroyOnLoad(this);
            // If statics are already loaded, which is the case after ReloadAll resets only the
            // user counter, login is skipped and the user data is requested directly.
            if (_loadStaticDataCounter > 0)
            {
                if (SceneManager.GetActiveScene().buildIndex == 0)
                {
                    // On scene 0 the platform login runs as a coroutine, except on WebGL, where
                    // nothing is started here.
                    if (Application.platform != RuntimePlatform.WebGLPlayer)
                    {
                        StartCoroutine(AsyncLogin());
                    }
                }
                else
                {
                    Login();
                }
            }
            else
            {
                StartSession();
            }
        }
    }
    /// <summary>
    /// Asks for storage permission first and waits 0.2 s, then picks a login route. An earlier
    /// failed platform login (marked "_canceled_") goes to device-id login, Tele2 builds use their
    /// own sign-in, mobile platforms and the macOS editor try platform authentication, and
    /// everything else uses the device id.
    /// </summary>
    private IEnumerator AsyncLogin()
    {
        if (!Galapagos.GalapagosCommonWrapper.CheckForPermission("WRITE_EXTERNAL_STORAGE"))
        {
            Galapagos.GalapagosCommonWrapper.RequestWritePermission();
            yield return new WaitForSeconds(0.2f);
        }
        if (Options.Instance.PlayCenterId == "_canceled_")
        {
            Login();
        }
        else if (Tele2)
        {
            SignIn4Games();
        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            TryPlayCenterLogin();
        }
        else
        {
            Login();
        }
        yield break;
    }
    /// <summary>
    /// Registered with Application.logMessageReceived in Start. Only LogType.Exception entries are
    /// reported, each one to the server's "exception" endpoint with the user id (0 before login),
    /// the bundle version and the UTC Unix time in seconds, and also to GameAnalytics.
    /// </summary>
    public void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            var exceptionMsg = condition + " stackTrace:" + stackTrace;
            if (exceptionMsg != _prevException)
            {
                _prevException = exceptionMsg;
                string p = "&user=" + (DataStorage.UserInfo != null ? DataStorage.UserInfo.ID : 0);
                p += "&client_version=" + CurrentBundleVersion.Version;
                p += "&client_timestamp=" + (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                Net.RequestToMain("exception", (answer) => { return; }, p, null, exceptionMsg, true);
                GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, condition + " - " + UnityEngine.StackTraceUtility.ExtractStackTrace());
            }
        }
    }
    private void WakeLock()
    {
        // Screen.sleepTimeout is in seconds, so the screen may dim after two idle minutes. It is
        // reapplied after bundle downloads and on resume.
        Screen.sleepTimeout = 120;
    }
    public static void UpdateLocalNotifs()
    {
        LocalNotifHelper.Clear();
        LocalNotifHelper.SendNotif(LocalNotifType.Upgrade, 0);
        // 259200 seconds is 3 × 86400, three days from now, for the Day3 notification; the Upgrade
        // notification is sent with 0.
        LocalNotifHelper.SendNotif(LocalNotifType.Day3, 259200);
        LocalNotifHelper.SendEnergyNotif();
        LocalNotifHelper.SendGatherNotif();
    }
    public static DataLoader Instance
    {
        get { return _loader; }
    }
    public static bool IsClientOld
    {
        get
        {
            // True when the server reports a newer version than this client's Net.ServerVersion.
            // OnUserLoaded stops the loading sequence in that case.
            return DataStorage.UserInfo != null && DataStorage.UserInfo.ServerVersion > Net.ServerVersion;
        }
    }
    /// <summary>
    /// Called once per arrived static chunk. It is not clamped, unlike OnUserChunkLoaded.
    /// </summary>
    public static void OnStaticChunkLoaded()
    {
        _loadStaticDataCounter--;
    }
    public static void OnUserChunkLoaded()
    {
        // The guard keeps the counter from passing 0 by itself, because -1 is reserved for "fully
        // loaded" and is only set by Update or MarkLoaded.
        if (_loadDataCounter > 0)
        {
            _loadDataCounter--;
        }
    }
    /// <summary>
    /// Requires _loader and DataStorage.UserInfo to be set; it is only called from OnUserLoaded
    /// after UserInfo has been updated. The cached tables are reused when their stored "ver" is at
    /// least the server's static version and CleanCache is off. Example: stored 12 and server 12
    /// reuses the cache, while a missing or unreadable file gives -1 and forces a fresh start. In
    /// either case all 34 requests are issued against _staticData.
    /// </summary>
    private static void LoadStatics()
    {
        MonoBehaviour.print("loading statics");
        JSONNode storedData;
        try
        {
            storedData = JSONNode.LoadFromFile(Application.persistentDataPath + "/params");
        }
        catch (Exception)
        {
            storedData = new JSONNode();
        }
        int storedVer = storedData.GetInt("ver", -1);
        Debug.Log("ver: " + storedVer + "  server:" + DataStorage.UserInfo.StaticVersion);
        if (storedVer >= DataStorage.UserInfo.StaticVersion && !_loader.CleanCache)
        {
            _staticData = storedData;
            Debug.Log("use stored statics");
        }
        new CmdRequestStatic("static/buildings", _staticData, "buildings").DoIt();
        new CmdRequestStatic("static/experience", _staticData, "experience").DoIt();
        new CmdRequestStatic("static/weapons", _staticData, "weapons").DoIt();
        new CmdRequestStatic("static/equip", _staticData, "equips").DoIt();
        new CmdRequestStatic("static/units", _staticData, "units").DoIt();
        new CmdRequestStatic("static/support", _staticData, "supports").DoIt();
        new CmdRequestStatic("static/ships", _staticData, "ships").DoIt();
        new CmdRequestStatic("static/targeting", _staticData, "targeting").DoIt();
        new CmdRequestStatic("static/adventures", _staticData, "adventures").DoIt();
        new CmdRequestStatic("static/adventurescrew", _staticData, "adv_crew").DoIt();
        new CmdRequestStatic("static/adventuresreward", _staticData, "adv_reward").DoIt();
        new CmdRequestStatic("static/abilities", _staticData, "abilities").DoIt();
        new CmdRequestStatic("static/divisions", _staticData, "divisions").DoIt();
        new CmdRequestStatic("static/achievements", _staticData, "achievements").DoIt();
        new CmdRequestStatic("static/constants", _staticData, "constants").DoIt();
        new CmdRequestStatic("static/sharing", _staticData, "sharing").DoIt();
        new CmdRequestStatic("static/encounters", _staticData, "encounters").DoIt();
        new CmdRequestStatic("static/potions", _staticData, "potions").DoIt();
        new CmdRequestStatic("static/bigboss", _staticData, "bigboss").DoIt();
        new CmdRequestStatic("static/bigbosscrew", _staticData, "bb_crew").DoIt();
        new CmdRequestStatic("static/bigbossreward", _staticData, "bb_reward").DoIt();
        new CmdRequestStatic("static/pets", _staticData, "pets").DoIt();
        new CmdRequestStatic("static/petsabilities", _staticData, "pets_abils", "PetsAbilities").DoIt();
        new CmdRequestStatic("static/petsskins", _staticData, "pets_skins").DoIt();
        new CmdRequestStatic("static/unitabilities", _staticData, "unitabilities", "UnitAbilities").DoIt();
        new CmdRequestStatic("static/shipsskins", _staticData, "shipsskins", "ShipsSkins").DoIt();
        new CmdRequestStatic("static/bank", _staticData, "bank", "Bank").DoIt();
        new CmdRequestStatic("static/chestparams", _staticData, "chestparams", "ChestParams").DoIt();
        new CmdRequestStatic("static/chests", _staticData, "chests", "Chests").DoIt();
        new CmdRequestStatic("static/tasks", _staticData, "tasks", "Tasks").DoIt();
        new CmdRequestStatic("static/taskrewards", _staticData, "taskrewards", "TaskRewards").DoIt();
        new CmdRequestStatic("static/traps", _staticData, "traps", "Traps").DoIt();
        new CmdRequestStatic("static/actions", _staticData, "actions", "Actions").DoIt();
        new CmdRequestStatic("lang", _staticData, "lang", "Langs").DoIt();
        // Stamps the collection with the server's static version, so the file saved in
        // DidFinishLoadStatic can be matched against it on the next launch.
        _staticData.Add("ver", DataStorage.UserInfo.StaticVersion);
    }
    public void Login()
    {
        // Sets the device id as the query prefix that Net uses, then logs in with no extra
        // parameters.
        Net.DeviceId = "?DeviceID=" + SystemInfo.deviceUniqueIdentifier;
        LoadUser(string.Empty);
    }
    public void OnLoginGameCenter()
    {
        string add = "&GoogleID=";
        // The platform account id is sent together with an MD5 token built from a fixed salt, the
        // id and a fixed number, for the server to check.
        add += Social.localUser.id + "&token=" + Net.Md5Sum("TOKEN_SALT_PLACEHOLDER" + Social.localUser.id + 17032015);
        LoadUser(add);
    }
    public void LoadWebPlayer(string hash)
    {
    }
    private void LoadUser(string add)
    {
        // Ver 0 means the options have never been saved, so it is bumped to 1 and persisted before
        // the first login.
        if (Options.Instance.Ver == 0)
        {
            Options.Instance.Ver = 1;
            Saver.DoSave();
        }
        Debug.Log("user login: deviceId(" + SystemInfo.deviceUniqueIdentifier + ")");
        // The device model is URL-escaped because it is appended to the query string. The add
        // prefix is either empty or begins with '&'.
        new CmdLogin(add + "&DeviceModel=" + WWW.EscapeURL(SystemInfo.deviceModel), OnUserLoaded).DoIt();
    }
    /// <summary>
    /// Refreshes only a subset of user data (mail, objectives, actions, achievements, boss,
    /// friends), unlike the full set in StartSession.
    /// </summary>
    public static void SyncUserData()
    {
        new CmdRequestUser(UserSync.Mail).DoIt();
        new CmdRequestUser(UserSync.Objectives).DoIt();
        new CmdRequestUser(UserSync.Actions).DoIt();
        new CmdRequestUser(UserSync.Achievs).DoIt();
        new CmdRequestUser(UserSync.Boss).DoIt();
        SyncFriends();
        if (DataStorage.UserShark.DaysTimer < UnixTimeStamp.TimeStamp)
        {
            // Advances the shark's day timer by exactly one day (86400 s) when it has passed. A
            // timer that is several days behind moves forward one day per call.
            DataStorage.UserShark.DaysTimer += 86400;
        }
        if (DataStorage.UserShark.Timer == 0 && DataStorage.UserAdventures.Count > 0)
        {
            // A zero shark timer with adventures present is set to one second in the past, making
            // it due immediately.
            DataStorage.UserShark.Timer = UnixTimeStamp.TimeStamp - 1;
        }
    }
    public static void SyncFriends()
    {
        // Entries without a Shard are skipped. Each friend object comes from UserFriend.Get keyed
        // by the user and friend ids, is updated from the entry, and is appended only if the list
        // does not already contain that object.
        Net.RequestToMain("friends", delegate(JSONNode r)
        {
            if (DataStorage.UserFriends == null)
            {
                DataStorage.UserFriends = new List<UserData.UserFriend>();
            }
            var fs = r.GetArray("Friends");
            for (int i = 0; i < fs.Count; i++)
            {
                string shard = fs[i].GetKey("Shard", string.Empty);
                if (string.IsNullOrEmpty(shard))
                {
                    continue;
                }
                var f = UserData.UserFriend.Get(fs[i].GetInt("User", 0), fs[i].GetInt("Friend", 0));
                f.Update(fs[i]);
                if (DataStorage.UserFriends.IndexOf(f) == -1)
                {
                    DataStorage.UserFriends.Add(f);
                }
                f.UpdateCap();
            }
            DataStorage.UserInfo.RewardsCount = r.GetInt("RewardsCount", 0);
        });
    }
    /// <summary>
    /// Callback for both CmdLogin and the Tele2 request. An "Error" key only logs, so the counters
    /// stay where they are and loading does not advance. On success it updates UserInfo and, unless
    /// the client is older than the server, starts the static download and then WebGL user fetching
    /// or ad initialization.
    /// </summary>
    private void OnUserLoaded(JSONNode answer)
    {
        if (!string.IsNullOrEmpty(answer.GetKey("Error", string.Empty)))
        {
            MonoBehaviour.print("login error:" + answer.GetKey("Error", string.Empty));
        }
        else
        {
            MonoBehaviour.print("continue loading");
            if (DataStorage.UserInfo == null)
            {
                DataStorage.UserInfo = new UserData.UserInfo();
            }
            DataStorage.UserInfo.Update(answer);
            Debug.Log("login result: userId(" + DataStorage.UserInfo.ID + ")");
            if (IsClientOld)
            {
                return;
            }
            UnityEngine.Analytics.Analytics.SetUserId(DataStorage.UserInfo.ID.ToString());
            GameAnalyticsSDK.GameAnalytics.SetCustomId(DataStorage.UserInfo.ID.ToString());
            LoadStatics();
            if (WebGl)
            {
                APIInterface.GetInstance().GetAppUsers();
            }
            else
            {
                AdsManager.Init();
            }
        }
    }
    /// <summary>
    /// Issues the 27 user-data requests that the user counter counts down; each arrival is expected
    /// to call OnUserChunkLoaded. Facebook is initialized here if it is not already.
    /// </summary>
    private static void StartSession()
    {
        new CmdRequestUser(UserSync.Time).DoIt();
        new CmdRequestUser(UserSync.Buildings).DoIt();
        new CmdRequestUser(UserSync.Units).DoIt();
        new CmdRequestUser(UserSync.Ships).DoIt();
        new CmdRequestUser(UserSync.Adventures).DoIt();
        new CmdRequestUser(UserSync.Inventory).DoIt();
        new CmdRequestUser(UserSync.Mail).DoIt();
        new CmdRequestUser(UserSync.Res).DoIt();
        new CmdRequestUser(UserSync.Progress).DoIt();
        new CmdRequestUser(UserSync.Stats).DoIt();
        new CmdRequestUser(UserSync.HeroAbils).DoIt();
        new CmdRequestUser(UserSync.Objectives).DoIt();
        new CmdRequestUser(UserSync.Potions).DoIt();
        new CmdRequestUser(UserSync.Garbage).DoIt();
        new CmdRequestUser(UserSync.Shark).DoIt();
        new CmdRequestUser(UserSync.Prefs).DoIt();
        new CmdRequestUser(UserSync.Sharing).DoIt();
        new CmdRequestUser(UserSync.Craft).DoIt();
        new CmdRequestUser(UserSync.PetSkins).DoIt();
        new CmdRequestUser(UserSync.Tasks).DoIt();
        new CmdRequestUser(UserSync.Encounters).DoIt();
        new CmdRequestUser(UserSync.Actions).DoIt();
        new CmdRequestUser(UserSync.Boss).DoIt();
        new CmdRequestUser(UserSync.Achievs).DoIt();
        new CmdRequestUser(UserSync.Support).DoIt();
        new CmdRequestUser(UserSync.Friends).DoIt();
        new CmdRequestUser(UserSync.Chest).DoIt();
        if (!Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.Init(() =>
            {
                Facebook.Unity.FB.ActivateApp();
                _loader.OnFacebookInit();
            }, null);
        }
    }
    private void TryPlayCenterLogin()
    {
        // On success it logs in by platform id and stores the id. On failure it stores
        // "_canceled_", so AsyncLogin goes straight to device login on later launches, and logs in
        // by device id now. The options are saved in both cases.
        Social.localUser.Authenticate(delegate(bool success)
        {
            Debug.Log("auth result: " + success);
            if (success)
            {
                OnLoginGameCenter();
                Options.Instance.PlayCenterId = Social.localUser.id;
            }
            else
            {
                Options.Instance.PlayCenterId = "_canceled_";
                Debug.Log("not connected to playcenter. login by deviceId");
                Login();
            }
            Saver.DoSave();
        });
    }
    /// <summary>
    /// Runs after the static tables have been parsed. It points Net at the user's shard, gives a
    /// nameless player either the platform user name or "Guest" plus the id, and then starts
    /// purchases and the user session. InitInaps needs the Bank table that came with the statics.
    /// </summary>
    private void OnStaticLoaded()
    {
        Net.SetShard(DataStorage.UserInfo.Shard, DataStorage.UserInfo.Skey);
        if (string.IsNullOrEmpty(DataStorage.UserInfo.Name))
        {
            if (Social.localUser.authenticated && !string.IsNullOrEmpty(Social.localUser.userName))
            {
                new CmdPlayerSetName(Social.localUser.userName).DoIt();
                DataStorage.UserInfo.NameChanged = 1;
            }
            else
            {
                new CmdPlayerSetName("Guest" + DataStorage.UserInfo.ID).DoIt();
                DataStorage.UserInfo.NameChanged = 1;
            }
        }
        InitInaps();
        UnixTimeStamp.OnLangChanged();
        StartSession();
    }
    private void InitInaps()
    {
        var productIds = new List<string>();
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Every Bank SKU is registered as a consumable. UnityPurchasing.Initialize then reports
        // back through OnInitialized or OnInitializeFailed on this object.
        foreach (var bank in DataStorage.Bank)
        {
            builder.AddProduct(bank.SKU, ProductType.Consumable);
            productIds.Add(bank.SKU);
        }
        UnityPurchasing.Initialize(this, builder);
        if (!Tele2)
        {
            GameOfWhales.Init(GameOfWhales.GetCurrentStore());
            GameOfWhales.Instance.RegisterForNotifications();
        }
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Helper.Log("inapp failed initialization");
    }
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var p = e.purchasedProduct;
        if (p.receipt != null)
        {
            JSONNode receipt = JSON.Parse(p.receipt);
            // The receipt is parsed in layers: its "Payload" string is parsed again, and that
            // node's "json" string is parsed again to reach purchaseToken. When the inner parse
            // yields null, the token falls back to "unity".
            var info = JSON.Parse(JSON.Parse(receipt.GetKey("Payload", string.Empty)).GetKey("json", string.Empty));
            var token = info != null ? info.GetKey("purchaseToken", string.Empty) : "unity";
            new CmdPayChecker(p.definition.id, token, p.transactionID, e).DoIt();
        }
        GameOfWhales.Instance.InAppPurchased(e.purchasedProduct.definition.id, (float)e.purchasedProduct.metadata.localizedPrice,
        e.purchasedProduct.metadata.isoCurrencyCode, e.purchasedProduct.transactionID, e.purchasedProduct.receipt);
        // Returns Complete immediately, after handing the transaction to CmdPayChecker and
        // reporting it to GameOfWhales.
        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Leaves the "waiting" screen that was shown during the purchase, if it is the current
        // one.
        if (ScreenManager.Instance != null && ScreenManager.Instance.GetCurScreen().name == "waiting")
        {
            ScreenManager.Instance.MoveScreenBack();
        }
    }
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        InApp = controller;
        InAppExt = extensions;
    }
    private void Update()
    {
        if (_waitBundles && _www != null && BundleWeight > 0)
        {
            // Overall progress counts finished bundles plus the completed part of the current one.
            // Example: total 100, already loaded 40, and the current bundle weighs 20 and is half
            // done: (0.5 × 20 + 40) / 100 = 0.5.
            BundleProgress = (_www.progress * CurBundleWeight + BundleLoaded) / BundleWeight;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back quits the app during loading or the main tutorial; otherwise it is passed to
            // the current screen.
            if ((Tutorial.Instance != null && Tutorial.Instance.IsMainTutorial) || !IsLoaded)
            {
                Helper.Quit();
            }
            else if (ScreenManager.Instance != null)
            {
                ScreenManager.Instance.OnBackAction();
            }
        }
        TimersManager.Instance.DoUpdate();
        // Stage gate evaluated every frame: wait for the static chunks, then finish the statics,
        // then wait for the user chunks, then handle bundles, then mark the game loaded.
        if (_loadStaticDataCounter > 0)
        {
            return;
        }
        if (_loadStaticDataCounter == 0)
        {
            // StartCoroutine runs DidFinishLoadStatic up to its first yield straight away, and
            // that part sets the counter to -1. This frame therefore starts it only once.
            StartCoroutine(DidFinishLoadStatic());
        }
        if (_loadDataCounter != 0 || BundlesLoadError)
        {
            return;
        }
        // Bundle checking runs when the user counter reaches 0 and the queue is empty. If it
        // queues bundles, _waitBundles holds back the loaded state until LoadingBundles clears it.
        if (BuildSettings.UseBundles && _bundles.Count == 0)
        {
            CheckAndLoadBundles();
        }
        if (!_waitBundles)
        {
            Debug.Log("all data loaded");
            // The only place in the normal flow that moves the user counter to -1, making IsLoaded
            // true.
            _loadDataCounter = -1;
            GlobalNotifPanel.DoUpdate(true);
            UpdateLocalNotifs();
        }
    }
    private IEnumerator DidFinishLoadStatic()
    {
        // Marks the statics as finished before the first yield so the next Update does not start
        // the coroutine again.
        _loadStaticDataCounter = -1;
        yield return Params.LoadFromServerData(_staticData);
        // The saved file, including its "ver" stamp, is what LoadStatics reuses on a later launch
        // when the version still matches.
        _staticData.SaveToFile(Application.persistentDataPath + "/params");
        // Drops the large JSON tree and collects garbage between short waits before continuing
        // with OnStaticLoaded.
        _staticData = new JSONClass();
        yield return new WaitForSeconds(0.05f);
        System.GC.Collect();
        yield return new WaitForSeconds(0.1f);
        OnStaticLoaded();
    }
    /// <summary>
    /// Recomputes the download queue and, if anything is queued, starts the download and returns to
    /// scene 0 so the download runs there.
    /// </summary>
    public void CheckAndLoadBundles()
    {
        BundlesLoadError = false;
        BundleLoaded = 0;
        CheckBundles();
        _waitBundles = _bundles.Count > 0;
        if (_waitBundles)
        {
            if (CleanCache)
            {
                Caching.ClearCache();
            }
            StartCoroutine(LoadingBundles());
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                SceneManager.LoadScene(0);
            }
        }
    }
    /// <summary>
    /// Compares each known bundle with the local "_manifest" file, which maps a bundle key to its
    /// installed version. A bundle is queued when its recorded version is lower (for example,
    /// manifest 3 against current 4) or when the file on disk cannot be opened as an AssetBundle.
    /// Extra packs are added according to the player's act, island, mission constants and smithy
    /// state. Because _bundles.Add throws on a duplicate key, callers clear the queue before
    /// calling. On WebGL nothing is queued and BundleWeight stays 0.
    /// </summary>
    private void CheckBundles()
    {
        BundleWeight = 0;
        if (!WebGl)
        {
            JSONNode info = null;
            var path = ResourcesStorage.GetBundlesPath();
            try
            {
                info = JSONNode.LoadFromFile(path + "_manifest");
            }
            catch (Exception)
            {
                info = new JSONClass();
            }
            foreach (var bundle in Bundles.Items)
            {
                if (info.GetInt(bundle.Key, 0) < bundle.Value.Version)
                {
                    _bundles.Add(bundle.Key, bundle.Value);
                    BundleWeight += bundle.Value.Weight;
                    Helper.Log("Add bundle: " + bundle.Key + " ver:" + bundle.Value.Version);
                }
                else
                {
                    // A bundle whose version matches is opened briefly to confirm the file is
                    // readable, then fully unloaded.
                    var ab = AssetBundle.LoadFromFile(path + bundle.Key);
                    if (ab == null)
                    {
                        _bundles.Add(bundle.Key, bundle.Value);
                        BundleWeight += bundle.Value.Weight;
                        Helper.Log("Add bundle: " + bundle.Key + " ver:" + bundle.Value.Version);
                    }
                    else
                    {
                        ab.Unload(true);
                    }
                }
            }
            if (DataStorage.UserProgress.Act > 1 || DataStorage.UserProgress.Island > 4)
            {
                BundleWeight += ResourcesStorage.AddBundlesFor(BundlePack.Armory, _bundles, info);
            }
            if (DataStorage.UserProgress.Act > 1 || DataStorage.UserProgress.Island > DataStorage.GetConstant("MissionForEncounters", 5))
            {
                BundleWeight += ResourcesStorage.AddBundlesFor(BundlePack.Encounters, _bundles, info);
            }
            if (DataStorage.UserProgress.Act > 1 || DataStorage.UserProgress.Island > DataStorage.GetConstant("MissionForPvp", 15))
            {
                BundleWeight += ResourcesStorage.AddBundlesFor(BundlePack.PvP, _bundles, info);
            }
            if (DataStorage.UserProgress.Act > 1)
            {
                BundleWeight += ResourcesStorage.AddBundlesFor(BundlePack.Act2, _bundles, info);
            }
            if (UserData.UserBuilding.Smithy.Level > 0 || UserData.UserBuilding.Building(StaticData.BuildingType.Smithy).Timer > 0)
            {
                BundleWeight += ResourcesStorage.AddBundlesFor(BundlePack.Smithy, _bundles, info);
            }
        }
    }
    public static int BundlesCount
    {
        // Reads the singleton, so _loader must be set.
        get { return _loader._bundles.Count; }
    }
    /// <summary>
    /// Deletes the app's obb folder, which is found three directory levels above
    /// persistentDataPath, and then downloads each queued bundle in turn. On WebGL, Unity's cache
    /// is keyed by version; elsewhere the bytes are written under the bundles path. Each native
    /// bundle is verified, recorded in the manifest and the manifest saved, so finished bundles
    /// survive an interruption. After the loop, native builds with any failed bundle run the whole
    /// check and download again as a nested coroutine. Otherwise _waitBundles is cleared so Update
    /// can finish loading.
    /// </summary>
    private IEnumerator LoadingBundles()
    {
        try
        {
            var path = Application.persistentDataPath;
            path = Helper.MoveDirectoryUp(path);
            path = Helper.MoveDirectoryUp(path);
            path = Helper.MoveDirectoryUp(path);
            path = path + "/obb/" + Application.identifier;
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch (Exception)
        {
            Helper.LogError("delete obb");
        }
        var path1 = ResourcesStorage.GetBundlesPath();
        JSONNode info = null;
        if (!WebGl)
        {
            try
            {
                info = JSONNode.LoadFromFile(path1 + "_manifest");
            }
            catch (Exception)
            {
                info = new JSONClass();
            }
            Directory.CreateDirectory(path1);
        }
        var errorBundles = new Dictionary<string, BundleInfo>();
        var wasErrors = false;
        foreach (var bundle in _bundles)
        {
            // The current bundle's key and weight feed the progress bar and its label key.
            CurBundleLangKey = "bundle_" + bundle.Key;
            CurBundleWeight = bundle.Value.Weight;
            // The URL contains the bundle version, so a new version is fetched from a new path.
            var url = "https://bundles.gamestudio.example/" + (WebGl ? "webgl/" : string.Empty) + bundle.Value.Version + "/" + bundle.Key;
            Helper.Log("Downloading from: " + url);
            // The request is stored in _www so Update can read its progress, and it is disposed
            // after each bundle.
            using (var www = _www = WebGl ? UnityEngine.WWW.LoadFromCacheOrDownload(url, bundle.Value.Version) : new UnityEngine.WWW(url))
            {
                yield return _www;
                if (string.IsNullOrEmpty(_www.error))
                {
                    if (!WebGl)
                    {
                        var file = path1 + bundle.Key;
                        using (var output = File.Create(file))
                        {
                            try
                            {
                                var writer = new BinaryWriter(output);
                                writer.Write(_www.bytes);
                            }
                            catch (Exception)
                            {
                                BundlesLoadError = true;
                                wasErrors = false;
                                _bundles.Clear();
                            }
                        }
                        if (!BundlesLoadError && info != null)
                        {
                            // The written file is opened as an AssetBundle to validate it. Only
                            // then is its version added to the manifest and its weight counted as
                            // loaded.
                            var ab = AssetBundle.LoadFromFile(file);
                            if (ab == null)
                            {
                                wasErrors = true;
                                Helper.Log("Bad downloading bundle: " + bundle.Key);
                            }
                            else
                            {
                                ab.Unload(true);
                                info.Add(bundle.Key, bundle.Value.Version);
                                info.SaveToFile(path1 + "_manifest");
                                BundleLoaded += bundle.Value.Weight;
                            }
                        }
                    }
                    else
                    {
                        BundleLoaded += bundle.Value.Weight;
                    }
                }
                else
                {
                    wasErrors = true;
                    // A failed download still adds its weight so the progress bar can reach the
                    // end. The failure also sets wasErrors, which makes native builds rescan and
                    // retry.
                    BundleLoaded += bundle.Value.Weight;
                    Helper.LogError(bundle.Key + ": " + _www.error);
                    errorBundles.Add(bundle.Key, bundle.Value);
                }
            }
            if (BundlesLoadError)
            {
                break;
            }
        }
        if (wasErrors && !WebGl)
        {
            if (!WebGl)
            {
                // The queue is cleared and rebuilt from the manifest, so the retry fetches only
                // the bundles that are still missing or unreadable.
                _bundles.Clear();
                CheckBundles();
                yield return LoadingBundles();
            }
            else
            {
                _bundles = errorBundles;
                yield return LoadingBundles();
            }
        }
        else
        {
            if (DataStorage.UserInfo.NewUser)
            {
                Helper.AnaliticsEvent("tutorial", "download_bundles", string.Empty, 0f);
            }
            _waitBundles = false;
            WakeLock();
        }
    }
    public static VkApi VkApi
    {
        get
        {
            // Created on first use on a new GameObject, and reused after that.
            if (_vkApi == null)
            {
                var go = new GameObject();
                _vkApi = go.AddComponent<VkApi>();
            }
            return _vkApi;
        }
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        // Only after loading, every pause or resume re-requests the server time to refresh the
        // clock offset, and forwards the state to IronSource.
        if (IsLoaded)
        {
            Net.Request("server/time", r =>
            {
                UnixTimeStamp.SetServerDelta(r.GetLong("Time", 0));
            });
            if (pauseStatus == false)
            {
                WakeLock();
            }
            IronSource.Agent.onApplicationPause(pauseStatus);
        }
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            // Scene 0 is frozen while the app is paused and resumed at normal speed afterwards.
            Time.timeScale = pauseStatus ? 0 : 1;
        }
        if (!pauseStatus)
        {
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.ActivateApp();
            }
            else
            {
                Facebook.Unity.FB.Init(() =>
                {
                    Facebook.Unity.FB.ActivateApp();
                    OnFacebookInit();
                }, null);
            }
        }
    }
    private void OnFacebookInit()
    {
    }
    private void OnLoginFacebook(Facebook.Unity.ILoginResult result)
    {
        Debug.Log(result.RawResult);
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Debug.Log(result.AccessToken.UserId);
        }
    }
    public static void ReloadAll()
    {
        // Only the user counter is reset. When scene 0 loads again, a new DataLoader's Start finds
        // IsLoaded false and the statics still at -1, so it calls StartSession and reuses the
        // static tables without logging in again.
        _loadDataCounter = UserDataCount;
        SceneManager.LoadScene(0);
    }
    public static void ReloadTele2All()
    {
        _loader.SignOut4Games();
    }
    public static void MarkLoaded()
    {
        // Forces the loaded state directly, bypassing the counter and bundle checks in Update.
        _loadDataCounter = -1;
    }
    public void SignIn4Games()
    {
        var activityClass = new AndroidJavaClass("com.veldevia.ExActivity");
        // The Java side is passed this GameObject's name and "LoginFinished" as the method to call
        // back when sign-in ends.
        activityClass.CallStatic("signIn", gameObject.name, "LoginFinished");
    }
    /// <summary>
    /// Called back from Java with the sign-in result. A missing sign-in code or signature quits the
    /// app. Otherwise the device id, code and signature are sent to the "tele2" endpoint, and its
    /// answer goes through OnUserLoaded like any other login.
    /// </summary>
    void LoginFinished(string result)
    {
        Debug.Log("Tele2 login: (" + result + ")");
        Net.DeviceId = "?DeviceID=" + SystemInfo.deviceUniqueIdentifier;
        var activityClass = new AndroidJavaClass("com.veldevia.ExActivity");
        string signInCode = activityClass.CallStatic<string>("getSignInCode");
        string signature = activityClass.CallStatic<string>("getSignature");
        if (string.IsNullOrEmpty(signInCode) || string.IsNullOrEmpty(signature))
        {
            Helper.Quit();
            return;
        }
        string add = "DeviceID=" + SystemInfo.deviceUniqueIdentifier + "&object=" + signInCode + "&signature=" + signature;
        Net.Request("tele2", OnUserLoaded, string.Empty, null, add);
    }
    public void SignOut4Games()
    {
        var activityClass = new AndroidJavaClass("com.veldevia.ExActivity");
        activityClass.CallStatic("signOut", gameObject.name, "LogoutFinished");
    }
    /// <summary>
    /// Called back from Java after sign-out. Both counters are reset to their full counts and scene
    /// 0 is reloaded, so the whole login and data loading sequence runs again.
    /// </summary>
    public void LogoutFinished(string result)
    {
        Debug.Log("Tele2 logout: " + result);
        Net.ResetUrls();
        _loadDataCounter = UserDataCount;
        _loadStaticDataCounter = StaticDataCount;
        SceneManager.LoadScene(0);
    }
    public void SetFullScreen(string valStr)
    {
        // Helper.Parse of the string decides the mode: a value above 0 switches to full screen at
        // the current size, and anything else switches to a 1000×750 window.
        var isFull = Helper.Parse(valStr);
        if (isFull > 0)
        {
            Screen.SetResolution(Screen.width, Screen.height, true);
        }
        else
        {
            Screen.SetResolution(1000, 750, false);
        }
    }
}
