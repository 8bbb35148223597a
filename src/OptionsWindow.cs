/*
 * Settings screen with three tabs (options, help and news) chosen by _selTab. OnStart binds the
 * widgets, OnShow resets to tab 0 and fills player info, and UpdateVis redraws everything from
 * Options.Instance and DataStorage after each handled click. Most changes are written with
 * Saver.DoSave, and the audio sliders call OnMusicChange and OnSoundChange.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

class OptionsWindow : GuiScreen
{
    int _selTab = 0;
    /// <summary>
    /// Tab highlight objects, indexed by the number at the end of the pic_tab and btn_tab names.
    /// </summary>
    readonly GameObject[] _tabs = new GameObject[3];
    public GameObject OptionsNode;
    public GameObject HelpNode;
    public GameObject NewsNode;

    Slider _music;
    Slider _sound;
    ButtonAnims _notifOn;
    ButtonAnims _notifOff;
    ButtonAnims _google;

    ButtonAnims _editName;
    Text _userId;
    Text _ver;
    InputField _inputName;
    Text _lang;
    Text _nick;
    ButtonAnims _btnFaq;
    ButtonAnims _btnLicence;
    public GameObject LangPopup, NamePopup, Vk;

    public GameObject Zenbevik;

    Image _restoreInapps;

    protected override void OnStart()
    {
        base.OnStart();
        OptionsNode.SetActive(true);
        HelpNode.SetActive(true);
        NewsNode.SetActive(true);
        _music = GetChild<Slider>("slider_music");
        _sound = GetChild<Slider>("slider_sound");
        _notifOn = GetChild<ButtonAnims>("btn_notification_off");
        _notifOff = GetChild<ButtonAnims>("btn_notification_on");
        _userId = GetChild<Text>("txt_id");
        _ver = GetChild<Text>("txt_version");
        _lang = GetChild<Text>("txt_ language");
        _editName = GetChild<ButtonAnims>("btn_name");
        _google = GetChild<ButtonAnims>("btn_google");
        _music.value = Options.Instance.MusicVolume;
        _sound.value = Options.Instance.SoundVolume;
        for (int i = 0; i < 3; i++)
        {
            _tabs[i] = GetChild<Image>("pic_tab" + i).gameObject;
        }
        _nick = GetChild<Text>("txt_name_player");
        _inputName = GetChild<InputField>("edit_box");

        _btnFaq = GetChild<ButtonAnims>("btn_confirm0");
        _btnLicence = GetChild<ButtonAnims>("btn_confirm2");
        _restoreInapps = GetChild<Image>("rule3");
        Zenbevik.SetActive(DataLoader.Zenbevik);
    }

    public override void OnShow()
    {
        base.OnShow();
        HidePopups();
        _music.value = Options.Instance.MusicVolume;
        _sound.value = Options.Instance.SoundVolume;
        _selTab = 0;
        _userId.text = Lang.Get("id_player") + DataStorage.UserInfo.ID;
        _ver.text = "v. " + CurrentBundleVersion.Version;
        _nick.text = string.Format(Lang.Get("current_name"), DataStorage.UserInfo.Name);

        // The restore-purchases entry is shown only on iPhone and macOS players.
        _restoreInapps.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.OSXPlayer);
        UpdateVis();
    }

    void HidePopups()
    {
        LangPopup.SetActive(false);
        NamePopup.SetActive(false);
    }

    void UpdateVis()
    {
        OptionsNode.SetActive(_selTab == 0);
        HelpNode.SetActive(_selTab == 1);
        if (NewsNode != null)
        {
            NewsNode.SetActive(_selTab == 2);
        }
        for (int i = 0; i < 3; i++)
        {
            // The selected tab's button is hidden and its highlight shown, so only the other tabs
            // stay clickable.
            GetButton("btn_tab" + i).Obj.gameObject.SetActive(i != _selTab);
            _tabs[i].SetActive(i == _selTab);
        }
        _music.value = Options.Instance.MusicVolume;
        _sound.value = Options.Instance.SoundVolume;
        _notifOn.gameObject.SetActive(Options.Instance.NotifsOn);
        _notifOff.gameObject.SetActive(!Options.Instance.NotifsOn);
        // Renaming is offered while NameChanged is below 2; a successful rename sets it to 2,
        // which hides the button.
        _editName.gameObject.SetActive(DataStorage.UserInfo.NameChanged < 2);
        _lang.text = Lang.Get("language_name");

        // FAQ is enabled for RU and EN, the licence only for EN, and each button is painted green
        // or grey to match.
        _btnFaq.interactable = Options.Instance.Lang == "RU" || Options.Instance.Lang == "EN";
        _btnLicence.interactable = Options.Instance.Lang == "EN";

        if (_btnFaq.interactable)
            _btnFaq.PaintToGreen();
        else
            _btnFaq.PaintToGrey();

        if (_btnLicence.interactable)
            _btnLicence.PaintToGreen();
        else
            _btnLicence.PaintToGrey();

        // The Google sign-in button appears only when PlayCenterId is the "_canceled_" marker that
        // logout and failed sign-in set.
        _google.gameObject.SetActive(Options.Instance.PlayCenterId == "_canceled_");
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_close" || btn.name == "btn_close_bkg")
        {
            Saver.DoSave();
            _manager.MoveScreenBack();
            // Returns early so UpdateVis does not run after the screen has been left.
            return;
        }
        else if (btn.name.StartsWith("btn_tab"))
        {
            _selTab = Helper.Parse(btn.name);
        }
        else if (btn.name == "btn_notification_on")
        {
            Options.Instance.NotifsOn = true;
            Saver.DoSave();
        }
        else if (btn.name == "btn_notification_off")
        {
            Options.Instance.NotifsOn = false;
            Saver.DoSave();
        }
        else if (btn.name == "btn_popup_close")
        {
            HidePopups();
        }
        else if (btn.name == "btn_language")
        {
            LangPopup.SetActive(true);
        }
        else if (btn.name == "btn_name" && DataStorage.UserInfo.NameChanged < 2)
        {
            _inputName.text = DataStorage.UserInfo.Name;
            NamePopup.SetActive(true);
        }
        else if (btn.name.StartsWith("btn_lang_"))
        {
            HidePopups();
            // The language code is the last two characters of the button name in upper case, so
            // "btn_lang_en" gives "EN".
            Options.Instance.Lang = btn.name.Substring(btn.name.Length - 2).ToUpper();
            DataStorage.SwitchLang(Options.Instance.Lang);
            var s = _manager as IslandScreenManager;
            if (s != null)
            {
                s.IslandCanvas.OnLangChanged();
            }
            Saver.DoSave();
            UpdateVis();
            UnixTimeStamp.OnLangChanged();
        }
        else if (btn.name == "btn_apply")
        {
            var txt = _inputName.text;
            // Double quotes become single quotes; empty or unchanged names are dropped without a
            // command.
            txt = txt.Replace("\"", "'");
            HidePopups();
            if (txt != DataStorage.UserInfo.Name && !string.IsNullOrEmpty(txt))
            {
                new CmdPlayerSetName(txt).DoIt();
                _nick.text = string.Format(Lang.Get("current_name"), DataStorage.UserInfo.Name);
                DataStorage.UserInfo.NameChanged = 2;
            }
        }
        else if (btn.name == "btn_credits")
        {
            _manager.SwitchScreen("credits", null, null);
        }
        else if (btn.name == "btn_logout")
        {
            // Logout only sets the "_canceled_" marker and saves, and only when the user is
            // authenticated and an id is stored.
            if (Social.localUser.authenticated && !string.IsNullOrEmpty(Options.Instance.PlayCenterId))
            {
                Options.Instance.PlayCenterId = "_canceled_"; 
                Saver.DoSave();
                UpdateVis();
            }

        }
        else if (btn.name == "btn_zenbevik")
        {
            CommandsQueue.Clear();
            DataLoader.ReloadTele2All();
        }
        else if (btn.name == "btn_confirm0")
        {
            if (Options.Instance.Lang == "RU")
            {
                Application.OpenURL("https://docs.gamestudio.example/faq");
            }
            else if (Options.Instance.Lang == "EN")
            {
                Application.OpenURL("http://www.gamestudio.example/privacy");
            }
        }
        else if (btn.name == "btn_confirm1")
        {
            Helper.SendEmail("support@gamestudio.example", "ID:" + DataStorage.UserInfo.ID, string.Empty);
        }
        else if (btn.name == "btn_confirm2")
        {
            if (Options.Instance.Lang == "RU")
            {
            }
            else if (Options.Instance.Lang == "EN")
            {
                Application.OpenURL("http://www.gamestudio.example/license");
            }
        }
        else if (btn.name == "btn_restore")
        {
            var appleExtensions = DataLoader.InAppExt.GetExtension<IAppleExtensions>();
            appleExtensions.RestoreTransactions(result =>
            {
                Helper.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else if (btn.name == "btn_google")
        {
            // The callback stores the user id or the marker, then saves and redraws, since it can
            // arrive after the click's own UpdateVis.
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log("auth result: " + success);
                if (success)
                {
                    Options.Instance.PlayCenterId = Social.localUser.id;
                }
                else
                {
                    Options.Instance.PlayCenterId = "_canceled_";
                }
                Saver.DoSave();
                UpdateVis();
            });
        }
        else
        {
            base.OnBtnClick(btn);
        }
        // Runs after every branch except close, so the screen always reflects the option just
        // changed.
        UpdateVis();
    }

    static System.Action<bool> bar;

    public void OnMusicChange()
    {
        if (_music != null)
        {
            // Music counts as on when the rounded value of the slider plus 0.49 is above zero, and
            // the raw slider value is stored as the volume.
            Options.Instance.MusicOn = Helper.RoundToInt(_music.value + 0.49f) > 0;
            Options.Instance.MusicVolume = _music.value;
            SoundController.MusicVolume(Options.Instance.MusicVolume);
        }
    }

    public void OnSoundChange()
    {
        if (_sound != null)
        {
            // Same rule as music: the rounded value of slider plus 0.49 decides SoundsOn, and the
            // raw value becomes the volume.
            Options.Instance.SoundsOn = Helper.RoundToInt(_sound.value + 0.49f) > 0;
            Options.Instance.SoundVolume = _sound.value;
            SoundController.SoundVolume(Options.Instance.SoundVolume);
        }
    }
}
