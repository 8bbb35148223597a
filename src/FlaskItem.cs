/*
 * Potion slot that shows how many of a potion the player owns. When the shop buy limit is used up,
 * it also shows a shadow with a countdown. Setup finds the owned stack and purchase record, and
 * Update refreshes the countdown and reruns Setup when the timer expires. IsLocked reports whether
 * the shadow is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class FlaskItem : IconItem
{
    private Text _count;
    private Image _shadowTimer;
    private Text _timer;
    private Button _btn;
    private UserEquip _potion;
    private UserPotion _userPot;
    public UserEquip Equip
    {
        get
        {
            return _potion;
        }
    }
    public UserPotion UserPotion
    {
        get
        {
            return _userPot;
        }
    }
    public bool IsLocked
    {
        get
        {
            return _shadowTimer.gameObject.activeSelf;
        }
    }
    protected override void OnAwake()
    {
        base.OnAwake();
        _count = GetChild<Text>("txt_val");
        _shadowTimer = GetChild<Image>("shadow_timer");
        _timer = GetChild<Text>("txt_timer");
        _btn = GetChild<Button>("btn_flask");
    }

    public void Setup(PotionModel pot)
    {
        _potion = UserEquip.FindPotion(pot.ID);
        _userPot = DataStorage.UserPotions.FirstOrDefault(x => x.Potion == pot.ID);
        base.Setup(pot);

        _count.text = _potion != null ? "x" + _potion.Count : "x0";

        if (_btn != null)
        {
            // The button name switches between ready and empty depending on whether the owned
            // count is above zero.
            if (_potion != null && _potion.Count > 0)
                _btn.name = "btn_flask_ready";
            else
                _btn.name = "btn_flask_empty";
        }
        _icon.material = null;
        if (_shadowTimer != null)
            _shadowTimer.gameObject.SetActive(_userPot != null && _userPot.BuyCount == pot.ShopLimit && _userPot.Timer > 0 && pot.Act >= DataStorage.UserProgress.Act);
        Update();
    }

    private void Update()
    {
        if (_userPot != null && _shadowTimer != null && _shadowTimer.gameObject.activeSelf)
        {
            // When the refill time has passed, the timer is zeroed and Setup is rerun with Potion;
            // the shadow then hides because Timer is no longer above zero.
            if (_userPot.Timer <= UnixTimeStamp.TimeStamp)
            {
                _userPot.Timer = 0;
                Setup(Potion); //update
            }
            else
            {
                _timer.text = UnixTimeStamp.GetReadableTimeSpan(_userPot.Timer);
            }
        }
    }
}
