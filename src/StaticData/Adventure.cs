/*
 * Holds the adventure tables: adventures, their crew rows and their reward rows, each parsed from
 * a JSON node by FromJson, which returns null for a null node. Crew and reward rows point back to
 * an adventure through their Adventure field, which matches AdventureModel.ID. Each row also
 * carries an AdvStars value, so one adventure can hold separate rows per star value.
 * AdventureModel reads shared DataStorage tables to find its boss, so those tables must be loaded
 * first.
 */
using System;
using System.Linq;
using UnityEngine;
using utils;

namespace StaticData
{
	public class AdventureModel
	{
		public int ID;
		public string Title;
		public string Description;
		public string Scene;
		public string BattleGrid;
		public int Act;
		public int Island;
		public AdventureType Type;
		public int Energy;
		
		public static AdventureModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new AdventureModel
			{
				ID = data.GetInt("ID", 0),
				Type = data.GetEnum<AdventureType>("Type", AdventureType.None),
				Scene = data.GetKey("Scene", string.Empty),
				BattleGrid = data.GetKey("BattleGrid", string.Empty),
				Title = data.GetKey("Title", string.Empty),
				Description = data.GetKey("Description", string.Empty),
				Act = data.GetInt("Act", 0),
				Island = data.GetInt("Island", 0),
				Energy = data.GetInt("Energy", 0),
			};
		}
		
		/// <summary>
		/// Hands off to HelperDataStorage.GetAdventurePower with this adventure's ID and the given
		/// stars. Nothing is computed here.
		/// </summary>
		public float GetPower(AdvStars stars)
		{
			return HelperDataStorage.GetAdventurePower (ID, stars);
		}

		/// <summary>
		/// Collects the Unit-type crew rows for this adventure and star value. It then returns the
		/// first one whose CrewID looks up a unit with UnitType.Hero in DataStorage.Units. If no
		/// row matches, it returns null. The order of "first" follows the order in which
		/// AdventuresCrew.Values is enumerated.
		/// </summary>
		public AdventureCrewModel GetBoss(AdvStars stars)
		{
			var adv_crew = DataStorage.AdventuresCrew.Values.Where(x => x.Adventure == ID && x.Stars == stars && x.Type == CrewType.Unit).ToList();

			for (int idx = 0; idx < adv_crew.Count; idx++)
			{
				if (DataStorage.Units[adv_crew[idx].CrewID].UnitType == UnitType.Hero)
				{
					return adv_crew[idx];
				}
			}

			return null;
		}
	}

	public class AdventureCrewModel
	{
		public int ID;
		public int Idx;
		public int MainHand;
		public int OffHand;
		public int Cloth;
		public int Adventure;
		public int CrewID;
		public CrewType Type;
		public AdvStars Stars;
		/// <summary>
		/// Read from the JSON key "Position", not "Pos".
		/// </summary>
		public int Pos;

		public static AdventureCrewModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new AdventureCrewModel
			{
				ID = data.GetInt("ID", 0),
				Type = data.GetEnum<CrewType>("Type", CrewType.None),
				Stars = data.GetEnum<AdvStars>("Stars", AdvStars.None),
				MainHand = data.GetInt("MainHand", 0),
				OffHand = data.GetInt("OffHand", 0),
				Cloth = data.GetInt("Cloth", 0),
				Adventure = data.GetInt("Adventure", 0),
				CrewID = data.GetInt("CrewID", 0),
				Pos = data.GetInt("Position", 0),
			};
		}
	}

	public class AdventureRewardModel
	{
		public int ID;
		public int Adventure;
		public AdvStars Stars;
		public RewardType Type;
		public int Value;

		public static AdventureRewardModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new AdventureRewardModel
			{
				ID = data.GetInt("ID", 0),
				Type = data.GetEnum<RewardType>("Type", RewardType.None),
				Stars = data.GetEnum<AdvStars>("Stars", AdvStars.None),
				Adventure = data.GetInt("Adventure", 0),
				Value = data.GetInt("Value", 0),
			};
		}
	}
}
