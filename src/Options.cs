/*
 * Holds player settings and layout data, and reads and writes them as JSON through the IWantSave
 * Load and Save overrides under the saver name options. The shared instance is reached through
 * Instance, which creates it and registers it with Saver on first access. Unit positions are kept
 * per grid as a map from unit id to slot, and five ship positions are kept in a list whose order
 * matches the ship_pos keys.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Options : IWantSave
{
    public const int DefaultVer = 1;

    public int Ver;

    public int RewardedVideo;
    private static Options _instance;

    public bool SoundsOn = true;
    public bool MusicOn = true;
    public bool NotifsOn = true;
    public float MusicVolume = 1;
    public float SoundVolume = 1;
    public int Division = 1;
    public string Lang = "RU";
    public List<int> InventarNewEquips = new List<int>();
    public List<int> InventarNewPotions = new List<int>();
    public List<int> InventarNewPets = new List<int>();

    /// <summary>
    /// Grid name to a map of unit id to slot index; Load, StoreUnitPos and RemoveUnitPoses keep at
    /// most one slot per unit per grid.
    /// </summary>
    public readonly Dictionary<string, Dictionary<long, int>> UnitPoses =
        new Dictionary<string, Dictionary<long, int>>();

    /// <summary>
    /// Indexed 0 to 4: Load always fills all five, while Save writes the first four and the fifth
    /// only if present.
    /// </summary>
    public List<Vector3> ShipPoses = new List<Vector3>();

    public string PlayCenterId;

    /// <summary>
    /// Every construction replaces the shared instance, but only the Instance getter registers it
    /// with Saver.
    /// </summary>
    public Options()
    {
        Instance = this;
        WanterName = "options";
    }

    public static bool IsLoaded { get; private set; }

    public static Options Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Options();
                Saver.Instance.AddWanter(_instance);
            }
            return _instance;
        }
        private set { _instance = value; }
    }

    /// <summary>
    /// Missing keys fall back to the same defaults as the field initialisers, except Ver, which
    /// becomes 0.
    /// </summary>
    public override void Load(utils.JSONNode data)
    {
        IsLoaded = true;

        Ver = data.GetInt("ver", 0);
        SoundsOn = data.GetBool("sound", true);
        MusicOn = data.GetBool("music", true);
        NotifsOn = data.GetBool("notifs", true);
        MusicVolume = data.GetFloat("music_volume", 1f);
        SoundVolume = data.GetFloat("sound_volume", 1f);
        Division = data.GetInt("division", 1);
        RewardedVideo = data.GetInt("video_ads", 0);

        InventarNewEquips = data.GetIntArray("inventory_equips").ToList();
        InventarNewPotions = data.GetIntArray("inventory_potions").ToList();
        InventarNewPets = data.GetIntArray("inventory_pets").ToList();

        // Default used only when lang2 is absent: RU for Russian, Belarusian or Ukrainian system
        // languages, EN otherwise; a stored value always wins.
        var lang = "EN";
        // Сели русский язык - ставим его
        if (Application.systemLanguage == SystemLanguage.Russian ||
            Application.systemLanguage == SystemLanguage.Belarusian ||
            Application.systemLanguage == SystemLanguage.Ukrainian) lang = "RU";

        Lang = data.GetKey("lang2", lang);

        // Rebuilt from scratch so entries from an earlier load don't survive. A grid with no name
        // is stored under the empty string, and a later grid with the same name replaces the
        // earlier one.
        UnitPoses.Clear();
        var gridsArray = data.GetArray("unit_poses");
        for (var i = 0; i < gridsArray.Count; i++)
        {
            var grid = gridsArray[i].GetKey("grid", string.Empty);
            var posesDict = new Dictionary<long, int>();
            UnitPoses[grid] = posesDict;
            var posesArray = gridsArray[i].GetArray("poses");
            for (var u = 0; u < posesArray.Count; u++)
            {
                var unit = posesArray[u].GetLong("unit");
                var pos = posesArray[u].GetInt("pos", -1);
                // Units with id 0 or less are dropped and only the first position of a repeated
                // unit is kept; a missing pos becomes -1. Example: entries for unit 7 with pos 3
                // and then 5 leave 7 mapped to 3.
                if (unit > 0 && !posesDict.ContainsKey(unit)) posesDict.Add(unit, pos);
            }
        }

        ShipPoses.Clear();
        ShipPoses.Add(data.GetVector("ship_pos"));
        ShipPoses.Add(data.GetVector("ship_pos1"));
        ShipPoses.Add(data.GetVector("ship_pos2"));
        ShipPoses.Add(data.GetVector("ship_pos3"));
        ShipPoses.Add(data.GetVector("ship_pos4"));
        PlayCenterId = data.GetKey("vid");
    }

    /// <summary>
    /// Writes the same keys Load reads. ShipPoses must hold at least four entries here, because the
    /// first four are indexed directly.
    /// </summary>
    public override void Save(utils.JSONNode data)
    {
        data.Add("ver", Ver);
        data.Add("sound", SoundsOn);
        data.Add("music", MusicOn);
        data.Add("notifs", NotifsOn);
        data.Add("music_volume", MusicVolume);
        data.Add("sound_volume", SoundVolume);
        data.Add("division", Division);
        data.Add("video_ads", RewardedVideo);
        data.Add("lang2", Lang);

        data.Add("inventory_equips", InventarNewEquips.ToArray());
        data.Add("inventory_potions", InventarNewPotions.ToArray());
        data.Add("inventory_pets", InventarNewPets.ToArray());

        var gridsArray = new utils.JSONArray();
        foreach (var gridKeyValue in UnitPoses)
        {
            var gridClass = new utils.JSONClass();
            gridClass.Add("grid", gridKeyValue.Key);
            var posesArray = new utils.JSONArray();
            foreach (var unitPos in gridKeyValue.Value)
            {
                var unitPosClass = new utils.JSONClass();
                unitPosClass.Add("unit", unitPos.Key);
                unitPosClass.Add("pos", unitPos.Value);
                posesArray.Add(unitPosClass);
            }

            gridClass.Add("poses", posesArray);
            gridsArray.Add(gridClass);
        }
        data.Add("unit_poses", gridsArray);

        data.Add("ship_pos", ShipPoses[0]);
        data.Add("ship_pos1", ShipPoses[1]);
        data.Add("ship_pos2", ShipPoses[2]);
        data.Add("ship_pos3", ShipPoses[3]);
        if (ShipPoses.Count > 4) data.Add("ship_pos4", ShipPoses[4]);

        data.Add("vid", PlayCenterId);
    }

    /// <summary>
    /// Removes the unit from every grid, leaving the grid maps in place even when they become
    /// empty.
    /// </summary>
    public void RemoveUnitPoses(UserData.UserUnit unit)
    {
        foreach (var griidPoses in UnitPoses)
        {
            if (griidPoses.Value.ContainsKey(unit.Idx))
                griidPoses.Value.Remove(unit.Idx);
        }
    }

    /// <summary>
    /// Returns -1 for no stored position, the same value Load uses for a missing pos.
    /// </summary>
    public int GetUnitPoses(string grid, long unit)
    {
        if (UnitPoses.ContainsKey(grid) && UnitPoses[grid].ContainsKey(unit))
            return UnitPoses[grid][unit];
        return -1;
    }

    /// <summary>
    /// Adds or overwrites the slot, creating the grid's map on first use.
    /// </summary>
    public void StoreUnitPos(string grid, long unit, int pos)
    {
        if (!UnitPoses.ContainsKey(grid)) UnitPoses[grid] = new Dictionary<long, int>();
        if (UnitPoses[grid].ContainsKey(unit)) UnitPoses[grid][unit] = pos;
        else UnitPoses[grid].Add(unit, pos);
    }
}
