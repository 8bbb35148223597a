/*
 * Caches and loads game resources either from Unity's Resources folder or from AssetBundles on
 * disk, depending on BuildSettings.UseBundles. Sprites and sounds sit in name-keyed dictionaries
 * for the life of the process, until the Clear methods empty them. Units bundles stay open in
 * UnitsBundles so that repeated prefab lookups reuse them. Other bundles are unloaded as soon as
 * their prefab is read, then recorded in LoadedBundles. AddBundlesFor compares a manifest of
 * installed bundle versions with the expected versions and reports how much must still be fetched
 * before a pack can be used.
 */
using System.Collections.Generic;
using UnityEngine;
using utils;

/// <summary>
///     просто кэш для ресурсов
/// </summary>
internal static class ResourcesStorage
{
    /// <summary>
    /// Opened lazily by the first GetUnitSound miss when bundles are in use; ClearBundles releases
    /// it and resets it to null so it can be reopened.
    /// </summary>
    private static AssetBundle _unitSounds;
    private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// GetSoundClip and GetUnitSound share this cache, so a name cached by one is also returned by
    /// the other.
    /// </summary>
    private static readonly Dictionary<string, AudioClip> Sounds = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Filled on the first GetSoundClip call; the list order is the order in which folders are
    /// searched.
    /// </summary>
    private static readonly List<string> SoundPath = new List<string>();

    /// <summary>
    /// Non-unit bundles whose prefab has already been read; UnloadScreenBundle and ClearBundles
    /// release them.
    /// </summary>
    private static readonly List<AssetBundle> LoadedBundles = new List<AssetBundle>();

    /// <summary>
    /// Open units bundles, matched by their lower-case name in GetUnitsBundle.
    /// </summary>
    private static readonly List<AssetBundle> UnitsBundles = new List<AssetBundle>();

    public static Sprite GetSprite(string name)
    {
        // A missing sprite is stored as null, so later calls return null without asking Resources
        // again.
        if (!Sprites.ContainsKey(name))
        {
            var value = Resources.Load<Sprite>(name);
            Sprites.Add(name, value);
        }
        return Sprites[name];
    }

    public static string GetBundlesPath()
    {
        string path;
        if (Application.isMobilePlatform)
        {
            // On mobile, bundles are read from writable storage; elsewhere they come from the
            // read-only StreamingAssets copy or, on a non-local WebGL build, from Net.CdnUrl.
            path = Application.persistentDataPath + "/bundles/";
        }
        else if (DataLoader.WebGl)
        {
            path = DataLoader.IsLocalBundles ? Application.streamingAssetsPath + "Off/bundles/WebGL/" : Net.CdnUrl;
        }
        else
        {
            path = Application.streamingAssetsPath + "Off/bundles/";
        }

        Helper.Log("GetBundlesPath:" + path);

        return path;
    }

    public static AudioClip GetSoundClip(string name)
    {
        // The empty list marks the first call; every later call skips this setup.
        if (SoundPath.Count == 0)
        {
            SoundPath.Add("Sounds/");
            SoundPath.Add("Sounds/ambient/");
            SoundPath.Add("Sounds/button/");
            SoundPath.Add("Sounds/env/");
            SoundPath.Add("Sounds/Music/");
            SoundPath.Add("Sounds/ship/");
            SoundPath.Add("Sounds/units/");
            SoundPath.Add("Sounds/support/");
        }
        if (!Sounds.ContainsKey(name))
        {
            // Returns the first folder that holds a clip with this name, so "Sounds/" wins over
            // subfolders. Misses are not cached, so each call for an unknown name retries all
            // eight folders.
            foreach (var path in SoundPath)
            {
                var r = Resources.Load<AudioClip>(path + name);

                if (r != null)
                {
                    Sounds.Add(name, r);

                    return Sounds[name];
                }
            }
            return null;
        }

        return Sounds[name];
    }

    public static AudioClip GetUnitSound(string name)
    {
        // Without bundles, unit sounds are looked up in the Resources folders like any other
        // sound.
        if (!BuildSettings.UseBundles)
        {
            return GetSoundClip(name);
        }
        if (!Sounds.ContainsKey(name))
        {
            if (_unitSounds == null)
            {
                _unitSounds = AssetBundle.LoadFromFile(GetBundlesPath() + "sounds_units");
            }

            // A clip missing from the bundle returns null and is not cached, so the next call
            // looks in the bundle again.
            var r = _unitSounds.LoadAsset<AudioClip>(name);

            if (r != null)
            {
                Sounds.Add(name, r);

                return Sounds[name];
            }
            return null;
        }

        return Sounds[name];
    }

    public static void ClearSounds()
    {
        Sounds.Clear();
    }

    public static void ClearSprites()
    {
        Sprites.Clear();
    }

    /// <summary>
    /// Unload(true) also destroys the assets already loaded from these bundles, so objects built
    /// from them lose their meshes, textures or clips.
    /// </summary>
    public static void ClearBundles()
    {
        foreach (var loadedBundle in LoadedBundles)
            if (loadedBundle != null)
                loadedBundle.Unload(true);
        LoadedBundles.Clear();

        foreach (var unityBundle in UnitsBundles)
            if (unityBundle != null)
                unityBundle.Unload(true);
        UnitsBundles.Clear();

        if (_unitSounds != null)
        {
            _unitSounds.Unload(true);
            _unitSounds = null;
        }
    }

    /// <summary>
    /// Unload(false) keeps the assets already loaded from the units bundles alive and only drops
    /// the bundle files, so unit prefabs in use stay intact.
    /// </summary>
    public static void ClearUnitsBundles()
    {
        foreach (var unitsBundle in UnitsBundles)
            if (unitsBundle != null)
                unitsBundle.Unload(false);
        UnitsBundles.Clear();
    }

    public static GameObject GetPrefab(string name)
    {
        return Resources.Load<GameObject>("3D/" + name);
    }

    private static AssetBundle GetUnitsBundle(string path, string name)
    {
        // Names are lower-cased because LoadFromFile and the stored bundle names both use the
        // lower-case form.
        name = name.ToLowerInvariant();
        AssetBundle b = null;
        // The loop does not stop at a match, so with duplicate names the last one wins.
        for (int i = 0; i < UnitsBundles.Count; i++)
        {
            var ub = UnitsBundles[i];
            if (ub != null && ub.name == name)
            {
                b = ub;
            }
        }
        if (b == null)
        {
            b = AssetBundle.LoadFromFile(path + name);
            if (b != null)
            {
                // Tagging the bundle with the lookup name lets the search above find it on the
                // next call.
                b.name = name;
                UnitsBundles.Add(b);
            }
        }

        return b;
    }
    
    public static void LoadUnitsNoneBundle()
    {
        if (BuildSettings.UseBundles)
        {
            var path = GetBundlesPath();
            var units_none = AssetBundle.LoadFromFile(path + "units_none");
            units_none.name = "units_none";
            // This adds the bundle without checking for an existing "units_none" entry, so a
            // second call opens another copy next to it.
            UnitsBundles.Add(units_none);
        }
    }

    public static GameObject GetBundlePrefab(string name, string prefab = "")
    {
        if (!BuildSettings.UseBundles)
            return Resources.Load<GameObject>(name);

        if (string.IsNullOrEmpty(prefab))
            prefab = name;

        // "units_" bundles stay open and are reused. Any other bundle is opened fresh on each call
        // and unloaded right after the prefab is read.
        var isUnits = name.StartsWith("units_");

        var path = GetBundlesPath();

        var bundle = isUnits ? GetUnitsBundle(path, name) : AssetBundle.LoadFromFile(path + name.ToLowerInvariant());
        if (bundle == null) return null;
        var r = bundle.LoadAsset<GameObject>(prefab);
        if (!isUnits)
        {
            // Unload(false) frees the bundle file but keeps the prefab it just returned usable.
            bundle.Unload(false);
            LoadedBundles.Add(bundle);
        }
        return r;
    }

    public static FxView GetFx(string name, Transform parent = null)
    {
        // Returns null when there is no prefab at "3d/fx/<name>".
        var fx = Resources.Load<GameObject>("3d/fx/" + name);
        if (fx != null)
        {
            return fx.Clone<FxView>(parent);
        }
        return null;
    }

    public static GameObject GetScreen(string name)
    {
        // A screen found in Resources takes priority; the bundle "screen.<name>" is only tried
        // when the screen is not found there and bundles are enabled.
        var r = GetScreenFromRes(name);
        if (r != null || !BuildSettings.UseBundles)
            return r;

            return GetBundlePrefab("screen." + name, name);
    }
    
    public static GameObject GetScreenFromRes(string name)
    {
        return Resources.Load<GameObject>("Screens/" + name);
    }

    public static void UnloadScreenBundle(string name)
    {
        name = "screen." + name;
        // The break after Remove is required, because changing the list while foreach walks it
        // would make the enumerator throw.
        foreach (var loadedBundle in LoadedBundles)
            if (loadedBundle != null)
                if (loadedBundle.name == name)
                {
                    loadedBundle.Unload(true);
                    LoadedBundles.Remove(loadedBundle);
                    break;
                }
    }

    /// <summary>
    /// Загрузка бандлов для казанного пака, возвращает вес загружаемых, выше 0 нужно показывать лоадер.
    /// </summary>
    /// <param name="pack">казанный пак</param>
    /// <param name="bundles">Выходной список бандлов</param>
    /// <param name="info">Информация о установленных бандлах, может пыть нуль.</param>
    /// <param name="screen">для грузки конкретного экрана в паке с номером None</param>
    /// <returns></returns>
    public static long AddBundlesFor(BundlePack pack, Dictionary<string, BundleInfo> bundles = null, JSONNode info = null, string screen = "")
    {
        // With bundles off, the weight is 0, meaning nothing needs to be loaded.
        if (!BuildSettings.UseBundles)
            return 0;

        var path = GetBundlesPath();

        // The manifest is read only when the caller gives none and the build is not WebGL. A
        // missing or unreadable manifest becomes an empty object, so every bundle version reads as
        // 0.
        if (info == null && !DataLoader.WebGl)
            try
            {
                info = JSONNode.LoadFromFile(path + "_manifest");
            }
            catch (System.Exception)
            {
                info = new JSONClass();
            }

        var strings = new List<string>();

        switch (pack)
        {
            case BundlePack.Armory:
                strings.Add("building_armory");
                strings.Add("units_none");
                break;

            case BundlePack.Smithy:
                strings.Add("building_smithy");
                break;

            case BundlePack.Encounters:
                strings.Add("global_map0");
                strings.Add("units_animal");
                strings.Add("units_robot");
                break;

            case BundlePack.Act2:
                strings.Add("act2");
                strings.Add("global_map1");
                break;

            case BundlePack.PvP:
                strings.Add("units_pirat_t2");
                break;

            case BundlePack.None:
                strings.Add(screen);
                break;
        }

        long weight = 0;

        foreach (var s in strings)
        {
            // Each listed name must be in Bundles.AfterItems. The caller's dictionary must not
            // already hold it, because Dictionary.Add throws on a duplicate key.
            var item = Bundles.AfterItems[s];
            // Example: manifest version 3 and expected version 4 means the bundle counts toward
            // the weight. With info null, as on WebGL without a manifest, every bundle counts.
            if (info == null || info.GetInt(s, 0) < item.Version)
            {
                if(bundles != null)
                {
                    bundles.Add(s, item);
                    Helper.Log("Add bundle: " + s + " ver:" + item.Version);
                }

                weight += item.Weight;
            }
            else
            {
                // When the versions are current, the file is still opened to confirm it exists. A
                // file that fails to open is counted as needing download; a file that opens is
                // closed again at once.
                var bundle = AssetBundle.LoadFromFile(path + s);
                if (bundle == null)
                {
                    if (bundles != null)
                    {
                        bundles.Add(s, item);
                        Helper.Log("Add bundle: " + s + " ver:" + item.Version);
                    }

                    weight += item.Weight;
                }
                else
                {
                    bundle.Unload(true);
                }
            }
        }

        return weight;
    }
}
