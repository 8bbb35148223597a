/*
 * Drives one ability of a unit or pet from its static model. The constructor resolves the
 * targeting weights, the apply and hit effects and an optional support grant. Each frame one of
 * the DoUpdate overloads counts `_cooldown` down. Once it is below zero, DoUpdate decides whether
 * the owner should auto-use an active ability, using FindTarget to pick the lowest-scored unit.
 * The Process* hooks for attack, defence, start, death and active use each check the ability type.
 * Most of them also check cooldown. They then build a BattleImpact with CalcImpact or
 * CalcAreaCastImpact, or buff the unit directly through AddBuffs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

class AbilityController : IBattleAction
{
    /// <summary>
    /// Shared by every instance. Only key presence is read here: while the owner is a key, DoUpdate
    /// skips auto-casting and takes the countdown branch, so `_cooldown` keeps falling even when
    /// already negative.
    /// </summary>
    public static readonly Dictionary<UnitController, float> GlobalCooldown = new Dictionary<UnitController, float>();
    private readonly StaticData.AbilityModel _model;
    private readonly StaticData.TargetingModel _targModel;
    private readonly FxView _applyFx;
    private readonly FxView _hitFx;
    private readonly IPlace _owner;
    private readonly SupportController _support;

    /// <summary>
    /// Negative means ready. Setting it to zero or more arms a countdown that DoUpdate reduces by
    /// Time.deltaTime, and the Process* and DoUpdate paths test `&lt; 0` before acting.
    /// </summary>
    private float _cooldown = -1;
    
    public AbilityController(StaticData.AbilityModel model, Team team, IPlace owner)
    {
        _model = model;
        Team = team;
        _owner = owner;

        // A Targeting id of zero or less leaves `_targModel` null. FindTarget then always returns
        // null, so AreaCast and TargetCast abilities never fire from DoUpdate.
        if (_model.Targeting > 0)
            _targModel = DataStorage.Targetings[Model.Targeting];

        if (!string.IsNullOrEmpty(_model.ApplyFx))
            _applyFx = ResourcesStorage.GetFx("single/" + _model.ApplyFx, null);

        if (!string.IsNullOrEmpty(_model.HitFx))
            _hitFx = ResourcesStorage.GetFx("single/" + _model.HitFx, null);

        if (_model.SupportID > 0)
        {
            // The support grant is built with Count 999 and Ship -1 as given, and is bound to this
            // team's ship. This needs BattleScreensManager.Controller to exist whenever a model
            // with SupportID is loaded.
            UserData.UserSupport support = new UserData.UserSupport
            {
                Model = DataStorage.Supports[_model.SupportID],
                Count = 999,
                Ship = -1
            };
            _support = new SupportController(support, BattleScreensManager.Controller.GetShip(Team));
            _support.Team = Team;
        }


    }

    public Team Team { get; private set; }

    public void Reset()
    {
        _cooldown = -1;
    }
    
    /// <summary>
    /// Auto-cast runs only when ready and the owner is absent from GlobalCooldown. It bails out
    /// when an arena is set, the ability is not Active, the owner is the hero outside a test run,
    /// the owner is dead or flagged by IsVegetable, or the tutorial flag is up.
    /// </summary>
    public void DoUpdate(BattleController battle, UnitController owner, float animApplyDelay)
    {
        if (_cooldown < 0 && !GlobalCooldown.ContainsKey(owner))
        {
            if (BattleScreensManager.Arena != null || _model.AbilityType != StaticData.AbilityType.Active)
                return;

            if (owner == BattleScreensManager.Controller.Hero && !BattleScreensManager.TestRun)
                return;

            if (owner.IsDead || owner.IsVegetable() || Tutorial.Instance.HaveDopTutors)
                return;

            // UnderSelf drops the support, if any, at the owner's position before using the
            // ability on the owner itself. The support's cooldown is reset straight after so it
            // can be reused on the next cast.
            if (_model.Class == StaticData.AbilityClass.UnderSelf)
            {
                if (_support != null)
                {
                    battle.UseSupport(_support, owner.Position, animApplyDelay);
                    _support.ResetCooldown();
                }

                owner.UseAbility(this, owner.Position, owner);
            }
            else if (_model.Class == StaticData.AbilityClass.AreaCast || _model.Class == StaticData.AbilityClass.TargetCast)
            {
                // The owner's radius is passed so that range checks in FindTarget measure edge to
                // edge.
                UnitController target = FindTarget(battle, owner.Position, owner.Radius);
                if (target != null)
                {
                    if (_support != null)
                    {
                        battle.UseSupport(_support, target.Position, animApplyDelay);
                        _support.ResetCooldown();
                    }

                    owner.UseAbility(this, target.Position, target);
                }
            }
            else if (_model.Class == StaticData.AbilityClass.CurrentTargetCast)
            {
                owner.UseAbility(this);
                // Max keeps any larger cooldown the UseAbility call may have set. Otherwise it
                // waits at least 1 second before evaluating again.
                _cooldown = Mathf.Max(1, _cooldown);
            }
            else if (_model.Class == StaticData.AbilityClass.SelfCast)
            {
                // With no heal and no AoE, the ability is cast straight away. A heal casts only
                // when missing HP covers it: HP 100, Health 70 and Heal 25 gives 30 >= 25, so it
                // casts, while Heal 40 does not. AoE damage casts only when more than one
                // PlayerTeam unit is within AoeRange plus the owner radius.
                if (Helper.IsEqual(_model.Heal, 0, 0.001f) && Helper.IsEqual(_model.AoeDamage, 0, 0.001f))
                    owner.UseAbility(this);
                else if (_model.Heal > 0 && owner.Model.HP - owner.Health >= _model.Heal)
                    owner.UseAbility(this);
                else if (_model.AoeDamage > 0)
                {
                    int num = battle.PlayerTeam.NumAoeCircleTargets(owner.Position, Model.AoeRange + owner.Radius);
                    if (num > 1)
                        owner.UseAbility(this);
                }

                // The 1-second throttle applies whether or not a cast happened, so failed checks
                // are retried once per second.
                _cooldown = Mathf.Max(1, _cooldown);
            }
        }
        else
            _cooldown -= Time.deltaTime;
    }

    /// <summary>
    /// The pet variant has no GlobalCooldown, arena or tutorial gates, uses a fixed 0.5 radius, and
    /// ignores UnderSelf. CurrentTargetCast and SelfCast are rejected with an error and a 1-second
    /// wait so the log is not flooded every frame.
    /// </summary>
    public void DoUpdate(BattleController battle, PetController owner)
    {
        if (_cooldown < 0)
        {
            if (_model.Class == StaticData.AbilityClass.AreaCast || _model.Class == StaticData.AbilityClass.TargetCast)
            {
                UnitController target = FindTarget(battle, owner.Position, 0.5f);
                if (target != null)
                    owner.UseAbility(this, target.Position, target);
            }
            else if (_model.Class == StaticData.AbilityClass.CurrentTargetCast)
            {
                Helper.LogError("Pet cannot have curentargetcast ability");
                _cooldown = Mathf.Max(1, _cooldown);
            }
            else if (_model.Class == StaticData.AbilityClass.SelfCast)
            {
                Helper.LogError("Pet cannot have selfcast ability");
                _cooldown = Mathf.Max(1, _cooldown);
            }
        }
        else
            _cooldown -= Time.deltaTime;
    }

    /// <summary>
    /// Scores each living unit of the chosen team whose edge distance lies within RangeMin and the
    /// larger of RangeMax and AoeRange, and returns the lowest total. Ties keep the unit met first.
    /// It returns null with no targeting model or no candidate.
    /// </summary>
    private UnitController FindTarget(BattleController battle, Vector3 ownerPos, float ownerRadius)
    {
        if(_targModel == null)
            return null;

        // Friend targeting searches this ability's own side, and anything else searches the
        // opposing side.
        TeamController team = Model.TargetType == StaticData.TargetType.Friend ? (Team == Team.Enemy ? battle.EnemyTeam : battle.PlayerTeam) : (Team == Team.Enemy ? battle.PlayerTeam : battle.EnemyTeam);

        UnitController retVal = null;
        float retVal2 = 0;
        foreach (UnitController enemy in team.GetUnit())
        {
            if (enemy.IsDead) continue;

            // Edge-to-edge gap: centres 10 apart with radii 1 and 0.5 give 8.5. The gap can be
            // negative when units overlap.
            float dist = (enemy.Position - ownerPos).magnitude - enemy.Radius - ownerRadius;
            float maxRange = Math.Max(_model.RangeMax, AoeRange);
            if (dist > maxRange || dist < _model.RangeMin)
                continue;


            float timeToHit = 0;
            // Travel time stays 0 for overlapping units or a near-zero BulletSpeed, which avoids
            // dividing by zero.
            if (dist > 0 && !Helper.IsEqual(Model.BulletSpeed, 0, 0.001f))
                timeToHit = dist / Model.BulletSpeed;

            // For example, a gap of 8.5 at BulletSpeed 17 takes 0.5 s, and a Distance weight of 2
            // adds 1 to the score.
            float distance = _targModel.Distance * timeToHit;

            float armorDps = DataStorage.GetArmoryDps(enemy.Model.ArmorType, Model.DamageType);
            float dps = armorDps * _targModel.DPS;

            float typePriority = 0;
            if (_targModel.Type == enemy.Model.UnitType)
                typePriority = _targModel.TypePriority;

            float moveWeight = 0;
            if (enemy.IsMoving)
                moveWeight = _targModel.TargetMove;

            float standWeight = 0;
            if (!enemy.IsMoving)
                standWeight = _targModel.TargetStand;

            float numTarg = 0;
            // Splash counting runs only when the NumberOfTarget weight is non-zero and the ability
            // deals AoE damage. Each telegraph shape counts units around this candidate.
            if (!Helper.IsEqual(_targModel.NumberOfTarget, 0, 0.001f) && Model.AoeDamage > 0f)
            {
                int num = 0;
                if(Model.Telegraph == StaticData.TelegraphType.Circle)
                    num = team.NumAoeCircleTargets(enemy.Position, Model.AoeRange + ownerRadius);
                
                if (Model.Telegraph == StaticData.TelegraphType.Line)
                    num = team.NumAoeLineTargets(enemy.Position, ownerPos, Model.TelegraphAngle);

                if (Model.Telegraph == StaticData.TelegraphType.Sector)
                    num = team.NumAoeSectorTargets(enemy.Position, ownerPos, (((Model.TelegraphAngle * Mathf.Deg2Rad) * 0.5f)));
                
                numTarg = _targModel.NumberOfTarget * num;
            }

            // Grows with missing health: a TargetHP weight of 10 on a unit at 0.25 normalised
            // health adds 7.5.
            float targHp = _targModel.TargetHP * (1 - enemy.GetHealthNormalized());


            // Lower totals win, so a negative weight makes that trait more attractive and a
            // positive one less so. The unit's own Targeting value is added unweighted.
            float priorety = distance + dps + enemy.Targeting + typePriority + moveWeight + standWeight + numTarg + targHp;
            if (retVal == null || retVal2 > priorety)
            {
                retVal = enemy;
                retVal2 = priorety;
            }
        }

        return retVal;
    }



    /// <summary>
    /// Fires only when ready and the ability is of the Attack type. The PassiveChance roll decides
    /// the proc unless a restriction stat is set. For SelfCast or CurrentTargetCast,
    /// CheckRestriction on the attacker or target then replaces the roll. A cooldown is armed only
    /// without a restriction: a random burst delay when PassiveChance is about 1, otherwise the
    /// model Cooldown if it is positive.
    /// </summary>
    public BattleImpact ProcessAttack(StaticData.WeaponModel weapon, UnitController unit, UnitController target)
    {
        BattleImpact retVal = null;
        if (_cooldown < 0 && _model.AbilityType == StaticData.AbilityType.Attack)
        {
            bool procces = Helper.SyncRand(0.0f, 1.0f) < _model.PassiveChance;

            if (_model.RestrictionStat != StaticData.BuffStat.None)
            {
                if (_model.Class == StaticData.AbilityClass.SelfCast)
                    procces = CheckRestriction(unit);
                else if (_model.Class == StaticData.AbilityClass.CurrentTargetCast)
                    procces = CheckRestriction(target);
            }
            else if (Helper.IsEqual(_model.PassiveChance, 1, 0.001f))
                _cooldown = Helper.SyncRand(_model.BurstDelayMin, _model.BurstDelayMax);
            else if (_model.Cooldown > 0)
                _cooldown = _model.Cooldown;

            if (procces)
                retVal = CalcImpact(weapon, unit, target);
        }

        // Effects play only when an impact was produced, placed at the target.
        if(retVal != null)
            ShowFxes(unit.View, target.Position);

        return retVal;
    }

    /// <summary>
    /// Builds the impact for one use. A Weapon damage type defers to the weapon's type. Base damage
    /// gets a random offset bounded by (int)-DamageRandom and (int)DamageRandom + 1. The
    /// AbilityDamage buff bonus is added only when the result is positive. Non-SelfCast classes
    /// need a non-null target for the AoE centre.
    /// </summary>
    public BattleImpact CalcImpact(StaticData.WeaponModel weapon, UnitController unit, UnitController target)
    {
        BattleImpact retVal = new BattleImpact();

        retVal.Source = this;
        retVal.Attacker = unit;
        retVal.DamgeType = _model.DamageType == StaticData.DamageType.Weapon ? weapon.DamageType : _model.DamageType;
        retVal.Damage = (int)_model.Damage;
        if (_model.DamageRandom > 0)
            retVal.Damage += Helper.SyncRand((int) -_model.DamageRandom, (int) _model.DamageRandom +1);
        
        if(retVal.Damage > 0)
            retVal.Damage += Helper.RoundToInt(unit.Buffs.GetValForStat(StaticData.BuffStat.AbilityDamage));

        // SelfCast buffs go straight onto the caster. Other classes carry stat buffs in the
        // impact's slots. `iBuff` advances only after stats 1 and 2, so when neither is set, slot
        // 0 is filled by CreateDamageBuff.
        int iBuff = 0;
        if (_model.BuffType != StaticData.BuffType.None)
        {
            if (_model.Class == StaticData.AbilityClass.SelfCast)
                AddBuffs(unit);
            else
            {
                if (_model.BuffStat1 != StaticData.BuffStat.None)
                    retVal.Buffs[iBuff++] = CreateBuff(_model.BuffStat1, _model.BuffValue1);
                if (_model.BuffStat2 != StaticData.BuffStat.None)
                    retVal.Buffs[iBuff++] = CreateBuff(_model.BuffStat2, _model.BuffValue2);
                if (_model.BuffStat3 != StaticData.BuffStat.None)
                    retVal.Buffs[iBuff] = CreateBuff(_model.BuffStat3, _model.BuffValue3);

                if(iBuff == 0)
                    retVal.Buffs[iBuff] = CreateDamageBuff(unit);
            }
        }

        retVal.AnimClip = _model.Animation;
        // Vampirism leaves Heal unset on the impact. Otherwise the heal is rounded half-up, so 2.5
        // becomes 3.
        if (_model.BuffType != StaticData.BuffType.Vampirism)
            retVal.Heal = (int)(_model.Heal + 0.5f);
        retVal.AbilLifeTime = _model.LifeTime;

        // The AoE block is skipped only when AoeDamage is zero and either the telegraph is Line or
        // AoeRange is zero. A zero-damage circle with a range therefore still gets its AoE
        // geometry.
        if (!(Helper.IsEqual(_model.AoeDamage, 0.0f, 0.001f) && (Model.Telegraph == StaticData.TelegraphType.Line || Helper.IsEqual(_model.AoeRange, 0.0f, 0.001f))))
        {
            retVal.AoeDamage = Helper.RoundToInt(_model.AoeDamage + 0.5f);
            if (retVal.AoeDamage > 0)
                retVal.AoeDamage += Helper.RoundToInt(unit.Buffs.GetValForStat(StaticData.BuffStat.AbilityDamage));

            retVal.AoeCenter = _model.Class == StaticData.AbilityClass.SelfCast ? unit.Position : target.Position;
            retVal.AoeTelegraphType = _model.Telegraph;
            // A Line telegraph keeps the raw TelegraphAngle and reaches RangeMax plus the caster
            // radius. Other shapes get the half-angle in radians (60° gives about 0.524) and reach
            // AoeRange plus the caster radius.
            if (Model.Telegraph == StaticData.TelegraphType.Line)
            {
                retVal.AoeAngle = Model.TelegraphAngle;
                retVal.AoeRadius = Model.RangeMax + unit.Radius;
            }
            else
            {
                retVal.AoeAngle = (((Model.TelegraphAngle * Mathf.Deg2Rad)) * 0.5f);
                retVal.AoeRadius = Model.AoeRange + unit.Radius;
            }
            retVal.HitFx = _hitFx;
        }

        retVal.FxName = _model.FxType;
        // A burst above 1 adds a repeating damage buff. SelfCast puts it on the caster, flagged
        // IsDamageDeal, and only when AoE damage is non-zero. Other classes put it in slot `iBuff`
        // of the impact. When PassiveChance is about 1, both burst delays are pinned to
        // BurstFrequency.
        retVal.BurstSize = Helper.SyncRand(_model.BurstSize1, _model.BurstSize2);
        if (retVal.BurstSize > 1)
        {
            if (_model.Class == StaticData.AbilityClass.SelfCast)
            {
                AddBuffs(unit);
                if (!Helper.IsEqual(_model.AoeDamage, 0.0f, 0.001f))
                {
                    BattleBuff buff = CreateDamageBuff(unit);

                    if (Helper.IsEqual(_model.PassiveChance, 1, 0.001f))
                        buff.BurstDelayMax = buff.BurstDelayMin = _model.BurstFrequency;
                    buff.IsDamageDeal = true;
                    unit.AddBuff(buff, unit);
                }
            }
            else
            {
                retVal.Buffs[iBuff] = CreateDamageBuff(unit);
                if (Helper.IsEqual(_model.PassiveChance, 1, 0.001f))
                    retVal.Buffs[iBuff].BurstDelayMax =
                        retVal.Buffs[iBuff].BurstDelayMin = _model.BurstFrequency;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Point-targeted variant of CalcImpact. It always fills the AoE fields and HitFx, applies Heal
    /// without the Vampirism exception, and does no burst handling.
    /// </summary>
    public BattleImpact CalcAreaCastImpact(StaticData.WeaponModel weapon, UnitController unit, Vector3 target)
    {
        BattleImpact retVal = new BattleImpact();

        retVal.Source = this;
        retVal.Attacker = unit;
        retVal.DamgeType = _model.DamageType == StaticData.DamageType.Weapon ? weapon.DamageType : _model.DamageType;
        retVal.Damage = (int)_model.Damage;
        if (_model.DamageRandom > 0)
            retVal.Damage += Helper.SyncRand((int) -_model.DamageRandom, (int) _model.DamageRandom + 1);
        if(retVal.Damage > 0)
            retVal.Damage += Helper.RoundToInt(unit.Buffs.GetValForStat(StaticData.BuffStat.AbilityDamage));

        if (_model.BuffType != StaticData.BuffType.None)
        {
            if (_model.Class == StaticData.AbilityClass.SelfCast)
                AddBuffs(unit);
            else
            {
                int iBuff = 0;
                if (_model.BuffStat1 != StaticData.BuffStat.None)
                    retVal.Buffs[iBuff++] = CreateBuff(_model.BuffStat1, _model.BuffValue1);
                if (_model.BuffStat2 != StaticData.BuffStat.None)
                    retVal.Buffs[iBuff++] = CreateBuff(_model.BuffStat2, _model.BuffValue2);
                if (_model.BuffStat3 != StaticData.BuffStat.None)
                    retVal.Buffs[iBuff] = CreateBuff(_model.BuffStat3, _model.BuffValue3);

                if(iBuff == 0)
                    retVal.Buffs[iBuff] = CreateDamageBuff(unit);
            }
            
        }

        retVal.AnimClip = _model.Animation;
        retVal.Heal = (int)(_model.Heal + 0.5f);
        retVal.AbilLifeTime = _model.LifeTime;
        
        retVal.AoeDamage = Helper.RoundToInt(_model.AoeDamage + 0.5f);;
        if (retVal.AoeDamage > 0)
            retVal.AoeDamage += Helper.RoundToInt(unit.Buffs.GetValForStat(StaticData.BuffStat.AbilityDamage));

        retVal.AoeCenter = target;
        retVal.AoeTelegraphType = _model.Telegraph;
        if (Model.Telegraph == StaticData.TelegraphType.Line)
        {
            retVal.AoeAngle = _model.TelegraphAngle;
            retVal.AoeRadius = _model.RangeMax + unit.Radius;
        }
        else
        {
            retVal.AoeAngle = (((_model.TelegraphAngle * Mathf.Deg2Rad)) * 0.5f);
            retVal.AoeRadius = _model.AoeRange + unit.Radius;
        }
        retVal.FxName = _model.FxType;
        retVal.HitFx = _hitFx;
        return retVal;
    }

    /// <summary>
    /// Returns false if the unit already carries a buff from this ability, or if the stat is not
    /// one of the five handled here. LessThan and GreaterThan are strict, and any other condition
    /// means equal within 0.001. For example, HP LessThan 0.3 passes at 0.25 health.
    /// </summary>
    private bool CheckRestriction(UnitController unit)
    {
        if (unit.Buffs.HaveBufFromSource(this))
            return false;

        float curVal;
        if (_model.RestrictionStat == StaticData.BuffStat.HP)
            curVal = unit.GetHealthNormalized();
        else if (_model.RestrictionStat == StaticData.BuffStat.Speed)
            curVal = unit.GetSpeed();
        else if (_model.RestrictionStat == StaticData.BuffStat.Armor)
        {
            curVal = unit.GetArmor();
        }
        else if (_model.RestrictionStat == StaticData.BuffStat.Damage)
            curVal = unit.GetDamage();
        else if (_model.RestrictionStat == StaticData.BuffStat.CritChance)
            curVal = unit.GetCritChance();
        else
        {
            return false;
        }

        if (_model.RestrictionCond == StaticData.RestrictionCondition.LessThan)
            return curVal < _model.RestrictionVal;
        if (_model.RestrictionCond == StaticData.RestrictionCondition.GreaterThan)
            return curVal > _model.RestrictionVal;

        return Helper.IsEqual(curVal, _model.RestrictionVal, 0.001f);
    }

    /// <summary>
    /// Stat buff carrying lifetime, heal and aura data. ForceCenter copies the owner's position at
    /// creation time, not later.
    /// </summary>
    private BattleBuff CreateBuff(StaticData.BuffStat stat, float val)
    {
        return new BattleBuff
        {
            Type = _model.BuffType, 
            Stat = stat,
            Value = val,
            LifeTime = _model.LifeTime,
            TargetType = _model.Class,
            DamageType = StaticData.DamageType.None,
            Source = this,
            Heal = _model.Heal,
            AoeRadius = _model.AoeRange,
            AuraTargetType = _model.TargetType,
            AuraUnitType = _model.AuraUnitType,
            ForceCenter = _owner.Position,
        };
    }

    /// <summary>
    /// Damage-carrying buff. The AbilityDamage bonus is added separately to positive Damage and to
    /// positive AoeDamage, then InitDamageDelay runs once the delays and damages are in place.
    /// </summary>
    private BattleBuff CreateDamageBuff(UnitController unit)
    {
        var retVal = new BattleBuff
        {
            Type = _model.BuffType,
            Stat = StaticData.BuffStat.None,
            LifeTime = _model.LifeTime,
            TargetType = _model.Class,
            Source = this,
            BurstDelayMin = _model.BurstDelayMin,
            BurstDelayMax = _model.BurstDelayMax,
            Damage = _model.Damage,
            Heal = _model.Heal,
            DamageRandom = _model.DamageRandom,
            DamageType = _model.DamageType,
            AoeDamage = Helper.RoundToInt(_model.AoeDamage + 0.5f),
            AoeRadius = _model.AoeRange,
            AuraTargetType = _model.TargetType,
            AuraUnitType = _model.AuraUnitType,
            ForceCenter = _owner.Position
        };

        if(retVal.Damage > 0)
            retVal.Damage += Helper.RoundToInt(unit.Buffs.GetValForStat(StaticData.BuffStat.AbilityDamage));

        if (retVal.AoeDamage > 0)
            retVal.AoeDamage += Helper.RoundToInt(unit.Buffs.GetValForStat(StaticData.BuffStat.AbilityDamage));

        retVal.InitDamageDelay();

        return retVal;
    }

    /// <summary>
    /// Applies each set stat buff to the unit, with the unit itself as source. `iBuff` counts them;
    /// the `&gt;= 0` tests hold for every increment here. When no stat is set, a stat-None buff of
    /// value 0 is still applied, carrying the type, lifetime and heal.
    /// </summary>
    private void AddBuffs(UnitController unit)
    {
        if (_model.BuffType != StaticData.BuffType.None)
        {
            int iBuff = 0;
            if (_model.BuffStat1 != StaticData.BuffStat.None)
            {
                if (++iBuff >= 0)
                    unit.AddBuff(CreateBuff(_model.BuffStat1, _model.BuffValue1), unit);
            }
            if (_model.BuffStat2 != StaticData.BuffStat.None)
            {
                if (++iBuff >= 0)
                    unit.AddBuff(CreateBuff(_model.BuffStat2, _model.BuffValue2), unit);
            }
            if (_model.BuffStat3 != StaticData.BuffStat.None)
            {
                if (++iBuff >= 0)
                    unit.AddBuff(CreateBuff(_model.BuffStat3, _model.BuffValue3), unit);
            }

            if (iBuff == 0)
                unit.AddBuff(CreateBuff(StaticData.BuffStat.None, 0), unit);
        }
            
    }

    /// <summary>
    /// The defence roll is replaced by CheckRestriction only for SelfCast with a restriction stat.
    /// The burst-delay cooldown is armed only when PassiveChance is about 1, whether or not the
    /// ability procs. On a proc it adds buffs, applies the heal rounded half-up if positive, and
    /// shows effects on the unit.
    /// </summary>
    public void ProcessDefence(UnitController unit)
    {
        if (_cooldown < 0 && _model.AbilityType == StaticData.AbilityType.Defence)
        {
            float random = Helper.SyncRand(0.0f, 1.0f);
            bool procces = random < _model.PassiveChance;
            
            if (_model.RestrictionStat != StaticData.BuffStat.None && _model.Class == StaticData.AbilityClass.SelfCast)
                procces = CheckRestriction(unit);

            if (Helper.IsEqual(_model.PassiveChance, 1, 0.001f))
                _cooldown = Helper.SyncRand(_model.BurstDelayMin, _model.BurstDelayMax);

            if (procces)
            {
                AddBuffs(unit);
                int heal = (int)(_model.Heal + 0.5f);
                if (heal > 0)
                    unit.ApplyHeal(heal);

                ShowFxes(unit.View, unit.Position);
            }
        }
    }

    /// <summary>
    /// Ignores cooldown. Only Start SelfCast abilities produce an impact, which is why passing a
    /// null target to CalcImpact is acceptable here.
    /// </summary>
    public BattleImpact ProcessStart(StaticData.WeaponModel weapon, UnitController unit)
    {
        BattleImpact retVal = null;
        if (_model.AbilityType == StaticData.AbilityType.Start && _model.Class == StaticData.AbilityClass.SelfCast)
        {
            retVal = CalcImpact(weapon, unit, null);
        }

        if (retVal != null)
            ShowFxes(unit.View, unit.Position);

        return retVal;
    }

    /// <summary>
    /// SelfCast buffs the dying unit and returns null. Other classes return an impact. Effects are
    /// shown at the target in both cases, so the target must not be null.
    /// </summary>
    public BattleImpact ProcessDead(StaticData.WeaponModel weapon, UnitController unit, UnitController target)
    {
        BattleImpact retVal = null;
        if (_model.AbilityType == StaticData.AbilityType.Dead)
        {
            if (_model.Class == StaticData.AbilityClass.SelfCast)
                AddBuffs(unit);
            else
                retVal = CalcImpact(weapon, unit, target);

            ShowFxes(unit.View, target.Position);
        }

        return retVal;
    }

    /// <summary>
    /// SelfCast buffs the caster and, when AoE damage is non-zero, adds a damage buff flagged
    /// IsDamageDeal. Every class then arms the model Cooldown, plus 15 s during the main tutorial,
    /// and shows effects at the given point.
    /// </summary>
    public void ProcessActive(UnitController unit, UnitController target, Vector3 targetPos)
    {
        if (_cooldown < 0 && _model.AbilityType == StaticData.AbilityType.Active)
        {
            if(_model.Class == StaticData.AbilityClass.SelfCast)
            {
                AddBuffs(unit);
                if (!Helper.IsEqual(_model.AoeDamage, 0.0f, 0.001f))
                {
                    BattleBuff buff = CreateDamageBuff(unit);
                    buff.IsDamageDeal = true;
                    unit.AddBuff(buff, unit);
                }
            }
            
            _cooldown = _model.Cooldown + (Tutorial.Instance.IsMainTutorial ? 15 : 0);
            ShowFxes(unit.View, targetPos);
        }
    }

    /// <summary>
    /// The pet version only arms the cooldown and shows effects; it applies no buffs.
    /// </summary>
    public void ProcessActive(PetController unit, UnitController target, Vector3 targetPos)
    {
        if (_cooldown < 0 && _model.AbilityType == StaticData.AbilityType.Active)
        {
            _cooldown = _model.Cooldown + (Tutorial.Instance.IsMainTutorial ? 15 : 0);
            ShowFxes(unit.View, targetPos);
        }
    }

    /// <summary>
    /// Remaining fraction: 3 s left of a 12 s cooldown gives 0.25. It returns 0 when ready or when
    /// the model Cooldown is about zero. It can exceed 1 when more was armed, as in the tutorial
    /// case of 12 + 15 = 27, which gives 2.25 at first.
    /// </summary>
    public float GetNormalizedCooldown()
    {
        if (_cooldown < 0 || Helper.IsEqual(_model.Cooldown, 0, 0.001f))
            return 0;
        return _cooldown/_model.Cooldown;
    }

    public float GetCooldown()
    {
        if (_cooldown < 0 || Helper.IsEqual(_model.Cooldown, 0, 0.001f))
            return 0;
        return _cooldown;
    }

    /// <summary>
    /// The apply effect is re-parented to the owner's view, keeping its local pose, and replayed.
    /// The hit effect is placed here only when rounded AoE damage is 0 and the class is not
    /// AreaCast; AoE cases instead hand `_hitFx` out through BattleImpact.HitFx.
    /// </summary>
    private void ShowFxes(UnitView owner, Vector3 target)
    {
        if (_applyFx != null)
        {
            _applyFx.transform.SetParent(owner.transform, false);
            _applyFx.Play();
        }

        if (_hitFx != null && Helper.RoundToInt(_model.AoeDamage + 0.5f) == 0 && Model.Class != StaticData.AbilityClass.AreaCast)
        {
            _hitFx.transform.position = target;
            _hitFx.Play();
        }
    }

    public StaticData.TelegraphType TelegraphType { get { return _model.Telegraph; } }
    public string TelegraphPrefab { get { return _model.TelegraphPrefab; } } 
    public float AoeRange { get { return _model.AoeRange; } }
    public float RangeMin { get { return _model.RangeMin; } }
    public float RangeMax { get { return _model.RangeMax; } }
    public float TelegraphAngle { get { return _model.TelegraphAngle; } }
    public float TelegraphSize { get { return _model.TelegraphSize; } }

    /// <summary>
    /// Icon path under GUI/Abilities, built from the model's icon name.
    /// </summary>
    public string Icon { get { return "GUI/Abilities/" + _model.Icon; } }

    public bool IsActive { get { return _model.AbilityType == StaticData.AbilityType.Active; } }
    public string Animation { get { return _model.Animation; } }
    public float LifeTime { get { return _model.LifeTime; } }
    public StaticData.AbilityModel Model { get { return _model; } }
    /// <summary>
    /// Always 1 for abilities.
    /// </summary>
    public int Count { get { return 1; } }
    public int ID { get { return _model.ID; } }
    public StaticData.BulletType BulletType { get { return _model.BulletType; } }
    public StaticData.TargetType TargetType { get { return _model.TargetType; } }
    /// <summary>
    /// Read from the owner place each time, so it follows any change to the owner's radius.
    /// </summary>
    public float OwnerRadius { get { return _owner.Radius; } }
}
