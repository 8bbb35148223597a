/*
 * Holds one big boss entry built from a JSON node. FromJson returns null for a null node, and
 * absent keys become empty strings or 0.
 */
using utils;

public class BigBossModel
{
	public int ID;
	public string Title;
	public string Description;
	public int Order;
	public int Tries;
	public int Minlvl;
	public int Maxlvl;
	public string Place;
	public string Scene;
	public int Width;
	public int Height;
	/// <summary>
	/// These three try-cost fields are the only ones with nonzero defaults: an entry without them
	/// gets TryCost 10, TriesWithDiscount 2 and TryWithDiscountCost 5.
	/// </summary>
	public int TryCost;
	public int TriesWithDiscount;
	public int TryWithDiscountCost;
		
	public static BigBossModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
	
		return new BigBossModel
		{
			ID = data.GetInt("ID", 0),
			Scene = data.GetKey("Scene", string.Empty),
			Title = data.GetKey("Title", string.Empty),
			Place = data.GetKey("Place", string.Empty),
			Description = data.GetKey("Description", string.Empty),
			Order = data.GetInt("Order", 0),
			Tries = data.GetInt("Tries", 0),
			Minlvl = data.GetInt("Minlvl", 0),
			Maxlvl = data.GetInt("Maxlvl", 0),
			Width = data.GetInt("Width", 0),
			Height = data.GetInt("Height", 0),
			TryCost = data.GetInt("TryCost", 10),
			TriesWithDiscount = data.GetInt("TriesWithDiscount", 2),
			TryWithDiscountCost = data.GetInt("TryWithDiscountCost", 5),
		};
	}
}
