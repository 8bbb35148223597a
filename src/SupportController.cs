/// <summary>
/// Drives one support use type for either team. DoUpdate counts the cooldown down. On the enemy
/// side it also picks a target by weighted score and fires on its own, while the public
/// ApplyToTarget and ApplyToPoint perform a use whenever the cooldown and charges allow. Each use
/// builds BattleImpacts, fires matching shots through the ShipController and spends a charge from
/// the user's support record; for the player side it also sends a request. StartLive must be called
/// before DoUpdate does anything, and Defeat stops it.
/// </summary>
internal class SupportController : IBattleAction
{
    /// <summary>
    /// Negative means ready; a use sets it to the model cooldown and DoUpdate counts it down.
    /// </summary>
    private float _cooldown = -1f;
    private readonly UserData.UserSupport _userSupport;
    private readonly ShipController _ship;
    private readonly StaticData.TargetingModel _targModel;
    private readonly UnityEngine.AudioClip _shotSound;
    private readonly UnityEngine.AudioClip _hitSound;
    /// <summary>
    /// False until StartLive and after Defeat, and DoUpdate ignores the support while it is false.
    /// </summary>
    private bool _isAlive;
    public SupportController(UserData.UserSupport userSupport, ShipController ship)
    {
        this._userSupport = userSupport;
        this.Model = this._userSupport.Model;
        this._ship = ship;
        this._targModel = DataStorage.Targetings[this.Model.Targeting];
        if (!string.IsNullOrEmpty(this.Model.ShotSound))
        {
            this._shotSound = ResourcesStorage.GetSoundClip(this.Model.ShotSound);
        }
        if (!string.IsNullOrEmpty(this.Model.HitSound))
        {
            this._hitSound = ResourcesStorage.GetSoundClip(this.Model.HitSound);
        }
    }
    public Team Team
    {
        get;
        set;
    }
    public SupportModel Model
    {
        get;
        private set;
    }
    public void DoUpdate(BattleController battle)
    {
        if (!this._isAlive)
        {
            return;
        }
        // Counts down only while non-negative; once below zero it stays there until a use resets
        // it.
        if (this._cooldown < 0)
        {
            // Player supports never fire from here; only the enemy side acts on its own.
            if (this.Team == Team.Enemy)
            {
                // A heal is held back while the enemy team's injury is below the heal amount, with
                // a recheck after 2 seconds.
                if (this.Model.Heal > 0 && battle.EnemyTeam.Injury < this.Model.Heal)
                {
                    this._cooldown = 2.0f;
                    return;
                }
                UnitController target = this.FindTarget(battle);
                if (target != null)
                {
                    if (this.Model.Class == StaticData.SupportClass.TargetCast)
                    {
                        // If ApplyToTarget refuses for lack of charges, the cooldown stays
                        // negative and the search repeats next frame.
                        this.ApplyToTarget(target, 0.0f);
                    }
                    else
                    {
                        battle.UseSupport(this, target.Position, 0.0f);
                    }
                }
            }
        }
        else
        {
            this._cooldown -= UnityEngine.Time.deltaTime;
        }
    }
    private UnitController FindTarget(BattleController battle)
    {
        TeamController team;
        // Friend supports search their own side, all others the opposing side.
        if (this.Model.TargetType == StaticData.TargetType.Friend)
        {
            team = this.Team == Team.Enemy ? battle.EnemyTeam : battle.PlayerTeam;
        }
        else
        {
            team = this.Team == Team.Enemy ? battle.PlayerTeam : battle.EnemyTeam;
        }
        // The lowest total wins, so each weight in the targeting model acts as a cost and a
        // negative weight makes that trait preferred. Returns null when the team has no living
        // unit.
        UnitController best = null;
        float bestScore = 0.0f;
        UnityEngine.Vector3 shipPos = this._ship.Position;
        foreach (UnitController unit in team.GetUnit())
        {
            if (unit.IsDead)
            {
                continue;
            }
            float dist = (unit.Position - shipPos).magnitude - unit.Radius;
            float flyTime = 0.0f;
            // Flight time to the unit's edge stays 0 for units overlapping the ship or for a zero
            // bullet speed. E.g. 10 away, radius 1, speed 3 gives 3 s, and a Distance weight of 2
            // turns that into 6.
            if (dist > 0 && !Helper.IsEqual(this.Model.BulletSpeed, 0.0f))
            {
                flyTime = dist / this.Model.BulletSpeed;
            }
            float distScore = this._targModel.Distance * flyTime;
            float armoryDps = DataStorage.GetArmoryDps(unit.Model.ArmorType, this.Model.DamageType);
            float dpsScore = armoryDps * this._targModel.DPS;
            float typeScore = 0.0f;
            if (this._targModel.Type == unit.Model.UnitType)
            {
                typeScore = this._targModel.TypePriority;
            }
            float moveScore = 0.0f;
            if (unit.IsMoving)
            {
                moveScore = this._targModel.TargetMove;
            }
            float standScore = 0.0f;
            if (!unit.IsMoving)
            {
                standScore = this._targModel.TargetStand;
            }
            float aoeScore = 0.0f;
            // Splash counts only matter when the model weighs them and the support deals area
            // damage.
            if (!Helper.IsEqual(this._targModel.NumberOfTarget, 0.0f) && this.Model.AoeDamage > 0)
            {
                int aoeTargets = 0;
                if (this.Model.Telegraph == StaticData.TelegraphType.Circle)
                {
                    aoeTargets = team.NumAoeCircleTargets(unit.Position, this.Model.AoeRange);
                }
                if (this.Model.Telegraph == StaticData.TelegraphType.Line)
                {
                    aoeTargets = team.NumAoeLineTargets(unit.Position, shipPos, this.Model.TelegraphAngle);
                }
                if (this.Model.Telegraph == StaticData.TelegraphType.Sector)
                {
                    // Sector checks take half the telegraph angle in radians; Line checks take the
                    // angle as stored.
                    aoeTargets = team.NumAoeSectorTargets(unit.Position, shipPos, this.Model.TelegraphAngle * UnityEngine.Mathf.Deg2Rad * 0.5f);
                }
                aoeScore = this._targModel.NumberOfTarget * aoeTargets;
            }
            // Grows with missing health: a unit at 25% health adds 0.75 times TargetHP.
            float hpScore = this._targModel.TargetHP * (1.0f - unit.GetHealthNormalized());
            float score = distScore + dpsScore + unit.Targeting + typeScore + moveScore + standScore + aoeScore + hpScore;
            if (best == null || bestScore > score)
            {
                best = unit;
                bestScore = score;
            }
        }
        return best;
    }
    public void Defeat()
    {
        this._isAlive = false;
    }
    public void StartLive()
    {
        this._isAlive = true;
        // Forces a wait of at least 1 second before the first use.
        this.RunGlobalCooldown();
    }
    private void DecCharges()
    {
        this._userSupport.Count--;
        if (this.Team == Team.PLayer)
        {
            // Spending the last player charge detaches the support from its ship and sets the free
            // reload timer FreeReloadCooldown + 3 seconds ahead. The request callback repeats this
            // if the count is still zero.
            if (this._userSupport.Count == 0)
            {
                this._userSupport.Ship = 0;
                this._userSupport.FreeReloadTimer = UnixTimeStamp.TimeStamp + this._userSupport.Model.FreeReloadCooldown + 3;
            }
            Helper.DoBaseRequest(BattleScreensManager.BattleMode + "/support/" + this._userSupport.Model.ID, delegate
            {
                if (this._userSupport.Count == 0)
                {
                    this._userSupport.Ship = 0;
                    this._userSupport.FreeReloadTimer = UnixTimeStamp.TimeStamp + this._userSupport.Model.FreeReloadCooldown + 3;
                }
            }, null);
        }
    }
    private float GetDelay(UnityEngine.Vector3 target)
    {
        // Travel time plus the model delay, e.g. 12 away at speed 6 with delay 0.2 gives 2.2 s;
        // speeds of 1 or less use the delay alone.
        if (this.Model.BulletSpeed > 1.0f)
        {
            return (this._ship.Position - target).magnitude / this.Model.BulletSpeed + this.Model.Delay;
        }
        return this.Model.Delay;
    }
    public void ApplyToTarget(UnitController target, float animDelay = 0f)
    {
        // Needs both a ready cooldown and a remaining charge; otherwise the call does nothing.
        if (this._cooldown < 0.0f && this._userSupport.Count > 0)
        {
            this._cooldown = this.Model.Cooldown;
            System.Collections.Generic.List<BattleImpact> impacts = new System.Collections.Generic.List<BattleImpact>();
            BattleImpact impact = new BattleImpact();
            impact.Damage = this.Model.Damage;
            impact.Heal = this.Model.Heal;
            impact.DamgeType = this.Model.DamageType;
            if (this.Model.BuffType != StaticData.BuffType.None)
            {
                // Up to three stat buffs fill slots 0, 1 and 2 in the order of the stats present;
                // if none is set, slot 0 gets a buff carrying the support's damage instead.
                int buffIndex = 0;
                if (this.Model.BuffStat1 != StaticData.BuffStat.None)
                {
                    impact.Buffs[buffIndex++] = this.CreateBuff(this.Model.BuffStat1, this.Model.BuffValue1);
                }
                if (this.Model.BuffStat2 != StaticData.BuffStat.None)
                {
                    impact.Buffs[buffIndex++] = this.CreateBuff(this.Model.BuffStat2, this.Model.BuffValue2);
                }
                if (this.Model.BuffStat3 != StaticData.BuffStat.None)
                {
                    impact.Buffs[buffIndex] = this.CreateBuff(this.Model.BuffStat3, this.Model.BuffValue3);
                }
                if (buffIndex == 0)
                {
                    impact.Buffs[buffIndex] = this.CreateDamageBuff();
                }
            }
            impacts.Add(impact);
            // The heal or damage is applied to the target here, after the flight delay; the ship
            // shot that follows only receives the impacts for aiming.
            if (impact.Heal > 0)
            {
                target.ApplyHeal(impacts, this.GetDelay(target.Position));
            }
            else
            {
                target.ApplyDamage(impacts, UnityEngine.Vector3.up, this.GetDelay(target.Position), null);
            }
            // animDelay only delays the ship's shot, not the effect.
            this._ship.UseSupport(target.Position, this, animDelay, impacts, this._shotSound, this._hitSound);
            this.DecCharges();
        }
    }
    private BattleBuff CreateBuff(StaticData.BuffStat stat, float val)
    {
        // Stat buffs use area targeting and take the ship position as their force center.
        BattleBuff buff = new BattleBuff{Type = this.Model.BuffType, Stat = stat, Value = val, LifeTime = this.Model.LifeTime, TargetType = StaticData.AbilityClass.AreaCast, DamageType = StaticData.DamageType.None, Source = this, Heal = this.Model.Heal, AoeRadius = this.Model.AoeRange, ForceCenter = this._ship.Position};
        return buff;
    }
    private BattleBuff CreateDamageBuff()
    {
        // AoeDamage rounds half up, e.g. 2.5 becomes 3 and 2.4 becomes 2.
        BattleBuff buff = new BattleBuff{Type = this.Model.BuffType, Stat = StaticData.BuffStat.None, LifeTime = this.Model.LifeTime, Source = this, BurstDelayMin = this.Model.BurstDelayMin, BurstDelayMax = this.Model.BurstDelayMax, Damage = this.Model.Damage, Heal = this.Model.Heal, DamageRandom = this.Model.DamageRandom, DamageType = this.Model.DamageType, AoeDamage = (int)(this.Model.AoeDamage + 0.5f), AoeRadius = this.Model.AoeRange, ForceCenter = this._ship.Position};
        if (this.Model.Class == StaticData.SupportClass.TargetCast)
        {
            buff.TargetType = StaticData.AbilityClass.CurrentTargetCast;
        }
        else
        {
            buff.TargetType = StaticData.AbilityClass.AreaCast;
        }
        buff.InitDamageDelay();
        return buff;
    }
    private void FillImpactData(BattleImpact impact)
    {
        impact.Source = this;
        impact.AoeDamage = this.Model.AoeDamage;
        impact.AoeDamageRandom = this.Model.DamageRandom;
        impact.DamgeType = this.Model.DamageType;
        impact.AoeTelegraphType = this.Model.Telegraph;
        impact.Heal = this.Model.Heal;
        // Only target-cast supports mark their impacts to use the nearest target.
        impact.UseNearestTarget = this.Model.Class == StaticData.SupportClass.TargetCast;
    }
    private System.Collections.Generic.List<BattleImpact> GetImpactsForMultyAmmo(UnityEngine.Vector3 target)
    {
        System.Collections.Generic.List<BattleImpact> impacts = new System.Collections.Generic.List<BattleImpact>();
        // After a random start angle, each ammo steps 2π/AmmoCount, so the centers spread evenly
        // around the target. Four ammo land 90° apart, each 10% to 100% of AoeRange from the
        // target.
        float angle = Helper.SyncRand(0, 360) * UnityEngine.Mathf.Deg2Rad;
        for (int i = 0; i < this.Model.AmmoCount; i++)
        {
            angle += 2.0f * UnityEngine.Mathf.PI / this.Model.AmmoCount;
            float range = Helper.SyncRand(0.1f, 1);
            UnityEngine.Vector3 center = target + new UnityEngine.Vector3(range * this.Model.AoeRange * UnityEngine.Mathf.Cos(angle), 0, range * this.Model.AoeRange * UnityEngine.Mathf.Sin(angle));
            BattleImpact impact = new BattleImpact{AoeAngle = this.Model.TelegraphAngle * UnityEngine.Mathf.Deg2Rad * 0.5f, AoeRadius = this.Model.BulletAoeRange, AoeCenter = center};
            this.FillImpactData(impact);
            impacts.Add(impact);
            // A non-zero Damage adds a second, 0.05-radius impact at the same center; this pairing
            // is why ShipController.UseSupport reads these impacts with a stride of 2.
            if (this.Model.Damage != 0)
            {
                impact = new BattleImpact();
                this.FillImpactData(impact);
                impact.AoeDamage = this.Model.Damage;
                impact.AoeRadius = 0.05f;
                impact.AoeCenter = center;
                impact.AoeAngle = this.Model.TelegraphAngle * UnityEngine.Mathf.Deg2Rad * 0.5f;
                impacts.Add(impact);
            }
        }
        return impacts;
    }
    public System.Collections.Generic.List<BattleImpact> ApplyToPoint(UnityEngine.Vector3 target, out float delay, out AmmoView ammo, float animDelay)
    {
        // delay keeps animDelay only when nothing fires; FillImpacts replaces it with the flight
        // time.
        delay = animDelay;
        System.Collections.Generic.List<BattleImpact> impacts = new System.Collections.Generic.List<BattleImpact>();
        ammo = null;
        if (this._cooldown < 0.0f)
        {
            // Without a user record, the charge check is skipped.
            if (this._userSupport == null || this._userSupport.Count > 0)
            {
                this._cooldown = this.Model.Cooldown;
                this.FillImpacts(impacts, target, out delay);
                if (this._ship != null)
                {
                    ammo = this._ship.UseSupport(target, this, animDelay, impacts, this._shotSound, this._hitSound);
                    // Charges are spent only while the support is assigned to a ship.
                    if (this._userSupport.Ship > 0)
                    {
                        this.DecCharges();
                    }
                }
            }
        }
        // Empty when still cooling down or out of charges.
        return impacts;
    }
    public void FillImpacts(System.Collections.Generic.List<BattleImpact> impacts, UnityEngine.Vector3 target, out float delay)
    {
        BattleImpact impact;
        if (this.Model.AmmoCount > 1)
        {
            // Multi-ammo area impacts are spread around the target, but the direct-damage impact
            // added below still lands on the target itself.
            impacts.AddRange(this.GetImpactsForMultyAmmo(target));
        }
        else
        {
            impact = new BattleImpact();
            this.FillImpactData(impact);
            impact.AoeCenter = target;
            // Line telegraphs reach RangeMax and keep the angle as stored. Other shapes use
            // AoeRange and half the angle in radians, e.g. 90° becomes about 0.785.
            if (this.Model.Telegraph == StaticData.TelegraphType.Line)
            {
                impact.AoeAngle = this.Model.TelegraphAngle;
                impact.AoeRadius = this.Model.RangeMax;
            }
            else
            {
                impact.AoeAngle = this.Model.TelegraphAngle * UnityEngine.Mathf.Deg2Rad * 0.5f;
                impact.AoeRadius = this.Model.AoeRange;
            }
            if (this.Model.BuffType != StaticData.BuffType.None)
            {
                int buffIndex = 0;
                if (this.Model.BuffStat1 != StaticData.BuffStat.None)
                {
                    impact.Buffs[buffIndex++] = this.CreateBuff(this.Model.BuffStat1, this.Model.BuffValue1);
                }
                if (this.Model.BuffStat2 != StaticData.BuffStat.None)
                {
                    impact.Buffs[buffIndex++] = this.CreateBuff(this.Model.BuffStat2, this.Model.BuffValue2);
                }
                if (this.Model.BuffStat3 != StaticData.BuffStat.None)
                {
                    impact.Buffs[buffIndex] = this.CreateBuff(this.Model.BuffStat3, this.Model.BuffValue3);
                }
                if (buffIndex == 0)
                {
                    impact.Buffs[buffIndex] = this.CreateDamageBuff();
                }
            }
            impacts.Add(impact);
        }
        // A near-zero speed is written back into the shared model as 9999, which makes flight time
        // about zero for this and every later use.
        if (this.Model.BulletSpeed < 0.1f)
        {
            this.Model.BulletSpeed = 9999;
        }
        // Flight time plus 0.1 s: 12 away at speed 6 gives 2.1 s.
        delay = (this._ship.Position - target).magnitude / this.Model.BulletSpeed + 0.1f;
        // Direct damage goes in as a separate 0.05-radius area impact at the target.
        if (this.Model.Damage != 0)
        {
            impact = new BattleImpact();
            this.FillImpactData(impact);
            impact.AoeDamage = this.Model.Damage;
            impact.AoeRadius = 0.05f;
            impact.AoeCenter = target;
            impact.AoeAngle = this.Model.TelegraphAngle * UnityEngine.Mathf.Deg2Rad * 0.5f;
            impacts.Add(impact);
        }
    }
    public float GetNormalizedCooldown()
    {
        // Fraction of the cooldown still left, e.g. 3 of 10 s gives 0.3; negative once ready.
        return this._cooldown / this.Model.Cooldown;
    }
    public float GetCooldown()
    {
        return this._cooldown;
    }
    public void RunGlobalCooldown()
    {
        // Keeps a longer remaining cooldown; otherwise the support waits 1 second, so a ready
        // support at -1 becomes 1.
        this._cooldown = UnityEngine.Mathf.Max(1, this._cooldown);
    }
    public void ResetCooldown()
    {
        this._cooldown = -1;
    }
    public StaticData.TelegraphType TelegraphType
    {
        get
        {
            return this.Model.Telegraph;
        }
    }
    public string TelegraphPrefab
    {
        get
        {
            return this.Model.TelegraphPrefab;
        }
    }
    public float AoeRange
    {
        get
        {
            return this.Model.AoeRange;
        }
    }
    public float RangeMin
    {
        get
        {
            return this.Model.RangeMin;
        }
    }
    public float RangeMax
    {
        get
        {
            return this.Model.RangeMax;
        }
    }
    public float TelegraphAngle
    {
        get
        {
            return this.Model.TelegraphAngle;
        }
    }
    public float TelegraphSize
    {
        get
        {
            return this.Model.TelegraphSize;
        }
    }
    public string Icon
    {
        get
        {
            return "GUI/Supports/" + this.Model.Icon;
        }
    }
    public int Count
    {
        get
        {
            return this._userSupport.Count;
        }
    }
    public StaticData.BulletType BulletType
    {
        get
        {
            // Fixed value; the model is not consulted.
            return StaticData.BulletType.Bullet;
        }
    }
    public StaticData.TargetType TargetType
    {
        get
        {
            return this.Model.TargetType;
        }
    }
    public float OwnerRadius
    {
        get
        {
            return 0.1f;
        }
    }
    public int ID
    {
        get
        {
            return this.Model.ID;
        }
    }
}
