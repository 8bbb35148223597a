/*
 * Runs one battle unit: it builds the unit's weapons, abilities, equipment and pet from static
 * data, binds a view when one is supplied later, and then, on each DoUpdate tick, steps its buffs,
 * cooldowns, movement, target choice and attacks. Attacks build BattleImpact lists. The attacker
 * resolves abilities, and the target applies its own defence through ProcessingDefence before the
 * attacker hands the impacts to ApplyDamage, ApplyHeal and ApplyAoeDamage. Area impacts leave
 * through the OnCheckAoe callback, either at once or after a delay, and the AoeDoesDamage and
 * AoeDoesHeal results feed the score counters. Health is taken from the view each tick, so the
 * view's damage calls are what actually lower it. The callbacks must be assigned before the unit
 * first updates or dies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

class UnitController : IPlace
{
    /// <summary>
    /// Stays null until CharactersStorage calls SetView, so members that can run before that check
    /// it or fall back to ViewPosition.
    /// </summary>
    UnitView _view;
    StaticData.UnitModel _unitModel;
    /// <summary>
    /// Target picked by the player. While it is alive it overrides automatic main-hand targeting
    /// and carries a HeroTarget marker buff.
    /// </summary>
    UnitController _userTarget;
    EquipModel _eqMainHand;
    EquipModel _eqOffHand;
    EquipModel _eqArmor;
    readonly WeaponController _mainHand = new WeaponController();
    readonly WeaponController _offHand = new WeaponController();
    /// <summary>
    /// Generic projectile views used by weapon shots. The list grows by cloning its first entry
    /// when every projectile is still in flight.
    /// </summary>
    List<AmmoController> _ammos = new List<AmmoController>();
    /// <summary>
    /// Projectile views whose names match an ability's BulletPrefab; they are reserved for that
    /// ability's shots.
    /// </summary>
    List<AmmoController> _abilAmmos = new List<AmmoController>();
    readonly List<AbilityController> _abilities = new List<AbilityController>();
    readonly BuffList _buffs = new BuffList();
    readonly List<DelayedAoe> _delayedAoe = new List<DelayedAoe>();

    /// <summary>
    /// Number of generic projectile views left after ability ones are reserved; it is the default
    /// burst size in DoWeaponShot.
    /// </summary>
    private int _bullets;
    StaticData.TargetingModel _targModel;
    public bool _isAlive;
    UnitState _state;
    /// <summary>
    /// Time left before the next attack or move decision; DoAttack sets it through an out parameter
    /// and the update loop counts it down.
    /// </summary>
    float _attackPause;
    AbilityController _jumpAbility;
    /// <summary>
    /// Extra rating per enemy that is added in FindMainTarget. Since the lowest rating wins, the
    /// 300 added per frame when the path to a target is partial pushes the unit toward other
    /// enemies. Nothing in this class ever lowers these values.
    /// </summary>
    Dictionary<UnitController, float> _targetPrior = new Dictionary<UnitController, float>();
    /// <summary>
    /// A value above zero makes Die report the kill to the server with CmdBattleKill, and the value
    /// is written into both JSON reports.
    /// </summary>
    long _crewId;
    readonly List<UnitController> _minions = new List<UnitController>();
    /// <summary>
    /// Raw score counters. They are scaled by BattleController.UnitsDamage only when they are read
    /// through the Does* properties or GetPointsJson.
    /// </summary>
    int _doesDamage;
    int _doesHeal;
    int _doesSupport;
    int _doesKills;
    BattleField _field;
    int _cellPos;
    PetController _pet;
    Vector3 _userMovePos;

    /// <summary>
    /// Invoked with no null check by ApplyAoeDamage, so it must be assigned before any area impact
    /// is resolved.
    /// </summary>
    public Action<List<BattleImpact>, Team, Vector3, float> OnCheckAoe;
    /// <summary>
    /// Invoked with no null check whenever StartLive or Die finds an Aura buff on the unit.
    /// </summary>
    public Action<BattleBuff, UnitController> OnApplyAura;

    public UnitController(UserData.UserUnit userUnit, long crewId, Team team, BattleField field, int cellPos)
    {
        // Equip is set before Init because Init uses it to choose hero abilities and the pet.
        Equip = userUnit;
        Init(userUnit.Model, crewId, team, field, cellPos);
    }

    public Team Team { get; private set; }
    public float LifeTime { get; set; }
    public StaticData.UnitModel Model { get { return _unitModel; } }

    public UnitView View { get { return _view; } }
    public bool IsSpawned { get; set; }
    public bool ArenaReady { get; set; }
    public int Agro { get; private set; }

    public UserData.UserUnit Equip { get; private set; }
    /// <summary>
    /// Call order matters: the weapons, targeting model and abilities are set up here, before the
    /// view request, because SetView may run right away and it reads the abilities when it reserves
    /// projectiles.
    /// </summary>
    void Init(StaticData.UnitModel unit, long crewId, Team team, BattleField field, int cellPos)
    {
        _field = field;
        _cellPos = cellPos;
        _crewId = crewId;
        // A negative LifeTime means unlimited; DoUpdate counts it down and kills the unit only
        // when it starts at 0 or above.
        LifeTime = -1;
        _unitModel = unit;
        Health = _unitModel.HP;
        if (_unitModel.DefaultMainHand != 0)
            _mainHand.Weapon = DataStorage.Weapons[_unitModel.DefaultMainHand];
        if (_unitModel.DefaultOffHand != 0)
            _offHand.Weapon = DataStorage.Weapons[_unitModel.DefaultOffHand];
        _targModel = DataStorage.Targetings[_unitModel.Targeting];
        Team = team;

        // The ability source depends on the case, checked in this order: an enemy hero in a PvP
        // battle uses the EnemyAbilities rows with UnitIdx 0. Any non-hero, or any enemy, uses the
        // abilities listed for its model. A player hero uses its captain's abilities or its own
        // HeroAbilities rows.
        if (BattleScreensManager.PvpCrew != null && _unitModel.UnitType == StaticData.UnitType.Hero && Team == Team.Enemy)
        {
            var enemyAbilities = DataStorage.EnemyAbilities.FindAll(x => x.UnitIdx == 0);
            foreach (var ability in enemyAbilities)
            {
                _abilities.Add(new AbilityController(DataStorage.Abilities[ability.Ability], Team, this));
            }
        }
        else if (_unitModel.UnitType != StaticData.UnitType.Hero || Team == Team.Enemy)
        {
            var ablts = DataStorage.UnitAbilities.FindAll(x => x.Unit == _unitModel.ID);
            foreach (var ablti in ablts)
            {
                _abilities.Add(new AbilityController(DataStorage.Abilities[ablti.Ability], Team, this));
            }
        }
        else if (Equip != null)
        {
            // A friend's unit looks up the user's own captain record and uses that captain's
            // CapAbils list instead of HeroAbilities.
            var captain = Equip.Friend ? DataStorage.UserFriends.Find(x => x.Captain == DataStorage.UserBoss.Friend.Captain) : null;
            var models = captain != null ? captain.CapAbils : DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == Equip.Idx);
            foreach (var ablti in models)
            {
                _abilities.Add(new AbilityController(DataStorage.Abilities[ablti.Ability], Team, this));
            }
        }
        // SetView is passed as a callback, so the view can be bound later than construction;
        // StartLive and Position both allow for a missing view.
        CharactersStorage.Instance.Instantiate(_unitModel, SetView);
        if (Equip != null && Equip.Pet != 0)
        {
            _pet = new PetController(DataStorage.Pets[Equip.Pet], this, Team);
            // The pet's area damage goes through this unit's ApplyAoeDamage, so it is added to
            // this unit's damage and heal counters.
            _pet.ApplyAoeDamage += ApplyAoeDamage;
        }
    }

    /// <summary>
    /// In test runs only, this gives a player hero the model-listed abilities that Init skips for
    /// that case.
    /// </summary>
    public void TestAddHeroAbilities()
    {
        if (BattleScreensManager.TestRun)
        {
            var ablts = DataStorage.UnitAbilities.FindAll(x => x.Unit == _unitModel.ID);
            foreach (var ablti in ablts)
            {
                _abilities.Add(new AbilityController(DataStorage.Abilities[ablti.Ability], Team, this));
            }
        }
    }

    public Vector3 ViewPosition { get; set; }
    /// <summary>
    /// Binds the view and finishes the setup that needs it: projectiles, field placement, drag
    /// permission, equipment and, if StartLive already ran without a view, the start itself.
    /// </summary>
    public void SetView(UnitView view)
    {
        _view = view;
        // In arena battles every view is given the None unit type and level 0 in place of the
        // model's type.
        if (BattleScreensManager.Arena != null)
        { _view.SetUnitType(StaticData.UnitType.None, 0, Team); }
        else
            _view.SetUnitType(_unitModel.UnitType, _unitModel.Level, Team);

        _view.transform.position = ViewPosition;
        InitAmmos();
        if (_field != null)
        {
            var isMainTutorial = Tutorial.Instance.IsMainTutorial;
            var curTek = DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString());
            // When the saved tutorial phase is one of these three later phases, the main-tutorial
            // restriction no longer stops the player from dragging units.
            if (curTek == TutorPhase.ResIsland.ToString() || curTek == TutorPhase.SecondAdv.ToString() || curTek == TutorPhase.ThirdAdv.ToString())
            {
                isMainTutorial = false;
            }
            _view.CanDrag = Team == Team.PLayer && (Tutorial.Instance == null || !isMainTutorial);
            // A negative cell position means the unit is not put on the battlefield grid.
            if (_cellPos >= 0)
            { _field.PlaceUnit(_cellPos, _unitModel.Size, _view); }
        }
        _view.Size = _unitModel.Size;

        // Equipment is read after InitAmmos, so abilities that come from equipment are added after
        // projectiles are reserved and never claim a bullet view of their own. Equip must be
        // non-null here.
        _eqArmor = EquipItem(Equip.Cloth);
        _eqMainHand = EquipItem(Equip.MainHand);
        _view.EquipMainHand(_eqMainHand != null ? _eqMainHand.Prefab : string.Empty);
        _eqOffHand = EquipItem(Equip.OffHand);
        if (BattleScreensManager.PvpCrew != null && Team == Team.Enemy) { View.UsePvpColor(); }
        // A unit created with zero health plays its death state at once and does not start below,
        // since StartLive returns early for a dead unit.
        if (Health == 0)
        { _view.Die(); }
        // StartLive may have run before the view existed. In that case it only set _isAlive, and
        // the rest of the start happens here.
        if (_isAlive)
            StartLive();
        // Octopus views leave the field grid and are put at the island's boss_place anchor with
        // the local transform reset.
        if (_field != null && _view is OctopusView)
        {
            _field.RemoveUnit(_view);
            var battleScr = ScreenManager.Instance as BattleScreensManager;
            var place = battleScr.Island.GetChild<Transform>("boss_place");
            var vTrans = _view.transform;
            vTrans.SetParent(place, true);
            vTrans.localPosition = Vector3.zero;
            vTrans.localRotation = Quaternion.identity;
            vTrans.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Splits the view's AmmoView children into two groups. A child whose name equals an ability's
    /// BulletPrefab is claimed by that ability and set to null in the array, and every child left
    /// over becomes generic weapon ammo. Example: 3 children where one matches a prefab give 1
    /// ability ammo, 2 generic ammos and _bullets = 2.
    /// </summary>
    void InitAmmos()
    {
        var views = _view.GetComponentsInChildren<AmmoView>();
        _bullets = views.Length;
        if (_bullets > 0)
        {
            for (int a = 0; a < _abilities.Count; a++)
            {
                if (!string.IsNullOrEmpty(_abilities[a].Model.BulletPrefab))
                {
                    for (int i = 0; i < views.Length; i++)
                        if (views[i] != null && views[i].name == _abilities[a].Model.BulletPrefab)
                        {
                            _abilAmmos.Add(new AmmoController(views[i]));
                            views[i] = null;
                            _bullets--;
                        }
                }
            }

            for (var i = 0; i < views.Length; i++)
            {
                if (views[i] == null) { continue; }
                _ammos.Add(new AmmoController(views[i]));
            }
        }
    }

    /// <summary>
    /// An id of zero or below means the slot is empty and returns null. Otherwise the item is
    /// looked up and any ability it grants is added.
    /// </summary>
    EquipModel EquipItem(int id)
    {
        EquipModel eq = null;
        if (id > 0)
        {
            eq = DataStorage.Equip[id];
            AddAbilitiesFromEquip(eq);
        }
        return eq;
    }

    void AddAbilitiesFromEquip(EquipModel equip)
    {
        if (equip.AbilityId > 0)
        { _abilities.Add(new AbilityController(DataStorage.Abilities[equip.AbilityId], Team, this)); }
    }

    /// <summary>
    /// IsDead depends only on Health, while IsAlive is a flag set by StartLive and cleared by
    /// Defeat. A unit that has health but was never started is neither dead nor alive.
    /// </summary>
    public bool IsDead { get { return Health <= 0; } }
    public bool IsServerDead { get; set; }
    public bool IsMoving { get { return (_state == UnitState.Move || _state == UnitState.UserMove); } }
    public bool IsAlive { get { return _isAlive; } }

    /// <summary>
    /// Works on the gap between the two bodies, with both radii taken off and the gap clamped to at
    /// least 0.05, and returns true when the gap is at least dist. Example: centres 5 apart with
    /// radii 1 and 1.5 give a gap of 2.5, so a MaxDistance of 3 returns false (in range) and a
    /// MinDistance of 1 returns true.
    /// </summary>
    bool NeedMoveToTarget(UnitController target, float dist)
    {
        var dist1 = (target.Position - Position).magnitude - _view.Radius - target.Radius;
        if (dist1 < 0.05f) dist1 = 0.05f;
        return dist1 >= dist;
    }

    /// <summary>
    /// Armor is taken off first, but the damage never falls below 10% of the raw value. The
    /// armor-type multiplier is applied after that. Example: raw 50 against armor 48 leaves 2,
    /// which is raised to the floor of 5, and a factor of 2 gives 10.
    /// </summary>
    public int RecalcDefDamage(StaticData.DamageType dmgType, int damage)
    {
        var dpsFactor = DataStorage.GetArmoryDps(Model.ArmorType, dmgType);
        var armor = GetArmor();
        var damageFloat = (float)damage - armor;
        var minDmg = Helper.RoundToInt(0.1f * damage);
        damageFloat = Mathf.Max(damageFloat, minDmg);
        var dmg = Helper.RoundToInt(damageFloat * dpsFactor);
        return dmg;
    }

    public void AddBuff(BattleBuff buff, UnitController caster)
    {
        AddBuff(buff, Vector3.zero, caster);
    }

    /// <summary>
    /// Estimates damage per second for support scoring. The expected damage per burst mixes normal
    /// and crit hits: with damage 10, crit chance 0.2 and crit factor 2 it is 10*0.8 + 20*0.2 = 12,
    /// divided by the average burst delay. An equipment upgrade adds its own term the same way, and
    /// the result is rounded half up.
    /// </summary>
    int GetDps()
    {
        var wepn = _mainHand.Weapon;
        var burstDelay = wepn != null ? (wepn.BurstDelayMin + wepn.BurstDelayMax) / 2 : 1;
        var damage = wepn != null ? wepn.Damage : 0;
        var dmgPerSec = 1 / burstDelay * (damage * (1 - _unitModel.CritChance) + damage * _unitModel.CritFactor * _unitModel.CritChance);
        if (_unitModel.DefaultOffHand > 0 && wepn != null)
        {
            var offHand = DataStorage.Weapons[_unitModel.DefaultOffHand];
            if (offHand.MaxDistance > wepn.MinDistance)
            {
                burstDelay = (wepn.BurstDelayMin + wepn.BurstDelayMax) / 2;
                damage = wepn.Damage;
                dmgPerSec += 1 / burstDelay * damage;
            }
        }
        if (_eqMainHand != null)
        {
            var upgrDmg = _eqMainHand.Upgrade;
            var upgrDmgPerSec = 1 / burstDelay * (upgrDmg * (1 - _unitModel.CritChance) + upgrDmg * _unitModel.CritFactor * _unitModel.CritChance);
            return (int)(dmgPerSec + upgrDmgPerSec + 0.5f);
        }
        return (int)(dmgPerSec + 0.5f);
    }

    /// <summary>
    /// Adds the buff to the list and then plays the sound or effect for its type. A stun also
    /// credits the caster's support score with the buff's lifetime multiplied by this unit's
    /// GetDps.
    /// </summary>
    public void AddBuff(BattleBuff buff, Vector3 dir, UnitController caster, float delay = -1)
    {
        // Records whether the unit was already stunned or thrown before the buff, so that the
        // effects stop only on the change into that state.
        var ilnd = IsVegetable();
        _buffs.AddBuff(buff, _unitModel.HP, Vector3.zero, delay, caster);
        if (buff.Type == StaticData.BuffType.Throw)
        {
            _view.PlayThrowSound(buff.ApplyDelay);
        }
        else if (buff.Type == StaticData.BuffType.Stun)
        {
            _view.PlayStunSound(buff.ApplyDelay);
            PlayFx("stun", buff.LifeTime + 0.3f, delay, Position);
            if (caster != null && caster != this)
            {
                caster._doesSupport += (int)(buff.LifeTime * GetDps() + 0.5f);
            }
        }
        else if (buff.Type == StaticData.BuffType.Roots)
        {
            PlayFx("roots", buff.LifeTime + 0.3f, delay, Position);
        }
        else if (buff.Type == StaticData.BuffType.Bleed)
        {
            PlayFx("bleed", buff.LifeTime + 0.3f, delay, Position);
        }
        else if (buff.Type == StaticData.BuffType.Vampirism)
        {
            View.PlayEquipFx("vampirism", buff.LifeTime + 0.3f, delay);
        }
        else if (buff.Type == StaticData.BuffType.Poison)
        {
            PlayFx("poison", buff.LifeTime + 0.3f, delay, Position);
        }
        else if (buff.Type == StaticData.BuffType.Heal)
        {
            PlayFx("heal", buff.LifeTime, delay, Position);
        }
        else if (buff.Type == StaticData.BuffType.Curse)
        {
            // A Curse buff uses the slow effect for negative speed, the buff effect for the value
            // directions listed here, and the curse effect for anything else.
            if (buff.Stat == StaticData.BuffStat.Speed && buff.Value < 0)
            { PlayFx("slow", buff.LifeTime + 0.3f, delay, Position); }
            else if (buff.Stat == StaticData.BuffStat.Speed && buff.Value > 0 || buff.Stat == StaticData.BuffStat.Armor && buff.Value > 0 || buff.Stat == StaticData.BuffStat.AttackSpeed && buff.Value < 0 || buff.Stat == StaticData.BuffStat.CritChance && buff.Value > 0 || buff.Stat == StaticData.BuffStat.HP && buff.Value > 0)
            { PlayFx("buff", buff.LifeTime + 0.3f, delay, Position); }
            else
            { PlayFx("curse", buff.LifeTime + 0.3f, delay, Position); }
            if (buff.Type == StaticData.BuffType.Throw && caster != null && caster != this)
            { caster._doesSupport += (int)(buff.LifeTime * GetDps() + 0.5f); }
        }

        if (!ilnd && IsVegetable())
        { _view.StopFx(); }
    }

    /// <summary>
    /// Truth damage skips both immunity and armor. With a damage immunity, the damage and heal are
    /// both zeroed and the miss text is set for display.
    /// </summary>
    public void ProcessingDefence(BattleImpact impact)
    {
        if (impact.DamgeType != StaticData.DamageType.Truth)
        {
            if (_buffs.HasImmun(StaticData.BuffStat.Damage))
            {
                impact.Damage = 0;
                impact.Heal = 0;
                impact.DamageImmunType = Lang.Get("battle_miss");
            }
            else
            { impact.Damage = RecalcDefDamage(impact.DamgeType, impact.Damage); }
        }
    }

    /// <summary>
    /// Every ability gets its defence hook before the impacts are changed.
    /// </summary>
    public void ProcessingDefence(List<BattleImpact> impacts)
    {
        foreach (var item in _abilities)
        { item.ProcessDefence(this); }
        foreach (var impact in impacts)
            ProcessingDefence(impact);
    }

    /// <summary>
    /// Builds the weapon hit in this order: base damage, then the random spread and the Damage
    /// buff. The result is clamped to 0, and then the equipment upgrade is added. The crit
    /// multiplier is applied last and rounded half up. Example: 10 plus 2 from the spread, 1 from
    /// the buff and 3 from the upgrade gives 16, and a crit factor of 1.5 makes it 24.
    /// </summary>
    BattleImpact GetWeaponImpact(WeaponController weapon)
    {
        string animClip;
        var dmg = weapon.Weapon.Damage;
        dmg += Helper.SyncRand(-weapon.Weapon.DamageRandom, weapon.Weapon.DamageRandom + 1);
        dmg += (int)(_buffs.GetValForStat(StaticData.BuffStat.Damage) + 0.5f);
        if (dmg < 0)
            dmg = 0;
        // улучшения оружия
        if (weapon == _mainHand && _eqMainHand != null)
            dmg += _eqMainHand.Upgrade;
        if (weapon == _offHand && _eqOffHand != null)
            dmg += _eqOffHand.Upgrade;
        var critChance = _buffs.GetValForStat(StaticData.BuffStat.CritChance);
        // The crit roll uses Helper.SyncRand, but the choice of animation clip below uses
        // UnityEngine.Random.
        var isCrit = Helper.SyncRand(0, 1.0f) < _unitModel.CritChance + critChance;
        if (isCrit)
            dmg = (int)(dmg * _unitModel.CritFactor + 0.5f);
        if (weapon == _offHand)
        {
            // The clip suffix is 2 on a crit and 0 or 1 otherwise, since the integer Random.Range
            // leaves out its upper bound.
            animClip = "attack2_" + (isCrit ? 2 : UnityEngine.Random.Range(0, 2));
        }
        else
        {
            // Only main-hand attacks raise this unit's Agro. Enemies subtract Agro from their
            // rating for this unit, so it becomes more likely to be targeted.
            Agro += Model.AgroFunc;
            animClip = "attack1_" + (isCrit ? 2 : UnityEngine.Random.Range(0, 2));
        }
        var imp = new BattleImpact
        {
            Attacker = this,
            Damage = dmg,
            DamgeType = weapon.Weapon.DamageType,
            AnimClip = animClip,
            Heal = 0,
            FxName = weapon.Weapon.EffectType,
            IsCrit = isCrit,
        };

        return imp;
    }

    /// <summary>
    /// Builds the periodic hit of a damage-dealing buff. The Damage buff bonus is added only to a
    /// positive base and clamped at 0, and the area is a circle centred on this unit, with its
    /// radius grown by the unit's own radius.
    /// </summary>
    BattleImpact GetDamageDealBuffImpact(BattleBuff buff)
    {
        var damageEnhance = (int)(_buffs.GetValForStat(StaticData.BuffStat.Damage) + 0.5f);
        var imp = new BattleImpact();
        imp.Attacker = this;
        imp.AoeDamage = buff.GetAoeDamage();
        if (imp.AoeDamage > 0)
        {
            imp.AoeDamage += damageEnhance;
            if (imp.AoeDamage < 0) imp.AoeDamage = 0;
        }
        imp.Damage = buff.GetDamage();
        if (imp.Damage > 0)
        {
            imp.Damage += damageEnhance;
            if (imp.Damage < 0) imp.Damage = 0;
        }
        imp.AoeDamageRandom = buff.DamageRandom;
        // The Weapon damage type stands for the main-hand weapon's type, so a main-hand weapon has
        // to exist here.
        imp.DamgeType = buff.DamageType == StaticData.DamageType.Weapon ? _mainHand.Weapon.DamageType : buff.DamageType;
        imp.AoeRadius = buff.AoeRadius + Radius;
        imp.AoeCenter = Position;
        imp.AoeTelegraphType = StaticData.TelegraphType.Circle;
        imp.Source = buff.Source;
        return imp;
    }

    /// <summary>
    /// Builds the area impact of a bullet ability at the target point. AoeAngle stores half the
    /// telegraph angle in radians, so 90 degrees becomes about 0.785.
    /// </summary>
    BattleImpact GetAoeImpact(AbilityController ability, Vector3 target)
    {
        var model = ability.Model;
        var dmg = (int)(model.AoeDamage + 0.5f);
        dmg += (int)(_buffs.GetValForStat(StaticData.BuffStat.Damage) + 0.5f);
        if (dmg < 0) dmg = 0;
        var imp = new BattleImpact
        {
            Attacker = this,
            Damage = Helper.RoundToInt(model.Damage),
            AoeDamage = dmg,
            AoeDamageRandom = model.DamageRandom,
            DamgeType = model.DamageType == StaticData.DamageType.Weapon ? _mainHand.Weapon.DamageType : model.DamageType,
            AoeRadius = ability.AoeRange,
            AoeCenter = target,
            AoeTelegraphType = model.Telegraph,
            AoeAngle = ability.TelegraphAngle * Mathf.Deg2Rad * 0.5f,
            Source = ability,
        };
        // Self-type abilities centre on the unit, so its own radius is added to keep the area
        // measured from the body's edge.
        if (ability.BulletType == StaticData.BulletType.Self)
        { imp.AoeRadius += Radius; }

        return imp;
    }

    public void TestMainhandAttack()
    {
        if (BattleScreensManager.TestRun)
        {
            DoDamage(_mainHand);
        }
    }
    public void TestOffhandAttack()
    {
        if (BattleScreensManager.TestRun)
        {
            DoDamage(_offHand);
        }
    }

    /// <summary>
    /// One attack, in this order: the abilities add impacts, the weapon impact is put first, and
    /// the target applies its defence. Then the animation length is read, the projectiles extend
    /// the delay, and damage, self-heal, the new cooldown and area effects are applied.
    /// </summary>
    void DoDamage(WeaponController weapon)
    {
        var impacts = new List<BattleImpact>();
        // процессим способности и возможно собираем "выстрелы"
        AbilityController shot = null;
        // Abilities run on every main-hand attack, but on an off-hand attack only when both hands
        // are ranged or both are melee.
        if (weapon == _mainHand || _offHand.IsRanged() == _mainHand.IsRanged())
        {
            foreach (var abil in _abilities)
            {
                var imp = abil.ProcessAttack(weapon.Weapon, this, weapon.Target);
                if (imp != null)
                {
                    impacts.Add(imp);
                    if (!string.IsNullOrEmpty(abil.Model.BulletPrefab))
                    { shot = abil; }
                }
            }
        }
        impacts.Insert(0, GetWeaponImpact(weapon));

        // обработка входящих изменений
        weapon.Target.ProcessingDefence(impacts);

        // проигрываем анимацию атаки
        var anim = _view.DoAttack(impacts, out _attackPause);
        // выстрел
        if (weapon.IsRanged() && _ammos.Count > 0)
        {
            if (shot == null)
            { anim = DoWeaponShot(weapon, anim); }
            else
            { anim = DoAbilShot(shot, anim); }
        }

        // применяем ефекты
        _doesDamage += weapon.Target.ApplyDamage(impacts, weapon.Target.Position - Position, anim, this);
        //apply heal effects
        ApplyHeal(impacts, anim);

        var attackSpeed = _buffs.GetValForStat(StaticData.BuffStat.AttackSpeed);
        // The new cooldown is a random value between the weapon's burst delays plus the
        // AttackSpeed buff value, so a positive AttackSpeed value lengthens the wait.
        weapon.AttackCooldown = Helper.SyncRand(weapon.Weapon.BurstDelayMin, weapon.Weapon.BurstDelayMax) + attackSpeed;
        //apply aoe damage
        ApplyAoeDamage(impacts, Position, anim);
    }

    /// <summary>
    /// Fires a burst and returns the total delay until impact. For each bullet it uses the first
    /// ready ammo, or clones a new one when none is ready. The delay returned by each DoShoot is
    /// added to the total, and each shot starts a further BurstDelay after the one before. A weapon
    /// with BurstMax above 1 picks the count with Random.Range, whose upper bound is left out.
    /// </summary>
    float DoWeaponShot(WeaponController weapon, float applyDelay)
    {
        var bullets = _bullets;
        if (weapon.Weapon.BurstMax > 1)
        {
            bullets = UnityEngine.Random.Range(weapon.Weapon.BurstMin, weapon.Weapon.BurstMax);
        }
        for (int a = 0; a < bullets; a++)
        {
            var idAmm = 0;
            for (int i = 0; i < _ammos.Count; i++)
            {
                if (_ammos[i].IsReadyForShoot())
                { break; }
                idAmm++;
            }
            if (idAmm >= _ammos.Count)
            {
                // When no ammo is ready, idAmm equals the old Count, which is the index of the
                // clone being added.
                _ammos.Add(new AmmoController(Helper.Clone<AmmoView>(_ammos[0].View.gameObject)));
            }
            if (weapon.Weapon.BulletSpeed > 0)
                applyDelay += _ammos[idAmm].DoShoot(weapon.Target.Position, weapon.Weapon.BulletSpeed, applyDelay + a * _view.BurstDelay, weapon.Weapon.TrajectoryType);
            else 
                applyDelay += _ammos[idAmm].DoShoot(weapon.Target.Position, 20f, applyDelay + a * _view.BurstDelay, weapon.Weapon.TrajectoryType);
        }
        return applyDelay;
    }

    /// <summary>
    /// Like DoWeaponShot but fires a single projectile from the reserved ability ammo, at the
    /// main-hand target. With no reserved ammo it logs an error and returns the delay unchanged.
    /// </summary>
    float DoAbilShot(AbilityController ability, float applyDelay)
    {
        if (_abilAmmos.Count == 0)
        {
            Debug.LogError("[" + Model.Title + "] try shot ability [" + ability.Model.Title + "] but ammos [" + ability.Model.BulletPrefab + "] not found");
            return applyDelay;
        }
        var idAmm = 0;
        for (int i = 0; i < _abilAmmos.Count; i++)
        {
            if (_abilAmmos[i].IsReadyForShoot())
            { break; }
            idAmm++;
        }
        if (idAmm >= _abilAmmos.Count)
        {
            _abilAmmos.Add(new AmmoController(Helper.Clone<AmmoView>(_abilAmmos[0].View.gameObject)));
        }
        if (ability.Model.BulletSpeed > 0)
            applyDelay += _abilAmmos[idAmm].DoShoot(_mainHand.Target.Position, ability.Model.BulletSpeed, applyDelay, ability.Model.Trajectory);
        else 
            applyDelay += _abilAmmos[idAmm].DoShoot(_mainHand.Target.Position, 20f, applyDelay, ability.Model.Trajectory);
        return applyDelay;
    }

    public void TestApplyAoeDamage(List<BattleImpact> impacts, Vector3 pos, float delay)
    {
        if (BattleScreensManager.TestRun)
        {
            ApplyAoeDamage(impacts, pos, delay);
        }
    }

    /// <summary>
    /// A delay above 0.31 is queued and replayed by DoUpdateEnv; anything at or below it resolves
    /// now. Die passes 0.3, so death effects are always immediate. After OnCheckAoe runs, the
    /// damage and heal results it wrote into each impact are added to this unit's counters.
    /// </summary>
    void ApplyAoeDamage(List<BattleImpact> impacts, Vector3 pos, float delay)
    {
        if (delay > 0.31f)
        {
            var delayed = new DelayedAoe { Impacts = impacts, Pos = pos, Delay = delay };
            _delayedAoe.Add(delayed);
        }
        else
        {
            OnCheckAoe(impacts, Team, pos, delay);
            foreach (var item in impacts)
            { _doesDamage += item.AoeDoesDamage; }
            foreach (var item in impacts)
            { _doesHeal += item.AoeDoesHeal; }
        }
    }

    /// <summary>
    /// Goes through Defeat, so it needs a view when the unit is alive, and then marks the unit dead
    /// for the server.
    /// </summary>
    public void Cadaver()
    {
        Defeat();
        IsServerDead = true;
    }

    public void Die()
    {
        // Test runs and boss mode mark the death locally. Otherwise a started unit with a crew id
        // outside the arena reports the kill through CmdBattleKill.
        if (BattleScreensManager.TestRun || BattleScreensManager.BossMode)
        { IsServerDead = true; }
        else if (_isAlive && _crewId > 0 && BattleScreensManager.Arena == null)
        { new CmdBattleKill(BattleScreensManager.BattleMode, this).DoIt(); }

        if (_isAlive)
        {
            // Only a unit that is still alive runs its on-death abilities, gives its aura to
            // OnApplyAura once more, and clears the HeroTarget marker from its chosen target.
            var impacts = new List<BattleImpact>();
            foreach (var abil in _abilities)
            {
                var imp = abil.ProcessDead(_mainHand.Weapon, this, _mainHand.Target);
                if (imp != null)
                { impacts.Add(imp); }
            }
            var aura = _buffs.GetBuffByType(StaticData.BuffType.Aura);
            if (aura != null)
                OnApplyAura(aura, this);
            ApplyAoeDamage(impacts, Position, 0.3f);
            if (_userTarget != null)
            {
                _userTarget.Buffs.RemoveAll(StaticData.BuffType.HeroTarget);
                _userTarget = null;
            }
        }
        Defeat();
        _buffs.Clear();

        // Each minion dies with its owner, and this runs recursively through its own minions.
        for (var a = 0; a < _minions.Count; a++)
            _minions[a].Die();
    }

    /// <summary>
    /// Unlike Defeat, this sets Health to 0 and marks the server death even for a unit that was
    /// never started or has no view.
    /// </summary>
    public void DoCadaver()
    {
        Health = 0;
        _buffs.Clear();
        if (_view != null)
        { _view.Die(); }
        _isAlive = false;
        IsServerDead = true;
    }

    /// <summary>
    /// Buffs are always cleared, but health and the death animation change only for a unit that is
    /// alive, so calling this twice is harmless.
    /// </summary>
    public void Defeat()
    {
        _buffs.Clear();
        if (_isAlive)
        {
            Health = 0;
            _view.Die();
            _isAlive = false;
        }
    }

    /// <summary>
    /// Counts down every damage-dealing buff. When its timer runs out, it hits with an area around
    /// the unit if the buff has area damage, or else the current main target. A stunned or thrown
    /// unit instead ends the buff by setting its LifeTime to -1. The timer restarts in either case.
    /// </summary>
    void UpdateDamageDealBuffs()
    {
        for (int i = 0; i < _buffs.Count; ++i)
        {
            var buff = _buffs[i];
            if (!buff.IsDamageDeal) { continue; }
            buff.DamageDelay -= Time.deltaTime;
            if (buff.DamageDelay > 0) { continue; }
            if (!IsVegetable())
            {
                if (buff.AoeDamage > 0)
                {
                    var impact = new List<BattleImpact> { GetDamageDealBuffImpact(buff) };
                    ApplyAoeDamage(impact, Position, 0);
                }
                else if (_mainHand.Target != null)
                {
                    _mainHand.Target.ApplyDamage(GetDamageDealBuffImpact(buff), Position - _mainHand.Target.Position, 0, this);
                }
            }
            else
            {
                buff.LifeTime = -1;
            }
            buff.InitDamageDelay();
        }
    }

    /// <summary>
    /// Handles the parts that tick even for dead or idle units: queued area effects, projectiles in
    /// flight, the global ability cooldown and the path preview.
    /// </summary>
    public void DoUpdateEnv()
    {
        // проигрываем отложенные выстрелы
        foreach (var item in _delayedAoe)
        {
            item.Delay -= Time.deltaTime;
            if (item.Delay < 0)
            {
                // A delay of -1 makes ApplyAoeDamage resolve at once, and the RemoveAll below
                // drops the entries that have run.
                ApplyAoeDamage(item.Impacts, item.Pos, -1);
            }
        }
        _delayedAoe.RemoveAll(x => x.Delay < 0);
        // апдейтим ямо
        foreach (var item in _ammos)
            item.DoUpdate();
        foreach (var item in _abilAmmos)
            item.DoUpdate();
        // GlobalCooldown is a static map keyed by unit. The entry is removed once it falls below
        // zero, so the map holds only units still cooling down.
        if (AbilityController.GlobalCooldown.ContainsKey(this))
        {
            AbilityController.GlobalCooldown[this] -= Time.deltaTime;
            if (AbilityController.GlobalCooldown[this] < 0)
                AbilityController.GlobalCooldown.Remove(this);
        }
        if (_state == UnitState.UserMove)
        { _view.ShowPath(); }
        else { _view.HidePath(); }
    }

    /// <summary>
    /// The per-frame step. The counters and effects run first, then health is read from the view.
    /// Death handling and the pet come next, and a dead or victorious unit stops there. A living
    /// unit then updates its abilities and buffs, and handles push, fear, cooldowns and stuns. The
    /// last step decides its targets, jumping, movement and attacks.
    /// </summary>
    public void DoUpdate(BattleController battle)
    {
        DoUpdateEnv();
        if (LifeTime >= 0)
        {
            LifeTime -= Time.deltaTime;
            if (LifeTime < 0)
                Die();
        }
        if (_view != null)
        { Health = _view.DoUpdate(Health, _unitModel, _buffs); }
        // HP buffs count toward survival, so Health is forced to 0 when Health plus the buff's HP
        // is 0 or less.
        if (GetFullHealth() <= 0) { Health = 0; }
        if (IsDead && _isAlive)
        {
            // In the arena a unit at zero health returns here, without Die or any later step.
            if (BattleScreensManager.Arena != null)
                return;
            Die();
            _state = UnitState.Dead;
        }
        if (_pet != null)
        {
            // The pet updates even after its owner dies.
            _pet.DoUpdate(battle);
        }
        if (!_isAlive)
        { return; }
        if (_state == UnitState.Win)
        { return; }

        foreach (var abil in _abilities)
            abil.DoUpdate(battle, this, _view.GetAnimDelay(abil.Model.Animation));

        // Records the stun or throw state before the buffs update, so the view's effects stop only
        // when that state is entered.
        var inLnd = IsVegetable();

        UpdateDamageDealBuffs();
        _buffs.Update();
        if (_view != null && !inLnd && IsVegetable())
        { _view.StopFx(); }

        if (_buffs.HasTypeActived(StaticData.BuffType.Pushing))
        {
            var push = _buffs.GetBuffByType(StaticData.BuffType.Pushing);
            var posLocal = Position - push.ForceCenter;
            // The push moves the unit away from ForceCenter at Value / ModelLifeTime units per
            // second until it is Value away. Example: Value 4 and lifetime 2 give 2 units per
            // second. A step that would leave the field is skipped, and once the distance is
            // reached the push buff is removed.
            if (posLocal.magnitude < push.Value)
            {
                var offset = Time.deltaTime * posLocal.normalized * push.Value / push.ModelLifeTime;
                var posNew = Position + offset;
                if (battle.IsPointIntoBattleField(posNew))
                {
                    Position = posNew;
                    battle.PushingUnits(this, Radius);
                    View.RotateTo(push.ForceCenter);
                }
            }
            else
            {
                _buffs.RemoveAll(StaticData.BuffType.Pushing);
            }
        }
        else if (!IsVegetable() && _buffs.HasTypeActived(StaticData.BuffType.Fear))
        {
            var fear = _buffs.GetBuffByType(StaticData.BuffType.Fear);
            _state = UnitState.Fear;
            if (_view != null)
            { _view.MoveTo((Position - fear.Attacker.Position).normalized * 20.0f + Position); }
        }
        if (_state == UnitState.Fear && !_buffs.HasTypeActived(StaticData.BuffType.Fear))
        {
            _state = UnitState.Idle;
            if (_view != null)
            { _view.Stop(); }
        }

        // откат оружия
        if (_mainHand.AttackCooldown > -0.5f)
            _mainHand.AttackCooldown -= Time.deltaTime;
        if (_offHand.AttackCooldown > -0.5f)
            _offHand.AttackCooldown -= Time.deltaTime;
        if (_attackPause > -0.5f)
            _attackPause -= Time.deltaTime;
        // Stun, throw and fear end the update here, after the cooldowns have still counted down.
        if (_buffs.HasTypeActived(StaticData.BuffType.Stun)
            || _buffs.HasTypeActived(StaticData.BuffType.Throw)
            || _state == UnitState.Fear)
        { return; }

        // поиск цели
        if (_state != UnitState.Jump)
        {
            if (_mainHand.Weapon != null)
                FindMainTarget(battle);
            if (_offHand.Weapon != null)
                FindOffTarget(battle);
        }

        // The jump has landed once the view is no longer jumping. The jump ability's impact is
        // then centred on the landing spot, used for heal and area damage, and nearby units are
        // pushed apart. The main target is hit directly only when the impact has positive damage.
        if (_state == UnitState.Jump && _view != null && !_view.IsJumping)
        {
            var impacts = new List<BattleImpact> { _jumpAbility.CalcImpact(_mainHand.Weapon, this, _mainHand.Target) };
            bool isDamaged = false;
            foreach (var impact in impacts)
            {
                impact.AoeCenter = Position;
                if (impact.Damage > 0)
                { isDamaged = true; }
            }
            ApplyHeal(impacts, 0);
            ApplyAoeDamage(impacts, Position, 0);
            _state = UnitState.Idle;
            battle.PushingUnits(this, 0);
            if (isDamaged && _mainHand.Target != null)
            { _mainHand.Target.ApplyDamage(impacts, _mainHand.Target.Position - Position, 0, this); }
        }

        //click movement
        if (_state == UnitState.UserMove && CanMove())
        {
            _view.MoveTo(_userMovePos);
            // The arrival test compares a squared distance with 1 + Radius. With Radius 1 the unit
            // stops within about 1.41 units.
            if ((Position - _userMovePos).sqrMagnitude < 1 + Radius)
            {
                _view.StopMoving();
                _view.PlayIdle();
                _state = UnitState.Idle;
            }
        }

        //---------- атака оффхендом с движением ---------
        if (_offHand.Weapon != null
            && _offHand.Target != null
            && _offHand.AttackCooldown < 0.01f
            && _attackPause < 0.01f
            && NeedMoveToTarget(_offHand.Target, _offHand.Weapon.MinDistance)
            && !NeedMoveToTarget(_offHand.Target, _offHand.Weapon.MaxDistance)
            )
        {
            if (_state == UnitState.Move || _state == UnitState.Idle || _state == UnitState.Attack)
            {
                if (_state == UnitState.Move)
                {
                    _view.Stop();
                    _state = UnitState.Idle;
                }
                if (Model.AngularSpeed == 0 || _view.RotateTo(_offHand.Target.Position))
                { DoDamage(_offHand); }
            }
        }
        //---------- основная атака с движением ---------
        else if ((_mainHand.Target == null || !_mainHand.Target._isAlive) && _state != UnitState.Jump && _state != UnitState.UserMove && _offHand.AttackCooldown < 0.01f)
        {
            _view.Stop();
            _state = UnitState.Idle;
        }
        else if (_mainHand.Target != null && _attackPause < 0.01f
            && (_state == UnitState.Move || _state == UnitState.Idle)
            )
        {
            // If the target is out of range the unit moves toward it. A path that only reaches
            // part of the way adds 300 to that target's rating, so later searches favour other
            // enemies.
            if (NeedMoveToTarget(_mainHand.Target, _mainHand.Weapon.MaxDistance) && CanMove())
            {
                _state = UnitState.Move;
                if (_view.PathStatus == UnityEngine.AI.NavMeshPathStatus.PathPartial)
                {
                    if (!_targetPrior.ContainsKey(_mainHand.Target))
                        _targetPrior.Add(_mainHand.Target, 0);
                    _targetPrior[_mainHand.Target] += 300;
                }
                _view.MoveTo(_mainHand.Target.Position);
            }
            else
            {
                _view.Stop();
                _state = UnitState.Attack;
            }
        }
        else if (_mainHand.Target != null)
        {
             // In the Attack state the unit moves again once the target leaves MaxDistance.
             // Otherwise it fires when it is ready, facing the target, and the gap is at least
             // MinDistance.
             if (_state == UnitState.Attack && NeedMoveToTarget(_mainHand.Target, _mainHand.Weapon.MaxDistance))
             {
                 _state = UnitState.Move;
             }
            else if (_state == UnitState.Attack && _mainHand.AttackCooldown < 0.01f && _attackPause < 0.01f)
             {
                 if (Model.AngularSpeed == 0 || _view.RotateTo(_mainHand.Target.Position))
                 {
                     if (NeedMoveToTarget(_mainHand.Target, _mainHand.Weapon.MinDistance))
                     { DoDamage(_mainHand); }
                 }
             }
        }
    }

    /// <summary>
    /// A positive vampiric amount is passed to the view as negative damage, which heals the unit.
    /// </summary>
    public void ApplyVampiric()
    {
        var hp = _buffs.GetVampiric();
        if (hp > 0) { _view.ApplyDamage(-hp, 0, false, null, null); }
    }

    public void Victory()
    {
        _buffs.Clear();
        _state = UnitState.Win;
        if (!IsDead)
        { _view.Victory(); }
    }

    /// <summary>
    /// Damage in the impact is assumed to be final already, because ProcessingDefence has run on
    /// it. The flag sent to the view is true for every damage type except Truth.
    /// </summary>
    public int ApplyDamage(BattleImpact impact, Vector3 dir, float delay, UnitController attacker)
    {
        var dmg = ApplyImpact(impact, dir, delay, attacker);
        _view.ApplyDamage(dmg, delay, impact.DamgeType != StaticData.DamageType.Truth, attacker, impact);
        return dmg;
    }

    /// <summary>
    /// Sets the impact's AoeDelay and applies only CurrentTargetCast buffs that the unit is not
    /// immune to, then returns the impact's damage unchanged.
    /// </summary>
    int ApplyImpact(BattleImpact impact, Vector3 dir, float delay, UnitController attacker)
    {
        impact.AoeDelay = delay;
        //apply dynamic buffs
        foreach (var buff in impact.Buffs)
        {
            if (buff == null) { continue; }
            if (buff.TargetType == StaticData.AbilityClass.CurrentTargetCast && !_buffs.HasImmun(buff.Stat))
            {
                AddBuff(buff, dir, attacker, delay);
            }
        }
        return impact.Damage;
    }

    public int ApplyDamage(List<BattleImpact> impacts, Vector3 dir, float delay, UnitController attacker)
    {
        int totalDamage = 0;
        foreach (var impact in impacts)
        {
            var dmg = ApplyImpact(impact, dir, delay, attacker);
            totalDamage += dmg;
            _view.ApplyDamage(dmg, delay, impact.DamgeType != StaticData.DamageType.Truth, attacker, impact);
        }
        return totalDamage;
    }

    public void PlayFx(string fxName, float lifeTime, float delay, Vector3 target)
    {
        _view.PlayFx(fxName, lifeTime, delay, target);
    }

    /// <summary>
    /// Resolves one area impact on this unit. The random spread is added only when AoeDamage is
    /// larger than its range. A trap's values are percentages of max HP, so 20 against 500 HP gives
    /// 100. Defence follows, then the hit effect and buffs, and heal is shown as negative damage.
    /// The result is the damage when positive, otherwise the heal.
    /// </summary>
    public int ApplyAoe(BattleImpact impact, Vector3 dir, float delay)
    {
        var dmg = impact.AoeDamage;
        if (impact.AoeDamage > impact.AoeDamageRandom)
        {
            dmg += (int)Helper.SyncRand(-impact.AoeDamageRandom, impact.AoeDamageRandom + 1);
        }
        var heal = impact.Heal;

        if (impact.Source is TrapController)
        {
            dmg = Helper.RoundToInt(dmg / 100f * Model.HP);
            if (heal > 0)
            {
                heal = Helper.RoundToInt(heal / 100f * Model.HP);
            }
        }

        if (impact.DamgeType != StaticData.DamageType.Truth)
        {
            if (_buffs.HasImmun(StaticData.BuffStat.Damage))
            {
                dmg = 0;
            }
            else
            { dmg = RecalcDefDamage(impact.DamgeType, dmg); }
        }

        if (dmg != 0) {
            _view.ApplyDamage(dmg, impact.AoeDelay, impact.DamgeType != StaticData.DamageType.Truth, impact.Attacker, impact);
        }
        if (impact.HitFx != null)
        {
            _view.PlayFx(impact.HitFx, 5f, impact.AoeDelay, Position);
        }
        foreach (var buff in impact.Buffs)
        {
            if (buff == null) { continue; }
            // Buffs are applied when they are area-cast or when the impact has any telegraph
            // shape, and the unit is not immune to the buff's stat.
            if (buff.TargetType == StaticData.AbilityClass.AreaCast || impact.AoeTelegraphType != StaticData.TelegraphType.None)
            {
                if (!_buffs.HasImmun(buff.Stat))
                {
                    AddBuff(buff, dir, impact.Attacker, delay);
                }
            }
        }
        if (heal > 0)
        {
            _view.ApplyDamage(-heal, delay, false, impact.Attacker, impact);
        }
        if (dmg > 0) { return dmg; }
        return heal;
    }

    /// <summary>
    /// Adds up the heal of every impact and credits it to the first attacker found. The total is
    /// applied to this unit through its view.
    /// </summary>
    public void ApplyHeal(List<BattleImpact> impacts, float delay)
    {
        int heal = 0;
        UnitController attacker = null;
        foreach (var impact in impacts)
        {
            heal += impact.Heal;
            if (attacker == null) { attacker = impact.Attacker; }
        }
        if (heal > 0)
        {
            _view.ApplyDamage(-heal, delay, false, attacker, null);
        }
    }

    /// <summary>
    /// Returns before anything else when Health is 0 or less. _isAlive is set before the view
    /// check, so a start without a view is finished later by SetView. With a view, the start
    /// abilities run, equipment buffs are added and each Aura buff is passed to OnApplyAura.
    /// </summary>
    public void StartLive()
    {
        if (IsDead) { return; }
        _isAlive = true;
        if (_view == null) { return; }
        _state = UnitState.Idle;
        _view.Init(_unitModel);
        Agro = Model.Agro;
        var hasAnim = false;
        var impacts = new List<BattleImpact>();
        foreach (var abil in _abilities)
        {
            var imp = abil.ProcessStart(_mainHand.Weapon, this);
            if (imp != null)
            {
                impacts.Add(imp);
                hasAnim = hasAnim || !string.IsNullOrEmpty(imp.AnimClip);
            }
        }
        // The start animation is played only when at least one start impact names a clip.
        if (hasAnim)
        {
            _view.DoAttack(impacts, out _attackPause);
        }
        if (_eqMainHand != null)
        {
            _buffs.AddBuffs(_eqMainHand, _unitModel.HP);
        }
        if (_eqOffHand != null)
        {
            _buffs.AddBuffs(_eqOffHand, _unitModel.HP);
        }
        if (_eqArmor != null)
        {
            _buffs.AddBuffs(_eqArmor, _unitModel.HP);
        }
        for (var a = 0; a < _buffs.Count; a++)
        {
            if (_buffs[a].Type == StaticData.BuffType.Aura)
                OnApplyAura(_buffs[a], this);
        }
    }

    public Vector3 Position
    {
        get
        {
            // Without a view, the position is kept in ViewPosition, which SetView then uses to
            // place the view.
            return _view != null ? _view.Position : ViewPosition;
        }
        set
        {
            if (_view != null)
                _view.Position = value;
            else
                ViewPosition = value;
        }
    }

    /// <summary>
    /// Without a view the radius is 1. Height has no such fallback.
    /// </summary>
    public float Radius { get { return _view != null ? _view.Radius : 1f; } }

    public float Height { get { return _view.Height; } }

    /// <summary>
    /// Picks the enemy with the lowest rating. The rating is the sum of the travel time beyond
    /// range, turn time, the current-target term, the armor factor, the enemy's Targeting value, a
    /// unit-type term and a one-shot term, minus the enemy's Agro, plus any _targetPrior penalty.
    /// Each term is added as stored, so the sign in the targeting model decides whether it favours
    /// or penalises a target.
    /// </summary>
    void FindMainTarget(BattleController battle)
    {
        if (BattleScreensManager.Arena != null) return;
        if (_userTarget != null && !_userTarget.IsDead) { return; }

        UnitController target = null;
        float prior = 0;
        var pos = Position;
        // значения:
        // rating - тек значение
        // Aim - время "наведения" (на сколько градусов надо повернуть миньена)
        // Current - бонус на выбранную ранее цель (start = 1.0f)
        // DPS - модификатор дпс для цели
        // Type - тип цели (hero priority = 1)
        // TypePriority - бонус за тип целии
        // RatingType - тип рейтинга quantity latency
        // Targeting - индивидуальный бонус юнита по рейтингу
        // Агро - агро цели от минионов относительно меня
        foreach (UnitController unit in battle.GetEnemyForTeam(Team))
        {
            if (unit.IsDead) { continue; }
            // за пределами минимальной дистанции, не атакуем
            if (_mainHand.Weapon.MinDistance > 0.3f)
            {
                // For weapons with a MinDistance above 0.3, enemies closer than that gap are left
                // out.
                if ((unit.Position - pos).magnitude - Radius - unit.Radius < _mainHand.Weapon.MinDistance)
                { continue; }
            }
            // маштабируем по дистанцию
            var distMult = (unit.Position - pos).magnitude - Radius - unit.Radius - _mainHand.Weapon.MaxDistance;
            var distFact = 0f;
            if (distMult > 0)
            {
                var speed = GetSpeed();
                if (speed < 0.0001f) { speed = 0.0001f; }
                // The distance term is the time needed to close the gap beyond MaxDistance. A gap
                // of 10 with a range of 4 at speed 2 gives 3; enemies already in range give 0.
                distFact = distMult / speed;
            }
            // бонус за попадание
            var bonusDist = _targModel.Distance * distFact;
            var tmFact = 0f;
            // условие зависящее как отклонен начальный вектор на юнита
            if (_father != null)
            {
                var mainAngle = _father.View.GetAngleTo(unit.Position);
                var angleSelf = _father.View.GetAngleTo(Position);
                // A minion considers only enemies within 100 / MinionsCount degrees of its own
                // bearing from its owner, so an owner with 4 minions allows 25 degrees. Minions
                // use a fixed turn term of 1.
                if (Mathf.Abs(mainAngle - angleSelf) > 100f / _father.MinionsCount)
                {
                    continue;
                }
                tmFact = 1;
            }
            else
            {
                var angle = _view.GetAngleTo(unit.Position);
                // The angle is folded into 0 to 180 degrees, so 270 becomes 90, and dividing by
                // AngularSpeed gives the time to turn.
                angle = angle > 180f ? 360f - angle : angle;
                tmFact = angle / _unitModel.AngularSpeed;
            }
            var bonusAngle = _targModel.Aim * tmFact;
            // условие на предыдущую цель
            var CurrBonus = unit == _mainHand.Target ? _targModel.Current : 0;
            // информация о цели: скоростной дпс
            var dpsFactor = DataStorage.GetArmoryDps(unit.Model.ArmorType, _mainHand.Weapon.DamageType);
            var bonusDps = dpsFactor * _targModel.DPS;
            // условие с типом юнита
            var bonusType = 0f;
            if (_targModel.Type == unit.Model.UnitType) { bonusType = _targModel.TypePriority; }
            // условие о одноударного убийства
            var bonusOneShot = 0f;
            var dmg = unit.RecalcDefDamage(_mainHand.Weapon.DamageType, _mainHand.Weapon.Damage + (_eqMainHand != null ? _eqMainHand.Upgrade : 0));
            if (dmg > unit.Health)
            {
                bonusOneShot = _targModel.OneShot;
            }
            // проверка на агро
            var bonusAgro = -unit.Agro;
            var rating = bonusDist + bonusAngle + CurrBonus + bonusDps + unit.Targeting + bonusType + bonusOneShot + bonusAgro;
            if (_targetPrior.ContainsKey(unit))
            {
                rating += _targetPrior[unit];
            }
            // Because prior starts at 0 but target is null, the first living enemy is always
            // taken, and later ones replace it only with a strictly lower rating.
            if (target == null || prior > rating)
            {
                target = unit;
                prior = rating;
            }
        }
        _mainHand.Target = target;
    }

    /// <summary>
    /// Off-hand choice works like FindMainTarget, but it leaves out enemies beyond off-hand range
    /// and has no distance, type, agro or penalty terms. When ArenaReady is set it simply uses the
    /// player's target.
    /// </summary>
    void FindOffTarget(BattleController battle)
    {
        if (ArenaReady)
        {
            _offHand.Target = _userTarget;
            return;
        }

        UnitController target = null;
        float prior = 0;
        var pos = Position;
        foreach (UnitController unit in battle.GetEnemyForTeam(Team))
        {
            if (unit.IsDead) { continue; }
            // юнит дальше зоны атаки оффхенда
            var distMult = (unit.Position - pos).magnitude - Radius - unit.Radius - _offHand.Weapon.MaxDistance;
            if (distMult > 0) { continue; }
            // не учитываем условие дистанции
            // условие зависящее как отклонен начальный вектор на юнита
            var tmFact = 1f;
            if (_father != null)
            {
                var mainAngle = _father.View.GetAngleTo(unit.Position);
                var angleSelf = _father.View.GetAngleTo(Position);
                if (Mathf.Abs(mainAngle - angleSelf) > 100f / _father.MinionsCount)
                {
                    continue;
                }
            }
            else
            {
                var angle = _view.GetAngleTo(unit.Position);
                angle = angle > 180f ? 360f - angle : angle;
                tmFact = angle / _unitModel.AngularSpeed;
            }
            var bonusAngle = _targModel.Aim * tmFact;
            // условие на предыдущую цель
            var currBonus = unit == _offHand.Target ? _targModel.Current : 0;
            // информация о цели: скоростной дпс
            var dpsFactor = DataStorage.GetArmoryDps(unit.Model.ArmorType, _offHand.Weapon.DamageType);
            var bonusDps = dpsFactor * _targModel.DPS;
            // условие о одноударного убийства
            var bonusOneShot = 0f;
            var dmg = unit.RecalcDefDamage(_mainHand.Weapon.DamageType, _mainHand.Weapon.Damage + (_eqMainHand != null ? _eqMainHand.Upgrade : 0));
            if (dmg > unit.Health)
            {
                bonusOneShot = _targModel.OneShot;
            }
            var rating = bonusAngle + currBonus + bonusDps + unit.Targeting + bonusOneShot;
            if (target == null || prior > rating)
            {
                target = unit;
                prior = rating;
            }
        }
        _offHand.Target = target;
    }

    /// <summary>
    /// The Targeting buff stat is rounded half up and added by enemies to their rating for this
    /// unit.
    /// </summary>
    public int Targeting { get { return (int)(_buffs.GetValForStat(StaticData.BuffStat.Targeting) + 0.5f); } }

    public int GetFullHealth()
    {
        var addHp = _buffs.GetValForStat(StaticData.BuffStat.HP);
        return Helper.RoundToInt(Health + addHp);
    }

    /// <summary>
    /// Can go above 1 with HP buffs: Health 80 plus a 40 HP buff against 100 max gives 1.2.
    /// </summary>
    public float GetHealthNormalized()
    {
        var addHp = _buffs.GetValForStat(StaticData.BuffStat.HP);
        return (Health + addHp) / _unitModel.HP;
    }

    /// <summary>
    /// The sum of model speed and the Speed buff is scaled by the global
    /// BattleController.UnitsSpeed.
    /// </summary>
    public float GetSpeed()
    {
        var speed = _buffs.GetValForStat(StaticData.BuffStat.Speed);
        return (_unitModel.Speed + speed) * BattleController.UnitsSpeed;
    }

    public float GetArmor()
    {
        var armor = _buffs.GetValForStat(StaticData.BuffStat.Armor);
        var eqArmor = 0;
        if (_eqArmor != null) { eqArmor += _eqArmor.Upgrade; }
        return _unitModel.Armor + armor + eqArmor;
    }

    public float GetDamage()
    {
        var damage = _buffs.GetValForStat(StaticData.BuffStat.Damage);
        var dmg = _mainHand.Weapon.Damage + damage;
        if (dmg < 0) { dmg = 0; }
        return dmg;
    }

    public float GetCritChance()
    {
        var val = _buffs.GetValForStat(StaticData.BuffStat.CritChance);
        return _unitModel.CritChance + val;
    }

    public BuffList Buffs { get { return _buffs; } }

    /// <summary>
    /// The heal is capped at the missing health: 100 max and 90 current with 25 offered adds 10. A
    /// full unit or a non-positive value changes nothing.
    /// </summary>
    public void ApplyHeal(int val)
    {
        var hp = Math.Min(val, _unitModel.HP - Health);
        if (hp > 0)
        {
            Health += hp;
        }
    }

    public int Health { get; private set; }

    public int MaxHealth
    {
        get { return _unitModel.HP; }
    }

    /// <summary>
    /// Works only before the unit starts and can only lower health. Reaching 0 clears the view's
    /// unit type and marks the unit dead.
    /// </summary>
    public void SetStartupHealth(int val)
    {
        if (!_isAlive)
        {
            Health = Math.Min(Health, val);
            if (Health == 0)
            {
                _view.SetUnitType(StaticData.UnitType.None, 0, Team);
                Die();
                _view.Die();
            }
        }
    }

    public void SyncHealth(int hp)
    {
        // Averages the local and given health and caps the result at max HP: a local 80 and a
        // given 60 give 70.
        Health = Math.Min((hp + Health) / 2, _unitModel.HP);
    }

    public void SyncPos(Vector3 pos)
    { if (!_view.IsJumping) { _view.SyncPos(pos); } }

    public IList<AbilityController> Abilities { get { return _abilities; } }

    /// <summary>
    /// Returns the first active ability in the given battle slot, or null.
    /// </summary>
    public AbilityController GetActiveAbility(int slot)
    {
        foreach (var ability in _abilities)
        {
            if (ability.IsActive && ability.Model.BattleSlot == slot)
                return ability;
        }
        return null;
    }

    public AbilityController GetAbility(int abilityId)
    {
        for (var a = 0; a < _abilities.Count; a++)
        {
            if (_abilities[a].Model.ID == abilityId)
                return _abilities[a];
        }
        return null;
    }

    public IList<AbilityController> GetAbilities()
    {
        return _abilities;
    }

    public StaticData.WeaponModel GetMainHandModel()
    { return _mainHand.Weapon; }

    /// <summary>
    /// Runs an active ability. When it has an animation, the unit is also locked through the global
    /// cooldown, set to the view's move lock plus 0.1, and through _attackPause. The ability's
    /// effect then plays for the longer of its lifetime and the lock, as adjusted by the view. The
    /// return value is the animation length, used as the base delay for the ability's area effects.
    /// </summary>
    float ProcessActiveAbility(AbilityController ability, Vector3 target)
    {
        Helper.Log("[" + Model.Title + "] use ability [" + ability.Model.Title + "] tm:" + Time.realtimeSinceStartup);
        ability.ProcessActive(this, _mainHand.Target, target);
        var anim = 0f;
        if (!string.IsNullOrEmpty(ability.Animation))
        {
             anim = _view.PlayAbility(ability, target, _ammos.Count != 0 ? _ammos[0].View : null);
             AbilityController.GlobalCooldown[this] = _view.GetLockMoveTimer() + 0.1f;
             Helper.Log("[" + Model.Title + "] global cooldown set [" + (anim + 0.3f) + "]");
             _attackPause = Mathf.Max(_view.GetLockMoveTimer(), _attackPause);
        }
        
        var lifeTime = _view.GetFxDuration(ability.Model.FxType, Mathf.Max(ability.LifeTime, _view.GetLockMoveTimer()));
        _view.PlayFx(ability.Model.FxType, lifeTime, -1, target);

        return anim;
    }

    /// <summary>
    /// Moving needs the view's permission, no stun or throw, health above 0 and a model speed above
    /// 0.01.
    /// </summary>
    public bool CanMove() { return View.CanMove() && !IsVegetable() && !IsDead && Model.Speed > 0.01f; }

    /// <summary>
    /// Clears stun and throw and keeps at least 1 health, so the unit can act again at once.
    /// </summary>
    public void GrantCanMove()
    {
        View.GrantCanMove();
        _buffs.RemoveAll(StaticData.BuffType.Stun);
        _buffs.RemoveAll(StaticData.BuffType.Throw);
        Health = Math.Max(1, Health);
    }

    public bool IsVegetable() { return _buffs.HasTypeActived(StaticData.BuffType.Stun) || _buffs.HasTypeActived(StaticData.BuffType.Throw); }

    public string GetHealthJson()
    {
        return "{\"crew\":" + _crewId + ",\"hp\":" + Health + ",\"pos\":" + Helper.Vec3ToJson(Position) + "}";
    }

    public string GetPointsJson()
    {
        // All three counters are scaled together and rounded half up. InvariantCulture keeps the
        // number format independent of locale, and the doubled braces print literal JSON braces.
        var total = ((_doesHeal + _doesDamage + _doesSupport) * BattleController.UnitsDamage + 0.5f);
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "{{\"User\":{0},\"Points\":{1},\"Cadaver\":{2},\"Kills\":{3}}}", _crewId, (int)total, IsDead ? "1" : "0", _doesKills);
    }

    /// <summary>
    /// A current-target ability needs a main target within RangeMax. When there is none, the
    /// player's hero is told why for an active ability, and nothing happens. A telegraphed area
    /// ability is queued after the animation plus 0.3, while any other one hits the target directly
    /// with a 0.3 delay. Abilities of other classes aim at the target, or at the view's local
    /// forward point when there is none.
    /// </summary>
    public void UseAbility(AbilityController ability)
    {
        if (IsVegetable() || Tutorial.Instance.DopTutor == DopTutors.ApplySupport) { return; }

        if (ability != null)
        {
            if (ability.Model.Class == StaticData.AbilityClass.CurrentTargetCast)
            {
                if (_mainHand.Target == null || NeedMoveToTarget(_mainHand.Target, ability.Model.RangeMax))
                {
                    if (ability.Model.AbilityType == StaticData.AbilityType.Active && this == BattleScreensManager.Controller.Hero)
                    { MessagesController.ShowMessage(Lang.Get("error_ability_target"), 3.0f); }
                    return;
                }
                var anim = ProcessActiveAbility(ability, _mainHand.Target.Position);
                if (ability.Model.AoeDamage > 0 && ability.TelegraphType != StaticData.TelegraphType.None)
                {
                    var lst = new List<BattleImpact>();
                    var imp = ability.CalcAreaCastImpact(_mainHand.Weapon, this, _mainHand.Target.Position);
                    lst.Add(imp);
                    ApplyAoeDamage(lst, Position, anim + 0.3f);
                }
                else
                {
                    var imp = ability.CalcImpact(_mainHand.Weapon, this, _mainHand.Target);
                    var lst = new List<BattleImpact> { imp };
                    _mainHand.Target.ApplyDamage(lst, _mainHand.Target.Position - Position, 0.3f, this);
                }
            }
            else
            {
                if (_mainHand.Target != null)
                    ProcessActiveAbility(ability, _mainHand.Target.Position);
                else
                    ProcessActiveAbility(ability, View.transform.localToWorldMatrix.MultiplyPoint(Vector3.forward));
            }
        }
    }

    /// <summary>
    /// Resolves a telegraphed ability at a chosen point. Self-bullet abilities turn into a jump,
    /// which is resolved when DoUpdate sees the landing. Bullet, area-cast and under-self abilities
    /// queue one area impact after the animation plus 0.3. An ability with no telegraph goes to the
    /// single-argument UseAbility.
    /// </summary>
    public void UseAbility(AbilityController ability, Vector3 target, UnitController lineTarget)
    {
        if (IsVegetable() || Tutorial.Instance.DopTutor == DopTutors.ApplySupport) { return; }
        if (ability != null)
        {
            if (ability.TelegraphType == StaticData.TelegraphType.None)
            { UseAbility(ability); }
            else
            {
                if (ability.Model.BulletType == StaticData.BulletType.Self)
                {
                    // A self-bullet jump with a NaN target coordinate is dropped before the unit
                    // stops or plays anything.
                    if (float.IsNaN(target.x) || float.IsNaN(target.z))
                        return;
                }
                _view.StopMoving();
                var anim = ProcessActiveAbility(ability, target);
                if (ability.Model.BulletType == StaticData.BulletType.Self)
                {
                    _state = UnitState.Jump;
                    _jumpAbility = ability;
                    if (_view is HealerView)
                    { _view.DoJump(target, ability.Model.BulletSpeed, ability.Model.Trajectory, 0.9f); }
                    else
                    { _view.DoJump(target, ability.Model.BulletSpeed, ability.Model.Trajectory); }
                    // A target-cast line ability always takes lineTarget as the main target, even
                    // when it is null. Any other jump takes it only when it is not null.
                    if (ability.Model.Class == StaticData.AbilityClass.TargetCast
                        && ability.Model.Telegraph == StaticData.TelegraphType.Line)
                    { _mainHand.Target = lineTarget; }
                    else if (lineTarget != null)
                    { _mainHand.Target = lineTarget; }
                }
                else if (ability.Model.BulletType == StaticData.BulletType.Bullet)
                {
                    var lst = new List<BattleImpact>();
                    var imp = GetAoeImpact(ability, target);
                    lst.Add(imp);
                    ApplyAoeDamage(lst, Position, anim + 0.3f);
                }
                else if (ability.Model.Class == StaticData.AbilityClass.AreaCast)
                {
                    var lst = new List<BattleImpact>();
                    var imp = ability.CalcAreaCastImpact(_mainHand.Weapon, this, target);
                    lst.Add(imp);
                    ApplyAoeDamage(lst, Position, anim + 0.3f);
                }
                else if (ability.Model.Class == StaticData.AbilityClass.UnderSelf)
                {
                    var lst = new List<BattleImpact>();
                    var imp = ability.CalcAreaCastImpact(_mainHand.Weapon, this, Position);
                    lst.Add(imp);
                    ApplyAoeDamage(lst, Position, anim + 0.3f);
                }
            }
        }
    }

    public UnitController GetUserTarget() { return _userTarget; }
    public UnitController GetMainHandTarget() { return _mainHand.Target; }

    /// <summary>
    /// Octopus views cannot be targeted this way. Choosing a target ends any user move and moves
    /// the HeroTarget marker from the old target to the new one, with a lifetime of 2000.
    /// </summary>
    public void SetUserTarget(UnitController target)
    {
        if (target != null && target.View is OctopusView) { return; }
        if (_state == UnitState.UserMove) { _state = UnitState.Idle; }
        _mainHand.Target = target;
        if (_userTarget != null && !_userTarget.IsDead)
        { _userTarget.Buffs.RemoveAll(StaticData.BuffType.HeroTarget); }
        _userTarget = target;
        if (_userTarget != null)
        {
            var b = new BattleBuff { Type = StaticData.BuffType.HeroTarget, LifeTime = 2000 };
            _userTarget.AddBuff(b, this);
        }
    }

    public void SetTestOffhandTarget(UnitController target)
    {
        _offHand.Target = target;
    }

    public void PlaySpecialIdle()
    {
        if (Health > 0 && _view != null)
        { _view.PlaySpecialIdle(); }
    }

    public long CrewId { get { return _crewId; } }

    /// <summary>
    /// Each counter is scaled by BattleController.UnitsDamage and rounded half up.
    /// </summary>
    public int DoesDamage { get { return (int)(_doesDamage * BattleController.UnitsDamage + 0.5f); } }
    public int DoesHeal { get { return (int)(_doesHeal * BattleController.UnitsDamage + 0.5f); } }
    public int DoesSupport { get { return (int)(_doesSupport * BattleController.UnitsDamage + 0.5f); } }
    public int DoesResurect { get { return 0; } }

    /// <summary>
    /// Drops every active ability and keeps the passive ones.
    /// </summary>
    public void RemoveActiveAbilities()
    {
        _abilities.RemoveAll(x => x.IsActive);
    }

    public void AddAbility(int id)
    {
        _abilities.Add(new AbilityController(DataStorage.Abilities[id], Team, this));
    }

    public void Stop()
    {
        _view.Stop();
        _view.PlayIdle();
        _state = UnitState.Idle;
    }

    /// <summary>
    /// Only a started, living unit accepts the order. DoUpdate keeps steering it and ends the move
    /// on arrival.
    /// </summary>
    public void UserMoveTo(Vector3 pos)
    {
        if (_isAlive && !IsDead)
        {
            _userMovePos = pos;
            _state = UnitState.UserMove;
            _view.MoveTo(_userMovePos);
        }
    }

    public void AddKill() { _doesKills++; }
    public int Kills { get { return _doesKills; } }

    public string ArenaName { get; set; }

    /// <summary>
    /// A unit immune to Pushing returns false and does not move.
    /// </summary>
    public bool PushTo(Vector3 pos)
    {
        if (_buffs.HasImmun(StaticData.BuffStat.Pushing))
        { return false; }
        View.PushTo(pos);
        return true;
    }

    /// <summary>
    /// Links the minion to this owner: its view is attached at the given slot, it is taken off the
    /// field grid, and _father is set so that its target search is limited to the owner's bearing.
    /// </summary>
    public void AddMinion(UnitController unit, int pos)
    {
        _view.AddMinion(unit.View, pos);
        _minions.Add(unit);
        unit._father = this;
        if (_field != null)
        { _field.RemoveUnit(unit.View); }
    }

    public int MinionsCount { get { return _minions.Count; } }
    /// <summary>
    /// Set only by AddMinion, and FindMainTarget and FindOffTarget use it to limit the angle a
    /// minion may target.
    /// </summary>
    UnitController _father;
}
