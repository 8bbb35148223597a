/*
 * Shows the player's current division with its wood, stone and gold bonuses, in one of two views.
 * The division view is compact; the info view also compares the player's rating with the divisions
 * below and above. OnShow opens the info view for division ID 1 and the division view otherwise,
 * and the info and division buttons switch between them. GetDivNear finds neighbour divisions by
 * overlapping point ranges. A separate path takes a JSON answer, sorts its records by rating and
 * lays out player rows in a coroutine, reusing cloned cells.
 */
using utils;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

internal class RatingWindow : GuiScreen
{
	private GameObject _sampleItem;
	/// <summary>
	/// Cloned row cells kept between fills; rows past the current table are hidden, not destroyed.
	/// </summary>
	private readonly List<RatingPlayerItem> _items = new List<RatingPlayerItem>();
	private ButtonAnims _divisionBtn;
	private ButtonAnims _infoBtn;
	/// <summary>
	/// Background images for the lower, current and upper division at indexes 0, 1 and 2, found as
	/// children "league0" to "league2".
	/// </summary>
	private readonly Image[] _infos = new Image[3];

	protected override void OnStart() {
		base.OnStart();
		this._sampleItem = this.GetChild<RatingPlayerItem>("item").gameObject;
		// The template row stays hidden; only its clones are shown.
		this._sampleItem.SetActive(false);
		this._divisionBtn = this.GetChild<ButtonAnims>("btn_division");
		this._infoBtn = this.GetChild<ButtonAnims>("btn_info");
		for (int i = 0; i < 3; i++) {
			this._infos[i] = this.GetChild<Image>("league"+i);
		}
	}

	public override void OnShow() {
		base.OnShow();
		int divID = DataStorage.UserProgress.Division;
		DivisionModel div = DataStorage.Divisions[divID];
		this.GetChild<Text>("txt_name_league").text = Lang.Get(div.League) + " " + Lang.Get(div.Name);
		this.GetChild<Text>("txt_wood").text = div.BonusWood.ToString();
		this.GetChild<Text>("txt_stone").text = div.BonusStone.ToString();
		this.GetChild<Text>("txt_gold").text = div.BonusGold.ToString();
		this.GetChild<Image>("ico_league").sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
		if (divID == 1) {
			this.ShowInfo();
		} else {
			this.ShowDivision();
		}
	}

	/// <summary>
	/// Shows NodeStorage entries 0 and 2 and hides entry 1, the reverse of ShowInfo, and offers the
	/// info button to switch back.
	/// </summary>
	private void ShowDivision() {
		this.NodeStorage[0].SetActive(true);
		this.NodeStorage[1].SetActive(false);
		this.NodeStorage[2].SetActive(true);
		this._infoBtn.gameObject.SetActive(true);
		this._divisionBtn.gameObject.SetActive(false);
	}

	private void ShowInfo() {
		this.NodeStorage[0].SetActive(false);
		this.NodeStorage[1].SetActive(true);
		this.NodeStorage[2].SetActive(false);
		int divID = DataStorage.UserProgress.Division;
		this._infoBtn.gameObject.SetActive(false);
		// The division button is hidden for ID 1, so that division stays on the info view.
		this._divisionBtn.gameObject.SetActive(divID != 1);
		DivisionModel div = DataStorage.Divisions[divID];
		// Division ID 1 gets no lower panel and ID 17 no upper panel; those panels are hidden and
		// left unfilled.
		this._infos[0].gameObject.SetActive(divID != 1);
		this._infos[2].gameObject.SetActive(divID != 17);
		this.GetChild<Text>("txt_rank1").text = Lang.Get(div.League) + " " + Lang.Get(div.Name);
		this.GetChild<Text>("txt_rating").text = DataStorage.UserProgress.Rating.ToString();
		this.GetChild<Text>("txt_wood1").text = div.BonusWood.ToString();
		this.GetChild<Text>("txt_stone1").text = div.BonusStone.ToString();
		this.GetChild<Text>("txt_gold1").text = div.BonusGold.ToString();
		this.GetChild<Image>("ico_league1").sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
		this._infos[1].sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon + "_bkg");
		if (divID != 1) {
			// Points to the lower bound, PointsMin minus rating, formatted by Helper.Signed. For
			// example, PointsMin 1000 with rating 1150 gives -150.
			this.GetChild<Text>("txt_rating_minus").text = Helper.Signed(div.PointsMin - DataStorage.UserProgress.Rating);
			int divMinID = this.GetDivNear(divID, -1);
			div = DataStorage.Divisions[divMinID];
			this.GetChild<Text>("txt_rank0").text = Lang.Get(div.League) + " " + Lang.Get(div.Name);
			this.GetChild<Text>("txt_wood0").text = div.BonusWood.ToString();
			this.GetChild<Text>("txt_stone0").text = div.BonusStone.ToString();
			this.GetChild<Text>("txt_gold0").text = div.BonusGold.ToString();
			this.GetChild<Image>("ico_league0").sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
			this._infos[0].sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon + "_bkg");
		}
		if (divID != 17) {
			// Reloads the current division, because the block above may have replaced div with the
			// lower neighbour.
			div = DataStorage.Divisions[divID];
			// Points to the upper bound. For example, PointsMax 1500 with rating 1150 gives 350,
			// formatted by Helper.Signed.
			this.GetChild<Text>("txt_rating_plus").text = Helper.Signed(div.PointsMax - DataStorage.UserProgress.Rating);
			int divMinID = this.GetDivNear(divID, 1);
			div = DataStorage.Divisions[divMinID];
			this.GetChild<Text>("txt_rank2").text = Lang.Get(div.League) + " " + Lang.Get(div.Name);
			this.GetChild<Text>("txt_wood2").text = div.BonusWood.ToString();
			this.GetChild<Text>("txt_stone2").text = div.BonusStone.ToString();
			this.GetChild<Text>("txt_gold2").text = div.BonusGold.ToString();
			this.GetChild<Image>("ico_league2").sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
			this._infos[2].sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon + "_bkg");
		}
	}

	/// <summary>
	/// Returns the ID of the first division, in dictionary order, whose range straddles the current
	/// one's PointsMax when dir &gt; 0, or its PointsMin otherwise. For example, with a current
	/// range of 1000–1500, a 1400–2000 division is picked upward because 1400 &lt; 1500 &lt; 2000.
	/// An upward search with no match falls through to the downward search, and 0 is returned when
	/// neither finds one.
	/// </summary>
	private int GetDivNear(int cur, int dir) {
		DivisionModel model = DataStorage.Divisions[cur];
		if (dir > 0) {
			foreach (DivisionModel divisionModel in DataStorage.Divisions.Values) {
				if (divisionModel.PointsMin < model.PointsMax && divisionModel.PointsMax > model.PointsMax) {
					return divisionModel.ID;
				}
			}
		}
		foreach (DivisionModel divisionModel in DataStorage.Divisions.Values) {
			if (divisionModel.PointsMin < model.PointsMin && divisionModel.PointsMax > model.PointsMin) {
				return divisionModel.ID;
			}
		}
		return 0;
	}

	private void OnCompleteDivision(JSONNode answer) {
		JSONArray res = answer.GetArray("Rating");
		if (res.Count > 0) {
			this.StartCoroutine(this.GenerateItems(res));
		}
	}

	/// <summary>
	/// Reads only the first group of the answer and sorts its records by descending rating. It then
	/// fills rows with 1-based ranks, waiting 0.05 s between rows so they appear one after another.
	/// </summary>
	private IEnumerator GenerateItems(JSONArray answer) {
		List<RatingRecordItem> table = new List<RatingRecordItem>();
		JSONArray group0 = answer[0].AsArray;
		for (int i = 0; i < group0.Count; i++) {
			RatingRecordItem record = new RatingRecordItem();
			record.Setup(group0[i]);
			table.Add(record);
		}
		// Subtraction comparer: the highest Rating comes first.
		table.Sort((x, y) => y.Rating - x.Rating);
		int i2 = 0;
		while (i2 < table.Count) {
			RatingPlayerItem cell;
			if (i2 >= this._items.Count) {
				// A new cell is cloned only when the pool has run out.
				cell = Helper.Clone<RatingPlayerItem>(this._sampleItem, null);
				this._items.Add(cell);
			} else {
				cell = this._items[i2];
			}
			cell.gameObject.SetActive(true);
			cell.Setup(table[i2], i2 + 1);
			yield return new WaitForSeconds(0.05f);
			i2++;
		}
		// Hides leftover cells from a longer earlier fill.
		while (i2 < this._items.Count) {
			this._items[i2].gameObject.SetActive(false);
			i2++;
		}
		yield break;
	}

	public override void OnBtnClick(Button btn) {
		if (btn.name == "btn_info") {
			this.ShowInfo();
		} else if (btn.name == "btn_division") {
			this.ShowDivision();
		} else {
			base.OnBtnClick(btn);
		}
	}
}
