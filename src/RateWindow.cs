/*
 * Runs a rate-the-game dialog as a three-state machine held in _mode, changing the visible buttons
 * and the caption on each press. OnShow always resets to mode 0 with Yes and No. Yes moves to mode
 * 1, which offers Rate and Later. No in mode 0 moves to mode 2, which offers Feedback. No in mode
 * 1 returns to mode 0, and No in mode 2 closes. Every closing choice stores its outcome under the
 * "rate" pref through CmdSetPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

internal class RateWindow : GuiScreen
{
	private Button _btnYes;
	private Button _btnNo;
	private Button _btnLater;
	private Button _btnRate;
	private Button _btnFeedback;
	private Text _caption;
	/// <summary>
	/// 0 is the first question, 1 the rate-or-later prompt and 2 the feedback prompt; only the
	/// btn_no branch reads it.
	/// </summary>
	private int _mode;

	protected override void OnStart() {
		base.OnStart();
		this._btnYes = this.GetChild<Button>("btn_yes");
		this._btnNo = this.GetChild<Button>("btn_no");
		this._btnLater = this.GetChild<Button>("btn_later");
		this._btnRate = this.GetChild<Button>("btn_rate");
		this._btnFeedback = this.GetChild<Button>("btn_feedback");
		this._caption = this.GetChild<Text>("txt_caption");
	}

	public override void OnShow() {
		base.OnShow();
		// Logs a show event every time the window opens, before the buttons and mode are reset.
		Helper.AnaliticsEvent("other", "RateUsShowed", string.Empty, 0f);
		this._btnYes.gameObject.SetActive(true);
		this._btnNo.gameObject.SetActive(true);
		this._btnLater.gameObject.SetActive(false);
		this._btnRate.gameObject.SetActive(false);
		this._btnFeedback.gameObject.SetActive(false);
		this._caption.text = Lang.Get("rate_caption1");
		this._mode = 0;
	}

	public override void OnBtnClick(Button btn) {
		if (btn.name == "btn_yes") {
			this._btnYes.gameObject.SetActive(false);
			this._btnNo.gameObject.SetActive(true);
			this._btnLater.gameObject.SetActive(true);
			this._btnRate.gameObject.SetActive(true);
			this._btnFeedback.gameObject.SetActive(false);
			this._mode = 1;
			this._caption.text = Lang.Get("rate_caption2");
		} else if (btn.name == "btn_no") {
			if (this._mode == 0) {
				this._caption.text = Lang.Get("rate_caption4");
				this._btnYes.gameObject.SetActive(false);
				this._btnNo.gameObject.SetActive(true);
				this._btnLater.gameObject.SetActive(false);
				this._btnRate.gameObject.SetActive(false);
				this._btnFeedback.gameObject.SetActive(true);
				this._mode = 2;
			} else if (this._mode == 1) {
				this._btnYes.gameObject.SetActive(true);
				this._btnNo.gameObject.SetActive(true);
				this._btnLater.gameObject.SetActive(false);
				this._btnRate.gameObject.SetActive(false);
				this._btnFeedback.gameObject.SetActive(false);
				this._mode = 0;
				this._caption.text = Lang.Get("rate_caption1");
			} else {
				var cmd = new CmdSetPrefs("rate","no");
				cmd.DoIt();			
				this._manager.MoveScreenBack();
			}
		} else if (btn.name == "btn_feedback") {
			this._manager.MoveScreenBack();
			var cmd = new CmdSetPrefs("rate","feedback");
			cmd.DoIt();
			// The subject carries the user's ID. The screen is popped and the pref saved before
			// the mail is opened.
			Helper.SendEmail("feedback@studio.example","ID:"+DataStorage.UserInfo.ID,string.Empty);
		} else if (btn.name == "btn_later") {
			this._manager.MoveScreenBack();
			var cmd = new CmdSetPrefs("rate", "later");
			cmd.DoIt();
		} else if (btn.name == "btn_rate") {
			var cmd = new CmdSetPrefs("rate","rate");
			cmd.DoIt();
			Helper.AnaliticsEvent("other", "RateUsClicked", string.Empty, 0f);
			// The store link comes from localized strings, chosen by whether the runtime platform
			// is iPhone.
			Application.OpenURL((Application.platform == RuntimePlatform.IPhonePlayer) ? Lang.Get("rate_link_ios") : Lang.Get("rate_link_android"));
			this._manager.MoveScreenBack();
		} else {
			base.OnBtnClick(btn);
		}
	}

}
