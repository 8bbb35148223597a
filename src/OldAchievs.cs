/*
 * Builds the achievement list in four groups, adding one row every 0.05 seconds. The groups are:
 * unclaimed achievements whose value has reached the target, ones still in progress, catalogue
 * achievements with no user record (highest ID first), and finished ones. Rows come from a pool
 * cloned from a hidden template, and unused rows are hidden at the end. Claiming a reward rebuilds
 * the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class OldAchievs : GuiScreen {

	private GameObject _sampleItem;
	private readonly List<OldAchievItem> _items = new List<OldAchievItem>();

	protected override void OnStart() {
		base.OnStart();
		_sampleItem = GetChild<OldAchievItem>("item").gameObject;
	}
	
	/// <summary>
	/// Returns the pooled row at idx, cloning the template when the pool is too short; the template
	/// is active only while it is cloned.
	/// </summary>
	private OldAchievItem GetItem(int idx) {
		OldAchievItem item;
		if (idx >= _items.Count) {
			_sampleItem.SetActive(true);
			item = Helper.Clone<OldAchievItem>(_sampleItem);
			item.OnReward += OnReward;
			_items.Add(item);
			_sampleItem.SetActive(false);
		} else item = _items[idx];
		return item;
	}

	private void OnReward(UserData.UserAchiev userAchiev) {
		new CmdAchievReward(userAchiev).DoIt();
		OnShow();
	}

	public override void OnShow() {
		base.OnShow();
		StartCoroutine(GenerateItems());
	}

	private IEnumerator GenerateItems() {
		int idx = 0;
		if (DataStorage.UserAchievs != null) {
			var ar = DataStorage.UserAchievs.Where(x => !x.Done && x.Value >= x.Model.Value);
			foreach (UserData.UserAchiev userAchiev in ar) {
				OldAchievItem cell = GetItem(idx);
				// Rows are numbered from 1 in display order.
				cell.Setup(idx + 1, userAchiev);
				cell.gameObject.SetActive(true);
				idx++;
				yield return new WaitForSeconds(0.05f);
			}
			ar = DataStorage.UserAchievs.Where(x => !x.Done && x.Value < x.Model.Value);
			foreach (UserData.UserAchiev userAchiev in ar) {
				OldAchievItem cell = GetItem(idx);
				cell.Setup(idx + 1, userAchiev);
				cell.gameObject.SetActive(true);
				idx++;
				yield return new WaitForSeconds(0.05f);
			}
		}

    List<AchievModel> achievs = DataStorage.Achievements.Values.ToList();
    achievs.Sort((x, y) => y.ID - x.ID);
	
	foreach (AchievModel achiev in achievs) {
		// Skips catalogue entries already shown through a user record.
		if (DataStorage.UserAchievs != null
		    && DataStorage.UserAchievs.FirstOrDefault(x => x.Model == achiev) != null) continue;
		OldAchievItem cell = GetItem(idx);
		cell.Setup(idx + 1, achiev);
		cell.gameObject.SetActive(true);
		idx++;
		yield return new WaitForSeconds(0.05f);
	}

		if (DataStorage.UserAchievs != null) {
			var ar = DataStorage.UserAchievs.Where(x => x.Done);
			foreach (UserData.UserAchiev userAchiev in ar) {
				OldAchievItem cell = GetItem(idx);
				cell.Setup(idx + 1, userAchiev);
				cell.gameObject.SetActive(true);
				idx++;
				yield return new WaitForSeconds(0.05f);
			}
		}

		// Rows left over from a longer earlier list are hidden.
		for (int i = idx; i < _items.Count; i++) {
			_items[i].gameObject.SetActive(false);
		}
	}
}
