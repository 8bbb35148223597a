/*
 * Holds one building level parsed from a JSON node. Each BuildingType has one entry per Level in
 * DataStorage.Buildings, and GetNextLevel steps through those entries. GetCapacity maps a numeric
 * resource code to one of the capacity fields.
 */
using System;
using System.Linq;
using utils;

namespace StaticData
{
	public class BuildingModel
	{
		public int ID;
		public string Title;
		public int Level;
		public BuildingType Type;
		public int DefaultLevel;
		public int WoodCost;
		public int StoneCost;
		public int GoldCost;
		public int RealCost;
		public int BuildingTime;
		public int SpeedUpCost;
		public int TawnHallLevel;
		public int PlayerExp;
		public string Sprite;
		public string Description;
		public int ProductionPeriod;
		public int ProductionAmount;
		public ProductType ProductType;
		public int CapacityWood;
		public int CapacityStone;
		public int CapacityGold;
		public int CapacityUnits;
		public int CapacityEnergy;
		
		/// <summary>
		/// Returns the first building in DataStorage.Buildings that has the same Type and a higher
		/// Level, or null if there is none. It takes the first match in the collection's
		/// enumeration order. So when several higher levels exist, which one comes back depends on
		/// that order, not on which level is closest.
		/// </summary>
		public BuildingModel GetNextLevel()
		{
			return (from build in DataStorage.Buildings
			        where build.Value.Type == Type && Level < build.Value.Level
			        select build.Value).FirstOrDefault();
		}
		
		/// <summary>
		/// Code 0 returns CapacityWood and code 1 returns CapacityStone. Every other code returns
		/// int.MaxValue, widened to long. For example, GetCapacity(2) gives 2147483647, not
		/// CapacityGold. The gold, unit and energy capacities are never read here.
		/// </summary>
		public long GetCapacity(int type)
		{
		    if (type == 0)
		    {
		        return CapacityWood;
		    }
		    
		    if (type == 1)
		    {
		        return CapacityStone;
		    }

		    return int.MaxValue;
		}

		public static BuildingModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new BuildingModel
			{
				ID = data.GetInt("ID", 0),
				Title = data.GetKey("Title", string.Empty),
				Level = data.GetInt("Level", 0),
				Type = data.GetEnum<BuildingType>("Type", BuildingType.None),
				DefaultLevel = data.GetInt("DefaultLevel", 0),
				WoodCost = data.GetInt("WoodCost", 0),
				StoneCost = data.GetInt("StoneCost", 0),
				GoldCost = data.GetInt("GoldCost", 0),
				RealCost = data.GetInt("RealCost", 0),
				BuildingTime = data.GetInt("BuildingTime", 0),
				SpeedUpCost = data.GetInt("SpeedUpCost", 0),
				TawnHallLevel = data.GetInt("TawnHallLevel", 0),
				PlayerExp = data.GetInt("PlayerExp", 0),
				Sprite = data.GetKey("Sprite", string.Empty),
				Description = data.GetKey("Description", string.Empty),
				ProductionPeriod = data.GetInt("ProductionPeriod", 0),
				ProductionAmount = data.GetInt("ProductionAmount", 0),
				ProductType = data.GetEnum<ProductType>("ProductType", StaticData.ProductType.None),
				CapacityWood = data.GetInt("CapacityWood", 0),
				CapacityStone = data.GetInt("CapacityStone", 0),
				CapacityGold = data.GetInt("CapacityGold", 0),
				CapacityUnits = data.GetInt("CapacityUnits", 0),
				CapacityEnergy = data.GetInt("CapacityEnergy", 0),
			};
		}
	}
}
