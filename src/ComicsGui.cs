/*
 * Shows the comic screen picked by the static Comics index. On WebGL it loads that screen's asset
 * bundle in a coroutine, either from a local file or by a cached download, and shows a preloader.
 * When the stored tutorial phase is still Start, it shows the startup options first. Elsewhere it
 * takes the screen directly from ResourcesStorage. SetScreen keeps the clone hidden while options
 * are visible, and OnOptionsHide reveals it only after loading has finished.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ComicsGui : MonoBehaviour
{
    /// <summary>
    /// Selects both the bundle and the prefab name: Comics = 2 gives bundle "screen.comics2" and
    /// prefab "comics2".
    /// </summary>
    public static int Comics;
    public static ComicsScreen Screen;
    public PreloaderScreen Preloader;
    public StartupOptions Options;

    private AudioSource _music;
    /// <summary>
    /// Only one of _www and _edtWww is set, and each is cleared after its load. Both being null
    /// means no load is pending.
    /// </summary>
    private WWW _www;
    private AssetBundleCreateRequest _edtWww;

    // Use this for initialization
    private void Start()
    {
        if (!DataLoader.IsLoaded)
            Saver.Instance.Load();

        _music = gameObject.GetChild<AudioSource>("Music");
        if (_music != null)
            SoundController.PlayMusic(_music.clip.name, _music);

        Preloader.Visible = DataLoader.WebGl;

        if (DataLoader.WebGl)
        {
            var bundlesName = "screen.comics" + Comics;
            var version = BundlesWebgl.Items[bundlesName].Version;
            Helper.Log("loading from: " + ResourcesStorage.GetBundlesPath() + version + "/" + bundlesName);
            if (DataLoader.IsLocalBundles)
            {
                _edtWww = AssetBundle.LoadFromFileAsync(ResourcesStorage.GetBundlesPath() + version + "/" + bundlesName);
            }
            else
            {
                // Passing version as the cache version means a changed version downloads again
                // rather than reusing the cached bundle.
                _www = WWW.LoadFromCacheOrDownload(ResourcesStorage.GetBundlesPath() + version + "/" + bundlesName, version);
            }
            StartCoroutine(LoadBundle());

            Options.OnClose += OnOptionsHide;

            // A missing pref defaults to Start, so options appear when the key was never saved.
            if (DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString()) != TutorPhase.Start.ToString())
                Options.Visible = false;
            else
            {
                Options.Visible = true;
                Options.OnShow();
            }
        }
        else
        {
            Options.Visible = false;
            GameObject sample = ResourcesStorage.GetScreen("comics" + Comics);
            SetScreen(sample);
        }
    }

    private System.Collections.IEnumerator LoadBundle()
    {
        if (_www != null)
        {
            yield return _www;
            // Throwing ends the coroutine, so the preloader stays visible and the screen is never
            // set.
            if (_www.error != null)
                throw new System.Exception("WWW download had an error:" + _www.error);


            AssetBundle bundle = _www.assetBundle;
            GameObject sample = Instantiate(bundle.LoadAsset<GameObject>("comics" + Comics));
            SetScreen(sample);

            // Unload(false) frees the bundle but keeps the instantiated screen alive.
            bundle.Unload(false);
            Preloader.Visible = Options.Visible;

            // Clearing this lets OnOptionsHide reveal the screen.
            _www = null;
        }
        else
        {
            yield return _edtWww;
            AssetBundle bundle = _edtWww.assetBundle;
            GameObject sample = Instantiate(bundle.LoadAsset<GameObject>("comics" + Comics));
            SetScreen(sample);

            bundle.Unload(false);
            Preloader.Visible = Options.Visible;
            _edtWww = null;
        }
    }

    private void SetScreen(GameObject sample)
    {
        Screen = Helper.Clone<ComicsScreen>(sample, transform);
        Screen.name = sample.name;
        Screen.SetSound(GetComponent<AudioSource>());

        Screen.Visible = true;
        if (BuildSettings.UseBundles || DataLoader.WebGl)
        {
            foreach (GameObject obj in Screen.NodeStorage)
                obj.SetActive(true);
            var distort = Screen.GetChild<Image>("distort");
            if (distort != null && distort.material != null)
                distort.material.shader = Shader.Find(distort.material.shader.name);

            Helper.HackBundleMaterials(Screen.gameObject);
        }

        if (Options.Visible) 
            Screen.Visible = false;
        else 
            Screen.OnShow();
    }

    public void OnOptionsHide()
    {
        // While a load is pending, nothing happens here. SetScreen decides visibility when the
        // load completes.
        if (_www == null && _edtWww == null)
        {
            Screen.Visible = true;
            Screen.OnShow();
            Preloader.Visible = false;
        }
    }

    // Update is called once per frame
    private void Update ()
    {
        if (DataLoader.WebGl)
        {
            // Only the download path reports progress. The local-file load leaves the bar
            // unchanged.
            if (_www != null)
                Preloader.SetProgressBar(_www.progress);
        }

        if (Tutorial.Instance != null)
            Tutorial.Instance.DoUpdate();

        CommandsQueue.DoUpdate();
    }
}
