using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using utils;

/// <summary>
/// Keeps the state of its wanters in one JSON file under Application.persistentDataPath, one
/// section per WanterName. A wanter is loaded when it is added, from the saved section or from an
/// empty one.
/// </summary>
public class Saver
{
    private const string FileName = "save";

    private static Saver _instance;
    private readonly List<IWantSave> _wanters = new List<IWantSave>();
    private JSONNode _data = new JSONClass();

    /// <summary>
    /// Made and read from the file on first use.
    /// </summary>
    public static Saver Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Saver();
                _instance.Read();
            }
            return _instance;
        }
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FileName); }
    }

    /// <summary>
    /// Writes every wanter's state to the file.
    /// </summary>
    public static void DoSave()
    {
        Instance.Save();
    }

    public void AddWanter(IWantSave wanter)
    {
        if (!_wanters.Contains(wanter))
        {
            _wanters.Add(wanter);
        }
        wanter.Load(GetSection(wanter));
    }

    /// <summary>
    /// Reads the file again and loads every wanter from it.
    /// </summary>
    public void Load()
    {
        Read();
        foreach (var wanter in _wanters)
        {
            wanter.Load(GetSection(wanter));
        }
    }

    private void Save()
    {
        foreach (var wanter in _wanters)
        {
            var section = new JSONClass();
            wanter.Save(section);
            _data.Add(wanter.WanterName, section);
        }
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            _data.SaveToFile(FilePath);
        }
        catch (Exception e)
        {
            Debug.LogError("save failed: " + e.Message);
        }
    }

    private void Read()
    {
        _data = null;
        try
        {
            if (File.Exists(FilePath))
            {
                _data = JSONNode.LoadFromFile(FilePath) as JSONClass;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("saved data unreadable: " + e.Message);
        }
        if (_data == null)
        {
            _data = new JSONClass();
        }
    }

    private JSONNode GetSection(IWantSave wanter)
    {
        return _data[wanter.WanterName] ?? new JSONClass();
    }
}
