/*
 * Turns taps on the 3D island into building selection, upgrade completion and garbage pickup, and
 * keeps the docked ship and the garbage objects in step with DataStorage. Awake gathers child
 * components, Init wires every BuildingView's OnSelect back to SelectBuilding, and Update drives
 * ProcessTouch, which acts only when a press and a release land on the same raycast target. The
 * current selection lives in _curSelBuilding and is mirrored in the camera's building mode. The
 * camera is fetched lazily in Update, so the selection methods rely on Update having run once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class IslandCanvas : ExtMonoBeh
{
  private CameraIsland    _camera;
  private Button[]     _buttons;
  private BuildingView[]  _buildings;
  private ShipPlace    _shipPlace;
  private BuildingView _unselect;
  private AudioSource     _sound;
  private BuildingView _curSelBuilding;
  private MonoBehaviour   _touchDownView;
  private ShipStorage     _shipStorage;
  /// <summary>
  /// Holds only the EnvViews of type Garbage found under this object in Awake; UpdateShipsView
  /// resets their visibility every frame.
  /// </summary>
  private readonly List<EnvView>   _garbage = new List<EnvView>();

  /// <summary>
  /// Raised from SelectBuilding with the chosen view's Building, including the Building of the
  /// _unselect view when the selection is cleared.
  /// </summary>
  public Action<UserBuilding> OnSelectBuilding;

  #region Base

  private void Awake()
  {
    // A non-null _buttons shows the lookups have already run; returning keeps the existing
    // references and stops _garbage from collecting each object twice.
    if (_buttons != null) return;

    _buttons            = GetComponentsInChildren<Button>();
    _shipStorage        = GetComponent<ShipStorage>();
    _shipPlace          = Helper.GetChild<ShipPlace>(gameObject, "ship_place");
    _unselect           = Helper.GetChild<BuildingView>(gameObject, "unselect");
    _sound              = GetComponent<AudioSource>();

    var garb = GetComponentsInChildren<EnvView>();
    foreach (var e in garb)
      if (e.EnvType == EnvType.Garbage)
        _garbage.Add(e);
  }

  public void Init()
  {
    _buildings = GetComponentsInChildren<BuildingView>();
    // Subscribing SelectBuilding here is what lets OnSelect, fired in ProcessTouch, move the
    // camera and notify OnSelectBuilding.
    foreach (var building in _buildings)
    {
      building.Init();
      building.OnSelect += SelectBuilding;
    }

    _shipPlace.gameObject.SetActive(true);

    UpdateUserShips();
  }

  private void Update()
  {
    if (_camera == null)
      _camera = Camera.main.GetComponent<CameraIsland>();

    if (_camera.DragEnabled)
      ProcessTouch();

    // A drag cancels the pending press, so releasing over the same building after panning is not
    // treated as a tap.
    if (_camera.IsDragging)
      _touchDownView = null;

    UpdateShipsView();

  }

  public void SelectBuilding(BuildingView view)
  {
    // Null is treated as a request to clear the selection.
    if (view == null)
      view = _unselect;

    if (view == _unselect)
    {
      _camera.SetBuildingMode(null);

      if (_curSelBuilding != null)
      {
        _curSelBuilding.SetOutline(false);
        _curSelBuilding = null;
      }
    }
    else
      _camera.SetBuildingMode(view.CameraPos);

    // Only the unselect path clears _curSelBuilding; choosing another view moves the camera but
    // leaves the outline and selection to SetCurrentSelectBuilding.
    if (OnSelectBuilding != null)
      OnSelectBuilding(view.Building);
    // Clearing the press here also covers calls that arrive from OnSelect handlers inside
    // ProcessTouch.
    _touchDownView = null;
  }

  #endregion

  #region Inputs

  private void ProcessTouch()
  {
    if (ScreenManager.Instance == null)
      return;

    // A press over UI is ignored, so its release cannot select anything behind the UI.
    if (Input.GetMouseButtonDown(0) && !Helper.IsPointerOverUiObject())
      _touchDownView = RayCastBuilding();

    if (Input.GetMouseButtonUp(0) && _touchDownView != null)
    {
      var view = RayCastBuilding();
      // The tap counts only when the release hits the same object as the press; any other release,
      // including one over empty space, clears the selection.
      if (view != null && view == _touchDownView)
      {
        var building = view.GetComponent<BuildingView>();
        var env = view.GetComponent<EnvView>();
        if (view == _unselect)
        {
          SetCurrentSelectBuilding(null);
          SelectBuilding(_unselect);
        }
        else if (building != null)
        {
          if (!building.IsUpgradeComplete())
          {
            if (!building.IsGained)
            {
              // A visible BuildMesh picks BuildSound, otherwise EnterSound is used; nothing plays
              // when the chosen clip is null.
              if (building.BuildMesh != null && building.BuildMesh.activeSelf)
                _sound.clip = building.BuildSound;
              else
                _sound.clip = building.EnterSound;

              if (_sound.clip != null)
                SoundController.PlaySound(_sound.clip.name, _sound);
            }

            SetCurrentSelectBuilding(building);

            if (_curSelBuilding.OnSelect != null)
            {
              _curSelBuilding.OnCollectClick();
              // The camera's mode is read after the new selection has been applied but before the
              // OnSelect handlers run; when it is true, the outline and selection are dropped once
              // those handlers return.
              var tempMode = _camera.BuildingMode;
              _curSelBuilding.OnSelect(_curSelBuilding);

              if (_curSelBuilding.BuildingType == BuildingType.IslandClan)
                MessagesController.ShowMessage(Lang.Get("clans_island_level_restriction"), 3);
              if (_curSelBuilding.BuildingType == BuildingType.IslandArmory)
                MessagesController.ShowMessage(Lang.Get("battle_island_level_restriction"), 3);

              if (tempMode)
              {
                _curSelBuilding.SetOutline(false);
                _curSelBuilding = null;
              }
            }
          }
          else
          {
            // The command is issued before CompeteUpgrade updates the view.
            new CmdBuildingComplete(building.Building).DoIt();
            building.CompeteUpgrade();
          }
        }
        else if (env != null && env.EnvType == EnvType.Garbage)
        {
          // Helper.Parse takes the place number from the object's name and passes it to the
          // garbage_reward screen. The object is hidden at once, and UpdateShipsView shows it
          // again only while a matching record has Timer 0.
          var place = Helper.Parse(env.name);
          ScreenManager.Instance.SwitchScreen("garbage_reward  " + place);
          view.gameObject.SetActive(false);
        }
      }
      else
        SelectBuilding(_unselect);
    }
  }

  /// <summary>
  /// Looks at the first collider hit within 3000 units and returns an EnvView, _unselect, a
  /// BuildingView or null, testing in that order.
  /// </summary>
  private MonoBehaviour RayCastBuilding()
  {
    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit hit;
    if (Physics.Raycast(ray, out hit, 3000))
    {
      var env = hit.collider.GetComponent<EnvView>();
      if (env != null)
        return env;

      var unit = hit.collider.GetComponent<UnitView>();
      if (unit != null)
      {
        // A hit on a unit starts the boss flow directly and returns null, so the tap selects
        // nothing.
        IslandScreen.OnBossClick();
        return null;
      }
      if (hit.collider.name == "unselect" || hit.collider.name == "water")
        return _unselect;

      if (hit.collider.name == "btn_gather")
      {
        var parent = hit.collider.transform.parent;
        if (parent != null)
        {
          var bv = parent.GetComponent<BuildingView>();
          // A gather button collects on its parent building without selecting it.
          bv.OnCollectClick();
          return null;
        }
      }
      else
      {
        var parent = hit.collider.transform.parent;
        if (parent != null)
        {
          // The BuildingView is searched under the hit collider's parent, then its grandparent,
          // then its great-grandparent, which covers meshes nested up to three levels below the
          // view.
          var time = parent.GetComponentInChildren<BuildingView>();
          if (time == null)
          {
            parent = parent.parent;
            time = parent.GetComponentInChildren<BuildingView>();
            if (time == null)
            {
              parent = parent.parent;
              time = parent.GetComponentInChildren<BuildingView>();
            }
          }
          return time;
        }
      }
    }

    return null;
  }

  #endregion

  public BuildingView GetBuilding(UserBuilding building)
  {
    // Matches on building type alone, so the first view in hierarchy order wins if two views share
    // a type; returns null when none matches.
    return _buildings.FirstOrDefault(build => build.BuildingType == building.Model.Type);
  }

  public void UpdateUserShips()
  {
    // Every BuildingType from ColdShip through ArmoryShip, by enum order, counts as a ship, and a
    // selected ship is deselected before the ship view is refreshed.
    if (_curSelBuilding != null && (_curSelBuilding.BuildingType >= BuildingType.ColdShip && _curSelBuilding.BuildingType <= BuildingType.ArmoryShip))
      SelectBuilding(null);

    UpdateShipsView();
  }

  private void UpdateShipsView()
  {
    if (!DataLoader.IsLoaded)
      return;

    // Only the first user ship is shown on the ship place; an empty list passes null.
    _shipPlace.Setup(DataStorage.UserShips.Count > 0 ? DataStorage.UserShips[0] : null, _shipStorage);

    foreach (var e in _garbage)
    {
      var place = Helper.Parse(e.name);
      // A garbage object stays visible only while a record for its place has Timer 0; a record for
      // place 3 with Timer 120 hides the object named for place 3.
      e.gameObject.SetActive(DataStorage.Garbages.FirstOrDefault(x => x.Place == place && x.Timer == 0) != null);
    }
  }

  public void SetCurrentSelectBuilding(BuildingView building)
  {
    // Re-selecting the current building does nothing, so the camera is not reset and the outline
    // does not flicker; passing null clears both the outline and the camera mode.
    if (_curSelBuilding != building)
    {
      _camera.SetBuildingMode(null);

      if (_curSelBuilding != null)
        _curSelBuilding.SetOutline(false);

      _curSelBuilding = building;

      if (_curSelBuilding != null)
      {
        _curSelBuilding.SetOutline(true);
        _camera.SetBuildingMode(_curSelBuilding.CameraPos);
      }
    }
  }

  public BuildingView GetGainedBuilding()
  {
    return _buildings.FirstOrDefault(build => build.IsGained);
  }

  public void OnLangChanged()
  {
    foreach (var building in _buildings)
      building.OnLangChanged();
  }
}
