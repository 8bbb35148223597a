/*
 * Shows the first ship's captain in a screen corner. Awake clones the "corner_captain" screen and
 * caches its widgets. Update then polls the captain each frame and rebuilds the 3D portrait, level
 * and boost marker only when the captain or its model changes. The info button opens that
 * captain's unit info screen.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

class CornerCaptain : ExtMonoBeh
{
    private CaptainAva3D _heroIcon;
    private Text _heroLevel;
    private Image _heroBoost;
    private UserData.UserUnit _userCap;
    private StaticData.UnitModel _captain;
    private bool _waitLoader;

    void Awake()
    {
        OnLoaded(ResourcesStorage.GetScreen("corner_captain"));
    }

    void OnLoaded(GameObject obj)
    {
        Visible = true;
        GameObject pref = Helper.Clone(obj, transform);
        pref.SetActive(true);
        _heroIcon = this.GetChild<CaptainAva3D>("hero_icon3D");
        _heroLevel = this.GetChild<Text>("txt_level");
        _heroBoost = this.GetChild<Image>("boost");

        if (!DataLoader.IsLoaded)
            _waitLoader = true;

        var btn = this.GetChild<Button>("btn_hero_info");
        btn.onClick.AddListener(OnInfoClick);
        // The icon component is disabled here; Update marks it Visible once a captain is found.
        _heroIcon.enabled = false;
    }

    void OnInfoClick()
    {
        // Relies on Update having set _userCap; a click before a captain exists does nothing.
        if (_userCap == null)
            return;
        ScreenManager.Instance.SwitchScreen("unit_info_user  " + _userCap.Idx);
    }
    void OnRatingClick()
    {
        ScreenManager.Instance.SwitchScreen("rating");
    }

    void Update()
    {
        // Nothing is refreshed until data is loaded and the first ship has a captain.
        if (!DataLoader.IsLoaded || DataStorage.UserShips.Count == 0 || DataStorage.UserShips[0].GetCaptain() == null)
            return;
        
        var cap = DataStorage.UserShips[0].GetCaptain();
        // Checking the model as well catches the same unit object getting a new Model.
        if (_userCap != cap || cap.Model != _captain)
        {
            _userCap = cap;
            _captain = _userCap.Model;
            _heroIcon.Visible = true;
            _heroIcon.Setup(_userCap.Model.Prefub);
            _heroLevel.text = _userCap.Model.Level.ToString();
            // The same boost rule as CaptainItem: BoostHeroExp above 1.01 and a level below the
            // max.
            var boost = DataStorage.GetConstant("BoostHeroExp", 1);
            _heroBoost.gameObject.SetActive(boost > 1.01f && _userCap.Model.Level < UserData.UserUnit.GetMaxHeroLevel());
        }
         
        // Cleared on the first frame that passes the checks above.
        if (_waitLoader)
        {
            _waitLoader = false;
        }
    }
}
