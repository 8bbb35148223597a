/*
 * Shows a confirmation dialog with either yes and no buttons or a single repeat button. Setup
 * fills the message and caption. A click closes the screen through the manager, then calls the
 * first handler for yes or repeat, or the second for no or either close button.
 */
using UnityEngine.UI;

internal class ConfirmWindow : GuiScreen
{
    private Text _text;
    private Text _caption;

    protected override void OnStart()
    {
        base.OnStart();
        _text = GetChild<Text>("Text");
        _caption = GetChild<Text>("txt_caption");
    }

    public void Setup(string text, string caption = "", bool showNo = true)
    {
        _text.text = text;
        // An empty or null caption falls back to the localized "confirm_caption" text.
        _caption.text = string.IsNullOrEmpty(caption) ? Lang.Get("confirm_caption") : caption;
        // With showNo true, yes and no are shown and repeat is hidden; with false, only repeat is
        // shown, and it still leads to the first handler.
        GetButton("btn_yes").Obj.gameObject.SetActive(showNo);
        GetButton("btn_no").Obj.gameObject.SetActive(showNo);
        GetButton("repeat").Obj.gameObject.SetActive(!showNo);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_yes" || btn.name == "repeat")
        {
            // The screen is moved back before the handler runs, so anything the handler opens
            // comes after this window has closed.
            _manager.MoveScreenBack();
            if (_handler0 != null)
                _handler0();
        }
        else if (btn.name == "btn_no" || btn.name == "btn_close" || btn.name == "btn_close_bkg")
        {
            _manager.MoveScreenBack();
            if (_handler1 != null)
                _handler1();
        }
    }
}
