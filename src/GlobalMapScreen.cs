/*
 * Runs the world-map HUD screen: it caches the inventory notification icon and the gold and skull
 * counters, and hides the chat button under WebGL. Button clicks are routed by button name either
 * to scene loads or to screen switches on the owning manager, and any unknown name falls through
 * to the base close handling. Showing the screen refreshes the inventory badge and may start the
 * daily-quest tutorial. Unity's per-frame Update then keeps the resource counters current.
 */
using DataStructs;
using UnityEngine;
using UnityEngine.UI;

class GlobalMapScreen : GuiScreen
{
  Image _notifInventory;
  Text _goldVal;
  Text _skullVal;

  protected override void OnStart()
  {
    base.OnStart();

    // GetButton searches the button list that the base Awake fills before OnStart, so the
    // inventory button already exists here.
    _notifInventory = Helper.GetChild<Image>(GetButton("btn_inventory").Obj.gameObject, "ico_notification");
    _goldVal = GetChild<Text>("txt_gold_val");
    _skullVal = GetChild<Text>("txt_skull_val");
    if (DataLoader.WebGl)
    {
      GetChild<ButtonAnims>("btn_chat").gameObject.SetActive(false);
    }
  }

  public override void OnBtnClick(Button btn)
  {
    if (btn.name == "btn_island")
    {
      // The cast yields null if this screen is hosted by another manager type; the ship position
      // is then not stored, but the Island scene still loads.
      GlobalMapScreenManager gmm = _manager as GlobalMapScreenManager;
      if (gmm != null)
      {
        gmm.StoreShipPos();
      }

      IslandScreenManager.StartScreen = "island";
      Helper.LoadScene("Island");
    }
    else if (btn.name == "btn_port")
    {
      GlobalMapScreenManager gmm = _manager as GlobalMapScreenManager;
      if (gmm != null)
      {
        gmm.ResetShipPos();
      }

      // ResetShipPos moves the ship back to its stored spot and saves it before the current scene
      // is reloaded.
      Helper.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
    else if (btn.name == "btn_achiev")
    {
      _manager.SwitchScreen("achiev");
    }
    else if (btn.name == "btn_chat")
    {
      _manager.SwitchScreen("chat");
    }
    else if (btn.name == "btn_crew")
    {
      _manager.SwitchScreen("map_ship");
    }
    else if (btn.name == "btn_inventory")
    {
      _manager.SwitchScreen("inventory");
    }
    else if (btn.name.StartsWith("act"))
    {
      // The scene name and the button name both go through Helper.Parse. A new scene loads only
      // when the two numbers differ, so the current act's button does nothing; for example, toAct
      // 2 loads "global_map2".
      int curAct = Helper.Parse(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
      int toAct = Helper.Parse(btn.name);
      if (curAct != toAct)
      {
        Helper.LoadScene("global_map" + toAct);
      }
    }
    else if (btn.name == "btn_bank")
    {
      _manager.SwitchScreen("bank");
    }
    else if (btn.name == "btn_gold")
    {
      _manager.SwitchScreen("market gold");
    }
    else
    {
      base.OnBtnClick(btn);
    }
  }

  public override void OnShow()
  {
    base.OnShow();
    _notifInventory.gameObject.SetActive(DataStorage.Inventory.Find(x => x.IsNew) != null);

    ScreenManager.Instance.Unit2Texture.gameObject.SetActive(false);
    bool haveComplete = false;
    // The loop stops at the first objective that is complete, meaning its counter reached its
    // target and its timer is zero.
    for (int i = 0; i < DataStorage.Objectives.Count && !haveComplete; ++i)
    {
      UserObjective uo = DataStorage.Objectives[i];
      haveComplete = uo.Current >= uo.Value && uo.Timer == 0;
    }

    // The daily-quest tutorial starts only if it has not been completed and no other side tutorial
    // is running.
    if (haveComplete && !Tutorial.IsDopTutorComplete(DopTutors.DailyQuests) && !Tutorial.Instance.HaveDopTutors)
    {
      Tutorial.Instance.RunDopTutor(DopTutors.DailyQuests);
    }
    Tutorial.CheckDopTutorEncountersFin();

    // Called directly so the counters hold real values before the first frame is drawn.
    Update();
  }

  void Update()
  {
    // Nothing in DataStorage is read until loading finishes.
    if (!DataLoader.IsLoaded)
    {
      return;
    }

    // The daily reward opens only while this screen is on top, not under a popup.
    if (_manager.GetCurScreen() == this && Tutorial.CheckDopTutorGiftsGod())
    {
      _manager.SwitchScreen("daily_reward");
    }

    _goldVal.text = DataStorage.UserRes.Gold.ToString();
    _skullVal.text = DataStorage.UserRes.Real.ToString();
  }

}
