/*
 * Keep client copies of the player's server state, each filled from a JSONNode by a static
 * FromJson or an in-place Update. Update returns early on a null node and otherwise overwrites its
 * fields, with missing keys falling back to zero, empty string, false or a None-like enum value.
 * Most timers get 5 added when positive. UserAction instead subtracts 5, and UserBoss adds 5 even
 * when the timer is zero. Id fields are resolved into models through DataStorage lookups at load
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using StaticData.Lang;
using utils;

namespace UserData
{
	public class UserStats
	{
		public int AdvWins;
		public int AdvLose;
		public int PvpaAttacks;
		public int PvpaWins;
		public int PvpaDefs;
		public int Sieges;
		public int SiegesWins;
		public int SiegesDefs;
		public int ArenaWins;		
		public int ArenaLose;		
		public int ArenaKills;
		public bool WantInter;

		public UserStats() {}

		public void Update(JSONNode data)
		{
			if (data==null) return;
			// WantInterstitial is read from the top-level node before data is rebound to its
			// nested UserStats child, so the order of these two lines matters.
			WantInter = data.GetBool("WantInterstitial", false);
			data = data["UserStats"];
			AdvWins = data.GetInt("AdvWins",0);
			AdvLose = data.GetInt("AdvLose",0);
			PvpaAttacks = data.GetInt("PvpaAttacks",0);
			PvpaWins = data.GetInt("PvpaWins",0);
			PvpaDefs = data.GetInt("PvpaDefs",0);
			Sieges = data.GetInt("Sieges",0);
			SiegesWins = data.GetInt("SiegesWins",0);
			SiegesDefs = data.GetInt("SiegesDefs",0);
			ArenaWins = data.GetInt("ArenaWins",0);
			ArenaLose = data.GetInt("ArenaLose",0);
			ArenaKills = data.GetInt("ArenaKills",0);
		}
	}

	public class UserPotion
	{
		public int Potion;
		public int BuyCount;
		public int Timer;

		public UserPotion() {}

		static public UserPotion FromJson(JSONNode data)
		{
			var potion = new UserPotion
			             {
				Potion = data.GetInt("Potion", 0),
				BuyCount = data.GetInt("BuyCount", 0),
				Timer = data.GetInt("Timer", 0)
			};
			// A positive timer is raised by 5, so 30 becomes 35, while 0 stays 0.
			if (potion.Timer>0) potion.Timer+=5;
			return potion;
		}

		public void Update(JSONNode data)
		{
			if (data==null) return;
			Potion = data.GetInt("Potion", 0);
			BuyCount = data.GetInt("BuyCount", 0);
			Timer = data.GetInt("Timer", 0);
			if (Timer>0) Timer+=5;
		}
	}

	public class UserChest
	{		
		public ChestType Type;
		public ChestQuality Quality;
		/// <summary>
		/// The list is readonly and is cleared and refilled in place, so references other code
		/// holds to it stay valid across updates.
		/// </summary>
		public readonly List<UserSharkReward> Rewards = new List<UserSharkReward>();

		public UserChest() {}

		public void Update(JSONNode data)
		{
			if (data==null) return;
			Type = data.GetEnum("Type", ChestType.None);
			Quality = data.GetEnum("Quality", ChestQuality.Casual);
			// Each slot becomes one reward in array order, replacing all earlier rewards.
			var slots = data.GetArray("Slots");
			Rewards.Clear();
			for (int i = 0; i < slots.Count; i++)
			{
				var reward = new UserSharkReward
				             {
					             Type = slots[i].GetEnum("Type", RewardType.None),
					             Value = slots[i].GetInt("Value", 0),
					             Idx = slots[i].GetInt("Idx",0),
					             Price = slots[i].GetFloat("Price", 0)
				             };
				Rewards.Add(reward);				
			}
		}
	}

	/// <summary>
	/// One reward slot, used by both chests and the shark, holding type, amount, index and price
	/// exactly as sent.
	/// </summary>
	public class UserSharkReward
	{
		public RewardType Type;
		public int Value;
		public int Idx;
		public float Price;
	}

	public class UserShark
	{		
		public int Timer;
		public int DaysTimer;
		public int Feed;
		public int OldFeed;
		public ChestQuality Quality;
		public readonly List<UserSharkReward> Rewards = new List<UserSharkReward>();

		public UserShark() {}

		/// <summary>
		/// Both timers get the same +5 on positive values, and quality and slots come from the
		/// nested Reward node rather than the top level.
		/// </summary>
		public void Update(JSONNode data)
		{
			if (data == null) return;
			Timer = data.GetInt("Timer", 0);
			if (Timer>0) Timer+=5;
			DaysTimer = data.GetInt("DaysTimer", 0);
			if (DaysTimer>0) DaysTimer+=5;
			Feed = data.GetInt("Feed",0);
			OldFeed = data.GetInt("OldFeed",0);
			Quality = data["Reward"].GetEnum("Quality", ChestQuality.Casual);
			var slots = data["Reward"].GetArray("Slots");
			Rewards.Clear();
			for (int i = 0; i < slots.Count; i++)
			{
				var reward = new UserSharkReward
				             {
					             Type = slots[i].GetEnum("Type", RewardType.None),
					             Value = slots[i].GetInt("Value", 0),
					             Idx = slots[i].GetInt("Idx", 0),
					             Price = slots[i].GetFloat("Price", 0)
				             };
				Rewards.Add(reward);
			}
		}
	}

	public class HeroAbility
	{
		public int UnitIdx;
		public int Ability;

		public HeroAbility() {}

		static public HeroAbility FromJson(JSONNode data)
		{
			// A null node yields null instead of an ability with default values.
			if (data==null) return null;
			var obj = new HeroAbility
			          {
				UnitIdx = data.GetInt("UnitIdx", 0),
				Ability = data.GetInt("Ability", 0)
			};
			return obj;
		}
	}

	public class UserGarbage
	{
		public int Place;
		public int Timer;
		public RewardType Type;
		public int Value;

		public UserGarbage() {}

		static public UserGarbage FromJson(JSONNode source)
		{
			var obj = new UserGarbage
			          {
				Place = source.GetInt("Place", 0),
				Timer = source.GetInt("Timer", 0),
				Value = source.GetInt("Value", 0),
				Type = source.GetEnum("Type", RewardType.None)
			};
			// Same +5 rule as the other timers: 12 becomes 17, and 0 stays 0.
			if (obj.Timer>0) obj.Timer+=5;
			return obj;
		}

		public void Update(JSONNode data)
		{
			if (data == null) return;
			Place = data.GetInt("Place", 0);
			Timer = data.GetInt("Timer", 0);
			if (Timer>0) Timer+=5;
			Value = data.GetInt("Value", 0);
			Type = data.GetEnum("Type", RewardType.None);
		}
	}

	public class UserCraft
	{
		public CraftType Type;
		public int Item;
		public int Timer;

		public UserCraft() {}

		static public UserCraft FromJson(JSONNode source)
		{
			var obj = new UserCraft
			          {
				Type = source.GetEnum("Type", CraftType.None),
				Item = source.GetInt("Item", 0),
				Timer = source.GetInt("Timer", 0)
			};
			if (obj.Timer>0) obj.Timer+=5;
			return obj;
		}

		public void Update(JSONNode data)
		{
			if (data==null) return;
			
			Type = data.GetEnum("Type", CraftType.None);
			Item = data.GetInt("Item", 0);
			Timer = data.GetInt("Timer", 0);
			if (Timer > 0) Timer += 5;			
		}
	}

	public class UserEncounter
	{
		public int Encounter;
		public int Factor;
		public int Regenerate;
		public Fraction Fraction;
		public string BattleGrid;
		public string Scene;
		public int[] Crew;

		public UserEncounter() {}

		static public UserEncounter FromJson(JSONNode source)
		{			
			return new UserEncounter
			       {
				Encounter = source.GetInt("Encounter",0),
				Factor = source.GetInt("Factor",0),
				Regenerate = source.GetInt("Regenerate", 0),
				BattleGrid = source.GetKey("BattleGrid", string.Empty),
				Scene = source.GetKey("Scene", string.Empty),
				Fraction = source.GetEnum("Fraction", Fraction.None)
			};
		}

		public void Update(JSONNode data)
		{
			if (data == null) return;
			Encounter = data.GetInt("Encounter", 0);
			Factor = data.GetInt("Factor", 0);
			Regenerate = data.GetInt("Regenerate", 0);
			Fraction = data.GetEnum("Fraction", Fraction.None);
			BattleGrid = data.GetKey("BattleGrid", string.Empty);
			Scene = data.GetKey("Scene", string.Empty);
		}
	}

	public class UserTask
	{		
		public TaskModel Task;

		public UserTask() {}	

		/// <summary>
		/// The task id is resolved through DataStorage.Tasks, and a missing Task key looks up id 0.
		/// </summary>
		static public UserTask FromJson(JSONNode source)
		{
			return new UserTask
			       {
					Task = DataStorage.Tasks[source.GetInt("Task",0)]
			       };
		}

		public void Update(JSONNode data)
		{
			if (data == null) return;
			Task = DataStorage.Tasks[data.GetInt("Task", 0)];
		}
		
		public static UserTask GetTask(TaskType type)
		{
			// Returns the first stored user task whose model has the given type, or null when none
			// matches.
			return DataStorage.UserTasks.FirstOrDefault(x => x.Task.Type == type);
		}

		/// <summary>
		/// Only Build tasks can be complete. Task.Value is a building id, and the task is complete
		/// once the player's building of that type reaches that level. For example, a target at
		/// level 3 with the player's building at level 4 gives true. If the player has no such
		/// building, the result is false.
		/// </summary>
		public bool IsComplete()
		{
			if (Task.Type == TaskType.Build)
			{
				var building = DataStorage.Buildings[Task.Value];
				var ubd = UserBuilding.Building(building.Type);
				if (ubd != null) return ubd.Model.Level >= building.Level;
			}

			return false;
		}
	}

	public class GratsCollection
	{
		public SharingType type;
		public int values;
	}

	public class UserAction
	{
		public ActionModel Model;
		public int Timer;

		public UserAction() {}

		/// <summary>
		/// An id of 0 or below leaves Model null. Timer is the received value minus 5, so 60
		/// becomes 55 and 0 becomes -5.
		/// </summary>
		static public UserAction FromJson(JSONNode source)
		{
			var id = source.GetInt("ID", 0);
			return new UserAction
			       {
				Model = id > 0 ? DataStorage.Actions[id] : null,
				Timer = source.GetInt("Timer", 0) - 5
			};
		}

		public void Update(JSONNode data)
		{
			if (data == null) return;
			var id = data.GetInt("ID", 0);
			Model = id > 0 ? DataStorage.Actions[id] : null;
			Timer = data.GetInt("Timer", 0) - 5;
		}
	}

	public class UserBoss
	{		
		public BigBossModel Boss;
		public int Start;
		public int Try;
		public int TryWithDiscount;
		public int Trytimer;
		public int Trybuys;
		public bool Done;
		public int[] Crew;
		public int[] Hp;
		public UserFriend Friend;

		public UserBoss() {}

		static public UserBoss FromJson(JSONNode source)
		{
			var bossId = source.GetInt("Boss", 0);
			// A Boss id of 0 means there is no active boss, and the method returns null instead of
			// an object.
			if (bossId == 0) return null;
			var crew = source.GetArray("Crew");
			var obj = new UserBoss
			{
				Boss = DataStorage.BigBoss[bossId],
				Start = source.GetInt("Start", 0),
				Try = source.GetInt("Try", 0),
				TryWithDiscount = source.GetInt("TryWithDiscount", 0),
				Trytimer = source.GetInt("Trytimer", 0)+5,
				Trybuys = source.GetInt("Trybuys", 0),
				Done = source.GetBool("Done", false),
				Crew = new int[crew.Count],
				Hp = new int[crew.Count]
			};
			for (int i = 0; i < crew.Count; i++)
			{
				obj.Crew[i] = crew[i].GetInt("CrewID", 0);
				obj.Hp[i] = crew[i].GetInt("Hp", 0);
			}
			return obj;
		}

		public void Update(JSONNode data)
		{
			if (data == null) return;
			var bossId = data.GetInt("Boss", 0);
			// A non-positive boss id clears the shared DataStorage.UserBoss slot and leaves this
			// instance's fields untouched.
			if (bossId <= 0)
			{
				DataStorage.UserBoss = null;
			}
			else
			{
				Boss = DataStorage.BigBoss[data.GetInt("Boss", 0)];
				Start = data.GetInt("Start", 0);
				Try = data.GetInt("Try", 0);
				TryWithDiscount = data.GetInt("TryWithDiscount", 0);
				Trytimer = data.GetInt("Trytimer", 0) + 5;
				Trybuys = data.GetInt("Trybuys", 0);
				Done = data.GetBool("Done", false);
				var crew = data.GetArray("Crew");
				// Both arrays are reallocated on every update, so their length always follows the
				// newly received crew list.
				Crew = new int[crew.Count];
				Hp = new int[crew.Count];
				for (int i = 0; i < crew.Count; i++)
				{
					Crew[i] = crew[i].GetInt("CrewID", 0);
					Hp[i] = crew[i].GetInt("Hp", 0);
				}
			}
		}

		/// <summary>
		/// Locates the crew id's position in Crew and returns the hp stored at the same position in
		/// Hp.
		/// </summary>
		public int GetHp(int id)
		{
			var i = Array.IndexOf(Crew, id);
			return Hp[i];
		}
	}

	public class UserPetSkin
	{
		public int Pet;
		public int Skin;
		public bool IsActive;

		public UserPetSkin() {}

		static public UserPetSkin FromJson(JSONNode data)
		{
			// A null node yields null, matching HeroAbility.FromJson.
			if(data==null) return null;

			return new UserPetSkin() { 
										Pet = data.GetInt("Pet",0),
										Skin = data.GetInt("Skin",0),
										IsActive = data.GetBool("IsActive", false)
									 };
		}
	}
}
