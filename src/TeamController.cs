/*
 * Builds and runs one side of a battle. Load places units, boss minions, supports and traps. Start
 * begins their lives, and each DoUpdate ticks them and rebuilds team Health from unspawned units.
 * Units and traps get the team's OnCheckAoe handler when created, and units also get OnApplyAura,
 * so those delegates must be set before Load. ProcessAoeSector, ProcessAoeLine and
 * ProcessAoeCircle pick living units by geometry and sum damage, heal and target counts into the
 * impact; the NumAoe methods count candidates by similar tests without applying anything. Victory
 * writes enemy unit health back to the boss record in boss mode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class TeamController
{
    /// <summary>
    /// Load adds to this and DoUpdate rebuilds it on each call, so between updates it holds the
    /// last tick's sum.
    /// </summary>
    public int Health { get; private set; }
    /// <summary>
    /// Health lost since Load. _maxHealth is fixed at Load's total, so with 500 max and 320 current
    /// this gives 180.
    /// </summary>
    public int Injury => _maxHealth - Health;
    public UnitController Hero { get; private set; }

    public TeamController(Team team) {
        _team = team;
    }

    /// <summary>
    /// Places units, supports and traps for this team and returns the unit count. Health and _maxHealth
    /// become the sum of every created unit's starting health, minions included.
    /// </summary>
    public int Load(IList<CrewModel> crews, BattleField field) {
        _field = field;
        if (crews == null) return 0;

        // A unit whose model ID equals this value becomes Hero; it is 0 when the current screen
        // manager is not a BattleScreensManager.
        var testId = (ScreenManager.Instance is BattleScreensManager)
            ? (ScreenManager.Instance as BattleScreensManager).TestUnitId
            : 0;

        // Without a field, a ship exists only in test runs, on a bare new GameObject; otherwise
        // _ship stays null and supports are built with a null ship.
        if (_field != null) {
            _ship = new ShipController(_field.GetShipPos(_team));
        } else {
            if (BattleScreensManager.TestRun) {
                _ship = new ShipController(new GameObject().transform);
            }
        }

        var hasMinion = false;

        foreach (var crew in crews) {
            if (crew.IsUnit) {
                var cell = crew.Unit.Pos;
                // Boss minions are deferred to a second pass because they attach to Hero, which is
                // only known once every other unit is created.
                if (BattleScreensManager.BossMode && crew.Unit.BossCrewType==StaticData.BigBossCrewType.Minion){
                    hasMinion = true;
                    continue;
                }
                    
                var unit = CreateUnit(crew.Unit, cell, false);
                // Enemy units in boss mode start from the stored boss HP for their slot, so Health
                // sums these reduced values.
                if (BattleScreensManager.BossMode && _team == Team.Enemy) {
                    unit.SetStartupHealth(DataStorage.UserBoss.GetHp(crew.Unit.Idx));
                }
                Health += unit.Health;

                // Later matches overwrite earlier ones, so the last test-ID unit or non-friend
                // hero in crew order wins.
                if (testId == unit.Model.ID || (unit.Model.UnitType == StaticData.UnitType.Hero && !crew.Unit.Friend)) {
                    Hero = unit;
                }

            } else if (crew.IsSupport) {
                var support = CreateSupport(crew.Support);
                _supports.Add(support);
            } else if (crew.Trap != null) {
                _traps.Add(CreateTrap(crew.Trap, crew.TrapPos));
            }
        }

        // hasMinion is only set in boss mode. Minions get cell -1 so CreateUnit skips field
        // placement, and their stored cell goes to Hero.AddMinion instead.
        if (hasMinion) {
            foreach (var crew in crews)
                if (crew.IsUnit) {
                    var cell = crew.Unit.Pos;
                    if (crew.Unit.BossCrewType == StaticData.BigBossCrewType.Minion) {
                        var uc = CreateUnit(crew.Unit, -1,  true);
                        if (BattleScreensManager.BossMode && _team == Team.Enemy) {
                            uc.SetStartupHealth(DataStorage.UserBoss.GetHp(crew.Unit.Idx));
                        }
                        uc.View.IsMinion = true;
                        Health += uc.Health;
                        
                        Hero.AddMinion(uc, cell);
                    }
                }
        }

        // Reference total for Injury; DoUpdate never changes it.
        _maxHealth = Health;

        // Includes minions, since CreateUnitController adds every unit to _units.
        return _units.Count;
    }

    public void UpdateSupports(IList<CrewModel> crews) {
        _supports.Clear();
        foreach (var crew in crews) {
            if (crew.IsSupport) {
                var support = CreateSupport(crew.Support);
                _supports.Add(support);
            }
        }
    }

    /// <summary>
    /// += combines the delegate value held at this moment, so handlers assigned to OnCheckAoe or
    /// OnApplyAura afterwards never reach this unit.
    /// </summary>
    public UnitController CreateUnitController(UserData.UserUnit userUnit, long crewId, int cell) {
        var unit = new UnitController(userUnit, crewId, _team, _field, cell);
        unit.OnCheckAoe += OnCheckAoe;
        unit.OnApplyAura += OnApplyAura;
        _units.Add(unit);
        return unit;
    }

    /// <summary>
    /// The trap is not added to _traps here; Load adds the result of CreateTrap.
    /// </summary>
    public TrapController CreateTrapController(TrapModel model) {
        var unit = new TrapController(model);
        unit.OnCheckAoe += OnCheckAoe;
        return unit;
    }

    UnitController CreateUnit(UserData.UserUnit userUnit, int cell, bool isMinion) {
        var model = userUnit.Model;

        // Out-of-range cells and loads without a field become -1. With a field, a non-minion at -1
        // or on an occupied cell takes the index GetFreeItemIdx returns for its size; cells below
        // -1 skip this check, and minions keep -1.
        if (_field == null || cell > _field.NumCells) cell = -1;
		if (_field!=null && cell >= -1 && !isMinion) {
			if (cell < 0 || !_field.IsCellFree(cell, _team, model.Size)) {
				cell = _field.GetFreeItemIdx(_team, model.Size);
			}
		}
        var unit = CreateUnitController(userUnit, userUnit.Idx, cell);

        return unit;
    }

    TrapController CreateTrap(TrapModel trap, int cell) {
        // Same cell rule as CreateUnit for a size-1 item, but this path reads _field
        // unconditionally.
        if (cell > _field.NumCells) cell = -1;
        if (cell < 0 || !_field.IsCellFree(cell, _team, 1)) {
            cell = _field.GetFreeItemIdx(_team, 1);
        }

        var unit = CreateTrapController(trap);

        // Every trap is placed with this fixed height.
        const int trapHeight = 4;
        _field.PlaceTrap(cell, trapHeight, unit.View);

        return unit;
    }

    /// <summary>
    /// Each trap checks whether the given trap is one of its catalysts and lies within its range.
    /// </summary>
    public void ProceesTrapActivate(TrapController trap) {
        foreach (var other in _traps) {
            other.CheckCatalizator(trap);
        }
    }

    SupportController CreateSupport(UserData.UserSupport userSupport) {
        var support = new SupportController(userSupport, _ship) { Team = _team };
        return support;
    }

    /// <summary>
    /// Comma-joined fragments with no enclosing brackets, Hero excluded; empty when Hero is the
    /// only unit.
    /// </summary>
    public string GetHealthJson() {
        var result = string.Empty;

        foreach (var unit in _units) {
            if (unit == Hero) continue;
            if (!string.IsNullOrEmpty(result)) {
                result += ",";
            }
            result += unit.GetHealthJson();
        }

        return result;
    }

    public string GetPosJson() {
        var result = string.Empty;

        foreach (var unit in _units) {
            if (!string.IsNullOrEmpty(result)) {
                result += ",";
            }
            result += unit.GetHealthJson();
        }

        return result;
    }

    /// <summary>
    /// Sums ExpReward over dead units, e.g. two dead units worth 10 and 15 give 25.
    /// </summary>
    public int GetExpForKill() {
        var killed = 0;

        foreach (var unit in _units) {
            if (unit.IsDead) {
                killed += unit.Model.ExpReward;
            }
        }

        return killed;
    }

    public string GetPointsJson() {
        var result = string.Empty;

        foreach (var unit in _units) {
            if (!string.IsNullOrEmpty(result)) {
                result += ",";
            }
            result += unit.GetPointsJson();
        }

        return result;
    }

    /// <summary>
    /// Call after Load: starts units, then supports, then traps.
    /// </summary>
    public void Start() {
        foreach (var unit in _units) {
            unit.StartLive();
        }

        foreach (var support in _supports) {
            support.StartLive();
        }

        foreach (var trap in _traps) {
            trap.StartLive();
        }
    }

    public bool IsDead { get { return Health <= 0; } }

    /// <summary>
    /// Always true in arena battles. Otherwise true only when every unspawned unit is server-dead
    /// and the team has units, so an empty team is not dead and spawned units are ignored.
    /// </summary>
    public bool IsServerDead() {
        if (BattleScreensManager.Arena != null)
            return true;

        foreach (var unit in _units) {
            if (!unit.IsSpawned && !unit.IsServerDead)
                return false;
        }
        return _units.Count > 0;
    }

    /// <summary>
    /// Supports, traps and the ship tick only while the team is alive, but units tick regardless.
    /// </summary>
    public void DoUpdate(BattleController battle) {
        if (!IsDead) {
            foreach (var support in _supports) {
                support.DoUpdate(battle);
            }

            foreach (var trap in _traps) {
                trap.DoUpdate(battle);
            }

            if (_ship != null) {
                _ship.DoUpdate();
            }
        }

        // Rebuilt after each unit's update and only from unspawned units, so spawned units never
        // count toward team health, and IsDead follows this sum.
        Health = 0;

        for (int i = 0; i < _units.Count; i++) {
            var unit = _units[i];
            unit.DoUpdate(battle);
            if (!unit.IsSpawned) {
                Health += unit.Health;
            }
        }
    }

    public void Victory() {
        // Always uses the battle controller's enemy team, not this instance, before units play
        // victory.
        BattleScreensManager.Controller.EnemyTeam.UpdateBossHealth();
        foreach (var unit in _units) {
            unit.Victory();
        }
    }

    public void Defeat() {
        foreach (var unit in _units) {
            unit.Defeat();
        }
    }

    /// <summary>
    /// Boss mode only. Finds each unit's slot in the boss crew by CrewId, stores its health floored
    /// at 0, then sends the record with CmdBossHealth; units not in the crew are skipped.
    /// </summary>
    void UpdateBossHealth() {
        if (!BattleScreensManager.BossMode) return;

        foreach (var unit in _units) {
            var idx = System.Array.IndexOf(DataStorage.UserBoss.Crew, (int)unit.CrewId);
            if (idx >= 0) {
                DataStorage.UserBoss.Hp[idx] = System.Math.Max(0, unit.Health);
            }
        }

        new CmdBossHealth().DoIt();
    }

    public int GetHealth() {
        return Health;
    }

    public int SupportCount { get { return _supports.Count; } }

    public SupportController GetSupport(int idx) {
        return _supports[idx];
    }

    /// <summary>
    /// Cone from 'from' toward AoeCenter. The range test subtracts the unit's radius, so a unit at
    /// distance 5.4 with radius 0.5 is inside AoeRadius 5. AoeAngle is a half-angle in radians,
    /// compared with the acos angle between the aim and the unit direction.
    /// </summary>
    public void ProcessAoeSector(BattleImpact impact, Vector3 from, float delay) {
        foreach (var unit in _units) {
            if (unit.IsDead) continue;
            if ((unit.Position - from).magnitude - unit.Radius > impact.AoeRadius) continue;

            var aimVec = impact.AoeCenter - from;
            var otherVec = unit.Position - from;

            var angle = Mathf.Acos(Vector3.Dot(aimVec, otherVec) / aimVec.magnitude / otherVec.magnitude); // in radians

            // When the centre is outside the cone, both side points of the unit, offset by its
            // radius along v, are retried. v=(1,0,-ax/az) has zero dot product with the aim in x
            // and z; for aim (0,0,1) it is (1,0,0).
            if (Mathf.Abs(angle) > impact.AoeAngle) { // in rad
                var v = new Vector3(1f, 0f, 1f);
                v.z = -aimVec.x / aimVec.z;
                v = v.normalized;

                otherVec = unit.Position + unit.Radius * v - from;

                angle = Mathf.Acos(Vector3.Dot(aimVec, otherVec) / aimVec.magnitude / otherVec.magnitude);
                if (Mathf.Abs(angle) > impact.AoeAngle) {
                    otherVec = unit.Position - unit.Radius * v - from;

                    angle = Mathf.Acos(Vector3.Dot(aimVec, otherVec) / aimVec.magnitude / otherVec.magnitude);
                    if (Mathf.Abs(angle) > impact.AoeAngle) {
                        continue;
                    }
                }
            }

            // The ApplyAoe result is added as damage, and the unit counted as a target, only when
            // positive; heal is added for every unit hit.
            var killed = unit.ApplyAoe(impact, unit.Position - from, delay);
            if (killed > 0) {
                impact.AoeDoesDamage += killed;
                impact.AoeCountTargets++;
            }

            if (impact.Heal > 0) {
                impact.AoeDoesHeal += impact.Heal;
            }
        }
    }

    /// <summary>
    /// Counts living units whose centre lies within the angle around target-from, with no range
    /// limit and no side-point retry.
    /// </summary>
    public int NumAoeSectorTargets(Vector3 target, Vector3 from, float angle) {
        var result = 0;

        foreach (var unit in _units) {
            if (unit.IsDead) continue;

            var aimVec = target - from;
            var otherVec = unit.Position - from;

            var vangle = Mathf.Acos(Vector3.Dot(aimVec, otherVec) / aimVec.magnitude / otherVec.magnitude); // in radians

            if (Mathf.Abs(vangle) > angle) { // in rad
                continue;
            }

            result++;
        }

        return result;
    }

    /// <summary>
    /// Nearest living unit ahead of 'from' whose edge is within lineSize of the line toward 'to'.
    /// The perpendicular distance is |cross| / |dir|: aiming from the origin toward (0,0,10), a
    /// unit at (1,0,5) with radius 0.5 gives 10/10 - 0.5 = 0.5.
    /// </summary>
    public UnitController GetLineTarget(Vector3 from, Vector3 to, float lineSize) {
        UnitController nearestTarget = null;
        var nearestDist = 0.0f;

        foreach (var unit in _units) {
            if (unit.IsDead) continue;

            var pr = Vector3.Dot(unit.Position - from, to - from);
            // A negative projection means the unit is behind 'from'.
            if (pr < 0) continue;

            var dx = Vector3.Cross(unit.Position - from, to - from).magnitude / (to - from).magnitude;
            dx -= unit.Radius;
            if (dx < lineSize) {
                var dist = (unit.Position - from).sqrMagnitude;
                if (nearestTarget == null || dist < nearestDist) {
                    nearestTarget = unit;
                    nearestDist = dist;
                }
            }
        }

        return nearestTarget;
    }

    /// <summary>
    /// Same line test as GetLineTarget, with AoeAngle as the half-width. With UseNearestTarget only
    /// the closest unit gets ApplyAoe and the impact's counters are not updated; otherwise every
    /// unit on the line is hit and counted.
    /// </summary>
    public void ProcessAoeLine(BattleImpact impact, Vector3 from, float delay) {
        UnitController nearestTarget = null;
        var nearestDist = 0.0f;

        foreach (var unit in _units) {
            if (unit.IsDead) continue;

            var pr = Vector3.Dot(unit.Position - from, impact.AoeCenter - from);
            if (pr < 0) continue;

            var dx = Vector3.Cross(unit.Position - from, impact.AoeCenter - from).magnitude / (impact.AoeCenter - from).magnitude;
            dx -= unit.Radius;
            if (dx < impact.AoeAngle) {
                if (impact.UseNearestTarget) {
                    var dist = (unit.Position - from).sqrMagnitude;
                    if (nearestTarget == null || dist < nearestDist) {
                        nearestTarget = unit;
                        nearestDist = dist;
                    }
                } else {
                    var killed = unit.ApplyAoe(impact, unit.Position - from, delay);
                    if (killed > 0) {
                        impact.AoeDoesDamage += killed;
                        impact.AoeCountTargets++;
                    }
                    if (impact.Heal > 0) {
                        impact.AoeDoesHeal += impact.Heal;
                    }
                }
            }
        }

        if (nearestTarget != null) {
            nearestTarget.ApplyAoe(impact, nearestTarget.Position - from, delay);
        }
    }

    /// <summary>
    /// There is no projection test, so units behind 'from' on the same line also count.
    /// </summary>
    public int NumAoeLineTargets(Vector3 target, Vector3 from, float range) {
        var result = 0;

        foreach (var unit in _units) {
            if (unit.IsDead) continue;

            var dx = Vector3.Cross(unit.Position - from, target - from).magnitude / (target - from).magnitude;
            dx -= unit.Radius;

            if (dx < range) {
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Centred on AoeCenter rather than 'from', and ApplyAoe also gets the direction from that
    /// centre. A healing impact only sums heal; damage and target count are kept only for impacts
    /// without heal.
    /// </summary>
    public void ProcessAoeCircle(BattleImpact impact, Vector3 from, float delay) {
        foreach (var unit in _units) {
            if (unit.IsDead) continue;
            if ((unit.Position - impact.AoeCenter).magnitude - unit.Radius > impact.AoeRadius) continue;

            var killed = unit.ApplyAoe(impact, unit.Position - impact.AoeCenter, delay);
            if (impact.Heal > 0) {
                impact.AoeDoesHeal +=  impact.Heal;
            } else if (killed>0) {
                impact.AoeCountTargets++;
                impact.AoeDoesDamage +=  killed;
            }
        }
    }

    public int NumAoeCircleTargets(Vector3 center, float radius) {
        var result = 0;

        foreach (var unit in _units) {
            if (unit.IsDead) continue;

            if ((unit.Position - center).magnitude - unit.Radius > radius) continue;

            result++;
        }

        return result;
    }

    /// <summary>
    /// Each qualifying unit gets its own buff from CreateAuraBuf. The source unit and dead units
    /// are skipped, and AuraUnitType Any turns off the type filter.
    /// </summary>
    public void ApplyAura(BattleBuff aura, UnitController from) {
        foreach (var unit in _units) {
            if (unit == from || unit.IsDead) continue;
            if (aura.AuraUnitType != StaticData.UnitType.Any && unit.Model.UnitType != aura.AuraUnitType) continue;

            var buff = aura.CreateAuraBuf();
            unit.AddBuff(buff, from);
            if (buff.Type == StaticData.BuffType.Curse) {
                // The curse effect lasts 0.3 longer than the buff.
                unit.PlayFx("buff", buff.LifeTime + 0.3f, -1.0f, unit.Position);
            }
        }
    }

    public IEnumerable<UnitController> GetUnit() {
        return _units;
    }

    public IEnumerable<TrapController> GetTrap() {
        return _traps;
    }

    /// <summary>
    /// Nearest by squared distance, dead units included. Ties keep the earlier unit, and an empty
    /// team yields null.
    /// </summary>
    public UnitController GetNearUnit(Vector3 pos) {
        UnitController result = null;

        for (int i = 0; i < _units.Count; i++) {
            if (result != null && (result.Position - pos).sqrMagnitude <= (_units[i].Position - pos).sqrMagnitude) continue;
            result = _units[i];
        }

        return result;
    }

    public int UnitCount {
        get { return _units.Count; }
    }

    public UnitController GetUnit(UnitView view) {
        for (int i = 0; i < _units.Count; i++) {
            if (_units[i].View == view) {
                return _units[i];
            }
        }

        return null;
    }

    public UnitController GetUnit(long crewId) {
        for (int i = 0; i < _units.Count; i++) {
            if (_units[i].CrewId == crewId) {
                return _units[i];
            }
        }

        return null;
    }


    public bool ArenaReady() {
        foreach (var unit in _units) {
            if (!unit.ArenaReady) return false;
        }

        return true;
    }

    /// <summary>
    /// Descending by DoesDamage, so the top damage dealer comes first.
    /// </summary>
    public void SortUnits() {
        _units.Sort((x, y) => {
            return y.DoesDamage - x.DoesDamage;
        });
    }

    public void PlayRandomSpecialIdle() {
        if (_units.Count == 0) return;

        // The int overload of Random.Range excludes its upper bound, giving 0..Count-1.
        var idx = Random.Range(0, _units.Count);

        _units[idx].PlaySpecialIdle();
    }

    public int DoesDamage() {
        int result = 0;
        for (int i = 0; i < _units.Count; i++) {
            result += _units[i].DoesDamage;
        }

        return result;
    }

    /// <summary>
    /// Destroys unit views and the ship view and drops their references; supports and traps are
    /// left as they are.
    /// </summary>
    public void DoCleanup() {
        foreach (var unit in _units) {
            UnityEngine.Object.DestroyImmediate(unit.View);
        }

        _units.Clear();

        if (_ship != null && _ship.View != null) {
            UnityEngine.Object.DestroyImmediate(_ship.View);
        }

        _ship = null;
    }

    #region Fields

    ShipController _ship;
    readonly Team _team;
    int _maxHealth;

    readonly List<UnitController> _units = new List<UnitController>();
    readonly IList<SupportController> _supports = new List<SupportController>();
    readonly IList<TrapController> _traps = new List<TrapController>();

    public System.Action<List<BattleImpact>, Team, Vector3, float> OnCheckAoe;
    public System.Action<BattleBuff, UnitController> OnApplyAura;
    BattleField _field;

    public ShipController Ship { get { return _ship; } }

    #endregion
}
