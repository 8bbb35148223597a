/*
 * Shows one support entry in the crew manager. It matches a support model to the player's owned
 * support by avatar and renders count, lock, grayscale and quality frame. The grayscale material
 * is the one set on the icon in the prefab, taken once in OnAwake. While a free-reload cooldown
 * runs, Update drains the cooldown bar and, when the timestamp passes, refills the support and
 * runs Setup again.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Extensions;

class CrewManagerItem : IconItem
{
	public UserData.UserSupport UserSupport { get; private set; }

	private Text	_count;

	private GameObject _nodeCooldown;
	private Image	_cooldown;
	private Text	_boostPrice;
	private Image	_lock;

	private Image	_frame,
					_glow;
	private Button	_btn;

	private Material _grayscale;

	protected override void OnAwake()
	{
		base.OnAwake();
		_count = this.GetChild<Text>("txt_val");
		var node = this.GetChild<RectTransform>("node_cooldown");
		if(node != null)
			_nodeCooldown = node.gameObject;
		_cooldown = this.GetChild<Image>("pb_cooldown");
		_boostPrice = this.GetChild<Text>("txt_price_cooldown");
		_lock = this.GetChild<Image>("lock");
		_glow = this.GetChild<Image>("frame_glow");
		_frame = this.GetChild<Image>("frame_icon");
		_btn = GetComponentInChildren<Button>();

		_grayscale = _icon.material;
	}

	public void Setup(SupportModel support)
	{
		UserSupport = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == support.Avatar);

		_icon.gameObject.SetActive(true);
		_glow.gameObject.SetActive(true);
		base.Setup(support);

		// Unowned supports turn gray when their tier or restriction is 0, or when they lie beyond
		// the current act or the armory level.
		var missingSupport = (UserSupport == null && (Support.Tier == 0 
			|| Support.RestrictionValue == 0 
			|| Support.Tier > DataStorage.UserProgress.Act 
			|| Support.RestrictionValue > UserData.UserBuilding.Armory.Level));
		_icon.material = missingSupport ? _grayscale : null;

		_count.text = (UserSupport != null ? UserSupport.Count : Support.Capacity) + "/" + Support.Capacity;

		_frame.material = null;
		if(_lock != null)
		{
			// The lock uses a narrower test than the grayscale and ignores the armory level, so a
			// support can be gray without the lock.
			_lock.gameObject.SetActive(UserSupport == null && (Support.Tier == 0 || Support.Tier > DataStorage.UserProgress.Act || Support.RestrictionValue == 0));

			_boostPrice.text = Support.RealCost.ToString();
			if(_lock.gameObject.activeSelf || missingSupport)
			{
				_frame.material = _grayscale;
				_count.text = string.Empty;
			}
		}

		if(_nodeCooldown != null)
		{
			var cooldown = (UserSupport != null && UserSupport.FreeReloadTimer > 0);
			_nodeCooldown.SetActive(cooldown);
			if(cooldown)
				_count.text = string.Empty;
		}

		if(support != null)
		{
			_glow.gameObject.SetActive(!missingSupport && support.Quality > 0);
			// Quality indexes the four colors and picks frame sprite Quality+1, so it must be 0–3.
			_glow.color = _qualityColors[support.Quality];
			if(_cooldown != null)
				_cooldown.color = _qualityColors[support.Quality];
			_frame.sprite = ResourcesStorage.GetSprite("GUI/Frame/frame_support_" + (support.Quality + 1));
		}
	}

	private static Color[] _qualityColors = new Color[]{ Helper.ColorFromInt(0xffffff), Helper.ColorFromInt(0x9cff), Helper.ColorFromInt(0xe400ff),Helper.ColorFromInt(0xffc600)}; 

	public void HideIcon()
	{
		_icon.gameObject.SetActive(false);
		_glow.gameObject.SetActive(false);
		// The cast selects the SupportModel overload of the base Setup for a null argument.
		base.Setup(null as SupportModel);
		UserSupport = null;
	}

	void Update()
	{
		if(_nodeCooldown != null && _nodeCooldown.activeSelf && UserSupport != null)
		{
			// Once the reload time passes, the support is refilled locally. Setup then hides the
			// cooldown node, since the timer is 0.
			if(UserSupport.FreeReloadTimer <= UnixTimeStamp.TimeStamp)
			{
				UserSupport.FreeReloadTimer = 0;
				UserSupport.Count = Support.Capacity;
				Setup(Support);
			}
			else
			{
				// The fill is the remaining share of the cooldown, so 30 of 120 seconds left gives
				// 0.25.
				_cooldown.fillAmount = (float)(UserSupport.FreeReloadTimer - UnixTimeStamp.TimeStamp) / (float)Support.FreeReloadCooldown;
			}
		}
	}

	/// <summary>
	/// Reads and renames the button's GameObject, not the support.
	/// </summary>
	public string Name
	{
		get{ return _btn.name; }
		set{ _btn.name = value; }
	}
}
