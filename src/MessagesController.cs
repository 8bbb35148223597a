/*
 * Shows short timed text messages through static methods on one stored instance, and opens the
 * price and confirm popups through ScreenManager. ShowMessage sets the text and a hide deadline,
 * and Update hides the screen once that time is reached. Static calls made before OnStart has
 * stored the instance show nothing.
 */
using UnityEngine;
using UnityEngine.UI;

class MessagesController : GuiScreen
{
    Text _text;
    /// <summary>
    /// Deadline in Time.timeSinceLevelLoad seconds; Update hides the screen once the time reaches
    /// it.
    /// </summary>
    float _hideText;

    protected override void OnStart()
    {
        base.OnStart();
        _text = GetComponentInChildren<Text>();
        _instance = this;
        Visible = false;
    }

    void Update()
    {
        if (Visible && Time.timeSinceLevelLoad >= _hideText)
        {
            Visible = false;
        }
    }

    void _showMessage(string text, float showTime)
    {
        _text.text = text;
        _hideText = Time.timeSinceLevelLoad + showTime;
        Visible = true;
    }

    static MessagesController _instance;

    public static void ShowMessage(string text, float showTime = 3)
    {
        if (_instance != null)
        {
            _instance._showMessage(text, showTime);
        }
    }

    public static void Hide()
    {
        if (_instance != null)
        {
            // A zero deadline is always reached, so a visible message is hidden on the next
            // Update.
            _instance._hideText = 0;
        }
    }

    public static void ShowNotEnoughtForPrice(int wood, int stone, int gold, int skull = 0)
    {
        var npop = ScreenManager.Instance.GetScreen("not_enought") as NotEnought;
        if (npop != null)
        {
            npop.gameObject.SetActive(true);
            npop.SetupPrice(wood, stone, gold, skull);
            ScreenManager.Instance.SwitchScreen("not_enought", null, null);
        }
    }

    public static void ShowConfirm(string msg, System.Action onYes, 
        System.Action onNo = null, bool showNo = true, string caption = "")
    {
        var npop = ScreenManager.Instance.GetScreen("confirm") as ConfirmWindow;
        if (npop != null)
        {
            npop.gameObject.SetActive(true);
            npop.Setup(msg, caption, showNo);
            // Without a No button, onYes is passed for both outcomes, so closing the dialog in
            // either way runs onYes.
            if (!showNo)
                ScreenManager.Instance.SwitchScreen("confirm", onYes, onYes);
            else
                ScreenManager.Instance.SwitchScreen("confirm", onYes, onNo);
        }
    }
}
