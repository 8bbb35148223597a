/*
 * Runs the adventure scene: a preloader goes through phases, loads the act prefab, then sets up
 * the camera, message and main screens, and routes taps to clickable adventure objects.
 * UpdatePreloader is driven from OnUpdate and moves _preloaderPhase through 0 to 4. Even phases
 * wait for DataLoader.IsLoaded. Phase 1 calls LoadAct. Phase 3 waits until no bundle request is
 * pending and then calls FinalInit. On WebGL the LoadActBundle coroutine fills _act and clears the
 * request fields, and that lets phase 3 finish. The static fields are not reset between scene
 * loads, so values set before this scene loads are seen by FinalInit and LoadAct.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class AdventureScreenManager : ScreenManager
{
    public static string StartScreen = "adventure";
    public static int NeedAct;
    public static int NeedIsland;
    /// <summary>
    /// Congratulation windows queued for this scene; ShowGrats shows them once and clears the list.
    /// </summary>
    public static List<UserData.GratsCollection> GratsWindows = new List<UserData.GratsCollection>();
    public static int ForStory;

    public MessagesController Messages;

    AdventureView _touchDownAdventure;
    CameraIsland _camera;
    ActView _act;
    /// <summary>
    /// Preloader step, from 0 to 4; any value above 3 means loading is done and touch handling is
    /// active.
    /// </summary>
    int _preloaderPhase;
    AssetBundleCreateRequest _edtWww;
    WWW _www; 

    public GameObject ActRoot;
    public AudioSource Music;
    public string ActPrefab = "act1";
    public bool LockPath = true;
    public Adventures MainScreen;
    public int ValidIsland = -1;
    public static bool WantRate;

    protected override void OnStart()
    {
        base.OnStart();
        Preloader.gameObject.SetActive(true);
    }

    public ActView CurAct { get { return _act; } }

    /// <summary>
    /// Returns true while the preloader still owns the frame, so OnUpdate skips input. Trace for a
    /// successful load: 0 waits for data and becomes 1, 1 starts LoadAct and becomes 2, 2 waits for
    /// data and becomes 3, 3 calls FinalInit once the requests are null and becomes 4.
    /// </summary>
    bool UpdatePreloader()
    {
        if (_preloaderPhase > 3)
            return false;
        if (_preloaderPhase % 2 == 0)
        {
            if (DataLoader.IsLoaded)
                Preloader.SetProgress(++_preloaderPhase);
            return true;
        }
        if (_www != null)
            Preloader.SetProgressBar(_www.progress);
        else if (_edtWww != null)
            Preloader.SetProgressBar(_edtWww.progress);
        else
            Preloader.SetProgressBar(2);

        // The act is only ready here once both request fields are null. On WebGL that happens when
        // LoadActBundle has finished; on other platforms _act was already set synchronously in
        // LoadAct.
        if (_preloaderPhase == 3 && _www == null && _edtWww == null)
        {
            FinalInit();
            _preloaderPhase++;
            DestroyImmediate(Preloader.gameObject);
            Preloader = null;
            Resources.UnloadUnusedAssets();
        }
        else if (_preloaderPhase == 1)
        {
            LoadAct();
            _preloaderPhase++;
        }
        return true;
    }


    /// <summary>
    /// SwitchScreen can only target screens already registered, so "msg" and "adventure" are added
    /// before any switch. StartScreen and WantRate act once: both are reset after use, and both are
    /// skipped while Tutorial reports extra tutors.
    /// </summary>
    void FinalInit()
    {
        if (Music != null)
            SoundController.PlayMusic(Music.clip.name, Music);

        _camera = Camera.main.GetComponent<CameraIsland>();
        _act.gameObject.SetActive(true);
        _act.Enable(NeedAct);
        _camera.SetSpline(_act.CameraSpline);
        Add("msg", Messages);
        Messages.gameObject.SetActive(true);
        Add("adventure", MainScreen);
        SwitchScreen("adventure");
        if (StartScreen != "adventure" && !Tutorial.Instance.HaveDopTutors)
        {
            SwitchScreen(StartScreen);
            // Reset so the next entry into the scene opens the main adventure screen by default.
            StartScreen = "adventure";
        }
        ShowGrats();
        if (WantRate && !Tutorial.Instance.HaveDopTutors)
        {
            WantRate = false;
            SwitchScreen("rate");
        }
    }

    /// <summary>
    /// NeedAct 0 means "use the player's current act", and values are capped at 3. For example,
    /// NeedAct 5 loads "act3".
    /// </summary>
    void LoadAct()
    {
        if (NeedAct == 0)
        {
            NeedAct = DataStorage.UserProgress.Act;
        }

        if (NeedAct > 3)
        {
            NeedAct = 3;
        }
        ActPrefab = "act" + NeedAct;

        // WebGL loads through an async request that LoadActBundle completes. The other two
        // branches instantiate the prefab at once, either from resources or from a bundle.
        if (DataLoader.WebGl)
        {
            var acVersion = BundlesWebgl.Items[ActPrefab].Version;
            Helper.Log("loading from: " + ResourcesStorage.GetBundlesPath() + acVersion + "/" + ActPrefab);
            if (DataLoader.IsLocalBundles)
                _edtWww = AssetBundle.LoadFromFileAsync(ResourcesStorage.GetBundlesPath() + acVersion + "/" + ActPrefab);
            else
                _www = WWW.LoadFromCacheOrDownload(ResourcesStorage.GetBundlesPath() + acVersion + "/" + ActPrefab, acVersion);
            // The coroutine is started after the request is assigned, because it reads _www and
            // _edtWww to decide which path to finish.
            StartCoroutine(LoadActBundle());
        }
        else
        if (!BuildSettings.UseBundles)
            _act = Helper.Clone<ActView>(ResourcesStorage.GetBundlePrefab("Acts/" + ActPrefab), ActRoot.transform);
        else
        {
            var go = Instantiate<GameObject>(ResourcesStorage.GetBundlePrefab(ActPrefab));
            Helper.HackBundleMaterials(go);
            go.transform.SetParent(ActRoot.transform, false);
            _act = go.GetComponent<ActView>();
        }
    }

    IEnumerator LoadActBundle()
    {
        if (_www != null)
        {
            // Setting _preloaderPhase to 1 on error makes the next UpdatePreloader call LoadAct
            // again, so failures retry without limit.
            yield return _www;
            if (_www.error != null)
            {
                // Go back to phase 1 so LoadAct starts the download again.
                Helper.Log("WWW download had an error:" + _www.error);
                _www.Dispose();
                _www = null;
                _preloaderPhase = 1;
                yield break;
            }
            var bundle = _www.assetBundle;
            var go = Instantiate<GameObject>(bundle.LoadAsset<GameObject>(ActPrefab));
            Helper.HackBundleMaterials(go);
            go.transform.SetParent(ActRoot.transform, false);
            _act = go.GetComponent<ActView>();
            // Unload(false) frees the bundle but keeps the instantiated act and the assets it
            // already uses.
            bundle.Unload(false);
            _www = null;
        }
        if (_edtWww != null)
        {
            yield return _edtWww;
            var bundle = _edtWww.assetBundle;
            var go = Instantiate<GameObject>(bundle.LoadAsset<GameObject>(ActPrefab));
            Helper.HackBundleMaterials(go);
            go.transform.SetParent(ActRoot.transform, false);
            _act = go.GetComponent<ActView>();
            bundle.Unload(false);
            _edtWww = null;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (UpdatePreloader())
            return;
        if (_camera != null)
        {
            if (_camera.DragEnabled)
                ProcessTouch();
            if (_camera.IsDragging)
                _touchDownAdventure = null;
        }
    }

    /// <summary>
    /// Casts from the current pointer up to 3000 units and returns the AdventureView on the hit
    /// collider. It returns null when nothing is hit or the hit object has no such view.
    /// </summary>
    AdventureView RayCastAdventure()
    {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 3000))
        {
            var adv = hitInfo.collider.GetComponent<AdventureView>();
            return adv;
        }
        return null;
    }

    /// <summary>
    /// A click fires only when press and release hit the same AdventureView and the press did not
    /// start over UI. OnUpdate also clears the pending press as soon as the camera starts dragging.
    /// </summary>
    void ProcessTouch()
    {
        if (Input.GetMouseButtonDown(0))
            _touchDownAdventure = Helper.IsPointerOverUiObject() ? null : RayCastAdventure();
        if (Input.GetMouseButtonUp(0) && _touchDownAdventure != null)
        {
            var adv = RayCastAdventure();
            if (adv != null && adv.CanClick && adv == _touchDownAdventure)
                adv.OnClick.Invoke(adv);
            _touchDownAdventure = null;
        }
    }

    public override void OnBackAction()
    {
        // With no previous screen, back leaves this scene for the Island scene instead of popping
        // a screen.
        if (string.IsNullOrEmpty(GetPrevScreen()))
            Helper.LoadScene("Island");
        else
            base.OnBackAction();
    }

    protected override void OnSwitchScreen(string switchArgs)
    {
        base.OnSwitchScreen(switchArgs);
        if (_camera != null)
        {
            _camera.DragEnabled = CurScreen == MainScreen;
            // Fullscreen screens hide the act and shrink the far plane to 5, so the 3D world is
            // not drawn behind them.
            Camera.main.farClipPlane = CurScreen.IsFullscreen ? 5 : 500;
        }
        ActRoot.SetActive(!CurScreen.IsFullscreen);
    }

    void ShowGrats()
    {
        if (GratsWindows.Count > 0)
        {
            foreach (var grats in GratsWindows)
            {
                GratsWindow.CheckGratsAndShow(grats.type, grats.values);
            }
        }
        GratsWindows.Clear();
    }
}
