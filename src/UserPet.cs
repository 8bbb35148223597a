/*
 * Holds pet definitions, pet-to-ability links and pet skins, each parsed from a JSON node by its
 * own FromJson, which returns null for a null node. PetModel finds its active skin by joining its
 * Avatar against the player's skins in DataStorage.UserPetSkins, then looks up the skin definition
 * in DataStorage.PetSkins. It also prices lazy crafting from configurable constants.
 */
using System;
using UnityEngine;
using utils;

public class PetModel
{
	public int ID;

	public int Acceleration;
	public int AngularSpeed;
	public float Speed;

	public int Size;
	public int Level;
	public int PriceGold;
	public int PriceCrystals;

	public string Title;
	public string Description;
	public string Prefub;

	public float Power;
	public int Avatar;
	public int SellPrice;
	public int MinUnitLevel;
	public int CraftTimer;
	public int FeedCost;
	
	public static PetModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new PetModel
		{
			ID = data.GetInt("ID", 0),
			
			Acceleration = data.GetInt("Acceleration", 0),
			AngularSpeed = data.GetInt("AngularSpeed", 0),
			Size = data.GetInt("Size", 0),
			Level = data.GetInt("Level", 0),
			PriceGold = data.GetInt("PriceGold", 0),
			PriceCrystals = data.GetInt("PriceCrystals", 0),
			Avatar = data.GetInt("Avatar", 0),
			SellPrice = data.GetInt("SellPrice", 0),
			MinUnitLevel = data.GetInt("MinUnitLevel", 0),
			CraftTimer = data.GetInt("CraftTimer", 0),
			Power = data.GetFloat("Power", 0),
			Speed = data.GetFloat("Speed", 0),

			Title = data.GetKey("Title", string.Empty),
			Description = data.GetKey("Description", string.Empty),
			Prefub = data.GetKey("Prefub", string.Empty),
			FeedCost = data.GetInt("FeedCost", 0),
		};
	}

	/// <summary>
	/// Looks up the skin definition through the player's active skin. It dereferences
	/// GetCurUserSkin's result right away, so an active skin entry for this Avatar must exist, and
	/// its Skin must be a key in DataStorage.PetSkins.
	/// </summary>
	public PetSkinModel GetCurSkin()
	{
		return DataStorage.PetSkins[GetCurUserSkin().Skin];
	}

	/// <summary>
	/// Returns the first player skin whose Pet equals this model's Avatar, not its ID, and that is
	/// active. Like any List.Find, it returns the type's default when nothing matches.
	/// </summary>
	public UserData.UserPetSkin GetCurUserSkin()
	{
		return DataStorage.UserPetSkins.Find(x => x.Pet == Avatar && x.IsActive);
	}
	
	/// <summary>
	/// Multiplies PriceCrystals by one of two constants, then rounds with Helper.RoundToInt. When
	/// num is 2 or more, it uses lazyCraftCoef2, with 5 passed as the default. Otherwise it uses
	/// lazyCraftCoef1, with 2 passed as the default. If the constants take those values and
	/// PriceCrystals is 30, num 1 gives 60 and num 3 gives 150.
	/// </summary>
	public int GetCraftBuyPrice( int num )
	{
		return Helper.RoundToInt( PriceCrystals * (num >= 2 ? DataStorage.GetConstant( "lazyCraftCoef2", 5f ) : DataStorage.GetConstant( "lazyCraftCoef1", 2f ) ));
	}
}

public class PetAbilityModel
{
	public int Pet;
	public int Ability;
	
	public static PetAbilityModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
		
		return new PetAbilityModel
		{
			Pet = data.GetInt("Pet", 0),
			Ability = data.GetInt("Ability", 0),
		};
	}
}

public class PetSkinModel
{
	public int ID;
	public int Avatar;
	
	public string Title;
	public string Description;
	public string Prefub;
		
	public int Level;
	public StaticData.PetType Type;
	public int Cost;
	
	public static PetSkinModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new PetSkinModel
		{
			ID = data.GetInt("ID", 0),
			Type = data.GetEnum<StaticData.PetType>("Type", StaticData.PetType.Default),
			Avatar = data.GetInt("Avatar", 0),
			
			Level = data.GetInt("Level", 0),
			Cost = data.GetInt("Cost", 0),
			
			Title = data.GetKey("Title", string.Empty),
			Description = data.GetKey("Description", string.Empty),
			Prefub = data.GetKey("Prefub", string.Empty)
		};
	}
}
