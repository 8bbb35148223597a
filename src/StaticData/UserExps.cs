/*
 * Holds level rows for the player (Exp) and for ships (ShipExp). Each is parsed from a JSON node
 * by its own FromJson, which returns null for a null node and reads 0 for any absent key.
 */
using utils;

namespace StaticData
{
	public class Exp
	{
		public int Level;
		public int Exps;
		public int Energy;
		public int EnergyPvp;
		
		public static Exp FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new Exp
			{
				Level = data.GetInt("Level", 0),
				Exps = data.GetInt("Exps", 0),
				Energy = data.GetInt("Energy", 0),
				EnergyPvp = data.GetInt("EnergyPvp", 0),
			};
		}
	}
	
	public class ShipExp
	{
		public int ID;
		public int Level;
		public int Exp;
		public int RepairCost;
		public int RepairTime;
		
		public static ShipExp FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ShipExp
			{
				ID = data.GetInt("ID", 0),
				Level = data.GetInt("Level", 0),
				Exp = data.GetInt("Exp", 0),
				RepairCost = data.GetInt("RepairCost", 0),
				RepairTime = data.GetInt("RepairTime", 0),
			};
		}
	}
}
