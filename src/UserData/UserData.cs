/*
 * Holds the player's own state as it arrives from the server as JSON nodes: units, buildings,
 * ships, supports, adventures, daily ad slots, inventory, achievements, progress, mail, friends,
 * ratings and resources. Each record keeps plain numbers and resolves ids into static models held
 * in DataStorage. Static helpers search the live lists in DataStorage, so they only return results
 * after those lists have been filled. Many Update methods push positive timers 5 seconds later and
 * leave zero as zero. Energy works across three classes: UserRes.GetEnergy regenerates it lazily
 * from a timestamp, using the cap from UserProgress, which in turn uses the cached highest hero
 * level from UserUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using StaticData;
using utils;

namespace UserData
{
    /// <summary>
    /// One owned unit. Model is resolved from the "Unit" id. Ship holds the Idx of a UserShip, and
    /// UserShip.Power and UserShip.GetCaptain match units to ships by that value.
    /// </summary>
    public class UserUnit
    {
        public UnitModel Model;
        public int Idx;
        public int MainHand;
        public int OffHand;
        public int Cloth;
        public int Pet;
        public int Ship;
        /// <summary>
        /// Stays -1 only until FromJson or Update overwrites it with the server value.
        /// </summary>
        public int Pos = -1;
        public int Exp;
        public int Talents;
        public int BoughtTalents;
        public int ArenaKills;
        public int User;
        public int BattleExp;
        public BigBossCrewType BossCrewType = BigBossCrewType.None;
        public bool Friend;
        public int PetActiveSkin;


        /// <summary>
        /// Cache used by GetMaxHeroLevel. -1 means it has not been computed yet.
        /// </summary>
        private static int _maxHeroLevel = -1;

        /// <summary>
        /// Builds a unit from server data. BattleExp, BossCrewType, Friend and PetActiveSkin are
        /// not read here, so they keep their defaults: 0, None, false and 0.
        /// </summary>
        public static UserUnit FromJson(JSONNode source)
        {
            return new UserUnit
                       {
                           Model = DataStorage.Units[source.GetInt("Unit")],
                           Idx = source.GetInt("Idx"),
                           Ship = source.GetInt("Ship"),
                           MainHand = source.GetInt("MainHand"),
                           OffHand = source.GetInt("OffHand"),
                           Pet = source.GetInt("Pet"),
                           Cloth = source.GetInt("Cloth"),
                           Exp = source.GetInt("Exp"),
                           Talents = source.GetInt("Talents"),
                           BoughtTalents = source.GetInt("BoughtTalents"),
                           ArenaKills = source.GetInt("ArenaKills"),
                           Pos = source.GetInt("Pos"),
                           User = source.GetInt("User")
                       };
        }

        /// <summary>
        /// Refreshes the record in place and does nothing for a null node. User is not reread, so
        /// it keeps the value it got from FromJson.
        /// </summary>
        public void Update(JSONNode source)
        {
            if (source == null) return;
            Model = DataStorage.Units[source.GetInt("Unit")];
            Idx = source.GetInt("Idx");
            Ship = source.GetInt("Ship");
            MainHand = source.GetInt("MainHand");
            OffHand = source.GetInt("OffHand");
            Pet = source.GetInt("Pet");
            Cloth = source.GetInt("Cloth");
            Exp = source.GetInt("Exp");
            Talents = source.GetInt("Talents");
            BoughtTalents = source.GetInt("BoughtTalents");
            ArenaKills = source.GetInt("ArenaKills");
            Pos = source.GetInt("Pos");
        }

        /// <summary>
        /// Checks only the three gear slots. A pet is checked on its own by HavePet.
        /// </summary>
        public bool HaveEquip(int id)
        {
            return MainHand == id || Cloth == id || OffHand == id;
        }

        public bool HavePet(int id)
        {
            return Pet == id;
        }

        /// <summary>
        /// Next free index, one above the highest in use. For example, units with Idx 3 and 7 give
        /// 8. LINQ Max throws on an empty sequence, so there must be at least one unit.
        /// </summary>
        public static int LastIdx
        {
            get { return DataStorage.UserUnits.Max(x => x.Idx) + 1; }
        }

        /// <summary>
        /// Returns the highest Level among hero units, with a floor of 1. Heroes at levels 4 and 9
        /// give 9, and no heroes gives 1. The result is cached after the first call, so a caller
        /// must pass forse = true after hero levels change, or energy cap and price calculations
        /// keep using the old level.
        /// </summary>
        public static int GetMaxHeroLevel(bool forse = false)
        {
            if (forse || _maxHeroLevel == -1)
            {
                _maxHeroLevel = 1;
                foreach (UserUnit unit in DataStorage.UserUnits)
                {
                    if (unit.Model.UnitType == UnitType.Hero && unit.Model.Level > _maxHeroLevel)
                    {
                        _maxHeroLevel = unit.Model.Level;
                    }
                }
            }
            return _maxHeroLevel;
        }
    }

    /// <summary>
    /// One owned building. Its Model is a static BuildingModel; type and level come from that
    /// model.
    /// </summary>
    public class UserBuilding
    {
        public BuildingModel Model;
        public int Timer;

        public void Update(JSONNode data)
        {
            // A positive timer is stored 5 seconds later. Zero stays zero, so it still means no
            // timer is running.
            Timer = data.GetInt("Timer");
            if (Timer > 0)
                Timer += 5;
            Model = DataStorage.Buildings[data.GetInt("Building")];
        }

        /// <summary>
        /// True when no static building of the same type has a higher level than the current one.
        /// </summary>
        public bool IsMaxLevel()
        {
            return
                DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == Model.Type && x.Level > Model.Level) == null;
        }

        /// <summary>
        /// Looks only for exactly Level + 1. It gives null at the top level, and also when that
        /// level is missing from the data even if a higher one exists.
        /// </summary>
        public BuildingModel NextModel
        {
            get { return DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == Model.Type && x.Level == Model.Level + 1); }
        }

        /// <summary>
        /// List.Find returns null when the player owns no building of that type. Every static
        /// property below reads .Model straight away, so it needs that building to be present.
        /// </summary>
        public static UserBuilding Building(BuildingType type)
        {
            return DataStorage.UserBuildings.Find(x => x.Model.Type == type);
        }

        public static BuildingModel Smithy
        {
            get { return Building(BuildingType.Smithy).Model; }
        }

        public static BuildingModel WareHouse
        {
            get { return Building(BuildingType.WareHouse).Model; }
        }

        public static BuildingModel Camp
        {
            get { return Building(BuildingType.Camp).Model; }
        }

        public static BuildingModel Main
        {
            get { return Building(BuildingType.Main).Model; }
        }

        public static BuildingModel Armory
        {
            get { return Building(BuildingType.Armory).Model; }
        }

        public static BuildingModel VooDoo
        {
            get { return Building(BuildingType.VooDoo).Model; }
        }
    }

    /// <summary>
    /// One owned ship. Idx is the value that units and supports store in their Ship field.
    /// </summary>
    public class UserShip
    {
        public ShipModel Model;
        public int Idx;
        public int Name;
        public int SkinAvatar;

        public void Update(JSONNode data)
        {
            if (data == null) return;
            Model = DataStorage.Ships[data.GetInt("Ship")];
            Idx = data.GetInt("Idx");
            Name = data.GetInt("Name");
            SkinAvatar = data.GetInt("SkinAvatar");
        }

        /// <summary>
        /// Unlike Update, which ignores a null node, this returns null for a null node.
        /// </summary>
        public static UserShip FromJson(JSONNode data)
        {
            return data == null ? null : new UserShip
            {
                Model = DataStorage.Ships[data.GetInt("Ship")],
                Idx = data.GetInt("Idx"),
                Name = data.GetInt("Name"),
                SkinAvatar = data.GetInt("SkinAvatar")
            };
        }

        /// <summary>
        /// The first hero assigned to this ship, or null if none is assigned.
        /// </summary>
        public UserUnit GetCaptain()
        {
            return DataStorage.UserUnits.FirstOrDefault(x => x.Ship == Idx && x.Model.UnitType == UnitType.Hero);
        }

        public int UnitCount()
        {
            return DataStorage.UserUnits.Count(x => x.Ship == Idx);
        }

        public int SupportCount()
        {
            return DataStorage.UserSupports.Count(x => x.Ship == Idx);
        }

        /// <summary>
        /// Looks up the prefab through the skin table, keyed by SkinAvatar rather than by the ship
        /// model.
        /// </summary>
        public string GetPrefub()
        {
            return DataStorage.ShipsSkins[SkinAvatar].Prefub;
        }

        /// <summary>
        /// Adds up the model power of every unit on this ship plus the power of its equipped items
        /// and pet. A slot holding 0 is empty and is skipped. Each support assigned to the ship
        /// then adds its model power once, whatever its Count. Example: a unit with power 10, a
        /// main hand of 5 and a pet of 3, plus one support of 4, gives 22.
        /// </summary>
        public float Power
        {
            get
            {
                float result = 0;
                for (int i = 0; i < DataStorage.UserUnits.Count; i++)
                {
                    UserUnit unit = DataStorage.UserUnits[i];
                    if (unit.Ship == Idx)
                    {
                        result += unit.Model.Power;
                        if (unit.MainHand > 0) result += DataStorage.Equip[unit.MainHand].Power;
                        if (unit.OffHand > 0) result += DataStorage.Equip[unit.OffHand].Power;
                        if (unit.Pet > 0) result += DataStorage.Pets[unit.Pet].Power;
                        if (unit.Cloth > 0) result += DataStorage.Equip[unit.Cloth].Power;
                    }
                }
                for (int i = 0; i < DataStorage.UserSupports.Count; i++)
                {
                    UserSupport sp = DataStorage.UserSupports[i];
                    if (sp.Ship == Idx)
                    {
                        result += sp.Model.Power;
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// A support stack. Ship links it to UserShip.Idx in the same way as units.
    /// </summary>
    public class UserSupport
    {
        public SupportModel Model;
        public int Ship;
        public int Count;
        public int FreeReloadTimer;

        public static UserSupport FromJson(JSONNode source)
        {
            return new UserSupport
                       {
                           Model = DataStorage.Supports[source.GetInt("Support")],
                           Ship = source.GetInt("Ship"),
                           Count = source.GetInt("Count"),
                           FreeReloadTimer = source.GetInt("FreeReloadTimer")
                       };
        }
    }

    /// <summary>
    /// One completed adventure and the star grade reached in it.
    /// </summary>
    public class UserAdventure
    {
        public AdventureModel Model;
        public AdvStars Stars;

        public void Update(JSONNode data)
        {
            if (data == null) return;
            Model = DataStorage.Adventures[data.GetInt("Adventure")];
            Stars = data.GetEnum("Stars", AdvStars.None);
        }

        public static UserAdventure FromJson(JSONNode data)
        {
            return data == null ? null : new UserAdventure
                       {
                           Model = DataStorage.Adventures[data.GetInt("Adventure")],
                           Stars = data.GetEnum("Stars", AdvStars.None)
                       };
        }

        /// <summary>
        /// True when the adventure with this id is recorded with at least the given star grade. The
        /// comparison uses the enum's numeric order, and First is the default minimum.
        /// </summary>
        public static bool Have(int id, AdvStars stars = AdvStars.First)
        {
            return
                DataStorage.UserAdventures.FirstOrDefault(x => x.Model.ID == id && x.Stars >= stars) !=
                null;
        }
    }

    /// <summary>
    /// Three ad slots, each with an id and a timer.
    /// </summary>
    public class UserDailyQuest
    {
        public int User;
        public int Ad1;
        public int Ad2;
        public int Ad3;
        public int AdTimer1;
        public int AdTimer2;
        public int AdTimer3;

        public void Update(JSONNode data)
        {
            if (data == null) return;
            User = data.GetInt("User");
            Ad1 = data.GetInt("Ad1");
            Ad2 = data.GetInt("Ad2");
            Ad3 = data.GetInt("Ad3");
            AdTimer1 = data.GetInt("AdTimer1");
            // Like the other timers, positive values are pushed 5 seconds later and zero stays
            // zero.
            if (AdTimer1 > 0)
                AdTimer1 += 5;
            AdTimer2 = data.GetInt("AdTimer2");
            if (AdTimer2 > 0)
                AdTimer2 += 5;
            AdTimer3 = data.GetInt("AdTimer3");
            if (AdTimer3 > 0)
                AdTimer3 += 5;
        }

        /// <summary>
        /// Index 0 gives slot 1 and index 1 gives slot 2. Any other value, negative or large, falls
        /// through to slot 3, as it does in GetTimer and ClearTimer too.
        /// </summary>
        public int GetId(int idx)
        {
            if (idx == 0) return Ad1;
            if (idx == 1) return Ad2;
            return Ad3;
        }

        public int GetTimer(int idx)
        {
            if (idx == 0) return AdTimer1;
            if (idx == 1) return AdTimer2;
            return AdTimer3;
        }

        public void ClearTimer(int idx)
        {
            if (idx == 0) AdTimer1 = 0;
            else if (idx == 1) AdTimer2 = 0;
            else AdTimer3 = 0;
        }
    }

    /// <summary>
    /// One inventory stack. Type decides which of Equip, Potion or Pet is filled in; the other two
    /// stay null.
    /// </summary>
    public class UserEquip
    {
        public BagItemType Type;
        public EquipModel Equip;
        public PotionModel Potion;
        public PetModel Pet;
        public int Count;
        public bool IsNew;

        public static UserEquip FromJson(JSONNode source)
        {
            // Type defaults to Equip when the node does not supply it.
            UserEquip result = new UserEquip { Type = source.GetEnum("Type", BagItemType.Equip), Count = source.GetInt("Count") };
            int id = source.GetInt("Item");
            // The item id comes from "Item"; when that yields 0, the "Equip" key is read instead.
            if (id == 0) id = source.GetInt("Equip");
            // IsNew is restored from the id lists kept in Options, so the marker survives reloads.
            // Other types resolve no model.
            if (result.Type == BagItemType.Equip)
            {
                result.Equip = DataStorage.Equip[id];
                if (Options.Instance.InventarNewEquips.Contains(result.Equip.ID))
                    result.IsNew = true;
            }
            else if (result.Type == BagItemType.Potion)
            {
                result.Potion = DataStorage.Potions[id];
                if (Options.Instance.InventarNewPotions.Contains(result.Potion.ID))
                    result.IsNew = true;
            }
            else if (result.Type == BagItemType.Pet)
            {
                result.Pet = DataStorage.Pets[id];
                if (Options.Instance.InventarNewPets.Contains(result.Pet.ID))
                    result.IsNew = true;
            }
            return result;
        }

        public static UserEquip FindWear(int id)
        {
            return DataStorage.Inventory.FirstOrDefault(x => x.Type == BagItemType.Equip && x.Equip.ID == id);
        }

        public static UserEquip FindPotion(int id)
        {
            return DataStorage.Inventory.FirstOrDefault(x => x.Type == BagItemType.Potion && x.Potion.ID == id);
        }

        public static UserEquip FindQuest(int id)
        {
            return DataStorage.Inventory.FirstOrDefault(x => x.Type == BagItemType.Quest && x.Equip.ID == id);
        }

        public static UserEquip FindPet(int id)
        {
            return DataStorage.Inventory.FirstOrDefault(x => x.Type == BagItemType.Pet && x.Pet.ID == id);
        }

        /// <summary>
        /// Picks the highest-level pet the player holds with the given avatar. If there is none, it
        /// falls back to the level 1 static pet with that avatar, or null. Example: owned pets of
        /// levels 2 and 5 give the level 5 pet.
        /// </summary>
        public static PetModel GetRewardPet(int avatar)
        {
            var model = DataStorage.Inventory;
            PetModel result = null;
            for (int i = 0; i < model.Count; i++)
            {
                PetModel eqp = model[i].Pet;
                // Only pet stacks have Pet set; other stacks are skipped here.
                if (eqp == null) continue;
                if (eqp.Avatar == avatar)
                {
                    if (result == null || result.Level < eqp.Level)
                        result = eqp;
                }
            }
            if (result == null)
                result = DataStorage.Pets.Values.FirstOrDefault(x => x.Avatar == avatar && x.Level == 1);
            return result;
        }

        /// <summary>
        /// Potions, equipment and pets merge into an existing stack of the same id. A new stack is
        /// recorded in the matching Options new list and saved when isNew is true. Any other type
        /// always adds a separate stack with no model.
        /// </summary>
        public static void Add(BagItemType type, int id, int count = 1, bool isNew = true)
        {
            UserEquip it;
            if (type == BagItemType.Potion)
            {
                it = FindPotion(id);
                if (it == null)
                {
                    it = new UserEquip { Potion = DataStorage.Potions[id] };
                    DataStorage.Inventory.Add(it);
                    if (isNew)
                    {
                        Options.Instance.InventarNewPotions.Add(it.Potion.ID);
                        Saver.DoSave();
                    }
                }
            }
            else if (type == BagItemType.Equip)
            {
                it = FindWear(id);
                if (it == null)
                {
                    it = new UserEquip {Equip = DataStorage.Equip[id]};
                    DataStorage.Inventory.Add(it);
                    if (isNew)
                    {
                        Options.Instance.InventarNewEquips.Add(it.Equip.ID);
                        Saver.DoSave();
                    }
                }
            }
            else if (type == BagItemType.Pet)
            {
                it = FindPet(id);
                if (it == null)
                {
                    it = new UserEquip { Pet = DataStorage.Pets[id] };
                    DataStorage.Inventory.Add(it);
                    if (isNew)
                    {
                        Options.Instance.InventarNewPets.Add(it.Pet.ID);
                        Saver.DoSave();
                    }
                }
            }
            else
            {
                it = new UserEquip();
                DataStorage.Inventory.Add(it);
            }
            // Runs for both new and existing stacks. IsNew is set true even when isNew is false,
            // and the isNew argument only controls the saved Options entry.
            it.IsNew = true;
            // Set here because the object initializers above leave Type at its default. The Find
            // helpers match on Type, so they can only find this stack after this line.
            it.Type = type;
            // A new stack starts at 0, so it ends up with exactly count. An existing stack grows
            // by count.
            it.Count += count;
        }

        /// <summary>
        /// Takes one away from a potion or equipment stack only; other types are ignored. The stack
        /// stays in the inventory even at zero or below, unlike Remove.
        /// </summary>
        public static void DecCount(BagItemType type, int id)
        {
            UserEquip it = null;
            if (type == BagItemType.Potion)
            {
                it = FindPotion(id);
            }
            else if (type == BagItemType.Equip)
            {
                it = FindWear(id);
            }
            if (it != null) it.Count--;
        }

        /// <summary>
        /// Takes one from a potion, equipment or pet stack and drops the stack from the inventory
        /// once its count reaches 0 or less. An id that is not found does nothing.
        /// </summary>
        public static void Remove(BagItemType type, int id)
        {
            UserEquip it = null;
            if (type == BagItemType.Potion)
            {
                it = FindPotion(id);
            }
            else if (type == BagItemType.Equip)
            {
                it = FindWear(id);
            }
            else if (type == BagItemType.Pet)
            {
                it = FindPet(id);
            }
            if (it != null)
            {
                it.Count--;
                if (it.Count <= 0)
                    DataStorage.Inventory.Remove(it);
            }
        }
    }

    /// <summary>
    /// Progress on one achievement: the current Value and whether it is Done.
    /// </summary>
    public class UserAchiev
    {
        public AchievModel Model;
        public int Value;
        public bool Done;

        public static UserAchiev FromJson(JSONNode source)
        {
            return new UserAchiev
            {
                Model = DataStorage.Achievements[source.GetInt("Achievement")],
                Value = source.GetInt("Value"),
                Done = source.GetBool("Done")
            };
        }

        public void Update(JSONNode source)
        {
            Model = DataStorage.Achievements[source.GetInt("Achievement")];
            Value = source.GetInt("Value");
            Done = source.GetBool("Done");
        }
    }

    /// <summary>
    /// Player level, experience, map position, arena standing and timers, plus energy cap logic.
    /// </summary>
    public class UserProgress
    {
        public int Act;
        public int Island;
        public int ObjectivesPoints;
        public int Rating;
        public int ShieldTimer;
        public int League;
        public int Division;
        public int ObjectivesReset;
        public int NameChanged;
        public int Level;
        public int Experience;
        /// <summary>
        /// Base energy cap cached for the hero level stored in _energyCapForLevel. The -1 start
        /// value forces the first lookup.
        /// </summary>
        private int _energyCap;
        private int _energyCapForLevel = -1;
        public string Tutor;

        public void Update(JSONNode data)
        {
            if (data == null) return;
            Act = data.GetInt("Act");
            Island = data.GetInt("Island");
            ObjectivesPoints = data.GetInt("ObjectivesPoints");
            Rating = data.GetInt("Rating");
            ShieldTimer = data.GetInt("ShieldTimer");
            if(ShieldTimer > 0)
                ShieldTimer += 5;
            League = data.GetInt("League");
            Division = data.GetInt("Division");
            ObjectivesReset = data.GetInt("ObjectivesReset");
            NameChanged = data.GetInt("NameChanged");
            Level = data.GetInt("Level");
            Experience = data.GetInt("Experience");
            Tutor = data.GetKey("Tutor");
        }

        /// <summary>
        /// The base cap comes from the Experience row for the highest hero level, and is looked up
        /// again only when that level changes. The Port building's CapacityEnergy is added on top,
        /// so a Port must be owned. Example: base 50 and port capacity 20 give 70.
        /// </summary>
        public int GetEnergyCap()
        {
            int level = UserUnit.GetMaxHeroLevel();
            if (_energyCapForLevel != level)
            {
                _energyCap = DataStorage.Experience[level].Energy;
                _energyCapForLevel = level;
            }
            return _energyCap + UserBuilding.Building(BuildingType.Port).Model.CapacityEnergy;
        }

        /// <summary>
        /// The price grows with the missing energy and shrinks with hero level. Example: cap 70,
        /// energy 40, level 5 gives 30 / 15 = 2, times EnergyRealCoef (default 1) gives 2. The
        /// result is never below 1. GetEnergy also applies pending regeneration first.
        /// </summary>
        public int GetEnergyBoostPrice()
        {
            int level = UserUnit.GetMaxHeroLevel();
            float cost = (GetEnergyCap() - DataStorage.UserRes.GetEnergy())/(10f + level);
            int result = Helper.RoundToInt(cost * DataStorage.GetConstant("EnergyRealCoef", 1f));
            if (result < 1) result = 1;
            return result;
        }

        /// <summary>
        /// int.MaxValue stands for a level that has no row, so no amount of experience can reach
        /// it.
        /// </summary>
        public int GetNextLevelExp()
        {
            if (DataStorage.Experience.ContainsKey(Level))
                return DataStorage.Experience[Level].Exps;
            return int.MaxValue;
        }

        /// <summary>
        /// Adds experience only while the current level has a row. Only one level-up can happen per
        /// call, and only when the total goes strictly above the threshold. Example: threshold 100,
        /// experience 90, gain 30 gives 120, which leaves 20 at the next level. A total of exactly
        /// 100 does not level up.
        /// </summary>
        public void GainExp(int val)
        {
            if (DataStorage.Experience.ContainsKey(Level))
            {
                Experience += val;
                if (Experience > GetNextLevelExp())
                {
                    Experience -= GetNextLevelExp();
                    Level++;
                }
            }
        }
    }

    /// <summary>
    /// One mailbox message with an optional attachment.
    /// </summary>
    public class UserMail
    {
        public int Idx;
        public string Sender;
        public int When;
        public bool Read;
        public string Theme;
        public string Content;
        public int AttachValue;
        public bool IsTookAttach;
        public bool IsFriendInvite;
        public RewardType AttachType;
        public MessageType Type;
        public int Count;
        public int SenderID;


        public void Update(JSONNode data)
        {
            if (data == null)
                return;
            // The mail index comes from the "ID" key.
            Idx = data.GetInt("ID");
            Sender = data.GetKey("Sender");
            Read = data.GetBool("Read");
            Theme = data.GetKey("Theme");
            Content = data.GetKey("Content");
            When = data.GetInt("When");
            Type = data.GetEnum("Type", MessageType.None);
            AttachType = data.GetEnum("Attachment", RewardType.None);
            AttachValue = data.GetInt("Value");
            IsTookAttach = data.GetBool("Took");
            Count = data.GetInt("Count");
            SenderID = data.GetInt("SenderID");
            // This is only ever set to true. An object that is updated again keeps true even if
            // the new attachment is not an invite.
            if (data.GetKey("Attachment") == "Invite")
                IsFriendInvite = true;
        }
    }

    /// <summary>
    /// A friendship pair. Either User or Friend can be the local player; FriendId, UserState and
    /// FriendState sort out which one is the other side.
    /// </summary>
    public class UserFriend
    {
        public int User;
        public int Friend;
        public string Name;
        public FriendPairState PairState;
        public string Shard;
        public int EnergyTimer;
        public int BossTimer;
        public UserUnit Captain;
        public int Act;
        public int Island;
        public string VkUid;
        /// <summary>
        /// Captain abilities added by UpdateCap.
        /// </summary>
        public List<HeroAbility> CapAbils = new List<HeroAbility>();

        public void Update(JSONNode data)
        {
            if (data == null) return;
            User = data.GetInt("User");
            Friend = data.GetInt("Friend");
            Name = data.GetKey("Name");
            PairState = data.GetEnum("State", FriendPairState.None);
            Shard = data.GetKey("Shard");
            // Unlike the other timers, 5 is added even when the server sends 0. A timer of 5 is
            // far in the past, so GiftsCountLeft still counts it as expired.
            EnergyTimer = data.GetInt("EnergyTimer") + 5;
            BossTimer = data.GetInt("BossTimer") + 5;
            // VkID is read as a number and kept as its decimal string.
            VkUid = data.GetInt("VkID").ToString();
        }

        /// <summary>
        /// Matches the pair in either order. When nothing matches it returns a new object that is
        /// not added to DataStorage.UserFriends.
        /// </summary>
        public static UserFriend Get(int user, int friend)
        {
            for (int i = 0; i < DataStorage.UserFriends.Count; i++)
            {
                UserFriend f = DataStorage.UserFriends[i];
                if (f.User == user && f.Friend == friend)
                    return f;
                if (f.Friend == user && f.User == friend)
                    return f;
            }
            return new UserFriend { User = user, Friend = friend };
        }

        /// <summary>
        /// Loads the other player's captain from that player's shard, but only while Captain is
        /// unset and a shard is known. The request is asynchronous, so Captain, Act, Island and
        /// CapAbils are filled later. This happens only when the reply has neither "Error" nor
        /// "Err".
        /// </summary>
        public void UpdateCap()
        {
            if (Captain == null && !String.IsNullOrEmpty(Shard))
            {
                // On WebGL the shard address is switched from http to https before the request is
                // made.
                if (DataLoader.WebGl)
                    Shard = Shard.Replace("http://", "https://");
                Net.RequestToShard(Shard, "friend/" + FriendId, data =>
                                                                    {
                                                                        if (
                                                                            String.IsNullOrEmpty(
                                                                                data.GetKey("Error")) &&
                                                                            String.IsNullOrEmpty(
                                                                                data.GetKey("Err")))
                                                                        {
                                                                            JSONNode cap = data["Captain"];
                                                                            Captain = new UserUnit
                                                                                          {
                                                                                              User = cap.GetInt("User"),
                                                                                              Cloth = cap.GetInt("Cloth"),
                                                                                              MainHand = cap.GetInt("MainHand"),
                                                                                              OffHand = cap.GetInt("OffHand"),
                                                                                              Pet = cap.GetInt("Pet"),
                                                                                              PetActiveSkin =
                                                                                                  cap.GetInt("PetActiveSkin"),
                                                                                              Idx = 0
                                                                                          };
                                                                            int unit = cap.GetInt("Unit");
                                                                            // The unit model is resolved only for a positive
                                                                            // unit id and a positive owner. Otherwise
                                                                            // Captain.Model stays null.
                                                                            if (unit > 0 && Captain.User > 0)
                                                                                Captain.Model = DataStorage.Units[unit];
                                                                            Act = cap.GetInt("Act");
                                                                            Island = cap.GetInt("Island");
                                                                            JSONArray arr = cap.GetArray("Abilities");
                                                                            // Abilities are added to CapAbils, which is not
                                                                            // cleared first.
                                                                            for (int j = 0; j < arr.Count; j++)
                                                                            {
                                                                                CapAbils.Add(new HeroAbility
                                                                                                 {
                                                                                                     Ability = arr[j].AsInt,
                                                                                                     UnitIdx = 0
                                                                                                 });
                                                                            }
                                                                        }
                                                                    });
            }
        }

        /// <summary>
        /// The id of the other player: whichever side of the pair is not the local player.
        /// </summary>
        public int FriendId
        {
            get { return Friend == DataStorage.UserInfo.ID ? User : Friend; }
        }

        /// <summary>
        /// True when the other player is the one in the User slot.
        /// </summary>
        public bool IsMeFriend
        {
            get { return User == FriendId; }
        }

        /// <summary>
        /// Starts from the EnergyGiftCount constant (default 3) and takes off one for each friend
        /// whose EnergyTimer is still in the future, stopping at 0. Example: 3 allowed with 2
        /// running timers gives 1.
        /// </summary>
        public static int GiftsCountLeft()
        {
            int result = DataStorage.GetConstant("EnergyGiftCount", 3);
            int now = UnixTimeStamp.TimeStamp;
            for (int i = 0; i < DataStorage.UserFriends.Count && result > 0; i++)
            {
                if (DataStorage.UserFriends[i].EnergyTimer > now)
                    result--;
            }
            return result;
        }

        /// <summary>
        /// The earliest EnergyTimer that is still in the future, or 0 when none is running.
        /// </summary>
        public static int GiftsMinTimer()
        {
            int result = 0;
            int now = UnixTimeStamp.TimeStamp;
            for (int i = 0; i < DataStorage.UserFriends.Count; i++)
            {
                if (DataStorage.UserFriends[i].EnergyTimer > now)
                {
                    if (DataStorage.UserFriends[i].EnergyTimer < result || result == 0)
                        result = DataStorage.UserFriends[i].EnergyTimer;
                }
            }
            return result;
        }

        /// <summary>
        /// The User side's state, read from the first part of the combined pair state. Invited and
        /// InvitedIgnored mean Invite, Friended and FriendedRemoved mean Friend, and anything else
        /// means Removed.
        /// </summary>
        private FriendState FirstState
        {
            get
            {
                if (PairState == FriendPairState.Invited ||
                    PairState == FriendPairState.InvitedIgnored)
                    return FriendState.Invite;
                if (PairState == FriendPairState.Friended || PairState == FriendPairState.FriendedRemoved)
                    return FriendState.Friend;
                return FriendState.Removed;
            }
        }

        /// <summary>
        /// The Friend side's state, read from the second part of the pair state. Ignored is checked
        /// first, then Invited, then Friended, and everything else falls to Removed.
        /// </summary>
        private FriendState SecondState
        {
            get
            {
                if (PairState == FriendPairState.InvitedIgnored || PairState == FriendPairState.RemovedIgnored)
                    return FriendState.Ignore;
                if (PairState == FriendPairState.Invited || PairState == FriendPairState.RemovedInvited)
                    return FriendState.Invite;
                if (PairState == FriendPairState.Friended || PairState == FriendPairState.RemovedFriended)
                    return FriendState.Friend;
                return FriendState.Removed;
            }
        }

        /// <summary>
        /// The local player's own side of the pair, or None when the local player is in neither
        /// slot.
        /// </summary>
        public FriendState UserState
        {
            get
            {
                if (User == DataStorage.UserInfo.ID)
                    return FirstState;
                if (Friend == DataStorage.UserInfo.ID)
                    return SecondState;
                return FriendState.None;
            }
        }

        /// <summary>
        /// The other player's side, the mirror of UserState.
        /// </summary>
        public FriendState FriendState
        {
            get
            {
                if (User == DataStorage.UserInfo.ID)
                    return SecondState;
                if (Friend == DataStorage.UserInfo.ID)
                    return FirstState;
                return FriendState.None;
            }
        }

        /// <summary>
        /// Counts pairs in which the local player's side is Friend or Invite.
        /// </summary>
        public static int GetFriendsCount()
        {
            int result = 0;
            for (int i = 0; i < DataStorage.UserFriends.Count; i++)
            {
                FriendState f = DataStorage.UserFriends[i].UserState;
                if (f == FriendState.Friend || f == FriendState.Invite)
                    result++;
            }
            return result;
        }
    }

    /// <summary>
    /// One row of a rating table.
    /// </summary>
    public class UserRatings
    {
        public int User;
        public string Name;
        public int Division;
        public int League;
        public int Rating;
        public bool Online;

        public void Update(JSONNode data)
        {
            if (data == null) return;
            User = data.GetInt("User");
            Name = data.GetKey("Name");
            Division = data.GetInt("Division");
            League = data.GetInt("League");
            Rating = data.GetInt("Rating");
            Online = data.GetBool("Online");
        }
    }

    /// <summary>
    /// Resource amounts, mine levels and the timers for production and energy.
    /// </summary>
    public class UserRes
    {
        public int Wood;
        public int Stone;
        public long Gold;
        public int Real;
        public int MineWood;
        public int MineStone;
        public int MineGold;
        public int WoodTimer;
        public int StoneTimer;
        public int GoldTimer;
        public int Inventory;
        public int Workers;
        public int Energy;
        public int EnergyTimer;

        public void Update(JSONNode data)
        {
            if (data == null) return;
            Wood = data.GetInt("Wood");
            Stone = data.GetInt("Stone");
            Gold = data.GetLong("Gold");
            Real = data.GetInt("Real");
            MineWood = data.GetInt("MineWood");
            MineStone = data.GetInt("MineStone");
            MineGold = data.GetInt("MineGold");
            WoodTimer = data.GetInt("WoodTimer");
            if(WoodTimer > 0)
                WoodTimer += 5;
            StoneTimer = data.GetInt("StoneTimer");
            if(StoneTimer > 0)
                StoneTimer += 5;
            GoldTimer = data.GetInt("GoldTimer");
            if(GoldTimer > 0)
                GoldTimer += 5;
            Inventory = data.GetInt("Inventory");
            Workers = data.GetInt("Workers");
            Energy = data.GetInt("Energy");
            EnergyTimer = data.GetInt("EnergyTimer");
            if(EnergyTimer > 0)
                EnergyTimer += 5;
        }

        /// <summary>
        /// Refreshes only the timers and Energy; the stored amounts of wood, stone, gold and real
        /// are kept.
        /// </summary>
        public void UpdateTimers(JSONNode data)
        {
            if (data == null) return;
            WoodTimer = data.GetInt("WoodTimer");
            if (WoodTimer > 0)
                WoodTimer += 5;
            StoneTimer = data.GetInt("StoneTimer");
            if (StoneTimer > 0)
                StoneTimer += 5;
            GoldTimer = data.GetInt("GoldTimer");
            if (GoldTimer > 0)
                GoldTimer += 5;
            Energy = data.GetInt("Energy");
            EnergyTimer = data.GetInt("EnergyTimer");
            if (EnergyTimer > 0)
                EnergyTimer += 5;
        }

        /// <summary>
        /// Type 0 is wood, 1 is stone and 2 is gold. Any other value returns Real.
        /// </summary>
        public long GetResources(int type)
        {
            if (type == 0) return Wood;
            if (type == 1) return Stone;
            if (type == 2) return Gold;
            return Real;
        }

        /// <summary>
        /// Real is not checked by this overload.
        /// </summary>
        public bool HaveResources(int wood, int stone, int gold)
        {
            return wood <= Wood && stone <= Stone && gold <= Gold;
        }

        public bool HaveResources(int wood, int stone, int gold, int real)
        {
            return HaveResources(wood, stone, gold) && real <= Real;
        }

        /// <summary>
        /// Regenerates energy lazily. dTimer is EnergyTimeCoef (default 600) divided by (9 + hero
        /// level) using integer division; at level 11 that gives 30 seconds per point. The block
        /// runs when the timer is no more than dTimer beyond now. If the timer lies in the future,
        /// the truncated diff is 0 and nothing changes. Example: timer 1000, now 1095, dTimer 30
        /// gives diff 3, so Energy rises by 3 and the timer moves to 1090. The timer still advances
        /// when the cap clips Energy, so points above the cap are lost.
        /// </summary>
        public int GetEnergy()
        {
            int hero = UserUnit.GetMaxHeroLevel();
            int cap = DataStorage.UserProgress.GetEnergyCap();
            int dTimer = DataStorage.GetConstant("EnergyTimeCoef", 600) / (9 + hero);
            if (EnergyTimer <= UnixTimeStamp.TimeStamp + dTimer)
            {
                int diff = UnixTimeStamp.TimeStamp - EnergyTimer;
                diff /= dTimer;
                Energy += diff;
                if (Energy > cap) Energy = cap;
                EnergyTimer += diff*dTimer;
            }
            return Energy;
        }

        /// <summary>
        /// ObjectivesReal is told about every deduction. The analytics sink event is sent only for
        /// positive amounts.
        /// </summary>
        public void DecReal(int val, string type, string what)
        {
            Real -= val;
            DataStorage.ObjectivesReal(val);
            if(val > 0)
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "real", val, type, what);
        }

        /// <summary>
        /// Gold is a long, so it is reduced without the int range limit. Analytics is reported only
        /// for positive amounts.
        /// </summary>
        public void DecGold(int val, string type, string what)
        {
            Gold -= val;
            if (val > 0)
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "gold", val, type, what);
        }
    }
}
