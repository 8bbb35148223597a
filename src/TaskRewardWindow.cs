/*
 * Shows the rewards of the task whose ID matches the show parameter and completes that task on
 * confirmation. OnShow lists up to three reward items and the experience value. OnBtnClick checks
 * that the reward items would fit in the inventory before sending CmdTaskComplete.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine.UI;
using UserData;

internal class TaskRewardWindow : GuiScreen
{
  private const int MaxRewards = 3;

  private UserTask          _task;
  private Text              _expa;
  private Text              _title;
  private readonly RewardItem[] _items = new RewardItem[MaxRewards];

  protected override void OnStart()
  {
    base.OnStart();
    for (var i = 0; i < MaxRewards; i++)
      _items[i] = GetChild<RewardItem>("item" + (i + 1));
    _expa  = GetChild<Text>("txt_expa");
    _title = GetChild<Text>("txt_task_build");
  }

  public override void OnShow()
  {
    base.OnShow();

    // No matching task leaves _task null; the title is then blanked and no rewards are listed, and
    // a later click on btn_yes does nothing.
    _task = DataStorage.UserTasks.FirstOrDefault(x => x.Task.ID == _showParam);
    var all = _task != null
      ? DataStorage.TaskReward.Values.Where(x => x.Task == _task.Task.ID).ToList()
      : new List<TaskRewardModel>();

    _title.text = _task != null ? Lang.Get(_task.Task.Title) : string.Empty;
    var q = 0;
    foreach (var task in all)
    {
      // Task-type rewards are not shown and Exp goes to the text field, while every other type
      // fills the next slot; Exp 50, Gold and an Equip give 50, item1, item2 and a hidden item3.
      if (task.Type == RewardType.Task)
        continue;

      if (task.Type == RewardType.Exp)
      {
        _expa.text = task.Value.ToString();
        continue;
      }

      _items[q].Setup(task.Type, task.Value, true);
      ++q;
    }

    for (var i = q; i < MaxRewards; i++)
      _items[i].gameObject.SetActive(false);
  }

  public override void OnBtnClick(Button btn)
  {
    if (btn.name == "btn_yes")
    {
      if (_task == null)
        return;

      var all = DataStorage.TaskReward.Values.Where(x => x.Task == _task.Task.ID).ToList();

      // Rewards are put in the bag only so that the count of unequipped items includes them, then
      // taken out again. With room for 20, 19 items plus two rewards gives 21, which opens
      // inventory_resize instead of completing the task.
      foreach (var task in all)
      {
        if (task.Type == RewardType.Equip)
          UserEquip.Add(BagItemType.Equip, task.Value, 1, true);
        else if (task.Type == RewardType.Potion)
          UserEquip.Add(BagItemType.Potion, task.Value, 1, true);
      }

      var need = DataStorage.CountUnequipedItems();
      foreach (var task in all)
      {
        if (task.Type == RewardType.Equip)
          UserEquip.Remove(BagItemType.Equip, task.Value);
        else if (task.Type == RewardType.Potion)
          UserEquip.Remove(BagItemType.Potion, task.Value);
      }

      if (need > DataStorage.UserRes.Inventory)
        _manager.SwitchScreen("inventory_resize");
      else
      {
        new CmdTaskComplete(_task, 0).DoIt();
        _manager.MoveScreenBack();
      }
    }
    else
      base.OnBtnClick(btn);
  }
}
