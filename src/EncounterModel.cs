/*
 * Holds one encounter entry parsed from a JSON node. Its power scales with a caller-supplied
 * factor through GetPower.
 */
using utils;

class EncounterModel
{
	public int ID;
	public string Title;
	public float Power;
	public float PowerUp;
	public int Regenerate;
	public string Scene;
	public int UnitsMin;
	public int UnitsMax;
	/// <summary>
	/// Always three entries, filled from the keys Chest1, Chest2 and Chest3 in that order, each 0
	/// when its key is absent.
	/// </summary>
	public int[] Chest;
	public int Act;
	public int Island;
	public int Energy;
		
	public static EncounterModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new EncounterModel
		{
			ID = data.GetInt("ID", 0),
			
			Title = data.GetKey("Title", string.Empty),
			Power = data.GetFloat("Power", 0),
			PowerUp = data.GetFloat("PowerUp", 0),
			Regenerate = data.GetInt("Regenerate", 0),
			Scene = data.GetKey("Scene", string.Empty),
			UnitsMin = data.GetInt("UnitsMin", 0),
			UnitsMax = data.GetInt("UnitsMax", 0),

			Chest = new []
			        {
						data.GetInt("Chest1", 0),
						data.GetInt("Chest2", 0),
						data.GetInt("Chest3", 0),
					},

			Act = data.GetInt("Act", 0),
			Island = data.GetInt("Island", 0),
			Energy = data.GetInt("Energy", 0),
		};
	}
	
	/// <summary>
	/// Adds PowerUp times Power for each factor step above 1. With Power 100 and PowerUp 0.5,
	/// factor 1 gives 100 and factor 3 gives 200. Factor 0 gives Power times (1 minus PowerUp).
	/// </summary>
	public float GetPower(int factor)
	{
		return Power + Power * PowerUp * (factor - 1);
	}
}
