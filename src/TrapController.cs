/*
 * Runs one trap through a timed cycle. Activate spends a charge and sets both a fuse (_timeout)
 * and a cooldown. When the fuse runs out, DoUpdate builds circle impacts at the trap's position,
 * passes them to OnCheckAoe and notifies the battle. The cooldown then runs, the process effect
 * ends after LifeTime, and a trap with no charges left fires its ability's death impact and hides.
 * While both timers are idle, nearby units or an activated catalyst trap can set it off.
 */
using System.Collections.Generic;
using UnityEngine;

internal class TrapController : IBattleAction, IPlace {
    public TrapController(TrapModel model) {
        Model = model;

        var prefab = ResourcesStorage.GetPrefab("traps/" + Model.Prefab);
        View = Helper.Clone<TrapView>(prefab);

        // Each Activate spends one charge.
        _charges = Model.Capacity;
        if (Model.AbilityID > 0) {
            // The ability acts as a neutral source owned by this trap.
            _ability = new AbilityController(DataStorage.Abilities[Model.AbilityID], Team.Neutral, this);
        }
    }

    public TrapModel Model { get; private set; }
    public TrapView View { get; private set; }

    public Vector3 Position {
        get { return View.Position; }
        set { View.Position = value; }
    }

    /// <summary>
    /// Fixed radius, also added to AoeRange in TelegraphSize.
    /// </summary>
    public float Radius {
        get { return 0.3f; }
    }

    /// <summary>
    /// Enemy sends the impacts against Team.PLayer, Player against Team.Enemy, and All against
    /// both, each with the trap's position as origin.
    /// </summary>
    void ApplyImpacts(List<BattleImpact> impacts, float delay) {
        if (Model.TargetType == StaticData.TargetType.All || Model.TargetType == StaticData.TargetType.Enemy) {
            OnCheckAoe(impacts, Team.PLayer, View.Position, delay);
        }
        if (Model.TargetType == StaticData.TargetType.All || Model.TargetType == StaticData.TargetType.Player) {
            OnCheckAoe(impacts, Team.Enemy, View.Position, delay);
        }
    }

    /// <summary>
    /// Needs a view; DoUpdate does nothing until _isAlive is set here. Any start impact from the
    /// ability lands with a 0.3 delay.
    /// </summary>
    public void StartLive() {
        if (View == null) return;
        _isAlive = true;
        View.PlayFx("idle", 999.0f);

        if (_ability != null) {
            var impact = _ability.ProcessStart(null, null);
            if (impact != null) {
                var list = new List<BattleImpact> { impact };
                ApplyImpacts(list, 0.3f);
            }
        }
    }

    public void DoUpdate(BattleController battle) {
        if (!_isAlive) return;

        // Both timers use -1 as idle, and anything above -0.5 is running. The fuse branch comes
        // first, so the cooldown does not tick until the trap has fired.
        if (_timeout > -0.5f) {
            _timeout -= Time.deltaTime;
            if (_timeout < 0.0f) {
                // Back to the idle value so this branch fires once per activation.
                _timeout = -1.0f;

                float delay;
                // ApplyToPoint sets delay to -1, and that value goes to OnCheckAoe along with any
                // attack impact from the ability.
                var impacts = ApplyToPoint(Position, out delay);
                if (_ability != null) {
                    var impact = _ability.ProcessAttack(null, null, null);
                    if (impact != null) {
                        impacts.Add(impact);
                    }
                }
                ApplyImpacts(impacts, delay);

                View.StopAllFx();
                View.PlayFx("process", Model.LifeTime);
                View.PlayAnim("attack");
                _processing = true;
                battle.OnTrapActivate(this);
            }
        } else if (_cooldown > -0.5f) {
            _cooldown -= Time.deltaTime;
            if (_processing) {
                // Processing ends LifeTime seconds into the cooldown. With Cooldown 5 and LifeTime
                // 2 it stops once the remainder drops below 3, or earlier if the cooldown runs
                // out.
                if (_cooldown < 0.0f || _cooldown < Model.Cooldown - Model.LifeTime) {
                    _processing = false;
                    View.StopAllFx();
                    View.PlayFx("idle", 999.0f);
                    View.PlayAnim("idle");
                }
            }
            if (_cooldown < 0.0f) {
                _cooldown = -1.0f;
                // Out of charges: the ability's death impact fires, the view is hidden and the
                // trap stops updating.
                if (_charges <= 0) {
                    if (_ability != null) {
                        var impact = _ability.ProcessDead(null, null, null);
                        if (impact != null) {
                            var list = new List<BattleImpact> { impact };
                            ApplyImpacts(list, 0.3f);
                        }
                    }

                    View.gameObject.SetActive(false);
                    _isAlive = false;
                }
            }
        } else if (Model.ActionRange > 0.5f) {
            // Reached only when both timers are idle and ActionRange exceeds 0.5. Enemy units are
            // checked before player units, and the first living one in range triggers Activate.
            var dist = Model.ActionRange;
            UnitController near = null;
            foreach (var unit in battle.EnemyTeam.GetUnit()) {
                if (unit.IsDead) continue;
                if ((unit.Position - Position).magnitude < dist) {
                    near = unit;
                    break;
                }
            }

            if (near == null) {
                foreach (var unit in battle.PlayerTeam.GetUnit()) {
                    if (unit.IsDead) continue;
                    if ((unit.Position - Position).magnitude < dist) {
                        near = unit;
                        break;
                    }
                }
            }

            if (near != null) {
                Activate();
            }
        }
    }

    public void Activate() {
        // Arms only a trap with charges left and both timers idle, so triggers during a cycle are
        // ignored. The cooldown is set now but only counts down after the fuse fires.
        if (_charges > 0 && _cooldown < 0.0f && _timeout < 0.0f) {
            _timeout = Model.Timeout;
            --_charges;
            _cooldown = Model.Cooldown;

            View.PlayFx("activate", Model.LifeTime);
            View.PlayAnim("wakeUp");
        }
    }

    /// <summary>
    /// Shared setup: circle telegraph, no nearest-target mode, this trap as the source.
    /// </summary>
    void FillImpactData(BattleImpact impact) {
        impact.DamgeType = Model.DamageType;
        impact.AoeTelegraphType = StaticData.TelegraphType.Circle;
        impact.UseNearestTarget = false;
        impact.Source = this;
    }

    /// <summary>
    /// Stat buff over the trap's area, centred on its position and carrying Model.Damage as
    /// AoeDamage.
    /// </summary>
    BattleBuff CreateBuff(StaticData.BuffStat stat, float val) {
        var buff = new BattleBuff {
            Type = Model.BuffType,
            Stat = stat,
            Value = val,
            LifeTime = Model.LifeTime,
            TargetType = StaticData.AbilityClass.AreaCast,
            DamageType = StaticData.DamageType.None,
            Source = this,
            Heal = 0.0f,
            AoeRadius = Model.AoeRange,
            ForceCenter = Position,
            AoeDamage = Model.Damage
        };

        return buff;
    }

    /// <summary>
    /// Used when no buff stat is set. It carries Damage and the burst delay range, and
    /// InitDamageDelay runs once these are set.
    /// </summary>
    BattleBuff CreateDamageBuff() {
        var buff = new BattleBuff {
            Type = Model.BuffType,
            Value = Model.BuffValue1,
            Stat = StaticData.BuffStat.None,
            LifeTime = Model.LifeTime,
            Source = this,
            BurstDelayMin = Model.BurstDelayMin,
            BurstDelayMax = Model.BurstDelayMax,
            Damage = Model.Damage,
            Heal = 0.0f,
            DamageRandom = 0,
            DamageType = Model.DamageType,
            AoeDamage = Model.Damage,
            AoeRadius = Model.AoeRange,
            TargetType = StaticData.AbilityClass.AreaCast,
            ForceCenter = Position
        };

        buff.InitDamageDelay();

        return buff;
    }

    /// <summary>
    /// Builds up to two impacts at target. A buff impact appears when BuffType is set, holding one
    /// buff per configured stat (up to three) or else one damage buff. A damage impact appears when
    /// Damage is nonzero. A trap with neither yields an empty list.
    /// </summary>
    List<BattleImpact> ApplyToPoint(Vector3 target, out float delay) {
        delay = -1.0f;
        var result = new List<BattleImpact>();

        if (Model.BuffType != StaticData.BuffType.None) {
            var impact = new BattleImpact();
            FillImpactData(impact);
            impact.AoeCenter = target;
            impact.AoeRadius = Model.AoeRange;

            int count = 0;
            if (Model.BuffStat1 != StaticData.BuffStat.None) {
                impact.Buffs[count++] = CreateBuff(Model.BuffStat1, Model.BuffValue1);
            }
            if (Model.BuffStat2 != StaticData.BuffStat.None) {
                impact.Buffs[count++] = CreateBuff(Model.BuffStat2, Model.BuffValue2);
            }
            if (Model.BuffStat3 != StaticData.BuffStat.None) {
                impact.Buffs[count++] = CreateBuff(Model.BuffStat3, Model.BuffValue3);
            }

            if (count == 0) {
                impact.Buffs[count] = CreateDamageBuff();
            }

            result.Add(impact);
        }

        if (Model.Damage != 0) {
            var impact = new BattleImpact();
            FillImpactData(impact);

            impact.AoeDamage = Model.Damage;
            impact.AoeRadius = Model.AoeRange;
            impact.AoeCenter = target;

            result.Add(impact);
        }

        return result;
    }

    /// <summary>
    /// Remaining cooldown as a fraction: Cooldown 4 with 1 left gives 0.25. When idle, the -1 value
    /// makes this negative.
    /// </summary>
    public float GetNormalizedCooldown() {
        return _cooldown / Model.Cooldown;
    }

    public float GetCooldown() {
        return _cooldown;
    }

    /// <summary>
    /// Fires this trap when it is ready, lists the activating trap's ID among its three catalysts,
    /// and lies within that trap's AoeRange.
    /// </summary>
    public void CheckCatalizator(TrapController cat) {
        if (_charges > 0 && _cooldown < 0.0f && _timeout < 0.0f) {
            if (Model.Catalizator1 == cat.ID || Model.Catalizator2 == cat.ID || Model.Catalizator3 == cat.ID) {
                if ((Position - cat.Position).magnitude < cat.AoeRange) {
                    Activate();
                }
            }
        }
    }

    #region IBattleAction Members

    public StaticData.TelegraphType TelegraphType {
        get { return StaticData.TelegraphType.Circle; }
    }

    public string TelegraphPrefab {
        get { return "circle_magic"; }
    }

    public float TelegraphAngle {
        get { return 0.0f; }
    }

    /// <summary>
    /// Area range plus the fixed 0.3 trap radius.
    /// </summary>
    public float TelegraphSize {
        get { return Model.AoeRange + 0.3f; }
    }

    public float AoeRange {
        get { return Model.AoeRange; }
    }

    /// <summary>
    /// Minimum and maximum range are both the area range.
    /// </summary>
    public float RangeMin {
        get { return Model.AoeRange; }
    }

    public float RangeMax {
        get { return Model.AoeRange; }
    }

    public string Icon {
        get { return Model.Icon; }
    }

    /// <summary>
    /// Charges left.
    /// </summary>
    public int Count {
        get {
            return _charges;
        }
    }

    public int ID {
        get {
            return Model.ID;
        }
    }

    public StaticData.BulletType BulletType {
        get {
            return StaticData.BulletType.None;
        }
    }

    public StaticData.TargetType TargetType {
        get {
            return Model.TargetType;
        }
    }

    public float OwnerRadius {
        get {
            return Radius;
        }
    }
    #endregion

    #region Fields

    /// <summary>
    /// -1 marks both timers as idle; see DoUpdate.
    /// </summary>
    float _cooldown = -1.0f;
    float _timeout = -1.0f;
    int _charges;
    readonly AbilityController _ability;
    bool _isAlive;
    /// <summary>
    /// True from firing until the process effect ends.
    /// </summary>
    bool _processing;

    public System.Action<List<BattleImpact>, Team, Vector3, float> OnCheckAoe;

    #endregion
}
