/*
 * Collects pending game alerts into a static list and shows one of them at a time in a
 * notification panel. The alerts are finished crafts, full mills or warehouse, finished building
 * upgrades, units at a multiple-of-ten level with full experience, and a full inventory. The
 * static DoUpdate rebuilds the list from game data, sorts it by Timer and marks entries absent
 * from the previous list as Big. It also sets the shared dirty flag so every panel instance
 * rebuilds and redraws in its next Update. Awake, the button handlers and Update choose the
 * current entry (_top) and call Setup, which switches the icons, the message text and which of the
 * big or small buttons is visible. While the tutorial reports extra tutorials, both buttons stay
 * hidden.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class GlobalNotifPanel : ExtMonoBeh
{
    private Button _big;
    private Button _small;
    private Text _msg;
    private GlobalNotif _top;
    /// <summary>
    /// Indexed by the integer value of GlobalNotifMode: Setup shows only the entry whose index
    /// equals (int)_top.Mode, so each icon must sit at the position of the mode it illustrates.
    /// Entries 4 and 5 are also reached directly for the Craft and Crew details.
    /// </summary>
    private readonly GameObject[] _icons = new GameObject[7];
    /// <summary>
    /// True while the tutorial still has extra tutorials pending; both buttons stay hidden until
    /// Update sees it turn false.
    /// </summary>
    private bool _waitTutor;

    private void Awake()
    {
        var screen = ResourcesStorage.GetScreen("global_notification");
        Helper.Clone(screen, transform);
        _icons[0] = GetChild<Image>("inventory_overflow").gameObject;
        _icons[1] = GetChild<Image>("building_upgraid").gameObject;
        _icons[2] = GetChild<Image>("wood_overflow").gameObject;
        _icons[3] = GetChild<Image>("stone_overflow").gameObject;
        _icons[4] = GetChild<RewardItem>("reward_item").gameObject;
        _icons[5] = GetChild<CrewItem>("crew_item").gameObject;
        _icons[6] = GetChild<Image>("warehouse_overflow").gameObject;
        _big = GetChild<Button>("btn_big_info");
        _big.onClick.AddListener(OnBigClick);
        _small = GetChild<Button>("btn_info");
        _small.onClick.AddListener(OnSmallClick);
        GetChild<Button>("btn_hide_info").onClick.AddListener(OnHideInfo);
        _msg = GetChild<Text>("txt_message");

        // Passing false compares against the list left by the previous DoUpdate, so only alerts
        // new since then become Big, and the new one with the latest Timer is returned as the one
        // to show; null means nothing new or data not loaded.
        _top = DoUpdate(false);
        Setup();
        _waitTutor = Tutorial.Instance != null && Tutorial.Instance.HaveDopTutors;
        if (_waitTutor)
        {
            _big.gameObject.SetActive(false);
            _small.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Dismisses the shown alert: clears its Big flag and moves to the last remaining Big entry in
    /// the list, or to none, in which case only the small button shows if alerts remain. Needs _top
    /// to be set.
    /// </summary>
    private void OnHideInfo()
    {
        _top.Big = false;
        _top = null;
        foreach (var notif in _notifs)
        {
            if (notif.Big)
            {
                _top = notif;
            }
        }

        Setup();
        _big.gameObject.SetActive(_top != null);
        _small.gameObject.SetActive(_top == null && _notifs.Count > 0);
    }

    /// <summary>
    /// Rotates the list one step right, bringing the last alert to the front and showing it; [A, B,
    /// C] becomes [C, A, B] with C shown. The small button is only visible when alerts exist, so
    /// the list is non-empty here.
    /// </summary>
    private void OnSmallClick()
    {
        _top = _notifs[_notifs.Count - 1];
        for (int i = _notifs.Count - 1; i > 0; i--)
        {
            _notifs[i] = _notifs[i - 1];
        }

        _notifs[0] = _top;

        Setup();
    }

    /// <summary>
    /// Steps to the next alert: if another entry is still Big, the last such one is shown;
    /// otherwise the entry after _top in list order, wrapping past the end, is shown and marked
    /// Big. With three alerts and _top at index 2, idx becomes 3 and wraps to 0; if _top is no
    /// longer in the list, IndexOf gives -1 and the first entry is chosen.
    /// </summary>
    private void OnBigClick()
    {
        _top.Big = false;
        GlobalNotif newBig = null;
        foreach (var notif in _notifs)
        {
            if (notif.Big)
            {
                newBig = notif;
            }
        }

        if (newBig == null)
        {
            int idx = _notifs.IndexOf(_top);
            idx++;
            if (idx >= _notifs.Count)
            {
                idx = 0;
            }

            _top = _notifs[idx];
            _top.Big = true;
        }
        else
        {
            _top = newBig;
        }

        Setup();
        _big.gameObject.SetActive(_top != null);
        _small.gameObject.SetActive(_top == null && _notifs.Count > 0);
    }

    private void Update()
    {
        // Set by any DoUpdate call; rebuilding here with startup false marks anything new as Big
        // and redraws, and the buttons are hidden again while the tutorial wait lasts.
        if (_isDirthy)
        {
            _top = DoUpdate(false);
            Setup();
            if (_waitTutor)
            {
                _big.gameObject.SetActive(false);
                _small.gameObject.SetActive(false);
            }

            _isDirthy = false;
        }

        // Polled every frame until the tutorial no longer reports extra tutorials; only then are
        // the buttons restored to the state Setup would give them.
        if (_waitTutor)
        {
            _waitTutor = Tutorial.Instance != null && Tutorial.Instance.HaveDopTutors;
            if (!_waitTutor)
            {
                _big.gameObject.SetActive(_top != null);
                _small.gameObject.SetActive(_top == null && _notifs.Count > 0);
            }
        }
    }

    private void Setup()
    {
        _big.gameObject.SetActive(_top != null);
        _small.gameObject.SetActive(_top == null && _notifs.Count > 0);
        if (_top != null)
        {
            for (int i = 0; i < _icons.Length; i++)
            {
                if (_icons[i] != null)
                {
                    _icons[i].SetActive(i == (int)_top.Mode);
                }
            }

            // Only the modes listed here change the message; Stone and Wood share one format
            // string filled with the title of the player's quarry or sawmill.
            switch (_top.Mode)
            {
                case GlobalNotifMode.Inventory:
                {
                    _msg.text = Lang.Get("notification_inventory");
                    break;
                }

                case GlobalNotifMode.Warehouse:
                {
                    _msg.text = Lang.Get("notification_warehouse");
                    break;
                }

                case GlobalNotifMode.Crew:
                {
                    // For Crew, Value holds the unit model ID stored by DoUpdate.
                    var unit = DataStorage.Units[_top.Value];
                    _msg.text = string.Format(Lang.Get("notification_unit"), Lang.Get(unit.Title));
                    _icons[5].GetComponent<CrewItem>().Setup(unit, 0);
                    break;
                }

                case GlobalNotifMode.Stone:
                {
                    var building = UserData.UserBuilding.Building(StaticData.BuildingType.Quarry);
                    _msg.text = string.Format(Lang.Get("notification_mill"), Lang.Get(building.Model.Title));
                    break;
                }

                case GlobalNotifMode.Upgrade:
                {
                    var building = DataStorage.Buildings[_top.Value];
                    _msg.text = string.Format(Lang.Get("notification_building"), Lang.Get(building.Title));
                    break;
                }

                case GlobalNotifMode.Wood:
                {
                    var building = UserData.UserBuilding.Building(StaticData.BuildingType.Sawmill);
                    _msg.text = string.Format(Lang.Get("notification_mill"), Lang.Get(building.Model.Title));
                    break;
                }

                case GlobalNotifMode.Craft:
                {
                    _msg.text = Lang.Get("notification_item");
                    // For Craft, Type is the reward type and Value the crafted item, both set in
                    // DoUpdate.
                    _icons[4].GetComponent<RewardItem>().Setup(_top.Type, _top.Value, true);
                    break;
                }
            }
        }

        _isDirthy = false;
    }

    /// <summary>
    /// Rebuilds the alert list from current game data and returns the new alert to show, or null.
    /// Returns null at once until DataLoader reports the data loaded, leaving the list and dirty
    /// flag unchanged. With startup true the new list replaces the old one without marking anything
    /// Big.
    /// </summary>
    public static GlobalNotif DoUpdate(bool startup)
    {
        if (!DataLoader.IsLoaded)
        {
            return null;
        }

        var gen = new List<GlobalNotif>();
        // Only the first craft is checked, and only once its Timer is in the past; Equip crafts
        // reward equipment and every other craft type is reported as a pet.
        if (DataStorage.Crafts.Count > 0 && DataStorage.Crafts[0].Timer < UnixTimeStamp.TimeStamp)
        {
            var craft = DataStorage.Crafts[0];
            if (craft.Type == StaticData.CraftType.Equip)
            {
                gen.Add(new GlobalNotif(GlobalNotifMode.Craft, craft.Timer, craft.Item, StaticData.RewardType.Equip));
            }
            else
            {
                gen.Add(new GlobalNotif(GlobalNotifMode.Craft, craft.Timer, craft.Item, StaticData.RewardType.Pet));
            }
        }

        var res = DataStorage.UserRes;
        var mill = UserData.UserBuilding.Building(StaticData.BuildingType.Sawmill);
        // The guard keeps the division below from dividing by zero.
        if (mill.Model.ProductionAmount > 0)
        {
            // Seconds the mill needs to fill from empty, minus seconds since WoodTimer; the
            // multiplication runs before the integer division. With period 60, capacity 100 and
            // amount 10, filling takes 600 s, so after 700 s timeDelta is -100 and the alert gets
            // Timer now - 100, the moment it filled.
            int timeDelta = mill.Model.ProductionPeriod * mill.Model.CapacityWood / mill.Model.ProductionAmount -
                            (UnixTimeStamp.TimeStamp - res.WoodTimer);
            if (res.MineWood >= mill.Model.CapacityWood || timeDelta < 0)
            {
                gen.Add(new GlobalNotif(GlobalNotifMode.Wood, UnixTimeStamp.TimeStamp + timeDelta, 0, StaticData.RewardType.None));
            }
        }

        var stoneQuarry = UserData.UserBuilding.Building(StaticData.BuildingType.Quarry);
        if (stoneQuarry.Model.ProductionAmount > 0)
        {
            // Same fill-time calculation as the sawmill, using stone capacity and StoneTimer.
            int timeDelta = stoneQuarry.Model.ProductionPeriod * stoneQuarry.Model.CapacityStone / stoneQuarry.Model.ProductionAmount - (UnixTimeStamp.TimeStamp - res.StoneTimer);
            if (res.MineStone >= stoneQuarry.Model.CapacityStone || timeDelta < 0)
            {
                gen.Add(new GlobalNotif(GlobalNotifMode.Stone, UnixTimeStamp.TimeStamp + timeDelta, 0, StaticData.RewardType.None));
            }
        }

        var warehouse = UserData.UserBuilding.WareHouse;
        // Either resource at or over its warehouse limit raises a single alert.
        if (res.Wood >= warehouse.CapacityWood || res.Stone >= warehouse.CapacityStone)
        {
            gen.Add(new GlobalNotif(GlobalNotifMode.Warehouse, UnixTimeStamp.TimeStamp, 0, StaticData.RewardType.None));
        }

        for (int i = 0; i < DataStorage.UserBuildings.Count; i++)
        {
            // A building timer of zero means no upgrade is running; a positive timer at or before
            // now means the upgrade has finished.
            if (DataStorage.UserBuildings[i].Timer > 0 && DataStorage.UserBuildings[i].Timer <= UnixTimeStamp.TimeStamp)
            {
                gen.Add(new GlobalNotif(GlobalNotifMode.Upgrade, DataStorage.UserBuildings[i].Timer, DataStorage.UserBuildings[i].Model.ID, StaticData.RewardType.None));
            }
        }

        foreach (var unit in DataStorage.UserUnits)
        {
            var m = unit.Model;
            // Only units whose level is a multiple of ten and whose experience is at or above
            // ExpLevel qualify, and only when a model with the same Avatar one level higher
            // exists.
            if (m.Level % 10 != 0 || unit.Exp < m.ExpLevel)
            {
                continue;
            }

            var next = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == m.Avatar && x.Level == m.Level + 1);
            if (next != null)
            {
                gen.Add(new GlobalNotif(GlobalNotifMode.Crew, UnixTimeStamp.TimeStamp, unit.Model.ID, StaticData.RewardType.None));
            }
        }

        int count = DataStorage.CountUnequipedItems();
        if (count >= DataStorage.UserRes.Inventory)
        {
            gen.Add(new GlobalNotif(GlobalNotifMode.Inventory, UnixTimeStamp.TimeStamp, 0, StaticData.RewardType.None));
        }

        // Sorting by Timer puts older alerts first, so the last new alert found below has the
        // latest Timer.
        gen = gen.OrderBy(x => x.Timer).ToList();
        GlobalNotif newTop = null;
        if (!startup)
        {
            foreach (var notifGen in gen)
            {
                // Alerts are matched by Mode, Type and Value; a match keeps the earlier Timer, and
                // an alert with no match is marked Big.
                var notifOld = _notifs.FirstOrDefault(x => x.Mode == notifGen.Mode && x.Type == notifGen.Type && x.Value == notifGen.Value);
                if (notifOld == null)
                {
                    notifGen.Big = true;
                    newTop = notifGen;
                }
                else
                {
                    notifGen.Timer = notifOld.Timer;
                }
            }
        }

        // Replaces the shared list for every panel instance and flags them all to redraw.
        _notifs = gen;
        _isDirthy = true;
        return newTop;
    }

    private static List<GlobalNotif> _notifs = new List<GlobalNotif>();
    private static bool _isDirthy;
}
