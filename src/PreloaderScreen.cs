/*
 * Runs a loading overlay with a percentage label, a fill bar and a random tip. SetProgress changes
 * the tip at steps 1 and 3, but only in the island, adventures and arena_adv scenes and in scenes
 * whose names start with global_map. SetProgressBar drives the bar and the label.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;

internal class PreloaderScreen : ExtMonoBeh {
	private Text _msg;
	private Text _progress;
	private Image _bar;

	private void Awake() {
		_msg = Helper.GetChild<Text>(gameObject, "txt_preloader");
		_msg.text = string.Empty;
		_progress = Helper.GetChild<Text>(gameObject, "txt_progress");
		_bar = Helper.GetChild<Image>(gameObject, "pb_loading");
	}

	private string GetRandomText() {
		// The count is clamped to at least 2 because the integer Random.Range excludes its
		// maximum. For example, the default 50 yields loading_text_1 through loading_text_49.
		var textCnt = DataStorage.GetConstant("LoadingTextCount", 50);
		if (textCnt < 2) textCnt = 2;
		var textIdx = UnityEngine.Random.Range(1, textCnt);
		return Lang.Get("loading_text_" + textIdx);
	}

	public void SetProgress(int val) {
		if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "island") {
			if (val == 1)
				_msg.text = GetRandomText();
			if (val == 3)
				_msg.text = GetRandomText();
		}
		if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "adventures") {
			if (val == 1)
				_msg.text = GetRandomText();
			if (val == 3)
				_msg.text = GetRandomText();
		}
		if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "arena_adv") {
			if (val == 1)
				_msg.text = GetRandomText();
			if (val == 3)
				_msg.text = GetRandomText();
		}
		if (SceneManager.GetActiveScene().name.ToLowerInvariant().StartsWith("global_map")) {
			if (val == 1)
				_msg.text = GetRandomText();
			if (val == 3)
				_msg.text = GetRandomText();
		}
	}

	public void SetProgressBar(float val) {
		// Values above 1 hide both the label and the bar, although the text and fill are still
		// updated.
		_progress.enabled = val <= 1;
		_bar.enabled = val <= 1;
		_progress.text = Helper.RoundToInt(val * 100) + "%";
		_bar.fillAmount = val;
	}
}
