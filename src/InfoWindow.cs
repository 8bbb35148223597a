/*
 * Shows details for one building. Setup stores the model, and OnShow relies on it. OnShow hides
 * every side panel, fills the picture, ribbon title, description and level, then turns on the one
 * panel that matches the building type. The warehouse shows capacities, and sawmill and quarry
 * show production with a countdown that Update refreshes every frame. The main building lists
 * other buildings tied to its level using reused cloned rows, camp and port show one capacity
 * value, and VooDoo shows level-based text.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class InfoWindow : GuiScreen
{
    private BuildingModel _building;
    private Text _level;
    private Text _desc;
    public GameObject WareHouse;
    public GameObject Production;
    public GameObject Logovo;
    public GameObject Camp;
    public GameObject Port;
    public GameObject VooDoo;
    public Image InfoImage;
    public System.Action OnUserShipsChanged;

    private readonly List<BuildingItem> _buildingItems = new List<BuildingItem>();
    /// <summary>
    /// Maps the two production building types to resource icon names; ShowProduction looks it up
    /// only for Quarry and Sawmill, the only types that reach it.
    /// </summary>
    private readonly Dictionary<BuildingType, string> _resourcesIcons = new Dictionary<BuildingType, string>();
    /// <summary>
    /// Hidden template row inside the Logovo panel, cloned by ShowLogovo whenever more rows are
    /// needed than _buildingItems already holds.
    /// </summary>
    private GameObject _sampleBuildingItem;

    protected override void OnStart()
    {
        base.OnStart();
        _level = GetChild<Text>("txt_level");
        _desc = GetChild<Text>("txt_desc");

        _resourcesIcons[BuildingType.Quarry] = "stone";
        _resourcesIcons[BuildingType.Sawmill] = "wood";
        // The Logovo panel is switched on before its template row is taken; OnShow hides it again
        // through HideAllRightWindows.
        Logovo.SetActive(true);
        _sampleBuildingItem = Logovo.GetChild<BuildingItem>("item").gameObject;
        _sampleBuildingItem.SetActive(false);
    }

    public override void OnBtnClick(Button btn)
    {
        _manager.MoveScreenBack();
    }

    public override void OnShow()
    {
        base.OnShow();
        HideAllRightWindows();
        // The sprite path joins the type name with "0", so a Port building loads
        // "GUI/Buildings/Port0".
        InfoImage.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + _building.Type + "0");
        _manager.BaseScreen().SetRibbonKey(Lang.Get(_building.Title));
        _desc.text = Lang.Get(_building.Description);
        _level.text = string.Format(Lang.Get("building_level"), _building.Level);
        if (_building.Type == BuildingType.WareHouse)
        {
            ShowResources();
        }
        else if (_building.Type == BuildingType.Sawmill || _building.Type == BuildingType.Quarry)
        {
            ShowProduction();
        }
        else if (_building.Type == BuildingType.Main)
        {
            ShowLogovo();
        }
        else if (_building.Type == BuildingType.Camp)
        {
            ShowCamp();
        }
        else if (_building.Type == BuildingType.Port)
        {
            ShowPort();
        }
        else if (_building.Type == BuildingType.VooDoo)
        {
            ShowVooDoo();
        }
    }

    private void HideAllRightWindows()
    {
        WareHouse.SetActive(false);
        Production.SetActive(false);
        Logovo.SetActive(false);
        Camp.SetActive(false);
        Port.SetActive(false);
        VooDoo.SetActive(false);
    }

    public void Setup(BuildingModel building)
    {
        _building = building;
    }

    private void ShowResources()
    {
        WareHouse.SetActive(true);
        WareHouse.GetChild<Text>("txt_stone_val").text = _building.CapacityStone.ToString();
        WareHouse.GetChild<Text>("txt_wood_val").text = _building.CapacityWood.ToString();
    }

    private void ShowProduction()
    {
        Production.SetActive(true);
        Production.GetChild<Text>("txt_val").text = string.Format(Lang.Get("production_info"), _building.ProductionAmount);
        Production.GetChild<Image>("res_icon").sprite = ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_building.Type]);
        Production.GetChild<Image>("res_icon_capacity").sprite = ResourcesStorage.GetSprite("GUI/Resources/" +  _resourcesIcons[_building.Type]);
        if (_building.Type == BuildingType.Sawmill)
        {
            Production.GetChild<Text>("txt_val_capacity").text = _building.CapacityWood.ToString();
            // The shown span comes from the user's wood timer plus one ProductionPeriod; Update
            // recomputes the same value every frame so the text keeps counting.
            Production.GetChild<Text>("txt_val_time").text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserRes.WoodTimer + _building.ProductionPeriod);
        }
        else if (_building.Type == BuildingType.Quarry)
        {
            Production.GetChild<Text>("txt_val_capacity").text = _building.CapacityStone.ToString();
            Production.GetChild<Text>("txt_val_time").text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserRes.StoneTimer + _building.ProductionPeriod);
        }
    }

    private void ShowCamp()
    {
        Camp.SetActive(true);
        Camp.GetChild<Text>("txt_val").text = _building.CapacityUnits.ToString();
    }

    private void ShowLogovo()
    {
        Logovo.SetActive(true);
        // Takes buildings whose TawnHallLevel equals this main building's level, groups them by
        // their own Level and keeps only the first group in enumeration order; First throws if no
        // building matches.
        IGrouping<int, BuildingModel> models =
            DataStorage.Buildings.Values.Where(x => x.TawnHallLevel == _building.Level).GroupBy(x => x.Level).First();
        // The template is active only while rows are set up and is hidden again after the loop.
        _sampleBuildingItem.SetActive(true);
        int i = 0;
        foreach (BuildingModel model in models)
        {
            // The main building itself is left out of the list.
            if (model.Type == BuildingType.Main)
                continue;

            BuildingItem item;
            // Rows are reused by index and a clone is made only past the cached count, e.g. 3
            // cached rows and 5 models give 2 new clones.
            if (i >= _buildingItems.Count)
            {
                item = Helper.Clone<BuildingItem>(_sampleBuildingItem);
                _buildingItems.Add(item);
            }
            else
            {
                item = _buildingItems[i];
            }
            item.Setup(model);
            item.gameObject.SetActive(true);
            i++;
        }
        _sampleBuildingItem.SetActive(false);
        // Rows left over from an earlier, longer list are hidden rather than destroyed, so later
        // calls can reuse them.
        for (; i < _buildingItems.Count; i++)
        {
            _buildingItems[i].gameObject.SetActive(false);
        }
    }

    private void ShowPort()
    {
        Port.SetActive(true);
        Port.GetChild<Text>("txt_val").text = _building.CapacityEnergy.ToString();
    }

    private void ShowVooDoo()
    {
        VooDoo.SetActive(true);
        if (_building.Level == 1)
        {
            VooDoo.GetChild<Text>("txt_voodoo_info").text = Lang.Get("VooDoo_1_info");
        }
        else
        {
            // Above level 1 the text gets (Level - 1) * 10 + 1, so level 2 gives 11 and level 3
            // gives 21.
            VooDoo.GetChild<Text>("txt_voodoo_info").text = string.Format(Lang.Get("VooDoo_info"), (_building.Level - 1) * 10 + 1);
        }
    }

    /// <summary>
    /// Runs every frame and refreshes only the production countdown; for any other building type it
    /// changes nothing.
    /// </summary>
    private void Update()
    {
        if (_building.Type == BuildingType.Sawmill)
        {
            Production.GetChild<Text>("txt_val_time").text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserRes.WoodTimer + _building.ProductionPeriod);
        }
        else if (_building.Type == BuildingType.Quarry)
        {
            Production.GetChild<Text>("txt_val_time").text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserRes.StoneTimer + _building.ProductionPeriod);
        }
    }
}
