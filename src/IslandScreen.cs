/*
 * Runs the island HUD. OnStart looks up the resource, task, action, offer and boss widgets, OnShow
 * rebuilds their state and runs a chain of optional tutorial checks, and Update refreshes
 * resources, notifications and timers every frame. OnBtnClick routes each button by its name to a
 * screen switch, a scene load or a tutorial hint, and passes unknown names to the base screen.
 * OnShow calls Update itself so the values appear before the first frame. OnBossClick is static
 * and shared with IslandCanvas, which calls it when a unit on the island is tapped.
 */
using System;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class IslandScreen : GuiScreen
{
  /// <summary>
  /// While true, Update keeps asking for optional tutorials; it turns false once one is queued, and
  /// OnStart resets it.
  /// </summary>
  private bool _canDopTutorShow = true;

  private Text          _taskTitle;
  private Button           _taskDesc;
  private Text          _woodVal;
  private Text          _stoneVal;
  private Text          _goldVal;
  private Text          _skullVal;
  private Slider        _wood;
  private Slider        _stone;
  private Image         _notifyInventory;
  private Image       _notifTask;
  private SharkButton     _sharkBtn;
  private Image    _advIcon;
  private Grayscaling   _encounters;
  private GameObject      _btnAction;
  private Image        _actionIcon;
  private Text            _actionTimer;
  private GameObject      _btnBoss;
  private Text            _bossName;
  private Image   _bossIcon;
  private Image         _bossReqNode;
  private Text            _bossReqVal;
  private GameObject      _socialFriends;
  private ButtonAnims    _freeReal;
  private OfferButton     _offerReal;

  protected override void OnStart()
  {
    base.OnStart();

    _taskTitle        = GetChild<Text>("txt_task_build");
    _taskDesc         = GetChild<Button>("btn_task_desc");

    _woodVal       = GetChild<Text>("txt_wood_val");
    _stoneVal      = GetChild<Text>("txt_stone_val");
    _goldVal       = GetChild<Text>("txt_gold_val");
    _skullVal      = GetChild<Text>("txt_skull_val");
    _wood          = GetChild<Slider>("wood");
    _stone         = GetChild<Slider>("stone");
    // The notification icons are children of their buttons, so they are found through the buttons
    // rather than by name on the screen.
    _notifyInventory  = Helper.GetChild<Image>(GetButton("btn_inventory").Obj.gameObject, "ico_notification");
    _notifTask        = Helper.GetChild<Image>(GetButton("btn_task_build").Obj.gameObject, "ico_notification");
    _notifyInventory.gameObject.SetActive(false);

    _canDopTutorShow = true;
    _sharkBtn        = GetChild<SharkButton>("btn_chark");

    _advIcon         = GetChild<Image>("icon_adv");
    _encounters      = GetChild<Grayscaling>("btn_map");
    _btnAction       = GetChild<ButtonAnims>("btn_action").gameObject;
    _actionIcon      = Helper.GetChild<Image>(_btnAction, "pic");
    _actionTimer     = Helper.GetChild<Text>(_btnAction, "txt_timer");

    _freeReal = GetChild<ButtonAnims>("btn_free_real");
    _offerReal       = GetChild<OfferButton>("btn_offer");

    _btnBoss         = GetChild<ButtonAnims>("btn_boss").gameObject;
    _bossName        = GetChild<Text>("txt_name_boss");
    _bossIcon        = GetChild<Image>("icon_boss");
    _bossReqNode     = GetChild<Image>("boss_required");
    _bossReqVal      = GetChild<Text>("txt_required_adv");
    _socialFriends   = GetChild<Image>("node_friends").gameObject;

    // Chat is offered only outside WebGl, and the full-screen toggle only on WebGl.
    GetChild<ButtonAnims>("btn_chat").gameObject.SetActive(!DataLoader.WebGl);
    GetChild<ButtonAnims>("btn_full_screen").gameObject.SetActive(DataLoader.WebGl);
  }

  public override void OnBtnClick(Button btn)
  {
    if (btn.name == "btn_battle")
    {
      // The tutorial phase is stored as the enum's name string and defaults to None; during the
      // FirstIsland phase the battle button does nothing.
      var phase = DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.None.ToString());
      if (phase != TutorPhase.FirstIsland.ToString())
      {
        // The adventure scene opens on the player's current act and island.
        AdventureScreenManager.NeedAct = DataStorage.UserProgress.Act;
        AdventureScreenManager.NeedIsland = DataStorage.UserProgress.Island;

        Helper.AnaliticsEvent("other", "adventures_click");
        Helper.LoadScene("Adventures");
      }
    }
    else if (btn.name == "btn_shield")
      _manager.SwitchScreen("shields");
    else if (btn.name == "btn_bank")
      _manager.SwitchScreen("bank");
    else if (btn.name == "btn_achiev")
      _manager.SwitchScreen("achiev");
    else if (btn.name == "btn_inventory")
      _manager.SwitchScreen("inventory");
    else if (btn.name == "btn_wood")
      _manager.SwitchScreen("market wood");
    else if (btn.name == "btn_stone")
      _manager.SwitchScreen("market stone");
    else if (btn.name == "btn_gold")
      _manager.SwitchScreen("market gold");
    else if (btn.name == "btn_chat")
      _manager.SwitchScreen("chat");
    else if (btn.name == "btn_map")
    {
      // A grayscaled map button means encounters are still locked, so only a message is shown.
      if (_encounters.IsGrayscale)
        MessagesController.ShowMessage(Lang.Get("not_enought_mission_encounters"), 3);
      else
      {
        Helper.AnaliticsEvent("other", "encounters_click");
        // Act 3 or later opens global_map2, act 2 opens global_map1, and act 1 or below opens
        // global_map0.
        if (DataStorage.UserProgress.Act > 2)
          Helper.LoadScene("global_map2");
        else if (DataStorage.UserProgress.Act > 1)
          Helper.LoadScene("global_map1");
        else
          Helper.LoadScene("global_map0");
      }
    }
    else if (btn.name == "btn_crew")
      _manager.SwitchScreen("map_ship");
    else if (btn.name == "btn_task_build")
    {
      var task = UserTask.GetTask(TaskType.Build);
      // A finished build task opens its reward window with the task ID as the parameter; otherwise
      // the click toggles the task description.
      if (task.IsComplete())
      {
        _manager.SwitchScreen("reward_quest  " + task.Task.ID);
        // Analytics are sent only outside the main tutorial.
        if (!Tutorial.Instance.IsMainTutorial)
          Helper.AnaliticsEvent("other", "task_reward_click");
      }
      else
      {
        _taskDesc.gameObject.SetActive(!_taskDesc.gameObject.activeSelf);
        if (!Tutorial.Instance.IsMainTutorial)
          Helper.AnaliticsEvent("other", "task_read_click");
      }
    }
    else if (btn.name == "btn_task_desc")
    {
      var task = UserTask.GetTask(TaskType.Build);
      if (task.IsComplete())
        _manager.SwitchScreen("reward_quest  " + task.Task.ID);
      else
      {
        // For an unfinished task the description is closed before the hint runs.
        _taskDesc.gameObject.SetActive(false);
        Tutorial.Instance.RunTaskHint(task.Task.Hint);
      }
    }
    else if (btn.name == "btn_action")
    {
      Helper.AnaliticsEvent("other", "clickActionButton");
      _manager.SwitchScreen("bank action");
    }
    else if (btn.name == "btn_free_real")
      _manager.SwitchScreen("bank offer");
    else if (btn.name == "btn_offer")
      _manager.SwitchScreen("bank");
    else if (btn.name == "btn_boss")
      OnBossClick();
    else if (btn.name == "btn_full_screen")
      DataLoader.Instance.SetFullScreen(Screen.fullScreen ? "0" : "1");
    else
      base.OnBtnClick(btn);
  }

  private void Update()
  {
    // Nothing is refreshed until data is loaded and the screen has a manager.
    if (!DataLoader.IsLoaded || _manager == null)
      return;

    _notifyInventory.gameObject.SetActive(DataStorage.Inventory.Find(x => x.IsNew) != null);

    _woodVal.text  = DataStorage.UserRes.Wood.ToString();
    _stoneVal.text = DataStorage.UserRes.Stone.ToString();
    _goldVal.text  = DataStorage.UserRes.Gold.ToString();
    _skullVal.text = DataStorage.UserRes.Real.ToString();

    var warehouse = UserBuilding.WareHouse;

    // Each slider's maximum is the warehouse capacity, so with a capacity of 1000 and 250 wood the
    // wood bar shows a quarter full.
    _wood.maxValue = warehouse.CapacityWood;
    _wood.value = DataStorage.UserRes.Wood;

    _stone.maxValue = warehouse.CapacityStone;
    _stone.value = DataStorage.UserRes.Stone;

    if (_canDopTutorShow && !Tutorial.Instance.IsMainTutorial)
    {
      Tutorial.CheckDopTutors();
      // Polling stops as soon as a tutor is pending, so CheckDopTutors is not called every frame
      // while one waits.
      _canDopTutorShow = !Tutorial.Instance.HaveDopTutors;
    }

    var task = UserTask.GetTask(TaskType.Build);
    if (task != null)
      _notifTask.enabled = task.IsComplete();

    // The daily reward window opens only while this screen is on top and the GiftsGod check
    // reports true.
    if (_manager.GetCurScreen() == this && Tutorial.CheckDopTutorGiftsGod())
      _manager.SwitchScreen("daily_reward");

    _sharkBtn.gameObject.SetActive(DataStorage.UserShark.Timer > 0 && Tutorial.IsDopTutorComplete(DopTutors.GiftsGod));

    if (_btnAction.activeSelf)
    {
      // The action timer is compared as a Unix timestamp; once it is in the past the button hides
      // itself, and only OnShow can set it active again.
      if (DataStorage.UserAction.Timer < UnixTimeStamp.TimeStamp)
        _btnAction.SetActive(false);
      else
        _actionTimer.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserAction.Timer);
    }

    if (_freeReal != null)
      _freeReal.gameObject.SetActive(false);

    // This line can only keep or clear Visible, so the offer is hidden whenever the action button
    // is showing.
    if (_offerReal != null)
      _offerReal.Visible = _offerReal.Visible && !_btnAction.activeSelf;
  }

  public override void OnShow()
  {
    base.OnShow();

    // The island camera may be dragged while this screen is shown, and its far clip plane is set
    // to 600.
    Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
    Camera.main.farClipPlane = 600f;

    var task = UserTask.GetTask(TaskType.Build);
    // The task button is shown only when a build task exists.
    GetButton("btn_task_build").Obj.gameObject.SetActive(task != null);
    if (task != null)
    {
      _taskTitle.text    = Lang.Get(task.Task.Title);
      _notifTask.enabled = task.IsComplete();
    }
    _taskDesc.gameObject.SetActive(false);

    // While a bundle pack still waits for the loader, control passes to the loader screen and the
    // rest of the setup is skipped.
    if (BundleLoaderWindow.Pack != BundlePack.None)
    {
      _manager.SwitchScreen("loader");
      return;
    }

    var clientAct = DataStorage.UserProgress.Act;
    // Acts above 3 reuse the act3 icon, so act 5 shows act3.
    if (clientAct > 3)
      clientAct = 3;

    _advIcon.sprite = ResourcesStorage.GetSprite("GUI/Acts/act" + clientAct);

    ScreenManager.Instance.Unit2Texture.gameObject.SetActive(false);
    ScreenManager.Instance.Unit2TextureUp.gameObject.SetActive(false);

    // Setup receives true while the player is below act 2 and at or before island
    // MissionForEncounters, which defaults to 5.
    _encounters.Setup(DataStorage.UserProgress.Act < 2 && DataStorage.UserProgress.Island <= DataStorage.GetConstant("MissionForEncounters", 5));

    // Pending chest rewards take priority: the reward screen opens and every tutorial check below
    // is skipped for this showing.
    if (DataStorage.UserChest.Rewards.Count > 0)
      _manager.SwitchScreen("reward_manager unknown");
    else
    {
      Tutorial.CheckDopTutors();
      Tutorial.CheckDopTutorUpTier();
      Tutorial.CheckDopTutorPet();

      if (!Tutorial.IsDopTutorComplete(DopTutors.DailyQuests) && !Tutorial.Instance.HaveDopTutors)
      {
        // The daily quests tutor runs only when no other tutor is pending and some objective has
        // reached its value with Timer 0.
        if (DataStorage.Objectives.FirstOrDefault(x => x.Current >= x.Value && x.Timer == 0) != null)
          Tutorial.Instance.RunDopTutor(DopTutors.DailyQuests);
      }

      Tutorial.CheckDopTutorSupport();
      // The recruit tutor is queued only after the Ship tutor is done and only when nothing else
      // is pending.
      if (Tutorial.IsDopTutorComplete(DopTutors.Ship) && !Tutorial.IsDopTutorComplete(DopTutors.Reqruit) && !Tutorial.Instance.HaveDopTutors)
        Tutorial.Instance.AddDopTutor(DopTutors.Reqruit);

      // The encounters tutor waits for island 6 or later.
      if (!Tutorial.IsDopTutorComplete(DopTutors.Encounters) && !Tutorial.Instance.HaveDopTutors && DataStorage.UserProgress.Island >= 6)
        Tutorial.Instance.AddDopTutor(DopTutors.Encounters);

      Tutorial.CheckDopTutorExpPotions();

      if (!Tutorial.Instance.HaveDopTutors)
        Tutorial.CheckDopTutorCraft();

      if (!Tutorial.Instance.HaveDopTutors && !Tutorial.IsDopTutorComplete(DopTutors.Warehouse))
      {
        var warehouse = UserBuilding.WareHouse;
        // Reaching either capacity is enough, so 1000 stone against a stone capacity of 1000
        // starts the warehouse tutor.
        if (DataStorage.UserRes.Wood >= warehouse.CapacityWood || DataStorage.UserRes.Stone >= warehouse.CapacityStone)
          Tutorial.Instance.RunDopTutor(DopTutors.Warehouse);
      }

      Tutorial.CheckDopTutorBuildInn();
      Tutorial.CheckDopTutorBuyUnit();
      Tutorial.CheckDopTutorCrewUnit();
      Tutorial.CheckDopTutorSwitchCap();

      // The action notice opens only while no tutor is pending and the user pref keyed on this
      // action's avatar reads 0, its default.
      if (!Tutorial.Instance.HaveDopTutors && DataStorage.UserAction.Model != null &&
          DataStorage.GetUserPrefs("actionNotifWasShow" + DataStorage.UserAction.Model.Avatar, 0) == 0)
        _manager.SwitchScreen("action_notif");
    }

    // The action button stays hidden during the main tutorial and while a tutor is pending.
    _btnAction.SetActive(DataStorage.UserAction.Model != null && !Tutorial.Instance.IsMainTutorial && !Tutorial.Instance.HaveDopTutors);

    if (DataStorage.UserAction.Model != null && _btnAction.activeSelf)
      _actionIcon.sprite = ResourcesStorage.GetSprite("GUI/Action/" + DataStorage.UserAction.Model.Image + "_btn");

    _freeReal.gameObject.SetActive(false);
    // Calling Update here fills the counters, and may hide an expired action button, before the
    // first frame draws.
    Update();

    _btnBoss.SetActive(!Tutorial.Instance.IsMainTutorial && DataStorage.UserBoss != null);
    if (_btnBoss.activeSelf)
    {
      // The first crew entry of type Boss for the current boss supplies the name and portrait, and
      // the loop stops there.
      var boss = DataStorage.UserBoss.Boss.ID;
      foreach (var crew in DataStorage.BigBossCrew.Values)
        if (crew.Boss == boss && crew.Type == BigBossCrewType.Boss)
        {
          var model = DataStorage.Units[crew.Unit];
          _bossName.text = Lang.Get(model.Title);
          _bossIcon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub);

          // The boss needs an adventure on island FirstBossAdventureClient, 25 by default. Until
          // one exists the node shows the current island minus one over that number, so island 12
          // shows 11/25.
          var bossReq = DataStorage.GetConstant("FirstBossAdventureClient", 25);
          var adv = DataStorage.UserAdventures.FirstOrDefault(x => x.Model.Island == bossReq);
          _bossReqNode.gameObject.SetActive(adv == null);
          if (adv == null)
            _bossReqVal.text = (DataStorage.UserProgress.Island - 1) + "/" + bossReq;
          break;
        }
    }

    // The friends node is shown only on WebGl and outside the main tutorial.
    _socialFriends.SetActive(DataLoader.WebGl && !Tutorial.Instance.IsMainTutorial);

    _offerReal.Setup();
  }

  public static void OnBossClick()
  {
    // Uses the same requirement as OnShow: while it is unmet, a message names the required island,
    // otherwise the boss screen opens.
    var boss = DataStorage.GetConstant("FirstBossAdventureClient", 25);
    var adv = DataStorage.UserAdventures.FirstOrDefault(x => x.Model.Island == boss);

    if (adv == null)
      MessagesController.ShowMessage(string.Format(Lang.Get("not_enought_mission_bigboss"), boss), 3);
    else
      ScreenManager.Instance.SwitchScreen("boss");
  }
}
