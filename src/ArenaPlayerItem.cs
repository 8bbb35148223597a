/*
 * Shows one arena crew's portrait, name and health bar. SetupName fills the name and captain
 * portrait from a JSON node, and DoUpdate then refreshes the bar from a live unit.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;
using utils;

internal class ArenaPlayerItem : MonoBehaviour
{
	public Material Grayscale;
	Image _icon;
	Text _name;
	Slider _hp;

	public int CrewId { get; private set; }

	void Awake()
	{
		// Child lookups run only once; a second Awake finds _icon already set and keeps the cached
		// references.
		if (_icon != null) return;
		_icon = Helper.GetChild<Image>(gameObject, "icon");
		_name = Helper.GetChild<Text>(gameObject, "txt_name");
		_hp = Helper.GetChild<Slider>(gameObject, "hp");
        if(BuildSettings.UseBundles) Grayscale.shader = Shader.Find(Grayscale.shader.name);
    }

	public void SetupName(JSONNode data)
	{
		CrewId = data.GetInt("ID", 0);
		_name.text = data.GetKey("Name", string.Empty);
		var cap = DataStorage.Units[data.GetInt("Captain", 0)];
		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + cap.Prefub);

	}

	public void DoUpdate(UnitController unit)
	{
		if (unit == null) return;
		_hp.maxValue = unit.Model.HP;
		_hp.value = unit.Health;
		// Health of zero or below swaps the portrait to the grayscale material, and any positive
		// health clears it again.
		_icon.material = unit.Health > 0 ? null : Grayscale;
	}
}
