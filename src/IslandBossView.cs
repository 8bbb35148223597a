/*
 * Shows the current big boss on the island. Start waits for boss data and CharactersStorage, finds
 * the Boss crew entry for the user's boss, and keeps this object active only when its name equals
 * that unit's Prefub. The loaded view is parented here, set neutral, and replays idle_sp on a
 * timer; an OctopusView also receives its minions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class IslandBossView : ExtMonoBeh
{
    UnitView _view;
    StaticData.UnitModel _boss;
    /// <summary>
    /// Seconds until the next idle_sp; -1 means there is no view yet, which is why Update checks
    /// against -0.5.
    /// </summary>
    float _unitNextAnimDelay = -1f;

    IEnumerator Start()
    {
        while (DataStorage.UserBoss == null || CharactersStorage.Instance == null)
            yield return new WaitForSeconds(0.1f);

        if (Tutorial.Instance.IsMainTutorial == false)
        {
            var bossId = DataStorage.UserBoss.Boss.ID;
            foreach (var crew in DataStorage.BigBossCrew.Values)
            {
                if (crew.Boss == bossId && crew.Type == StaticData.BigBossCrewType.Boss)
                {
                    _boss = DataStorage.Units[crew.Unit];
                    gameObject.SetActive(name == _boss.Prefub);
                    if (gameObject.activeSelf)
                        LoadView();
                    break;
                }
            }
        }
    }

    void LoadView()
    {
        CharactersStorage.Instance.Instantiate(_boss, OnLoad);
    }

    void OnLoad(UnitView unitView)
    {
        _view = unitView;
        _view.transform.SetParent(transform);
        _view.transform.localPosition =  Vector3.zero;
        _view.transform.localRotation = Quaternion.identity;
        _view.SetUnitType(StaticData.UnitType.None, 0, Team.Neutral);

        _unitNextAnimDelay = _view.PlayAnim("idle_sp", 0.3f) + 1f;
        if (_view is OctopusView)
        {
            var bossId = DataStorage.UserBoss.Boss.ID;
            foreach (var crew in DataStorage.BigBossCrew.Values)
            {
                // Copied on each iteration, so each load callback gets its own minion position.
                var pos = crew.Position;
                if (crew.Boss == bossId && crew.Type == StaticData.BigBossCrewType.Minion)
                {
                    CharactersStorage.Instance.Instantiate(DataStorage.Units[crew.Unit], (UnitView view) =>
                    {
                        _view.AddMinion(view, pos);
                        view.SetUnitType(StaticData.UnitType.None, 0, Team.Neutral);
                    });
                }
            }
        }
    }
    
    void Update()
    {
        if (_view != null && _unitNextAnimDelay > -0.5f)
        {
            _unitNextAnimDelay -= Time.deltaTime;
            if (_unitNextAnimDelay < 0f)
            {
                // The next replay comes 4.5 seconds after the value PlayAnim returns; the first
                // one came 1 second after it.
                _unitNextAnimDelay = _view.PlayAnim("idle_sp", 0.3f) + 4.5f;
            }
        }
    }
}
