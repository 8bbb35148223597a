/*
 * Banner for the player's current special offer: showing it loads the offer image, logs a view
 * event and stores a flag keyed by the offer's Avatar, and Update redraws the countdown every
 * frame.
 */
using UnityEngine.UI;

class ActionNotifWindow : GuiScreen
{
    Image _icon;
    Text _timer;

    protected override void OnStart()
    {
        base.OnStart();
        _icon = GetChild<Image>("action_icon");
        _timer = GetChild<Text>("txt_timer");
    }

    public override void OnShow()
    {
        base.OnShow();

        _icon.sprite = ResourcesStorage.GetSprite("GUI/Action/" + DataStorage.UserAction.Model.Image);
        Helper.AnaliticsEvent("other", "showActionBanner", string.Empty, 0f);
        new CmdSetPrefs("actionNotifWasShow" + DataStorage.UserAction.Model.Avatar, 1).DoIt();
    }

    void Update()
    {
        _timer.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserAction.Timer);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_action")
        {
            Helper.AnaliticsEvent("other", "clickActionBanner", string.Empty, 0f);
            // The banner is popped before switching, so going back from the bank skips it.
            _manager.MoveScreenBack();
            _manager.SwitchScreen("bank action");
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
