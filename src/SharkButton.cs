/*
 * Shows the chest that matches the shark's current feed, plus a countdown, and opens the
 * daily_reward screen when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

class SharkButton : MonoBehaviour
{
	Text _timer;
	Image _icon;
	int _iconFeed;

	void Awake()
	{
		_timer = Helper.GetChild<Text>(gameObject, "txt_timer");
		_icon = Helper.GetChild<Image>(gameObject, "pic_reward");
		// -1 makes the first Update after loading refresh the icon, unless Feed is itself -1.
		_iconFeed = -1;

		var b = GetComponent<Button>();
		b.onClick.AddListener(OnClick);
	}

	void OnClick()
	{
		ScreenManager.Instance.SwitchScreen("daily_reward");
	}

	private void UpdateChestIcon()
	{
		// The chest index is derived from the feed, and the sprite is chosen by that chest's
		// Quality.
		_iconFeed = DataStorage.UserShark.Feed;
		var chestIdx = DataStorage.GetChestForFeed(DataStorage.UserShark.Feed);
		_icon.sprite = ResourcesStorage.GetSprite("GUI/Chest/" + DataStorage.ChestParams[chestIdx].Quality);
	}

	void Update()
	{
		if (!DataLoader.IsLoaded)
		{
			return;
		}

		// The icon is reloaded only when the feed changes, while the timer text updates every
		// frame.
		if (_iconFeed != DataStorage.UserShark.Feed)
		{
			this.UpdateChestIcon();
		}

		_timer.text =  UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserShark.Timer);
	}
}
