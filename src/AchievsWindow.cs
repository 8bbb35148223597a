/*
 * Shows three objective slots, built from one template item cloned twice, and routes each slot's
 * reward, hint, delete and restart events to commands or screens. OnStart must run before OnShow,
 * which fills the slots from the first three stored objectives.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
internal class AchievsWindow : GuiScreen {
	private const int ObjMaxCount = 3;
	private readonly List<AchievItem> _items = new List<AchievItem>();

	protected override void OnStart() {
		base.OnStart();
		_items.Add(GetChild<AchievItem>("item"));

		for (int i = 0; i < ObjMaxCount; i++) {
			if (i > 0) {
				AchievItem item = Helper.Clone<AchievItem>(_items[0].gameObject);
				_items.Add(item);
			}

			AchievItem cell = _items[i];
		    cell.OnReward += OnReward;
		    cell.OnShowHint += OnShowHint;
		    cell.OnDelete += OnDelete;
		    cell.OnRestart += OnRestart;
		}
	}

	private void OnReward(UserObjective model) {
		// Equip and potion rewards need a free inventory place. When unequipped items plus one
		// would exceed capacity (20 + 1 > 20, for example), the resize screen opens instead of the
		// reward being claimed.
		if ( model.RewardType == StaticData.RewardType.Equip && DataStorage.CountUnequipedItems() + 1 > DataStorage.UserRes.Inventory) {
			_manager.SwitchScreen("inventory_resize");
		} else if (model.RewardType == StaticData.RewardType.Potion && DataStorage.CountUnequipedItems() + 1 > DataStorage.UserRes.Inventory) {
			_manager.SwitchScreen("inventory_resize");
		} else {
			new CmdObjectiveReward(model).DoIt();
		}
	}

	public override void OnShow() {
		base.OnShow();
		for (int i = 0; i < ObjMaxCount; i++) {
			UserObjective item = DataStorage.Objectives[i];
			// Slot is 1-based, so an objective with Slot 2 fills _items[1]; every Slot must lie in
			// 1..3.
			_items[item.Slot-1].Setup(item, i);
		}
	}

	private void OnShowHint(Transform t) {
		ShowHint("popup_hint", t.position);
	}

    private void OnDelete(UserObjective userObjective) {
        new CmdObjectiveReset(userObjective).DoIt();
    }

    private void OnRestart(UserObjective userObjective) {
        var price = DataStorage.GetConstant("ObjectivesRestartPrice", 0);
        // A restart costs the configured constant, 0 when it is absent, in real currency; a
        // shortfall shows a notice and sends no command.
        if (price > DataStorage.UserRes.Real)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
            return;
        }
        new CmdObjectiveRestart(userObjective).DoIt();
    }
}
