/*
 * Runs one battle between the player and enemy TeamController instances: it loads both crews,
 * advances them each frame, applies delayed support impacts, routes AOE and aura events between
 * the teams, and decides the winner. With no arena set it applies player input directly. In arena
 * mode it pushes input as JSON messages through Server.Instance and acts on messages read back in
 * ParseNetData. Those messages are ordered by a step counter that DoFixedUpdate advances. Load
 * must run before Start, and Start before any unit acts. OnFinish fires at most once per battle
 * because it is cleared after each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants;
using StaticData;
using UnityEngine;
using UserData;
using Random = UnityEngine.Random;
using utils;

internal class BattleController : IPlace
{
    /// <summary>
    /// Static, so every BattleController shares these coefficients; each Load overwrites them with
    /// stored constants clamped to at least 0.1.
    /// </summary>
    public static float UnitsSpeed = 1;
    public static float UnitsDamage = 1;

    private readonly TeamController _player = new TeamController(Team.PLayer);
    private readonly TeamController _enemy = new TeamController(Team.Enemy);
    /// <summary>
    /// Grows by the unit counts returned from each team's Load and divides the special idle
    /// interval in UpdateSpecialIdle.
    /// </summary>
    private int _numUnits=1; // add 1 for non issue with division zero
    private Vector3 _position;
    private Vector3 _enemyShipPos;
    private bool _isStarted;
    private BattleField _field;
    public Action<bool> OnFinish;

    /// <summary>
    /// Counts fixed updates in a started arena battle; incoming messages carry a Step that is
    /// compared against it.
    /// </summary>
    private int _curUpdateStep;
    private bool _isPaused = false;
    private Dictionary<int, int> _syncHpData;
    private Dictionary<int, Vector3> _syncPosData;
    /// <summary>
    /// Holds a single message whose Step is ahead of _curUpdateStep; ParseNetData keeps re-reading
    /// it before anything new from the server until the local step catches up.
    /// </summary>
    private JSONNode _queue = null;
    /// <summary>
    /// Set once the end-of-battle result has been pushed; it blocks a second result message and
    /// pushes the next health sync a million seconds away.
    /// </summary>
    private bool _waitArenaResult = false;

    /// <summary>
    /// Seconds until the next random special idle animation while the battle has not started; the
    /// first one plays after 2 seconds.
    /// </summary>
    private float _specialIdleTimer = 2f;
    /// <summary>
    /// Seconds until the next health sync message; it is only counted down in a started arena
    /// battle.
    /// </summary>
    private float _syncHealth = 1f;
    /// <summary>
    /// Both teams report AOE checks and auras to the same handlers, which pick the receiving team
    /// from the attacker's side.
    /// </summary>
    public BattleController()
    {
        _player.OnCheckAoe += OnCheckAoe;
        _player.OnApplyAura += OnApplyAura;

        _enemy.OnCheckAoe += OnCheckAoe;
        _enemy.OnApplyAura += OnApplyAura;
    }

    public UnitController Hero
    {
        get { return _player.Hero; }
    }

    public UnitController EnemyHero
    {
        get { return _enemy.Hero; }
    }

    public TeamController PlayerTeam
    {
        get { return _player; }
    }

    public TeamController EnemyTeam
    {
        get { return _enemy; }
    }

    /// <summary>
    /// Support impacts waiting for their delay to run out; UpdateDelayedForTeam applies them and
    /// Update or UpdateEnv then removes the ones that have gone below zero.
    /// </summary>
    private readonly List<DelayedBattleImpacs> _delayedImpacts = new List<DelayedBattleImpacs>();
    /// <summary>
    /// Scratch list for one PushingUnits call: every unit already moved, so that none is pushed
    /// twice and the recursion ends.
    /// </summary>
    private readonly List<UnitController> _pushed = new List<UnitController>();

    /// <summary>
    /// Must run before Start. It loads both crews onto the field and counts their units. The battle
    /// Position is taken from the player ship spot, or the origin when no field is given.
    /// </summary>
    public void Load(BattleData data, BattleField field)
    {
        UnitsSpeed = DataStorage.GetConstant("UnitsSpeedCoef", 1);
        UnitsSpeed = Mathf.Max(UnitsSpeed, 0.1f);
        UnitsDamage = DataStorage.GetConstant("UnitsDamageCoef", 1);
        UnitsDamage = Mathf.Max(UnitsDamage, 0.1f);
        _field = field;
        _numUnits+= _player.Load(data.UserCrew, _field);
        _numUnits+= _enemy.Load(data.EnemyCrew, _field);
        _position = _field != null ? _field.GetShipPos(Team.PLayer).position : Vector3.zero;

        if (field != null)
        {
            field.RotateUnits();
        }
    }

    public void OnTrapActivate(TrapController trap)
    {
        _player.ProceesTrapActivate(trap);
        _enemy.ProceesTrapActivate(trap);
    }

    /// <summary>
    /// Resets the arena step counter to 0, so Step values in messages count from this call.
    /// </summary>
    public void Start()
    {
        _isStarted = true;
        _curUpdateStep = 0;
        _player.Start();
        _enemy.Start();
    }

    /// <summary>
    /// With 1 + 9 + 9 = 19 units the interval is 38 / 19 = 2 seconds, so bigger battles play idles
    /// more often. A SyncRand value below 50 picks the player team, anything else the enemy team.
    /// </summary>
    private void UpdateSpecialIdle()
    {
        _specialIdleTimer -= Time.deltaTime;
        if (_specialIdleTimer < 0)
        {
            _specialIdleTimer = 38f / _numUnits;
            if (Helper.SyncRand(0, 100) < 50)
            {
                _player.PlayRandomSpecialIdle();
            }
            else
            {
                _enemy.PlayRandomSpecialIdle();
            }
        }
    }

    /// <summary>
    /// Pausing stops every living unit once. Unpausing only clears the flag, and Update returns at
    /// once while the flag is set.
    /// </summary>
    public bool Pause
    {
        get { return _isPaused; }
        set
        {
            _isPaused = value;
            if (_isPaused)
            {
                foreach (var p in _player.GetUnit())
                {
                    if (!p.IsDead) p.Stop();
                }
                foreach (var p in _enemy.GetUnit())
                {
                    if (!p.IsDead) p.Stop();
                }
            }
        }
    }

    /// <summary>
    /// The player team is searched first, so if both teams held the same crew id, the player unit
    /// would be returned.
    /// </summary>
    public UnitController GetUnitByCrewId(int crewId)
    {
        var unit = _player.GetUnit(crewId);
        if (unit == null) unit = _enemy.GetUnit(crewId);
        return unit;
    }

    /// <summary>
    /// Handles one in-game message. Messages without a User are ignored. A message from a future
    /// step is parked in _queue and nothing else is done. A message whose User has no unit is
    /// dropped after the queue is cleared.
    /// </summary>
    private void ParseIngameData(string what, JSONNode data)
    {
        var uid = data.GetInt("User", 0);
        if (uid == 0)
            return;
        // Example: with _curUpdateStep at 40, a message for step 42 waits in _queue and is
        // processed on the first ParseNetData call after the counter reaches 42.
        var step = data.GetInt("Step", 0);
        if (step > _curUpdateStep)
        {
            if (_queue == null)
                _queue = data;
            return;
        }
        // Reaching this point means the message is due, so any parked copy is released and the
        // while loop in ParseNetData can go on.
        _queue = null;

        var unit = GetUnitByCrewId(uid);
        if (unit == null)
        {
            return;
        }
        if (what == "set_target")
        {
            var target = data.GetInt("Target", 0);
            unit.SetUserTarget(GetUnitByCrewId(target));
        }
        else if (what == "use")
        {
            var to = data.GetArray("To");
            var victim = data.GetInt("Target", 0);
            var ttarget = new Vector3(to[0].AsFloat, to[1].AsFloat, to[2].AsFloat);
            UnitController utarget = (victim > 0) ? GetUnitByCrewId(victim) : null;

            var ability = unit.GetAbility(data.GetInt("Action", 0));
            unit.UseAbility(ability, ttarget, utarget);
        }
        else if (what == "sync" && step > _curUpdateStep - 5)
        {
            // Sync data is only applied when its step is at most four behind: at step 100, steps
            // 96 to 100 pass the step > 95 test. Each entry carries a crew id, an hp value and a
            // three-float pos array.
            var sdata = data.GetArray("ar");
            for (int i = 0; i < sdata.Count; i++)
            {
                var u = GetUnitByCrewId(sdata[i].GetInt("crew", 0));
                // The local Hero is skipped, so sync messages never overwrite its health or
                // position.
                if (u == null || u.IsDead || u == Hero)
                    continue;

                var hp = sdata[i].GetInt("hp", 0);
                // A unit whose synced health is zero or less is killed here rather than waiting
                // for its own update.
                u.SyncHealth(hp);
                if (u.Health <= 0)
                {
                    u.Die();
                }
                var pos = sdata[i].GetArray("pos");
                u.SyncPos(new Vector3(pos[0].AsFloat, pos[1].AsFloat, pos[2].AsFloat));
            }
        }
        else if (what == "move")
        {
            var to = data.GetArray("To");
            unit.UserMoveTo(new Vector3(to[0].AsFloat, to[1].AsFloat, to[2].AsFloat));
        }
    }

    /// <summary>
    /// Drains server messages until none remain, or stops early when one is parked for a later
    /// step. Ready marks a unit as arena-ready, What routes to ParseIngameData, and Rewards is
    /// handed to the arena_result screen if that screen exists.
    /// </summary>
    private void ParseNetData()
    {
        while (Server.Instance.HaveData || _queue != null)
        {
            // The parked message is tried before reading any new one, so messages are applied in
            // arrival order.
            var data = _queue?? Server.Instance.GetData();
            var ready = data.GetInt("Ready", 0);
            if (ready > 0)
            {
                var unit = GetUnitByCrewId(ready);
                if (unit != null)
                    unit.ArenaReady = true;
            }
            var what = data.GetKey("What", string.Empty);
            if (!string.IsNullOrEmpty(what))
            {
                ParseIngameData(what, data);
                // Stops reading so that later messages are not applied ahead of the parked one.
                if (_queue != null) return;
            }

            var rewards = data["Rewards"];
            if (rewards != null)
            {
                var resultScreen = ScreenManager.Instance.GetScreen("arena_result") as ResultArena;
                if (resultScreen != null)
                    resultScreen.Answer = rewards;
            }
        }
    }
    
    /// <summary>
    /// Per-frame driver, and the order matters. It reads network input first, then the pre-start
    /// idle or health sync, then the end-of-battle check. The regular update after that runs the
    /// enemy team before the player team.
    /// </summary>
    public void Update()
    {
        if (_isPaused)
            return;

        // Lowered every unpaused frame with no floor, so it can go far below zero.
        GlobalCooldown -= Time.deltaTime;

        // Network messages are read only while at least one team still has health.
        if (BattleScreensManager.Arena != null)
        {
            Server.Instance.DoUpdate();
            if ((PlayerTeam.Health > 0) || (EnemyTeam.Health > 0))
            {
                ParseNetData();
            }
        }

        if (!_isStarted)
        {
            UpdateSpecialIdle();
            // An arena battle starts by itself once the UnixTimeStamp clock is more than 20 past
            // ArenaStartTimer, even if no Start call came from elsewhere.
            if (BattleScreensManager.Arena != null && (BattleScreensManager.ArenaStartTimer + 20) < UnixTimeStamp.TimeStamp)
            {
                Start();
            }
        }
        else if (BattleScreensManager.Arena != null)
        {
            // Each sync sends the health JSON of both teams as one ar array, with a comma only
            // when both parts are non-empty.
            _syncHealth -= Time.deltaTime;
            if (_syncHealth < 0f)
            {
                // The next sync comes 0.9 to 1.9 seconds later. After the result is sent, the
                // extra 1000000 keeps further syncs from being sent.
                _syncHealth = 0.8f + Random.Range(0.1f, 1.1f) + ((_waitArenaResult) ? 1000000 : 0);
                var playerHealth = PlayerTeam.GetHealthJson();
                var enemyHealth = EnemyTeam.GetHealthJson();
                var json = ",\"ar\":[" + playerHealth;
                if (!string.IsNullOrEmpty(playerHealth) && !string.IsNullOrEmpty(enemyHealth))
                    json += ",";
                json += _enemy.GetHealthJson() + "]";

                Server.Instance.Push("{\"What\":\"sync\"," + NetUser + json + "}");
            }
        }

        // The end-of-battle branch only runs when the enemy team has units; otherwise the regular
        // update runs.
        if (_enemy.UnitCount != 0)
        {
            // While either team is dead, only the dead teams are updated. Delayed impacts and the
            // living team are frozen until a result is reached.
            if (_player.IsDead || _enemy.IsDead)
            {
                if (_enemy.IsDead)
                    _enemy.DoUpdate(this);
                if (_player.IsDead)
                    _player.DoUpdate(this);
                // A side is finished only when it is dead both locally and by IsServerDead. In an
                // arena this sends the result once the battle has started. Outside an arena it
                // calls OnFinish and clears it so it cannot fire again.
                if (OnFinish != null && _enemy.IsDead && _enemy.IsServerDead())
                {
                    if (BattleScreensManager.Arena != null)
                    {
                        if (!_waitArenaResult && _isStarted)
                            SendArenaResultInfo(true);
                    }
                    else
                    {
                        OnFinish(true);
                        OnFinish = null;
                    }
                }
                if (OnFinish != null && _player.IsDead && _player.IsServerDead())
                {
                    if (BattleScreensManager.Arena != null)
                    {
                        if (!_waitArenaResult && _isStarted)
                            SendArenaResultInfo(false);
                    }
                    else
                    {
                        OnFinish(false);
                        OnFinish = null;
                    }
                }
                // Skips the regular update and the removal of expired delayed impacts for this
                // frame.
                return;
            }
        }
        // Player-side delayed impacts land before the enemy team updates, and enemy-side ones land
        // before the player team updates.
        UpdateDelayedForTeam(Team.PLayer);
        _enemy.DoUpdate(this);
        // If the enemy dies during its own update, the player team gets Victory and this frame
        // skips both its update and the enemy-side delayed impacts.
        if (_enemy.UnitCount > 0 && _enemy.IsDead)
        {
            _player.Victory();
        }
        else
        {
            UpdateDelayedForTeam(Team.Enemy);
            _player.DoUpdate(this);
        }
        // Drops every impact whose delay went below zero, so each one is applied exactly once by
        // UpdateDelayedForTeam.
        _delayedImpacts.RemoveAll(x => x.Delay < 0);
        if (_player.IsDead)
        {
            _enemy.Victory();
        }
    }

    public void UpdateEnv()
    {
        UpdateDelayedForTeam(Team.PLayer);
        UpdateDelayedForTeam(Team.Enemy);
        _delayedImpacts.RemoveAll(x => x.Delay < 0);
    }

    /// <summary>
    /// Advances the step only in a started arena battle; this is the clock used to schedule
    /// incoming messages.
    /// </summary>
    public void DoFixedUpdate()
    {
        if (_isStarted && BattleScreensManager.Arena != null)
        {
            _curUpdateStep++;
        }
    }

    /// <summary>
    /// Sends the End message once and sets _waitArenaResult, which also stops health syncs.
    /// </summary>
    private void SendArenaResultInfo(bool playerWin)
    {
        _waitArenaResult = true;
        // Winner is 1 when the player team won and 2 otherwise.
        var data = ",\"Winner\":" + (playerWin ? "1" : "2");
        var texp = ",\"TeamExp\":";
        texp += _enemy.GetExpForKill();
        texp += _player.GetExpForKill();
        var playerPoints = _player.GetPointsJson();
        var enemyPoints = _enemy.GetPointsJson();

        // Points holds the player entries first and then the enemy entries, joined with a comma
        // only when both are non-empty.
        var points = ",\"Points\":[" + playerPoints;
        if (!string.IsNullOrEmpty(playerPoints) && !string.IsNullOrEmpty(enemyPoints))
            points += ",";
        points += _enemy.GetPointsJson() + "]";

        Server.Instance.Push("{\"End\":{" + NetUser + data + texp + points +"}}");
    }

    #region ApplyImpacts
    private void ProcessAoeSector(BattleImpact impact, Team attacker, Vector3 from, float delay)
    {
        if (attacker == Team.PLayer)
            _enemy.ProcessAoeSector(impact, from, delay);
        else
            _player.ProcessAoeSector(impact, from, delay);
    }

    private void ProcessAoeLine(BattleImpact impact, Team attacker, Vector3 from, float delay)
    {
        if (attacker == Team.PLayer)
            _enemy.ProcessAoeLine(impact, from, delay);
        else
            _player.ProcessAoeLine(impact, from, delay);
    }

    private void ProcessAoeCircle(BattleImpact impact, Team attacker, Vector3 from, float delay)
    {
        if (attacker == Team.PLayer)
            _enemy.ProcessAoeCircle(impact, from, delay);
        else
            _player.ProcessAoeCircle(impact, from, delay);
    }

    /// <summary>
    /// Routes each AOE impact to the team opposite the attacker. Impacts with no AOE damage and a
    /// radius that Helper.IsEqual treats as 0 with the 1f argument are skipped.
    /// </summary>
    private void OnCheckAoe(List<BattleImpact> impacts, Team attacker, Vector3 from, float delay)
    {
        foreach (var impact in impacts)
        {
            if (impact.AoeDamage == 0 && Helper.IsEqual(impact.AoeRadius, 0, 1f))
                continue;

            // A friend-targeted source swaps the attacker side, so the Process methods, which hit
            // the team opposite the attacker, hit the caster's own team.
            var who = attacker;
            if (impact.Source != null && impact.Source.TargetType == StaticData.TargetType.Friend)
            {
                who = GetEnemyTeam(attacker);
            }

            if (impact.AoeTelegraphType == TelegraphType.Sector)
            {
                ProcessAoeSector(impact, who, from, delay);
            }
            else if (impact.AoeTelegraphType == TelegraphType.Line)
            {
                ProcessAoeLine(impact, who, from, delay);
            }
            else
            {
                ProcessAoeCircle(impact, who, from, delay);
            }
        }
    }
    #endregion
    #region Auras
    /// <summary>
    /// Enemy auras go to the team opposite the caster and Friend auras to the caster's own team;
    /// any other target type is ignored.
    /// </summary>
    private void OnApplyAura(BattleBuff aura, UnitController from)
    {
        if (aura.AuraTargetType == StaticData.TargetType.Enemy)
        {
            if (from.Team == Team.PLayer)
            {
                _enemy.ApplyAura(aura, from);
            }
            else
            {
                _player.ApplyAura(aura, from);
            }
        }

        if (aura.AuraTargetType == StaticData.TargetType.Friend)
        {
            if (from.Team == Team.PLayer)
            {
                _player.ApplyAura(aura, from);
            }
            else
            {
                _enemy.ApplyAura(aura, from);
            }
        }
    }
    #endregion

    public static Team GetEnemyTeam(Team team)
    {
        return team == Team.Enemy ? Team.PLayer : Team.Enemy;
    }

    /// <summary>
    /// Returns the units of the team opposite the given one; any value other than PLayer counts as
    /// the enemy side.
    /// </summary>
    public IEnumerable<UnitController> GetEnemyForTeam(Team team)
    {
        if (team == Team.PLayer)
            return _enemy.GetUnit();
        return _player.GetUnit();
    }

    public int GetTeamHealth(Team team)
    {
        return team == Team.Enemy ? _enemy.GetHealth() : _player.GetHealth();
    }

    private string NetUser
    {
        get
        {
            return "";
        }
    }

    /// <summary>
    /// Resolves a clicked view to a unit on either team. With a support, it applies it to a friend
    /// or an enemy according to the support's target type. Otherwise it sets the Hero's target.
    /// Returns true only when something was applied or sent.
    /// </summary>
    public bool SelectTarget(UnitView view, SupportController support = null)
    {
        var unit = _player.GetUnit(view);
        var enemy = _enemy.GetUnit(view);

        if (unit == null && enemy == null)//Cliked to noone
        {
            return false;
        }

        if (support != null)
        {
            if (support.Model.TargetType == StaticData.TargetType.Friend)
            {
                if (unit != null)
                {
                    support.ApplyToTarget(unit);
                    return true;
                }
            }
            else if (support.Model.TargetType == StaticData.TargetType.Enemy)
            {
                if (enemy != null)
                {
                    support.ApplyToTarget(enemy);
                    return true;
                }
            }
        }
        else if (Hero != null && !Hero.IsDead)
        {
            // In an arena only a set_target message is pushed; SetUserTarget is called by
            // ParseIngameData when that message is read back.
            if (BattleScreensManager.Arena != null)
            {
                // When Hero reports Team.Enemy, the unit found in the player team is used as the
                // target instead.
                if (Hero.Team == Team.Enemy)
                {
                    enemy = unit;
                }

                if (enemy != null)
                {
                    Server.Instance.Push("{\"What\":\"set_target\"," + NetUser +
                                                   ",\"Target\":" + enemy.CrewId + "}");
                    return true;
                }
            }
            else if (enemy != null)
            {
                Hero.SetUserTarget(enemy);
                return true;
            }
        }
        return false;
    }

    public void ActivateTrap(TrapController trap)
    {
        trap.Activate();
    }

    public int SupportCount
    {
        get { return _player.SupportCount; }
    }

    /// <summary>
    /// Lowered by Update every unpaused frame.
    /// </summary>
    public float GlobalCooldown {
        get;
        set;
    }

    public SupportController GetSupport(int idx)
    {
        
        return _player.GetSupport(idx);
    }

    public ShipController GetShip(Team team)
    {
        return team == Team.Enemy ? _enemy.Ship : _player.Ship;
    }

    #region Public API

    /// <summary>
    /// In an arena it only pushes a use message, and only after Start while the Hero lives. Outside
    /// an arena it clamps the point and calls both the Hero ability and UseSupport, each given
    /// whichever cast matches the action.
    /// </summary>
    public void UseBattleAction(IBattleAction action, Vector3 to, UnitController lineTarget = null)
    {
        if (BattleScreensManager.Arena != null)
        {
            if (_isStarted && !Hero.IsDead)
            {
                var ability = action as AbilityController;
                // Non-ability actions such as supports are sent with Action 0.
                var aid = 0;
                if (ability != null)
                    aid = ability.Model.ID;
                if (lineTarget != null)
                {
                    Server.Instance.Push("{\"What\":\"use\"," + NetUser +
                                         ",\"To\":" + Helper.Vec3ToJson(to) + ",\"Target\":" + lineTarget.CrewId +
                                         ",\"Action\":" + aid + "}");
                }
                else
                {
                    Server.Instance.Push("{\"What\":\"use\"," + NetUser +
                                                   ",\"To\":" + Helper.Vec3ToJson(to) + ",\"Target\":" + 0 +
                                                   ",\"Action\":" + aid + "}");
                }
            } 
        } else {
            // Needs a Hero and a field, because the clamp reads both.
            to = ClampTargetPointToBattleField(to);
            Hero.UseAbility(action as AbilityController, to, lineTarget);
            UseSupport(action as SupportController, to);
        }
    }

    /// <summary>
    /// Asks the support for its impacts and queues them. A support with several ammo gets one
    /// queued batch per shot. A single shot whose end delay is already below zero is applied at
    /// once.
    /// </summary>
    public void UseSupport(SupportController support, Vector3 target, float animApplyDelay = 0f)
    {
        if (support != null)       
        {
            target.y += 0.1f;
            float endDelay;
            AmmoView ammo;
            var impacts = support.ApplyToPoint(target, out endDelay, out ammo, animApplyDelay);
            endDelay += animApplyDelay;
            // Impacts are taken in chunks of 2 when the support deals damage and 1 otherwise, so
            // the list must hold at least AmmoCount times that many, or GetRange throws.
            if (support.Model.AmmoCount > 1)
            {
                // Example: AmmoCount 3, Damage 5 and endDelay 1 give chunks [0,1], [2,3] and [4,5]
                // landing at 1.1, 1.3 and 1.5 seconds.
                for (int i = 0, j=(support.Model.Damage > 0)? 2 : 1; i < support.Model.AmmoCount; i++)
                {
                    var impact = new DelayedBattleImpacs
                    {
                        Impacts = impacts.GetRange(i*j,j),
                        Attacker = support.Team,
                        Delay = endDelay + i * 0.2f + 0.1f,
                        Target = target,
                        Action = support,
                        Ammo = ammo
                    };
                    _delayedImpacts.Add(impact);
                }
            }
            else
            {
                var impact = new DelayedBattleImpacs
                {
                    Impacts = impacts,
                    Attacker = support.Team,
                    Delay = endDelay,
                    Target = target,
                    Action = support,
                    Ammo = ammo
                };
                // A negative delay is applied at once, because a queued entry would only fire
                // after another frame.
                if (endDelay < 0)
                {
                    ApplyImpacts(impact);
                }
                else
                {
                    _delayedImpacts.Add(impact);
                }
            }
        }
    }

    /// <summary>
    /// Counts down only the impacts owned by the given team and applies those whose delay went
    /// below zero. Removal is left to the caller because the list is being enumerated here.
    /// </summary>
    private void UpdateDelayedForTeam(Team team)
    {
        foreach (var impact in _delayedImpacts)
        {
            if (impact.Attacker != team)
                continue;
            impact.Delay -= Time.deltaTime;
            if (impact.Delay < 0)
            {
                ApplyImpacts(impact);
            }
        }
    }

    /// <summary>
    /// Builds four candidates with Helper.FoundEmptyPlace. Three start from the field's edge lines
    /// through pos and one from the last cell's corner. It returns the candidate nearest pos.
    /// </summary>
    private Vector3 CorrectSpawnPlace(Vector3 pos, UnitController unit)
    {
        var p0 = _field.GetPos(0);
        var p1 = _field.GetPos(_field.NumCells - 1);
        var v0 = Helper.FoundEmptyPlace(new Vector3(pos.x, pos.y, p0.z), pos, unit.Radius);
        var v1 = Helper.FoundEmptyPlace(new Vector3(p0.x, pos.y, pos.z), pos, unit.Radius);

        var v3 = Helper.FoundEmptyPlace(new Vector3(pos.x, pos.y, p1.z), pos, unit.Radius);
        var v2 = Helper.FoundEmptyPlace(new Vector3(p1.x, pos.y, p1.z), pos, unit.Radius);

        var d0 = (pos - v0).sqrMagnitude;
        var d1 = (pos - v1).sqrMagnitude;

        var d2 = (pos - v2).sqrMagnitude;
        var d3 = (pos - v3).sqrMagnitude;

        // Ties go to later candidates; if all four distances are equal, v2 is chosen.
        if (d0 < d1 && d0 < d2 && d0 < d3) pos = v0;
        else if (d1 < d2 && d1 < d3) pos = v1;
        else if (d3 < d2) pos = v3;
        else pos = v2;
        return pos;
    }

    /// <summary>
    /// Only support actions are handled. AOE is measured from the attacker's ship when there is
    /// one, else from the target point. SpawnId then places summoned units.
    /// </summary>
    private void ApplyImpacts(DelayedBattleImpacs impacts)
    {
        SupportModel support = null;
        if (impacts.Action is SupportController)
        {
            support = (impacts.Action as SupportController).Model;
        }
        if (support == null)
            return;

        var ship = (impacts.Attacker == Team.PLayer) ? PlayerTeam.Ship : EnemyTeam.Ship;
        // The support's own Delay is passed on as the AOE delay, separate from the countdown that
        // has just ended.
        OnCheckAoe(impacts.Impacts, impacts.Attacker, ship != null? ship.Position : impacts.Target, support.Delay);

        if (support.SpawnId > 0)
        {
            var team = (impacts.Attacker == Team.PLayer) ? _player : _enemy;
            var unit = DataStorage.Units[support.SpawnId];
            if (support.SpawnCount == 1)
            {
                var userUnit = new UserUnit { Model = unit, Idx = -1 };
                var spawn = team.CreateUnitController(userUnit, -1, -1);
                spawn.IsSpawned = true;

                var pos = _field!= null? CorrectSpawnPlace(impacts.Target, spawn): impacts.Target;
                if (impacts.Ammo != null)
                {
                    impacts.Ammo.transform.position = pos;
                }
                if (spawn.View == null)
                    spawn.ViewPosition = pos;
                else
                {
                    spawn.View.gameObject.SetActive(true);
                    spawn.View.Position = pos;
                }
                spawn.LifeTime = support.LifeTime;
                FoundPlaceForSpawn(spawn);
                spawn.StartLive();
            }
            else
            {
                // Several spawns are spread evenly on a circle from a random start angle. With 4
                // spawns starting at a, they sit at a+90, a+180, a+270 and a+360 degrees, each at
                // 0.1 to 1 times AoeRange from the target.
                var angle = Helper.SyncRand(0, 360)*Mathf.Deg2Rad;
                for (int spId = 0; spId < support.SpawnCount; spId++)
                {
                    var userUnit = new UserUnit {Model = unit, Idx = -1};
                    var spawn = team.CreateUnitController(userUnit, -1, -1);
                    spawn.IsSpawned = true;
                    // The step is added before use, so the first spawn sits one step past the
                    // random start angle.
                    angle += Mathf.PI*2/support.SpawnCount;
                    var radiusCoef = Helper.SyncRand(0.1f, 1f);
                    var pos = impacts.Target + new Vector3(radiusCoef*support.AoeRange*
                                                           Mathf.Cos(angle), 0.1f,
                        radiusCoef*support.AoeRange*Mathf.Sin(angle));
                    pos = CorrectSpawnPlace(pos, spawn);
                    if (spawn.View == null)
                        spawn.ViewPosition = pos;
                    else
                    {
                        spawn.View.gameObject.SetActive(true);
                        spawn.View.Position = pos;
                    }
                    spawn.LifeTime = support.LifeTime;
                    FoundPlaceForSpawn(spawn);
                    spawn.StartLive();
                }
            }
        }
    }

    public Vector3 Position
    {
        get { return _position; }
    }

    public float Radius
    {
        get { return 0.1f; }
    }

    /// <summary>
    /// Does nothing once OnFinish has been used, so a battle can end only once.
    /// </summary>
    public void Defeat()
    {
        if (OnFinish == null)
            return;

        _enemy.Victory();
        _player.Defeat();

        OnFinish(false);
        OnFinish = null;
    }

    /// <summary>
    /// Moves units out of the way around center, then lets every moved unit push its own
    /// neighbours. A zero radius means the center's own radius.
    /// </summary>
    public void PushingUnits(UnitController center, float radius)
    {
        _pushed.Clear();
        _pushed.Add(center);
        if (Helper.IsEqual(radius, 0f, 0.001f))
        {
            radius = center.Radius;
        }
        Pushing(center, radius);
    }

    /// <summary>
    /// A unit is pushed when its flat distance to center is below both radii plus 0.3, and it moves
    /// that full distance further away. With radii 0.5 and 0.5 and a gap of 0.6, the unit moves 1.3
    /// and ends 1.9 away.
    /// </summary>
    private void Pushing(UnitController center, float radius)
    {
        if (Helper.IsEqual(radius, 0f, 0.001f))
        {
            radius = center.Radius;
        }
        // Units from this index onward were added by this call; after both loops each of them
        // becomes a new center.
        var from = _pushed.Count;
        foreach (var unit in _enemy.GetUnit())
        {
            if (_pushed.Contains(unit))
                continue;
            var diff = unit.Position - center.Position;
            diff.y = 0f;
            var diffCurMagnitude = diff.magnitude;
            // Units sitting on the center get a diagonal push direction, because a zero vector
            // cannot be normalized.
            if (diffCurMagnitude < 0.01f)
            {
                diff = Vector3.one;
            }
            if (diffCurMagnitude < (unit.Radius + radius + 0.3f))
            {
                var targetPos = unit.Position + diff.normalized*(unit.Radius + radius +0.3f);
                targetPos.y = unit.Position.y;
                unit.PushTo(targetPos);
                _pushed.Add(unit);
            }
        }
        foreach (var unit in _player.GetUnit())
        {
            if (_pushed.Contains(unit))
                continue;
            var diff = unit.Position - center.Position;
            diff.y = 0f;
            var diffCurMagnitude = diff.magnitude;
            if (diffCurMagnitude < 0.01f)
            {
                diff = Vector3.one;
            }
            if (diffCurMagnitude < (unit.Radius + radius + 0.3f))
            {
                var targetPos = unit.Position + diff.normalized*(unit.Radius + radius + 0.3f);
                targetPos.y = unit.Position.y;
                unit.PushTo(targetPos);
                _pushed.Add(unit);
            }
        }
        var to = _pushed.Count;
        for (int j = from; j < to; j++)
        {
            Pushing(_pushed[j], 0f);
        }
    }

    /// <summary>
    /// Clamps the spawn into the cell bounds. It then shifts the spawn along the field's length
    /// away from its own side's first cell until nothing overlaps it.
    /// </summary>
    private void FoundPlaceForSpawn(UnitController spawn)
    {
        Vector3 start;
        Vector3 diff;
        if (_field != null)
        {
            var p0 = _field.GetPos(0);
            var p1 = _field.GetPos(_field.NumCells - 1);
            start = spawn.View != null? spawn.Position: spawn.ViewPosition;
            start.x = Mathf.Clamp(start.x, Mathf.Min(p0.x, p1.x), Mathf.Max(p0.x, p1.x));
            start.z = Mathf.Clamp(start.z, Mathf.Min(p0.z, p1.z), Mathf.Max(p0.z, p1.z));
            // Player spawns move from the first cell toward the last and enemy spawns the other
            // way.
            diff = spawn.Team == Team.Enemy ? p0 - p1 : p1 - p0;
        }
        else
        {
            start = spawn.Position;
            diff = Vector3.forward;
        }
        diff.y = 0f;
        diff = diff.normalized;
        if (spawn.View == null)
            spawn.ViewPosition = start;
        else
            spawn.View.Position = start;

        // RepositionUnit runs before the counter check, so up to four passes are made: one each
        // for sp 0, 1, 2 and 3.
        for (int sp = 0; RepositionUnit(spawn, diff) && sp < 3; sp++)
        {
        }
    }

    /// <summary>
    /// Checks the spawn against every unit of both teams in turn. Each overlap moves the spawn just
    /// past that unit along dir, and later units are checked against the new spot. Returns true if
    /// any move happened.
    /// </summary>
    private bool RepositionUnit(UnitController spawn, Vector3 dir)
    {
        var found = false;
        var pos = (spawn.View == null)? spawn.ViewPosition:spawn.Position;

        foreach (var unit in _player.GetUnit())
        {
            if (unit == spawn)
                continue;
            // Unlike Pushing, this distance includes height.
            if ((unit.Position - pos).magnitude < (unit.Radius + spawn.Radius + 0.3f))
            {
                pos = unit.Position + dir*(unit.Radius + spawn.Radius + 0.3f);
                found = true;
            }
        }
        foreach (var unit in _enemy.GetUnit())
        {
            if (unit == spawn)
                continue;
            if ((unit.Position - pos).magnitude < (unit.Radius + spawn.Radius + 0.3f))
            {
                pos = unit.Position + dir*(unit.Radius + spawn.Radius + 0.3f);
                found = true;
            }
        }
        if (spawn.View == null)
            spawn.ViewPosition = pos;
        else
            spawn.Position = pos;
        return found;
    }

    /// <summary>
    /// Spans the first and last cells plus a 2-unit margin. The Rect y range holds world z.
    /// </summary>
    private Rect GetBattleFieldRect()
    {
        var p0 = _field.GetPos(0);
        var p1 = _field.GetPos(_field.NumCells - 1);
        return new Rect
        {
            xMin = Mathf.Min(p0.x, p1.x) - 2,
            xMax = Mathf.Max(p0.x, p1.x) + 2,
            yMin = Mathf.Min(p0.z, p1.z) - 2,
            yMax = Mathf.Max(p0.z, p1.z) + 2,
        };
    }

    /// <summary>
    /// Points on the rectangle's edge count as inside.
    /// </summary>
    public bool IsPointIntoBattleField(Vector3 pos)
    {
        var rect = GetBattleFieldRect();
        if ((pos.x < rect.xMin) || (pos.x > rect.xMax) || (pos.z < rect.yMin) || (pos.z > rect.yMax)) {
           return false;
        }
        return true;
    }

    /// <summary>
    /// Clamps x and then z along the line from the Hero, so the direction is kept. Example: Hero at
    /// the origin, pos (10, 0, 5) and xMax 4 give a factor of 0.4 and the result (4, 0, 2). The y
    /// value is left as it was.
    /// </summary>
    private Vector3 ClampTargetPointToBattleField(Vector3 pos)
    {
        var rect = GetBattleFieldRect();
        var px = Mathf.Clamp(pos.x, rect.xMin, rect.xMax);
        // Divides by the x distance from the Hero to the point, so the result depends on that
        // distance being non-zero.
        var clampK = (px - Hero.Position.x)/(pos.x - Hero.Position.x);
        var pz = Hero.Position.z + clampK * (pos.z - Hero.Position.z);
        pz = Mathf.Clamp(pz, rect.yMin, rect.yMax);
        clampK = (pz - Hero.Position.z) / (pos.z - Hero.Position.z);
        px = Hero.Position.x + clampK * (pos.x - Hero.Position.x);
        pos.x = px;
        pos.z = pz;
        return pos;
    }

    /// <summary>
    /// Ignored before Start or when the Hero is dead. Otherwise it moves the Hero directly, or in
    /// an arena it sends a move message that ParseIngameData applies when it is read back.
    /// </summary>
    public void UserMoveTo(Vector3 pos)
    {
        if (_isStarted && !Hero.IsDead) {
            pos = ClampTargetPointToBattleField(pos);
            if (BattleScreensManager.Arena == null)
            {
                Hero.UserMoveTo(pos);
            }
            else
            {
                Server.Instance.Push("{\"What\":\"move\"," + NetUser +
                                     ",\"To\":" + Helper.Vec3ToJson(pos) + "}");
            }
        }
    }

    #endregion
}
