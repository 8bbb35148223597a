/// <summary>
/// Runs a companion pet that trails its owner unit in battle. It builds its abilities from the pet
/// ability table and waits for its view to be created. After that, each DoUpdate ticks those
/// abilities, steers the pet through a small Idle/Move/Follow/Jump state machine and ends the pet
/// when the owner dies. Abilities call the public UseAbility, which first walks the pet into range
/// and fires only once the pet is Idle. Area effects are not applied here: they are handed to the
/// ApplyAoeDamage delegate, which must be assigned before such an ability fires.
/// </summary>
internal class PetController : IPlace
{
    private UnitView _view;
    private PetModel _model;
    /// <summary>
    /// Vector3.up serves as the no-target value and is restored on every arrival.
    /// </summary>
    private UnityEngine.Vector3 _moveTarget = UnityEngine.Vector3.up;
    private UnitController _owner;
    /// <summary>
    /// Negative while no move is pending, so the arrival test (distance &lt; _moveDist) in DoUpdate
    /// can never pass.
    /// </summary>
    private float _moveDist = -0.5f;
    private UnitState _state;
    private bool _isAlive;
    private readonly System.Collections.Generic.List<AbilityController> _abilities = new System.Collections.Generic.List<AbilityController>();
    public UnityEngine.Events.UnityAction<System.Collections.Generic.List<BattleImpact>, UnityEngine.Vector3, float> ApplyAoeDamage;
    public PetController(PetModel model, UnitController owner, Team team)
    {
        this._model = model;
        this._owner = owner;
        this.Team = team;
        System.Collections.Generic.List<PetAbilityModel> petAbilities = DataStorage.PetAbilities.FindAll(delegate(PetAbilityModel x)
        {
            return x.Pet == this._model.ID;
        });
        foreach (PetAbilityModel petAbility in petAbilities)
        {
            this._abilities.Add(new AbilityController(DataStorage.Abilities[petAbility.Ability], this.Team, this));
        }
        // The view arrives through SetView; until then _isAlive stays false, so DoUpdate does
        // nothing and Radius falls back to 1.
        CharactersStorage.Instance.Instantiate(this._model, this.SetView);
    }
    public Team Team
    {
        get;
        private set;
    }
    public UnitView View
    {
        get
        {
            return this._view;
        }
    }
    private void SetView(UnitView unitView)
    {
        this._view = unitView;
        this._view.Shadow.SetActive(true);
        this._view.SetUnitType(StaticData.UnitType.None, 0, this.Team);
        UserData.UserPetSkin petSkin = DataStorage.UserPetSkins.Find(delegate(UserData.UserPetSkin x)
        {
            return x.Pet == this._model.Avatar && x.IsActive;
        });
        this._view.ChangePetSkin(DataStorage.PetSkins[petSkin.Skin]);
        // Placed to the owner's right with a one-unit gap between the two bodies, e.g. owner
        // radius 0.5 and pet radius 0.4 give 1.9 units.
        this.Position = this._owner.Position + UnityEngine.Vector3.right * (1.0f + this._owner.Radius + this.Radius);
        this._isAlive = true;
    }
    public float Radius
    {
        get
        {
            return this._view != null ? this._view.Radius : 1.0f;
        }
    }
    public float Height
    {
        get
        {
            return this._view.Height;
        }
    }
    public UnityEngine.Vector3 Position
    {
        get
        {
            return this._view.Position;
        }
        set
        {
            this._view.Position = value;
        }
    }
    public void DoUpdate(BattleController battle)
    {
        if (!this._isAlive)
        {
            return;
        }
        // Checked before the ability loop so a dead owner ends the pet for good; later calls
        // return at the first test.
        if (this._owner.IsDead)
        {
            this._view.Die();
            this._isAlive = false;
            return;
        }
        if (this._owner.IsAlive)
        {
            foreach (AbilityController ability in this._abilities)
            {
                ability.DoUpdate(battle, this);
            }
        }
        this._view.DoUpdate(this._model);
        // A jump started by UseAbility ends only when the view reports it is no longer jumping.
        if (this._state == UnitState.Jump && !this._view.IsJumping)
        {
            this._state = UnitState.Idle;
        }
        if (this._state == UnitState.Move || this._state == UnitState.Follow)
        {
            // Arrival means being within the stop distance that MoveTo set, which is at least 1.5.
            if ((this.Position - this._moveTarget).magnitude < this._moveDist)
            {
                this._state = UnitState.Idle;
                this._moveDist = -1.0f;
                this._moveTarget = UnityEngine.Vector3.up;
                this._view.Stop();
                this._view.PlayIdle();
            }
        }
        if (this._state == UnitState.Idle || this._state == UnitState.Follow)
        {
            // Re-follows when the pet is farther than owner radius + 3, or when the current target
            // lies within 0.25 of the owner. With owner radius 1, the pet chases once it is more
            // than 4 units away and stops at 2.5.
            if ((this.Position - this._owner.Position).magnitude > this._owner.Radius + 3.0f || (this._moveTarget - this._owner.Position).magnitude < 0.25f)
            {
                this.MoveTo(this._owner.Position, this._owner.Radius + 1.5f);
                // Replaces the Move state that MoveTo set, so the pet keeps checking its distance
                // to the owner while walking.
                this._state = UnitState.Follow;
            }
        }
    }
    private void MoveTo(UnityEngine.Vector3 target, float dist)
    {
        // A new order within 0.25 of the current Move target is ignored, so repeated calls from
        // UseAbility don't restart the path.
        if (this._state == UnitState.Move)
        {
            if ((this._moveTarget - target).magnitude < 0.25f)
            {
                return;
            }
        }
        this._moveTarget = target;
        this._moveDist = UnityEngine.Mathf.Max(1.5f, dist);
        this._state = UnitState.Move;
        this._view.MoveTo(target);
    }
    public void UseAbility(AbilityController ability, UnityEngine.Vector3 target, UnitController targUnit)
    {
        float targetRadius = targUnit == null ? 0.0f : targUnit.Radius;
        float distance = (target - this.Position).magnitude;
        float gap = distance - targetRadius;
        // The pet walks toward the target if it is already moving or the edge-to-edge gap exceeds
        // the ability range (never below 1.5). E.g. RangeMax 3, target radius 1, distance 5: the
        // gap is 4 > 3, so it moves and stops 4 away.
        if (this._state == UnitState.Move || gap > UnityEngine.Mathf.Max(ability.RangeMax, 1.5f))
        {
            this.MoveTo(target, ability.RangeMax + targetRadius);
        }
        // Any move, follow or jump still in progress means nothing is cast on this call.
        if (this._state != UnitState.Idle)
        {
            return;
        }
        this._view.StopMoving();
        ability.ProcessActive(this, targUnit, target);
        // After ProcessActive, untelegraphed abilities and non-bullet area casts resolve at once,
        // Self-bullet abilities leap the pet onto the target, and other combinations do nothing
        // more here.
        if (ability.TelegraphType == StaticData.TelegraphType.None)
        {
            this.UseAbility(ability, target);
        }
        else if (ability.Model.BulletType == StaticData.BulletType.Self)
        {
            this._state = UnitState.Jump;
            this._view.DoJump(target, ability.Model.BulletSpeed, ability.Model.Trajectory, -1.0f);
        }
        else if (ability.Model.BulletType != StaticData.BulletType.Bullet && ability.Model.Class == StaticData.AbilityClass.AreaCast)
        {
            this.UseAbility(ability, target);
        }
    }
    private void UseAbility(AbilityController ability, UnityEngine.Vector3 target)
    {
        float animDelay = 0.0f;
        if (!string.IsNullOrEmpty(ability.Animation))
        {
            animDelay = this._view.PlayAbility(ability, this.Position, null);
        }
        // The effect lasts for the longer of the ability lifetime and the view's move lock.
        float fxDuration = this._view.GetFxDuration(ability.Model.FxType, UnityEngine.Mathf.Max(ability.LifeTime, this._view.GetLockMoveTimer()));
        this._view.PlayFx(ability.Model.FxType, fxDuration, -1.0f, target);
        System.Collections.Generic.List<BattleImpact> impacts = new System.Collections.Generic.List<BattleImpact>();
        BattleImpact impact = ability.CalcAreaCastImpact(null, this._owner, target);
        impacts.Add(impact);
        // Damage is delayed 0.3 s past the animation delay; the owner, not the pet, is passed to
        // CalcAreaCastImpact.
        this.ApplyAoeDamage(impacts, this.Position, animDelay + 0.3f);
    }
}
