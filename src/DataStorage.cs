/*
 * Keeps the game's global state in static fields: the player's own data (buildings, units,
 * inventory, resources, objectives), catalog tables keyed by int ID, and JSON nodes for constants,
 * languages and sound. Helpers read the catalogs and player lists together. For example, they
 * count unequipped items by subtracting the units that hold an item from its inventory count.
 * GainReward is the entry point that applies a reward by type: it credits matching objectives
 * first, then caps wood and stone at warehouse capacity and sends analytics events. Fields without
 * an initializer are null until assigned, so the helpers that read them need them set first.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using StaticData;
using System;
using System.Linq;
using UserData;
using utils;

internal static class DataStorage
{
    /// <summary>
    /// Player state. Readonly fields are created here and stay the same instances. The others start
    /// as null and are replaced wholesale when assigned.
    /// </summary>
    public static UserInfo UserInfo;
    public static List<UserBuilding> UserBuildings;
    public static List<UserUnit> UserUnits;
    public static List<UserUnit> EnemyUnits;
    public static List<UserShip> UserShips;
    public static List<UserAdventure> UserAdventures;
    public static List<UserEquip> Inventory;
    public static List<UserAchiev> UserAchievs;
    public static readonly List<UserSupport> UserSupports = new List<UserSupport>();
    public static readonly UserProgress UserProgress = new UserProgress();
    public static readonly UserRes UserRes = new UserRes();
    public static readonly List<UserObjective> Objectives = new List<UserObjective>();
    public static readonly UserStats UserStats = new UserStats();
    public static readonly List<UserPotion> UserPotions = new List<UserPotion>();
    public static readonly UserShark UserShark = new UserShark();
    public static List<HeroAbility> EnemyAbilities;
    public static readonly List<HeroAbility> HeroAbilities = new List<HeroAbility>();
    public static readonly List<UserGarbage> Garbages = new List<UserGarbage>(); 
    /// <summary>
    /// String-valued settings. SetUserPrefs stores int values as their decimal string, and
    /// GetUserPrefs parses them back with Helper.Parse.
    /// </summary>
    public static readonly Dictionary<string, string> UserPrefs = new Dictionary<string, string>();
    public static readonly List<int> UserSharing = new List<int>();
    public static readonly List<UserCraft> Crafts = new List<UserCraft>();
    public static readonly List<UserEncounter> UserEncounters = new List<UserEncounter>();
    public static readonly List<UserTask> UserTasks = new List<UserTask>();
    public static List<UserMail> UserMails;
    public static List<UserFriend> UserFriends;
    public static UserAction UserAction;
    public static UserBoss UserBoss;
    public static List<UserRatings> UserRatings = new List<UserRatings>();
    public static readonly List<UserPetSkin> UserPetSkins = new List<UserPetSkin>();
    public static readonly UserChest UserChest = new UserChest();
    public static List<UserPetSkin> EnemyPetSkins;

    /// <summary>
    /// Catalog tables keyed by ID. Direct indexing such as Tasks[value] or Units[value] in
    /// GainReward throws KeyNotFoundException for an ID that is absent.
    /// </summary>
    public static Dictionary<int, Exp> Experience;
    public static Dictionary<int, BuildingModel> Buildings;
    public static Dictionary<int, WeaponModel> Weapons;
    public static Dictionary<int, EquipModel> Equip;
    public static Dictionary<int, PotionModel> Potions;
    public static Dictionary<int, UnitModel> Units;
    public static Dictionary<int, SupportModel> Supports;
    public static Dictionary<int, ShipModel> Ships;
    public static Dictionary<int, TargetingModel> Targetings;
    public static Dictionary<int, AdventureModel> Adventures;
    public static Dictionary<int, AdventureCrewModel> AdventuresCrew;
    public static Dictionary<int, AdventureRewardModel> AdventuresReward;
    public static Dictionary<int, BigBossModel> BigBoss;
    public static Dictionary<int, BigBossCrew> BigBossCrew;
    public static Dictionary<int, BigBossReward> BigBossReward;
    public static Dictionary<int, PetModel> Pets;
    public static Dictionary<int, PetSkinModel> PetSkins;
    public static Dictionary<int, AbilityModel> Abilities;
    public static Dictionary<int, DivisionModel> Divisions;
    public static Dictionary<int, AchievModel> Achievements;
    public static Dictionary<int, ShipsSkins> ShipsSkins;
    public static Dictionary<int, SharingModel> Sharings;
    public static Dictionary<int, EncounterModel> Encounters;
    public static Dictionary<int, ChestQuality> ChestQualities;
    public static Dictionary<int, TaskModel> Tasks;
    public static Dictionary<int, TaskRewardModel> TaskReward;
    public static Dictionary<int, TrapModel> Traps;
    public static Dictionary<int, ActionModel> Actions;
    /// <summary>
    /// GetChestForFeed indexes ChestParams by position 0 to 5, so it needs at least six entries.
    /// </summary>
    public static List<UnitAblititiesModel> UnitAbilities;
    public static List<BankModel> Bank;
    public static List<ChestData> ChestParams;
    public static List<ChestModel> Chests;
    public static List<PetAbilityModel> PetAbilities;

    public static JSONNode Constants;
    public static JSONNode AllLangs;
    /// <summary>
    /// Index into AllLangs of the active language. It stays -1 until SwitchLang finds a match.
    /// </summary>
    public static int CurLang = -1;
    public static JSONNode Localization;
    public static JSONNode Sound;

    /// <summary>
    /// Scans AllLangs in order for the first entry whose "Lang" key equals lang. It then takes that
    /// entry's "Data" node as Localization and records its index. If nothing matches, Localization
    /// and CurLang keep their previous values.
    /// </summary>
    public static void SwitchLang(string lang)
    {
        for (var i = 0; i < AllLangs.Count; i++)
        {
            if (AllLangs[i].GetKey("Lang", string.Empty) == lang)
            {
                Localization = AllLangs[i]["Data"];
                CurLang = i;
                break;
            }
        }
    }

    /// <summary>
    /// The two overloads are chosen by the type of def: GetConstant(name, 1f) reads a float, while
    /// GetConstant(name, 1) reads an int.
    /// </summary>
    public static float GetConstant(string name, float def)
    {
        return Constants.GetFloat(name, def);
    }

    public static int GetConstant(string name, int def)
    {
        return Constants.GetInt(name, def);
    }

    public static int GetUserPrefs(string name, int def)
    {
        // If the key is absent, def is returned. A stored value goes through Helper.Parse.
        return UserPrefs.ContainsKey(name) ? Helper.Parse(UserPrefs[name]) : def;
    }

    public static string GetUserPrefs(string name, string def)
    {
        return UserPrefs != null && UserPrefs.ContainsKey(name) ? UserPrefs[name] : def;
    }

    public static void SetUserPrefs(string name, int val)
    {
        // Overwrites any earlier value. SetUserPrefs("x", 5) followed by GetUserPrefs("x", 0)
        // reads "5" back through the int overload.
        UserPrefs[name] = val.ToString();
    }

    public static void SetUserPrefs(string name, string val)
    {
        UserPrefs[name] = val;
    }

    public static float GetArmoryDps(ArmorType armor, DamageType weapon)
    {
        // The key is built from the two enum names joined by an underscore. It falls back to 1f
        // when Constants has no such entry.
        string name = armor + "_" + weapon;
        return GetConstant(name, 1f);
    }

    public static float GetConversationPrice(string give, string get)
    {
        // Same key pattern as GetArmoryDps: give "wood" and get "gold" look up "wood_gold". The
        // default is 0.1f.
        string name = give + "_" + get;
        return GetConstant(name, 0.1f);
    }

    public static int GetBuildingLevelOfType(BuildingType type)
    {
        // The player must own a building of this type, because Find returns null otherwise and
        // .Model would throw. With several such buildings, the first in the list wins.
        return UserBuildings.Find(x => x.Model.Type == type).Model.Level;
    }

    public static bool HaveUserAdventure(int adventure, AdvStars stars)
    {
        // True when any owned record of this adventure reaches at least the given stars, using the
        // ordering of AdvStars values.
        return UserAdventures.Find(x => x.Model.ID == adventure && x.Stars >= stars) != null;
    }

    /// <summary>
    /// Walks islands 1 to 30 of the act. For each island it finds the catalog adventure and the
    /// player's record pointing at that model. It then adds the integer value of the record's
    /// AdvStars.
    /// </summary>
    public static int GetStarsForAct(int act)
    {
        int totalStars = 0;
        for (var j = 0; j < 30; j++)
        {
            var adventure = Adventures.Values.FirstOrDefault(x => x.Act == act && x.Island == j + 1);
            var userAdv = UserAdventures.FirstOrDefault(x => x.Model == adventure);
            if (userAdv != null)
                totalStars += (int) userAdv.Stars;
        }
        return totalStars;
    }

    /// <summary>
    /// Counts bag entries that are not in use. For equipment, the owned count is reduced by the
    /// number of units carrying it, one per unit. Potions count as stacks rounded up: Count 7 with
    /// StackSize 5 gives 1 + 1 = 2. Pets count per piece, and any other type counts as one.
    /// </summary>
    public static int CountUnequipedItems()
    {
        int count = 0;

        for (var i = 0; i < Inventory.Count; i++)
        {
            UserEquip equip = Inventory[i];

            if (equip.Type == BagItemType.Equip)
            {
                int countInUnit = UserUnits.Count(x => x.HaveEquip(equip.Equip.ID));
                count += equip.Count - countInUnit;
            }

            else if (equip.Type == BagItemType.Potion)
            {
                count += equip.Count / equip.Potion.StackSize;
                if (equip.Count % equip.Potion.StackSize != 0)
                    count++;
            }
            else if (equip.Type == BagItemType.Pet)
            {
                count += equip.Count;
            }
            else
            {
                count++;
            }
        }
        return count;
    }

    public static int CountUnequipedWear(int id)
    {
        int count = 0;
        // Returns 0 when the item is not in the inventory at all. Otherwise it returns owned
        // pieces minus the units that report HaveEquip for this ID.
        UserEquip userEquip = Inventory.FirstOrDefault(x => x.Type == BagItemType.Equip && x.Equip.ID == id);

        if (userEquip != null)
        {
            int countInUnit = UserUnits.Count(x => x.HaveEquip(id));
            count = userEquip.Count - countInUnit;
        }
        return count;
    }

    public static int CountUnequipedPets(int id)
    {
        int count = 0;
        // Same rule as CountUnequipedWear, but it matches pet entries and units that report
        // HavePet.
        UserEquip userEquip = Inventory.FirstOrDefault(x => x.Type == BagItemType.Pet && x.Pet.ID == id);

        if (userEquip != null)
        {
            int countInUnit = UserUnits.Count(x => x.HavePet(id));
            count = userEquip.Count - countInUnit;
        }
        return count;
    }

    /// <summary>
    /// Amounts of zero or less are ignored. Only the first objective of each resource type is
    /// credited.
    /// </summary>
    public static void ObjectivesAddResources(int wood, int stone, int gold)
    {
        if (wood > 0)
        {
            UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.ResourceWood);
            if (obj != null)
                obj.Current += wood;
        }

        if (stone > 0)
        {
            UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.ResourceStone);
            if (obj != null)
                obj.Current += stone;
        }

        if (gold > 0)
        {
            UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.ResourceGold);
            if (obj != null)
                obj.Current += gold;
        }
    }

    /// <summary>
    /// Adds the whole amount to the first Feed objective, if there is one. ObjectivesReal and
    /// ObjectivesDrinkPotions follow the same pattern for their types.
    /// </summary>
    public static void ObjectivesAddFeed(int val)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Feed);
        if (obj != null)
            obj.Current += val;
    }

    public static void ObjectivesReal(int val)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Real);
        if (obj != null)
            obj.Current += val;
    }

    public static void ObjectivesDrinkPotions(int count)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Potions);
        if (obj != null)
            obj.Current += count;
    }

    /// <summary>
    /// This objective and the building, equip and level-up ones also match on Avatar and add
    /// exactly one per call.
    /// </summary>
    public static void ObjectivesSupportUpgrade(int avatar)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.SupportUpg && x.Avatar == avatar);
        if (obj != null)
            obj.Current++;
    }

    public static void ObjectivesBuildingUpgrade(int id)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Building && x.Avatar == id);
        if (obj != null)
            obj.Current++;
    }

    public static void ObjectivesAddCraft()
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Craft);
        if (obj != null)
            obj.Current++;
    }

    public static void ObjectivesAddEquip(int id)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Equip && x.Avatar == id);
        if (obj != null)
            obj.Current++;
    }

    public static void ObjectivesAddLevelup(int avatar)
    {
        UserObjective obj = Objectives.FirstOrDefault(x => x.Type == ObjectivesType.Levelup && x.Avatar == avatar);
        if (obj != null)
            obj.Current++;
    }

    /// <summary>
    /// Returns one less than the index of the first of the six ChestParams whose SharkScale exceeds
    /// feed. If none exceed it, the result is 5. With scales 0, 10, 20, 30, 40, 50, feed 15 first
    /// exceeds at index 2 and gives 1, while feed 60 gives 5.
    /// </summary>
    public static int GetChestForFeed(int feed)
    {
        int chest = -1;
        for (int i = 0; i < 6; i++)
        {
            if (ChestParams[i].SharkScale > feed)
            {
                if (chest < 0)
                    chest = i - 1;
            }
        }

        if (chest < 0)
            chest = 5;

        return chest;
    }

    public static ChestModel GetChestForAdventure(int advId, AdvStars stars)
    {
        // Stars must match exactly, not "at least". The result is null when there is no chest
        // reward row or no chest with that ID.
        AdventureRewardModel reward = AdventuresReward.Values.FirstOrDefault(x => x.Adventure == advId && x.Stars == stars && x.Type == RewardType.Chest);
        return reward == null ? null : Chests.FirstOrDefault(x => x.ID == reward.Value);
    }

    /// <summary>
    /// aType and aWhat are passed through to analytics. Analytics events are sent only when
    /// skipAnalitics is false and a Tutorial instance exists outside the main tutorial.
    /// </summary>
    public static void GainReward(RewardType type, int value, string aType = "", string aWhat = "", bool skipAnalitics = false)
    {
        // The warehouse is used only to cap wood and stone.
        BuildingModel warehouse = UserBuilding.WareHouse;

        switch (type)
        {
            case RewardType.Wood:
                // Objectives are credited with the full reward before capping, so they can count
                // more than is actually stored.
                ObjectivesAddResources(value, 0, 0);
                // value becomes the amount actually added. With Wood 90, capacity 100 and reward
                // 25: min(115, 100) - 90 = 10.
                value = Math.Min(UserRes.Wood + value, warehouse.CapacityWood) - UserRes.Wood;
                UserRes.Wood += value;
                // Analytics records only the added amount, and it is skipped when nothing was
                // added.
                if (value > 0 && !skipAnalitics && Tutorial.Instance != null && !Tutorial.Instance.IsMainTutorial)
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "wood", value, aType, aWhat);
                break;

            case RewardType.Stone:
                ObjectivesAddResources(0, value, 0);
                value = Math.Min(UserRes.Stone + value, warehouse.CapacityStone) - UserRes.Stone;
                UserRes.Stone += value;
                if (value > 0 && !skipAnalitics && Tutorial.Instance != null && !Tutorial.Instance.IsMainTutorial)
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "stone", value, aType, aWhat);
                break;

            case RewardType.Gold:
                ObjectivesAddResources(0, 0, value);
                // Gold has no cap, and the event is sent even for a zero amount.
                UserRes.Gold += value;
                if (!skipAnalitics && Tutorial.Instance != null && !Tutorial.Instance.IsMainTutorial)
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "gold", value, aType, aWhat);
                break;

            case RewardType.Feed:
                ObjectivesAddFeed(value);
                UserShark.Feed += value;
                break;

            case RewardType.Exp:
                UserProgress.GainExp(value);
                break;

            case RewardType.Real:
                UserRes.Real += value;
                if (!skipAnalitics && Tutorial.Instance != null && !Tutorial.Instance.IsMainTutorial)
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "real", value, aType, aWhat);
                break;

            case RewardType.Equip:
                // Adds one piece, then looks it up again to read its quality. Only quality above 2
                // is reported.
                UserEquip.Add(BagItemType.Equip, value, 1, true);
                var eq = UserEquip.FindWear(value);
                if (eq != null && eq.Equip.Quality > 2)
                {
                    Helper.AnaliticsEvent("equip", "rewardEquip", eq.Equip.Quality.ToString(), 0);
                }
                ObjectivesAddEquip(value);
                break;

            case RewardType.Potion:
                UserEquip.Add(BagItemType.Potion, value, 1, true);
                break;
            
            case RewardType.Pet:
                UserEquip.Add(BagItemType.Pet, value, 1, true);
                break;

            case RewardType.ObjectivePoint:
                UserProgress.ObjectivesPoints += value;
                break;

            case RewardType.Task:
                UserTasks.Add(new UserTask { Task = Tasks[value]} );
                break;

            case RewardType.Energy:
                UserRes.Energy += value;
                break;

            case RewardType.Unit:
                UnitModel unit = Units[value];
                // The unit gets its Idx from UserUnit.LastIdx. Hero abilities are tied to the unit
                // through this Idx.
                UserUnit owned = new UserUnit { Model = unit, Idx = UserUnit.LastIdx };
                UserUnits.Add(owned);
                if (unit.UnitType == UnitType.Hero)
                {
                    // Each UnitAbilities row for this hero adds one HeroAbility, so a hero listed
                    // in three rows gets three.
                    foreach (var heroAbility in UnitAbilities)
                    {
                        if (heroAbility.Unit == unit.ID)
                        {
                            HeroAbilities.Add(new HeroAbility { Ability = heroAbility.Ability, UnitIdx = owned.Idx });
                        }
                    }
                }
                break;

            case RewardType.Support:
                // Nothing is added when the catalog has no supports for this avatar.
                var supports = Supports.Values.Where(x => x.Avatar == value).ToList();
                if (supports.Count > 0)
                {
                    // The lowest-level model supplies the starting Count (its Capacity).
                    supports = supports.OrderBy(x => x.Level).ToList();

                    UserSupport support = new UserSupport
                    {
                        Model = supports[0],
                        Count = supports[0].Capacity
                    };

                    //save upgrade
                    var maxHeroLevel = UserUnit.GetMaxHeroLevel(true);
                    // The model is then switched to the level equal to the max hero level, when
                    // one exists, and Count stays at the lowest level's Capacity. For example,
                    // with avatar levels 1 to 5 and max hero level 3, the model is level 3 and
                    // Count is level 1's Capacity.
                    if (support.Model.Level != maxHeroLevel)
                    {
                        var newSupp = Supports.Values.FirstOrDefault(
                            x => x.Avatar == support.Model.Avatar && x.Level == maxHeroLevel);
                        if (newSupp != null)
                            support.Model = newSupp;
                    }
                    UserSupports.Add(support);
                }
                break;
        }
    }

}
