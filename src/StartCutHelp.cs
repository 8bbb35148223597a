/*
 * Startup and error windows built on GuiScreen that react to buttons by name. One handles missing
 * disk space and retries bundle loading, one handles low memory by choosing a graphics quality,
 * one handles an outdated client by opening the app's store page, and one is an options panel for
 * volume and language. In the first three, retrying or choosing a quality closes the window
 * through the manager's MoveScreenBack, and any other button quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

internal class DiskSpaceProblemcs : GuiScreen
{
    private Text _msg;
	protected override void OnStart()
    {
        base.OnStart();
        _msg = GetChild<Text>("txt_device_storage2");
    }

    public override void OnShow()
    {
        base.OnShow();
        // Converts the missing bytes to whole megabytes with integer division and raises the
        // result to at least 1: 5,500,000 bytes left gives 5.
        long needDiskSpace = (DataLoader.BundleWeight - DataLoader.BundleLoaded) / 1024 / 1024;
        if (needDiskSpace < 1) needDiskSpace = 1;
        _msg.text = string.Format( Lang.Get("error_device_storage2"), needDiskSpace);
    }

    public override void OnBtnClick(UnityEngine.UI.Button btn)
    {
        if (btn.name == "btn_repeat")
        {
            Visible = false;
            // Outside scene 0 it only clears the error flag; in scene 0 it restarts the bundle
            // check.
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                DataLoader.BundlesLoadError = false;
            }
            else
            {
                DataLoader.Instance.CheckAndLoadBundles();
            }
            _manager.MoveScreenBack();
        }
        else {
            Helper.Quit();
        }       
    }
}

internal class LowMemoryWindow : GuiScreen
{
    private Text _msg;

    protected override void OnStart()
    {
        base.OnStart();
        _msg = GetChild<Text>("txt_desc");
    }

    void Update()
    {
        // Reads a value from a static Java method on every frame and shows it with an "Mb" suffix
        // next to two fixed ranges.
        int height = 350;
        AndroidJavaClass _StaticClass = new AndroidJavaClass("com.veldevia.utils.Static");
        height = _StaticClass.CallStatic<int>("GetFreeMem");

        _msg.text = string.Format(Lang.Get("choose_graphic_main"), height + "Mb", "100-140Mb", "200Mb");

        // Once the reading exceeds MemoryLimit by more than 50 (with a limit of 200, anything
        // above 250), the window closes by itself the same way btn_max does.
        if(height > DataLoader.MemoryLimit + 50)
        {
            if (QualitySettings.GetQualityLevel() != 2)
            {
                QualitySettings.SetQualityLevel(2, true);
            }
            DataLoader.MemoryLimit = 0;
            _manager.MoveScreenBack();
        }

    }

    /// <summary>
    /// btn_max selects quality level 2 and btn_middle selects level 1; both zero MemoryLimit before
    /// closing.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_max")
        {
            if(QualitySettings.GetQualityLevel() != 2)
            {
                QualitySettings.SetQualityLevel(2, true);
            }
            DataLoader.MemoryLimit = 0;
            _manager.MoveScreenBack();
        }
        else if (btn.name == "btn_middle")
        {
            if (QualitySettings.GetQualityLevel() != 1)
            {
                QualitySettings.SetQualityLevel(1, true);
            }
            DataLoader.MemoryLimit = 0;
            _manager.MoveScreenBack();
        }
        else {
            Helper.Quit();
        }
    }
}

internal class OldClientWindow : GuiScreen
{
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_google_play")
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }
        else {
            Helper.Quit();
        }
    }
}

/// <summary>
/// Options panel with a language popup; OnClose is invoked without a null check, so it must be set
/// before close or next is pressed.
/// </summary>
internal class StartupOptions : GuiScreen
{
    private Slider _music;
    private Slider _sound;
    private Text _lang;
    public UnityAction OnClose;

    protected override void OnStart()
    {
        base.OnStart();
        _music = GetChild<Slider>("slider_music");
        _sound = GetChild<Slider>("slider_sound");
        _lang = GetChild<Text>("txt_ language");
        _music.value = Options.Instance.MusicVolume;
        _sound.value = Options.Instance.SoundVolume;
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_popup_close")
        {
            GetNode("popup_lang").SetActive(false);
        }
        else if (btn.name == "btn_close" || btn.name == "btn_next")
        {
            // While the language popup is open, close and next only dismiss it.
            if (GetNode("popup_lang").activeSelf)
            {
                GetNode("popup_lang").SetActive(false);
            }
            else
            {                
                Visible = false;
                OnClose.Invoke();
            }
        }
        else if (btn.name == "btn_language")
        {
            GetNode("popup_lang").SetActive(true);
        }
        else if (btn.name.StartsWith("btn_lang_"))
        {
            GetNode("popup_lang").SetActive(false);
            // The language code is the last two characters of the button name, upper-cased, so
            // "btn_lang_en" gives "EN"; after saving, OnShow refreshes the displayed language
            // name.
            Options.Instance.Lang = btn.name.Substring(btn.name.Length - 2).ToUpper();
            DataStorage.SwitchLang(Options.Instance.Lang);
            Saver.DoSave();
            OnShow();
            UnixTimeStamp.OnLangChanged();
        }
        else if (btn.name == "btn_full_screen")
        {
            // Passes "0" when the game is currently fullscreen and "1" otherwise, toggling the
            // mode.
            DataLoader.Instance.SetFullScreen(Screen.fullScreen ? "0" : "1");
        }
        else {
            base.OnBtnClick(btn);
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        GetNode("popup_lang").SetActive(false);
        _lang.text = Lang.Get("language_name");
    }

    public void OnMusicChange()
    {
        if (_music != null)
        {
            // Adding 0.49 before rounding makes a slider at 0 give 0.49, which rounds to 0 and
            // counts as off, while 0.1 gives 0.59, which rounds to 1 and counts as on.
            Options.Instance.MusicOn = Helper.RoundToInt(_music.value + 0.49f) > 0;
            Options.Instance.MusicVolume = _music.value;
            SoundController.MusicVolume(Options.Instance.MusicVolume);
        }
    }

    public void OnSoundChange()
    {
        if (_sound != null)
        {
            // Same on/off rule as the music slider.
            Options.Instance.SoundsOn = Helper.RoundToInt(_sound.value + 0.49f) > 0;
            Options.Instance.SoundVolume = _sound.value;
            SoundController.SoundVolume(Options.Instance.SoundVolume);
        }
    }
}
