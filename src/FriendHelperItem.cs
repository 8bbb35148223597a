/*
 * Row for choosing a friend's captain as a helper. Setup fills the name, avatar and level and
 * shows either a choose button or, while the friend's boss timer lies in the future, a paid
 * speed-up button with a countdown. While the speed-up button is showing, Update keeps the
 * countdown and the button swap current. The info button opens the captain's unit info screen, and
 * choosing passes the friend to OnChoice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserData;

internal class FriendHelperItem : ExtMonoBeh
{
    private Text _name;
    private Image _avatar;
    private Text _level;
    private Text _speedupPrice;
    private Text _speedupTime;
    private Button _speedup;
    private Button _choice;
    private UserFriend _friend;

    public UnityAction<UserFriend> OnChoice;

    public void Awake()
    {
        _name = GetChild<Text>("txt_name");
        _avatar = GetChild<Image>("avatar");
        _level = GetChild<Text>("txt_level");
        _speedupPrice = GetChild<Text>("txt_real");
        _speedupTime = GetChild<Text>("txt_time_speed_up");
        _speedup = GetChild<Button>("btn_speed_up");
        _choice = GetChild<Button>("btn_choice");
        GetChild<Button>("btn_info").onClick.AddListener(OnInfoClick);
        _choice.onClick.AddListener(OnChoiceClick);
        _speedup.onClick.AddListener(OnSpeedupClick);
    }

    private void OnSpeedupClick()
    {
        // The price comes from the FriendSupportCost constant, default 100, and is checked against
        // the Real resource. Without enough, a not-enough message is shown and no command runs.
        var price = DataStorage.GetConstant("FriendSupportCost", 100);
        if (DataStorage.UserRes.Real < price)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
            return;
        }
        // Setup is rerun after the command, so the buttons are redrawn from the friend's boss
        // timer.
        new CmdBossFriendReset(_friend).DoIt();
        Setup(_friend);
    }

    private void OnChoiceClick()
    {
        // A friend without a captain can't be chosen. OnChoice must be assigned before this fires.
        if (_friend.Captain != null)
        {
            OnChoice(_friend);
        }
    }

    private void OnInfoClick()
    {
        if (_friend.Captain != null && _friend.Captain.Model != null)
        {
            // The captain and its abilities are placed in the DataStorage enemy unit and ability
            // slots before the info screen is opened with index 0.
            DataStorage.EnemyUnits = new List<UserUnit> { _friend.Captain };
            DataStorage.EnemyAbilities = _friend.CapAbils;
            ScreenManager.Instance.SwitchScreen("unit_info enemy 0");
        }
    }

    public void Setup(UserFriend friend)
    {
        _friend = friend;

        // A friend with no name is shown as "id:" followed by the friend ID.
        _name.text = string.IsNullOrEmpty(_friend.Name) ? "id:" + _friend.FriendId : _friend.Name;

        // The two buttons are exclusive: speed-up while BossTimer is later than now, choose once
        // that time has passed.
        _speedup.gameObject.SetActive(_friend.BossTimer > UnixTimeStamp.TimeStamp);
        _choice.gameObject.SetActive(_friend.BossTimer <= UnixTimeStamp.TimeStamp);

        _avatar.sprite = _friend.Captain == null || _friend.Captain.Model == null
            ? ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty")
            : ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _friend.Captain.Model.Prefub);
        _level.text = _friend.Captain == null || _friend.Captain.Model == null
            ? "0"
            : _friend.Captain.Model.Level.ToString();
        _speedupPrice.text = DataStorage.GetConstant("FriendSupportCost", 100).ToString();
        _speedupTime.text = UnixTimeStamp.GetReadableTimeSpan(_friend.BossTimer);
    }

    private void Update()
    {
        // Polls only while the speed-up button is visible. Once the timer passes, the choose
        // button takes over and polling stops until the next Setup.
        if (_speedup.gameObject.activeSelf)
        {
            _speedupTime.text = UnixTimeStamp.GetReadableTimeSpan(_friend.BossTimer);
            _speedup.gameObject.SetActive(_friend.BossTimer > UnixTimeStamp.TimeStamp);
            _choice.gameObject.SetActive(_friend.BossTimer <= UnixTimeStamp.TimeStamp);
        }
    }
}
