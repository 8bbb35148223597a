/*
 * Holds ship definitions and ship skins, each parsed from a JSON node by its own FromJson, which
 * returns null for a null node. Absent keys become 0 or an empty string, except for the four Max
 * fields below.
 */
using utils;

namespace StaticData
{
	public class ShipModel
	{
		public int ID;
		public int GoldCost;
		public int RealCost;
		public int Capacity;
		public int Support;
		public int Hold;

		/// <summary>
		/// A node without these keys gets MaxCapacity 5, MaxSupport 4, MaxHold 5 and MaxRepair 5,
		/// rather than 0.
		/// </summary>
		public int MaxCapacity;
		public int MaxSupport;
		public int MaxHold;

		public int MaxRepair;
		public int SkinAvatar;
		
		public static ShipModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ShipModel
			{
				ID = data.GetInt("ID", 0),
				GoldCost = data.GetInt("GoldCost", 0),
				RealCost = data.GetInt("RealCost", 0),
				Capacity = data.GetInt("Capacity", 0),
				Support = data.GetInt("Support", 0),
				Hold = data.GetInt("Hold", 0),
				MaxCapacity = data.GetInt("MaxCapacity", 5),
				MaxSupport = data.GetInt("MaxSupport", 4),
				MaxHold = data.GetInt("MaxHold", 5),
				MaxRepair = data.GetInt("MaxRepair", 5),
				SkinAvatar = data.GetInt("SkinAvatar", 0),
			};
		}
	}

	public class ShipsSkins
	{
		public int ID;
		/// <summary>
		/// Read from the JSON key spelled "Prefub".
		/// </summary>
		public string Prefub;
		public int Level;
		public int Price;
		public int Avatar;

		public static ShipsSkins FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ShipsSkins
			{
				ID = data.GetInt("ID", 0),
				Prefub = data.GetKey("Prefub", string.Empty),
				Level = data.GetInt("Level", 0),
				Price = data.GetInt("Price", 0),
				Avatar = data.GetInt("Avatar", 0),
			};
		}
	}
}
