/*
 * Static unit definition parsed from JSON, plus a lookup that picks a pirate unit family for a
 * piece of equipment. Missing keys fall back to defaults such as 100 HP, 10 armor, speed 3.5 and
 * level 1. FindUnitForWeapon searches the global unit table for a pirate whose main or off hand
 * matches the weapon type at exactly the equipment's minimum level. It then returns the level-1
 * unit that shares that unit's avatar.
 */
using utils;

namespace StaticData {
    public class UnitModel {
        public int ID;
        public ShopType ShopType;
        public ArmorType ArmorType;
        public int HP = 100;
        public int Armor = 10;
        public int DefaultMainHand;
        public int DefaultOffHand;
        public WeaponType MainHandType;
        public WeaponType OffHandType;
        public float CritChance = 0.2f;
        public float CritFactor = 1;
        public float Speed = 3.5f;
        public int Size = 1;
        public int AngularSpeed = 180;
        public int Acceleration = 8;
        public int AgroFunc = 0;
        public int Agro = 0;
        public int Level = 1;
        public UnitType UnitType;
        public int ExpReward = 0;
        public int ExpLevel = 0;
        public int Targeting = 0;
        public RestrictionType RestrictionType = RestrictionType.NeedInn;
        public int RestrictionValue = 0;
        public string Description;
        public string Title = string.Empty;
        public string Prefub = string.Empty;
        public int ParentId = 0;
        public int PriceGold = 1;
        public int PriceCrystals = 0;
        public int ResPriceGold = 0;
        public int ResPriceCrystals = 0;
        public float Power;
        public int AdventureId = 0;
        public int ResTimer = 0;
        public int Avatar = 0;
        public Fraction Fraction;

        public static UnitModel FromJson(JSONNode data) {
            // A null node yields null rather than a default unit, so callers must check the
            // result.
            if (data == null) {
                return null;
            }
            // String fields fall back to empty strings rather than null, so units built here never
            // carry a null Title, Description or Prefub.
            return new UnitModel {
                ID = data.GetInt("ID", 0),
                ShopType = data.GetEnum("ShopType", ShopType.None),
                ArmorType = data.GetEnum("ArmorType", ArmorType.None),
                MainHandType = data.GetEnum("MainHandType", WeaponType.None),
                OffHandType = data.GetEnum("OffHandType", WeaponType.None),
                UnitType = data.GetEnum("UnitType", UnitType.None),
                RestrictionType = data.GetEnum("RestrictionType", RestrictionType.NeedInn),
                Fraction = data.GetEnum("Fraction", Fraction.None),
                Title = data.GetKey("Title", string.Empty),
                Description = data.GetKey("Description", string.Empty),
                Prefub = data.GetKey("Prefub", string.Empty),
                RestrictionValue = data.GetInt("RestrictionValue", 0),
                AdventureId = data.GetInt("AdventureId", 0),
                HP = data.GetInt("HP", 100),
                Armor = data.GetInt("Armor", 10),
                DefaultMainHand = data.GetInt("DefaultMainHand", 0),
                DefaultOffHand = data.GetInt("DefaultOffHand", 0),
                Size = data.GetInt("Size", 1),
                AngularSpeed = data.GetInt("AngularSpeed", 180),
                Acceleration = data.GetInt("Acceleration", 8),
                AgroFunc = data.GetInt("AgroFunc", 0),
                Agro = data.GetInt("Agro", 0),
                ExpReward = data.GetInt("ExpReward", 0),
                ExpLevel = data.GetInt("ExpLevel", 0),
                Level = data.GetInt("Level", 1),
                Targeting = data.GetInt("Targeting", 0),
                ParentId = data.GetInt("ParentId", 0),
                PriceGold = data.GetInt("PriceGold", 1),
                PriceCrystals = data.GetInt("PriceCrystals", 0),
                ResPriceGold = data.GetInt("ResPriceGold", 0),
                ResPriceCrystals = data.GetInt("ResPriceCrystals", 0),
                ResTimer = data.GetInt("ResTimer", 0),
                Avatar = data.GetInt("Avatar", 0),
                CritChance = data.GetFloat("CritChance", 0.2f),
                CritFactor = data.GetFloat("CritFactor", 1),
                Speed = data.GetFloat("Speed", 3.5f),
                Power = data.GetFloat("Power", 0)
            };
        }

        /// <summary>
        /// Scans DataStorage.Units in its enumeration order and returns at the first qualifying
        /// unit, so when several units match, the result depends on that order.
        /// </summary>
        public static UnitModel FindUnitForWeapon(EquipModel model)
        {
            foreach (var pair in DataStorage.Units)
            {
                var unit = pair.Value;

                if (unit.Fraction != Fraction.Pirat)
                    continue;

                // Either hand may carry the weapon type; a match on the off hand alone is enough.
                if (unit.MainHandType != model.WeaponType && unit.OffHandType != model.WeaponType)
                    continue;

                // Equipment with MinUnitLevel 5 considers only pirate units defined at level 5;
                // level-4 and level-6 variants are skipped.
                if (unit.Level != model.MinUnitLevel)
                    continue;

                // A second scan maps the match to the level-1 unit with the same avatar; if there
                // is none, the outer search moves on to the next candidate.
                foreach (var p in DataStorage.Units.Values)
                {
                    if (p.Avatar == unit.Avatar && p.Level == 1)
                        return p;
                }
            }
            // Fallback when nothing qualifies: the unit stored under key 1.
            return DataStorage.Units[1];
        }
    }
}
