/*
 * Edits spawn layouts on a BattleField grid. Toggles choose which cell type is painted, sliders
 * resize the grid, and touch events tell the grid when the pointer is held down. Start reads the
 * "spawns" resource into a JSON object and sets up one SpawnItem per entry, plus one empty item
 * for a new spawn. Loading an item loads its cells into the grid. Saving stores the grid under the
 * current name and rewrites Resources/spawns.json under the project data path. Saving from the
 * trailing empty item appends another empty one.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using utils;

class EdtSpawns : ExtMonoBeh
{
    [SerializeField]
    BattleField _cells;
    Toggle _drag;
    Toggle _noman;
    Toggle _player;
    Toggle _enemy;
    Text _width;
    Text _height;
    Slider _wVal;
    Slider _hVal;
    InputField _spawnName;
    TouchCatcher _touch;
    SpawnItem _sample;

    /// <summary>
    /// Normal colours of the four mode toggles, indexed drag, noman, player, enemy, and passed to
    /// the grid.
    /// </summary>
    Color[] _colors;
    JSONNode _data;

    SpawnItem _curSpawn;
    readonly List<SpawnItem> _pool = new List<SpawnItem>();

    void Awake()
    {
        _colors = new Color[4];
        _drag = GetChild<Toggle>("drag");
        _drag.onValueChanged.AddListener(v =>
           {
               // Only the toggle being switched on changes the mode; switch-off events are
               // ignored.
               if (v) _cells.SetPaintMode(PaintMode.None);
           });
        _colors[0] = _drag.colors.normalColor;
        _noman = GetChild<Toggle>("noman");
        _noman.onValueChanged.AddListener(v =>
           {
               if (v) _cells.SetPaintMode(PaintMode.Noman);
           });
        _colors[1] = _noman.colors.normalColor; 
        _player = GetChild<Toggle>("player");
        _player.onValueChanged.AddListener(v =>
           {
               if (v) _cells.SetPaintMode(PaintMode.Player);
           });
        _colors[2] = _player.colors.normalColor;
        _enemy = GetChild<Toggle>("enemy");
        _enemy.onValueChanged.AddListener(v =>
           {
               if (v) _cells.SetPaintMode(PaintMode.Enemy);
           });
        _colors[3] = _enemy.colors.normalColor;
        _cells.Setup(_colors);
        _width = GetChild<Text>("width");
        _wVal = GetChild<Slider>("width");
        _wVal.onValueChanged.AddListener(OnSizeChange);
        _height = GetChild<Text>("height");
        _hVal = GetChild<Slider>("height");
        _hVal.onValueChanged.AddListener(OnSizeChange);
        _sample = GetChild<SpawnItem>("sample");
        _spawnName = GetChild<InputField>("spawn_name");
        _spawnName.onEndEdit.AddListener(OnEndEditName);
        var btn_save = GetChild<Button>("btn_save");
        btn_save.onClick.AddListener(OnSaveClick);
        _touch = GetChild<TouchCatcher>("touch");
        _touch.OnTouchDown += () => _cells.MouseDown = true;
        _touch.OnTouchUp += () => _cells.MouseDown = false;
        _touch.OnTouchExit += () => _cells.MouseDown = false;
    }

    /// <summary>
    /// Both sliders share this handler and the argument is ignored. Both values are rounded and
    /// read, so either slider resizes the grid in both dimensions.
    /// </summary>
    void OnSizeChange(float val)
    {
        _width.text = "w : " + _wVal.value.RoundToInt();
        _height.text = "h : " + _hVal.value.RoundToInt();
        _cells.Resize(_wVal.value.RoundToInt(), _hVal.value.RoundToInt());
    }

    void Start()
    {
        var dataAsset = Resources.Load<TextAsset>("spawns");
        // A missing asset and a parse that returns null both fall back to an empty object.
        _data = (dataAsset != null) ? JSON.Parse(dataAsset.text) : new JSONClass();
        if (_data == null)
            _data = new JSONClass();

        // One item per saved spawn plus one: with 3 spawns, the pool has 4 items and the fourth is
        // the new slot.
        _pool.ResizePool(_sample, _data.Count + 1, OnCreateSpawnItem);
        for (int i = 0; i < _data.Count; i++)
            _pool[i].Setup(_data[i]);
        _curSpawn = _pool[_pool.Count - 1];
        _curSpawn.Setup(null);
        _curSpawn.Select();
    }

    void OnCreateSpawnItem(SpawnItem item)
    {
        item.OnLoad += OnLoad;
    }

    /// <summary>
    /// Resets the grid with the mode colours, then loads the entry keyed by the item's name.
    /// </summary>
    void OnLoad(SpawnItem item)
    {
        _curSpawn.Unselect();
        _cells.Setup(_colors);
        _cells.Load(_data[item.Name]);
        _curSpawn = item;
        _curSpawn.Select();
        _spawnName.text = _curSpawn.Name;
    }

    void OnSaveClick()
    {
        // Checked before saving because saving may append a pool item.
        var isLastItem = _pool.IndexOf(_curSpawn) == _pool.Count - 1;
        // The placeholder name gets a random suffix from 0 to 99999, for example new4271, so it is
        // stored under its own key.
        if (_curSpawn.Name == "new")
            _curSpawn.Name = "new" + Random.Range(0, 100000);
        var spawn = new JSONClass();
        _cells.Save(spawn);
        spawn.Add("name", _curSpawn.Name);
        _data.Add(_curSpawn.Name, spawn);
        var encoding = new UTF8Encoding();
        var btyes = encoding.GetBytes(_data.ToString());
        // File.Create truncates an existing file, so the whole object is rewritten on each save.
        var file = File.Create(Application.dataPath + "/Resources/spawns.json");
        file.Write(btyes, 0, btyes.Length);
        file.Flush();
        file.Close();
        if (isLastItem) {
            _pool.ResizePool(_sample, _pool.Count + 1, OnCreateSpawnItem);
            _pool[_pool.Count - 1].Setup(null);
        }
        Debug.Log("Saved");
    }

    /// <summary>
    /// An empty name is ignored. Otherwise the old key is removed if the item has data, and the
    /// spawn is saved under the new name.
    /// </summary>
    void OnEndEditName(string val)
    {
        if (string.IsNullOrEmpty(val))
            return;
        if(_curSpawn.GetData() != null)
            _data.Remove(_curSpawn.Name);
        _curSpawn.Name = val;
        OnSaveClick();
    }
}
