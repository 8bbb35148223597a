/*
 * Shows a found PvP opponent from the JSON in BattleScreensManager.PvpCrew: name, rating change,
 * energy cost, skip price and crew. While filling the captain and five crew slots it also rebuilds
 * DataStorage.EnemyUnits and EnemyAbilities for later use. Slot taps open unit info by an index
 * that matches the Idx stored on each enemy unit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using utils;

class PvpInfo : GuiScreen
{
    JSONNode _answer;

    Text _rating;
    Text _energy;
    Text _price;
    CrewItem _capitan;
    readonly List<CrewItem> _crewItems = new List<CrewItem>();

    protected override void OnStart()
    {
        base.OnStart();
        _rating = GetChild<Text>("txt_rating_val");
        _energy = GetChild<Text>("txt_price_energy");
        _price = GetChild<Text>("txt_price_val");
		_capitan = GetChild<CrewItem>("captain");
		_capitan.OnChangeState += OnInfo;
		for (var i = 0; i < 5; i++)
		{
		    _crewItems.Add(GetChild<CrewItem>("crew_item" + i));
		    _crewItems[i].OnChangeState += OnInfo;
		}
    }

    /// <summary>
    /// The index is slot position plus one. The captain is not in _crewItems, so IndexOf gives -1
    /// and it maps to 0; crew_item2 maps to 3. These match the Idx values set in OnFoundOpponent.
    /// </summary>
    void OnInfo(CrewItem crewItem)
    {
        if (crewItem.UnitModel != null)
            _manager.SwitchScreen("unit_info enemy " + (_crewItems.IndexOf(crewItem) + 1));
    }

    public override void OnShow()
    {
        base.OnShow();
        GetNode("tab_rating").SetActive(false);
        OnFoundOpponent(BattleScreensManager.PvpCrew);
    }

    void OnFoundOpponent(JSONNode answer)
    {
        _answer = answer;
        _manager.BaseScreen().SetRibbonKey(_answer.GetKey("Name"));
        DataStorage.UserRes.Update(_answer["UserRes"]);
        var reward = _answer["Reward"];
        // For WinRating 15 and LoseRating 10 this shows "+15" followed by "(10)" in red.
        _rating.text = string.Format("+{0}<color=red>({1})</color>", reward.GetInt("WinRating"), reward.GetInt("LoseRating"));

        _energy.text = _answer.GetInt("Energy").ToString();
        DataStorage.EnemyUnits = new List<UserData.UserUnit>();
        var crew = _answer.GetArray("EnemyCrew");
		var crewIdx = 0;
		// Reads at most 6 crew entries. A hero goes to the captain slot with Idx 0, and others
		// fill up to 5 slots with Idx 1 to 5. Once entries run out, the remaining slots have their
		// icons hidden.
		for (var i = 0; i < 6; i++)
		{
		    if (i < crew.Count)
		    {
				var model = DataStorage.Units[crew[i].GetInt("CrewID")];
        		if (model.UnitType == StaticData.UnitType.Hero)
				{
					_capitan.Setup(model, 0);
					DataStorage.EnemyUnits.Add(new UserData.UserUnit
		            {
		                Cloth = crew[i].GetInt("Cloth"),
		                MainHand = crew[i].GetInt("MainHand"),
		                OffHand = crew[i].GetInt("OffHand"),
                        Pet = crew[i].GetInt("Pet"),
                        PetActiveSkin = crew[i].GetInt("PetActiveSkin"),
		                Model = model,
		                Idx = 0
		            });
					
					// Replaced on every hero entry. All abilities belong to unit 0, the captain.
					DataStorage.EnemyAbilities = new List<UserData.HeroAbility>();
					var abilities = _answer.GetArray("Ability");
					for (var j = 0; j < abilities.Count; j++)
					{
						DataStorage.EnemyAbilities.Add(new UserData.HeroAbility
						{
							Ability = abilities[j].AsInt,
							UnitIdx = 0
						});
					}
				}
				else if (crewIdx < 5) //not hero
				{
					// crewIdx is incremented before the unit is built, so the first non-hero gets
					// Idx 1, matching OnInfo.
					_crewItems[crewIdx++].Setup(model, 0);
					DataStorage.EnemyUnits.Add(new UserData.UserUnit
		            {
		                Cloth = crew[i].GetInt("Cloth"),
		                MainHand = crew[i].GetInt("MainHand"),
		                OffHand = crew[i].GetInt("OffHand"),
                        Pet = crew[i].GetInt("Pet"),
                        PetActiveSkin = crew[i].GetInt("PetActiveSkin"),
		                Model = model,
		                Idx = crewIdx
		            });
		        }
		    }
		    else if (crewIdx < 5)
		        _crewItems[crewIdx++].HideIcon();
		}

        _price.text = _answer.GetKey("NextPrice");
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name.StartsWith("btn_start"))
        {
            // The cost is parsed back from the displayed energy text, so it must stay numeric.
            if (DataStorage.UserRes.GetEnergy() < Helper.Parse(_energy.text))
                _manager.SwitchScreen("not_enought_energy");
        }
        else if (btn.name.StartsWith("btn_skip"))
        {
            // The skip price likewise comes from the NextPrice text and is checked against Gold.
            var skip = Helper.Parse(_price.text);
            if (DataStorage.UserRes.Gold < skip)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, skip, 0);
            }
            else
            {
                _manager.MoveScreenBack();
            }
        }
        else
            base.OnBtnClick(btn);
    }
}
