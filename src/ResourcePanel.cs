/*
 * Finds its resource labels and capacity sliders among this object's children once, then each
 * frame copies the player's resource counts into them; nothing updates until DataStorage.UserRes
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

class ResourcePanel : MonoBehaviour
{
	Text _wood;
	Text _stone;
	Text _gold;
	Text _real;

	Slider _fillWood;
	Slider _fillStone;

	void Awake()
	{
		_wood = Helper.GetChild<Text>(gameObject, "txt_wood_top");
		_stone = Helper.GetChild<Text>(gameObject, "txt_stone_top");
		_gold = Helper.GetChild<Text>(gameObject, "txt_gold_top");
		_real = Helper.GetChild<Text>(gameObject, "txt_skull_top");

		// Update treats a found wood label as meaning the stone label and both sliders exist too.
		if (_wood != null)
		{
			GameObject woodRes = Helper.GetChild<Image>(gameObject, "res_wood").gameObject;
			_fillWood =  Helper.GetChild<Slider>(woodRes, "capacity");
		}


		if (_stone != null)
		{
			GameObject stoneRes = Helper.GetChild<Image>(gameObject, "res_stone").gameObject;
			_fillStone = Helper.GetChild<Slider>(stoneRes, "capacity");
		}
	}

	void Update()
	{
		if (DataStorage.UserRes == null)
			return;

		if (_wood != null)
		{
			_wood.text = DataStorage.UserRes.Wood.ToString();
			_stone.text = DataStorage.UserRes.Stone.ToString();
			var m = UserData.UserBuilding.WareHouse;
			// Max is set before value because a slider clamps value to its range; 300 wood against
			// 1000 capacity fills it to 30%.
			_fillWood.maxValue = m.CapacityWood;
			_fillWood.value = DataStorage.UserRes.Wood;
			_fillStone.maxValue = m.CapacityStone;
			_fillStone.value = DataStorage.UserRes.Stone;
		}
		if (_gold != null)
			_gold.text = DataStorage.UserRes.Gold.ToString();
		if (_real != null)
			_real.text = DataStorage.UserRes.Real.ToString();

	}
}
