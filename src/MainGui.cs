/*
 * Runs the start-up loading screen. OnStart picks a quality level from system memory, reads free
 * memory (only on Android, through a Java static call), finds the progress widgets and sizes a
 * moving highlight from the slider width. Each OnUpdate starts the music and an analytics event
 * once Options.Instance exists, shows bundle or overall loading progress and moves the highlight.
 * While no screen is open, it then sends the player to an error screen or loads the "Island" scene
 * once data is loaded. The tutorial phase fields are serialized, but outside the Windows editor
 * they are forced to Complete.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

internal class MainGui : ScreenManager
{
    /// <summary>
    /// When not Complete, this phase is written into the user prefs once loading finishes, with the
    /// current step reset to an empty string.
    /// </summary>
    [SerializeField]
    private TutorPhase _tutorPhase;
    [SerializeField]
    private bool _syncPhase;

    private Text _loading;
    private Slider _slider;
    private bool _waitOptions;

    private Image _bundles;
    private Text _curBundle;
    /// <summary>
    /// Free memory reported at start. Off Android it is int.MaxValue, so the low-memory check never
    /// fires there.
    /// </summary>
    private int _freeMem;
    private RectTransform _blick;
    /// <summary>
    /// These three defaults are replaced in OnStart whenever the "blick" child is found.
    /// </summary>
    private float _blickSpeed = 45;
    private float _sliderWidth = 100;
    private float _blickWidth = 50;

    protected override void OnStart()
    {
        base.OnStart();
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            _tutorPhase = TutorPhase.Complete;
            _syncPhase = false;
        }
        // SystemInfo.systemMemorySize is in megabytes, so devices under 1100 MB get quality level
        // 1 and all others level 2; the level is only set when it differs.
        if (SystemInfo.systemMemorySize < 1100)
        {
            if (QualitySettings.GetQualityLevel() != 1)
                QualitySettings.SetQualityLevel(1);
        }
        else if (QualitySettings.GetQualityLevel() != 2)
            QualitySettings.SetQualityLevel(2);
        if (Application.platform == RuntimePlatform.Android)
        {
            var aClass = new AndroidJavaClass("com.veldevia.utils.Static");
            _freeMem = aClass.CallStatic<int>("GetFreeMem");
        }
        else
            _freeMem = int.MaxValue;
        _bundles = Helper.GetChild<Image>(gameObject, "bundle");
        _curBundle = Helper.GetChild<Text>(gameObject, "txt_bundle");
        _bundles.gameObject.SetActive(false);
        _loading = Helper.GetChild<Text>(gameObject, "txt_loading");
        _slider = Helper.GetChild<Slider>(gameObject, "slider");
        _slider.value = 0f;
        var blick = GetChild<Image>("blick").transform;
        if (blick != null)
        {
            _blick = blick.GetComponent<RectTransform>();
            // Half-widths are stored because the positions are measured from the slider's centre.
            // The speed is half the slider's half-width per second, e.g. a 400-wide slider gives
            // _sliderWidth 200 and a speed of 100.
            _sliderWidth = _slider.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
            _blickWidth = blick.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
            _blickSpeed = _sliderWidth*0.5f;
        }
        // Arms the one-time music and analytics start in OnUpdate, which waits for
        // Options.Instance.
        _waitOptions = true;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (_waitOptions && (Options.Instance != null))
        {
            _waitOptions = false;
            SoundController.PlayMusic("pirates_game_start", GetComponent<AudioSource>());
            Helper.AnaliticsEvent("other", "gameStart");
        }
        // Bundle progress replaces overall progress only after params are loaded and a bundle
        // label key is set; both are 0..1 and shown as 0..100 on the slider.
        if (DataLoader.IsParamsLoaded && (!string.IsNullOrEmpty(DataLoader.CurBundleLangKey)))
        {
            _bundles.gameObject.SetActive(true);
            _curBundle.text = Lang.Get(DataLoader.CurBundleLangKey);
            var bPr = Helper.RoundToInt(DataLoader.BundleProgress * 100);
            _loading.text = bPr + "%";
            _slider.value = 100 * DataLoader.BundleProgress;
        }
        else
        {
            var prc = Helper.RoundToInt((DataLoader.Progress*100));
            _loading.text = prc + "%";
            _slider.value = 100 * DataLoader.Progress;
        }
        if (_blick != null)
        {
            // The slider value is on a 0..100 scale, so the highlight stays hidden until loading
            // reaches 7%.
            if (_slider.value < 7)
                _blick.gameObject.SetActive(false);
            else
            {
                _blick.gameObject.SetActive(true);
                var p = _blick.localPosition;
                p.x += Time.deltaTime*_blickSpeed;
                // The left bound puts the highlight's left edge at the slider's left edge, and
                // reaching it reverses the direction of travel.
                var max = (-_sliderWidth) + _blickWidth;
                if (p.x < max)
                {
                    _blickSpeed = -_blickSpeed;
                    p.x = max;
                }
                // The right bound follows the filled part, e.g. _sliderWidth 200, _blickWidth 25,
                // value 50: left -175, right -175 + 175 - 25 = -25, so the highlight bounces only
                // across the filled region.
                max += 2*(_sliderWidth - _blickWidth)*(_slider.value/100f) - _blickWidth;
                if (p.x > max)
                {
                    _blickSpeed = -_blickSpeed;
                    p.x = max;
                }
                _blick.localPosition = p;
            }
        }
        // Routing happens only while no screen is shown, so an error screen, once open, stops
        // further checks. The order matters: an old client is reported before static data loads,
        // and low memory only after everything loads.
        if (CurScreen != null)
            return;
        if (DataStorage.UserInfo == null)
            return;
        if (DataLoader.IsClientOld)
        {
            SwitchScreen("start_old_client");
            return;
        }
        if (!DataLoader.IsStaticLoaded)
            return;
        if (_freeMem < DataLoader.MemoryLimit && DataLoader.IsLoaded)
        {
            SwitchScreen("start_low_memory");
            return;
        }
        if (DataLoader.BundlesLoadError)
        {
            SwitchScreen("disc_space_problem");
            return;
        }
        if (DataLoader.IsLoaded)
        {
            UserData.UserUnit.GetMaxHeroLevel(true);
            if (_tutorPhase != TutorPhase.Complete)
            {
                // Both branches write the same two keys. The step is cleared so the chosen phase
                // starts from its beginning.
                if (_syncPhase)
                {
                    new CmdSetPrefs("CurTutorPhase", _tutorPhase.ToString()).DoIt();
                    new CmdSetPrefs("CurTutorStep", string.Empty).DoIt();
                }
                else
                {
                    DataStorage.SetUserPrefs("CurTutorPhase", _tutorPhase.ToString());
                    DataStorage.SetUserPrefs("CurTutorStep", string.Empty);
                }
            }
            Tutorial.Instance.Load();
            // The "Island" scene is loaded only when the loaded tutorial is not the main one.
            if (!Tutorial.Instance.IsMainTutorial)
                Helper.LoadScene("Island");
        }
    }
}
