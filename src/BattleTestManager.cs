/*
 * Runs a test battle in the scene. On the first frame after data loads, it builds a
 * BattleController with two or three units from prefabs set in the inspector, and then drives them
 * every frame. Update applies the time scale and processes the command queue. It then either fully
 * updates units 1 and 2 or refreshes only their environment and view, depending on flags that the
 * UI toggles. Public handlers let UI buttons fire unit 1's abilities and attacks against unit 2,
 * and they log the damage dealt.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using StaticData;


/// <summary>
/// Юнит-тест боёвки
/// </summary>
class BattleTestManager : ExtMonoBeh
{
    BattleController _battle;
    UnitController _unit1;
    UnitController _unit2;
    UnitController _unit3;
    BattleField _field;

    /// <summary>
    /// While false, the unit's DoUpdate(_battle) is skipped and only its environment and view are
    /// refreshed.
    /// </summary>
    bool _updateOne = false;
    bool _updateTwo = false;

    /// <summary>
    /// UI entries for unit 1's abilities, matched by index. CreateBattle needs at least as many
    /// entries as unit 1 has abilities.
    /// </summary>
    public List<UnitItemForCharacterTest> ListAbils = new List<UnitItemForCharacterTest>();

    public GameObject Character1;
    public int Level1 = 1;
    public int MainHand1;
    public int Armor1;

    [Space(10)]
    public GameObject Character2;
    public int Level2 = 1;

    [Space(10)]
    public GameObject Character3;
    public int Level3 = 1;
    public Team Team3 = Team.Enemy;

    [Range(0.01f, 1)]
    [Space(10)]
    public float TimeScale = 1;
    Tutorial _tutorial = new Tutorial();
    

    void Awake()
    {
    }

    void Update()
    {
        // Applied every frame, so changing TimeScale in the inspector takes effect at once.
        Time.timeScale = TimeScale;
        // The command queue runs even before data has loaded.
        CommandsQueue.DoUpdate();

        if (!DataLoader.IsLoaded)
            return;

        // The battle is created only once. If Character1 or Character2 is unassigned, it stays
        // empty and the unit fields stay null, so nothing else is updated.
        if (_battle == null)
            CreateBattle();

        if (_unit1 != null) {
            _battle.GetShip(Team.PLayer).DoUpdate();
            if (_updateOne) 
                _unit1.DoUpdate(_battle);
            else {
                _unit1.DoUpdateEnv();
                // The view is refreshed with a fresh, empty buff list.
                _unit1.View.DoUpdate(10000, _unit1.Model, new BuffList());
            }
        }
        if (_unit2 != null) {
            _battle.GetShip(Team.Enemy).DoUpdate();
            if (_updateTwo) 
                _unit2.DoUpdate(_battle);
            else {
                _unit2.DoUpdateEnv();
                _unit2.View.DoUpdate(10000, _unit2.Model, new BuffList());
            }
        }
        if (_unit3 != null) {
            _unit3.DoUpdateEnv();
            _unit3.View.DoUpdate(10000, _unit3.Model, new BuffList());
        }
        if (_battle != null)
            _battle.UpdateEnv();
    }

    void CreateBattle()
    {
        _battle = new BattleController();
        // Registered before the character check, so the screens get a controller even when no
        // units are created.
        BattleScreensManager.Controller = _battle;
        if (Character1 == null || Character2 == null)
            return;
        BattleScreensManager.TestRun = true;
        var bd = new BattleData();
        bd.UserCrew = new List<CrewModel>();
        bd.EnemyCrew = new List<CrewModel>();
        // Ids 500, 501 and 502 are used right after Load to fetch the units back from their teams.
        // Prefab GameObject names are matched against the models' Prefub field.
        AddUnit(bd, Character1.name, Level1, Team.PLayer, 500, MainHand1, Armor1);
        AddUnit(bd, Character2.name, Level2, Team.Enemy, 501, 0, 0);
        if (Character3 != null)
            AddUnit(bd, Character3.name, Level3, Team3, 502, 0, 0);
        _battle.Load(bd, null);
        _unit1 = _battle.PlayerTeam.GetUnit(500);
        _unit1.View.SetUnitType(UnitType.None, Level1, Team.PLayer);
        _unit2 = _battle.EnemyTeam.GetUnit(501);
        _unit2.View.SetUnitType(UnitType.None, Level2, Team.Enemy);
        // Moves the enemy to a fixed spot, which unit 1 then turns to face.
        _unit2.Position = new Vector3(-8, 0, -3);
        Camera.main.GetComponent<CharactersTest>().LoadUnit(_unit1.View);

        // Heroes and units without abilities get the test hero abilities added.
        if(_unit1.GetAbilities().Count == 0 || _unit1.Model.UnitType == UnitType.Hero)
            _unit1.TestAddHeroAbilities();
        var abilities = _unit1.GetAbilities();
        for (int i = 0; i < abilities.Count; i++) {
            // Throws if unit 1 has more abilities than ListAbils has entries.
            ListAbils[i].gameObject.SetActive(true);
		    ListAbils [i].txt_btn.text = abilities [i].Model.Title;
        }

        _unit1.SetUserTarget(_unit2);
        _unit1.SetTestOffhandTarget(_unit2);
        _unit1.View.FullRotateTo(_unit2.Position);
        _unit2.SetUserTarget(_unit1);
        _unit1.StartLive();
        _unit2.StartLive();
        if(Character3 != null) {
            // The third unit targets whichever of the first two units is on the other team.
            _unit3 = Team3 == Team.PLayer ? _battle.PlayerTeam.GetUnit(502) : _battle.EnemyTeam.GetUnit(502);
            _unit3.View.SetUnitType(UnitType.None, Level3, Team3);
            _unit3.Position = new Vector3(-7, 0, -5);
            _unit3.SetUserTarget(Team3 == Team.PLayer ? _unit2 : _unit1);
            _unit3.StartLive();
        }
    }

    void AddUnit(BattleData bd, string prefab, int level, Team team, int idx, int mainHand, int cloth)
    {
        // Prefers a model that matches both prefab and level, and otherwise takes the first model
        // with that prefab. If none matches, model stays null.
        var model = DataStorage.Units.Values.FirstOrDefault(x => x.Prefub == prefab && x.Level == level);
        if (model == null)
            model = DataStorage.Units.Values.FirstOrDefault(x => x.Prefub == prefab);
        var uu = new UserData.UserUnit {
            Model = model,
            Ship = 1,
            Idx = idx,
            Pos = 419,
            MainHand = mainHand,
            Cloth = cloth
        };
        // Any team other than Enemy goes into the user crew.
        if (team == Team.Enemy) {
            bd.EnemyCrew.Add(new CrewModel(uu));
        }
        else {
            bd.UserCrew.Add(new CrewModel(uu));
        }
    }

	public void OnAbilityClick(string aName)
	{
		// Every ability whose title matches is triggered, not only the first.
		var Abils = _unit1.GetAbilities();
		for (int i = 0; i < Abils.Count; i++)
		{
			if (Abils[i].Model.Title == aName) 
			{
                // Each matching ability is reset and unit 1's effects are stopped before the
                // ability is fired.
                Abils[i].Reset();
                _unit1.View.StopFx();
                if (Abils[i].Model.AbilityType == AbilityType.Active)
                    Abils[i].DoUpdate(_battle, _unit1, _unit1.View.GetAnimDelay(Abils[i].Model.Animation));
                else if (Abils[i].Model.AbilityType == AbilityType.Attack) {
                    // For attack abilities, the passive chance is set to 1 for one main-hand
                    // attack and restored afterwards.
                    var chance = Abils[i].Model.PassiveChance;
                    Abils[i].Model.PassiveChance = 1;
                    var old = _unit1.DoesDamage;
                    _unit1.TestMainhandAttack();
                    // The logged value is the increase in DoesDamage across the attack.
                    Debug.Log("Dmg:" + (_unit1.DoesDamage - old));
                    Abils[i].Model.PassiveChance = chance;
                }
                else
                    _unit1.UseAbility(Abils[i]);
			}
		}
	}

    public void SwitchUpdateForOne()
    {
        // Switches unit 1 between full updates and view-only updates.
        _updateOne = !_updateOne;
    }

    public void SwitchUpdateForTwo()
    {
        _updateTwo = !_updateTwo;
    }

    public void MainAttack()
    {
        var old = _unit1.DoesDamage;
        _unit1.TestMainhandAttack();
        Debug.Log("Dmg:" + (_unit1.DoesDamage - old));
    }

    public void OffhandAtack()
    {
        _unit1.TestOffhandAttack();
    }
}
