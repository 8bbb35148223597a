/*
 * Drives the visible body of one battle unit (or pet): its navigation, animation, sounds, effects,
 * jumps, pushes and delayed damage. Awake resolves the NavMeshAgent and NavMeshObstacle (from
 * _posHackPlace when it is set), the Animation, FxSwitcher, EquipsView and AudioSources, and loads
 * sound clips only in a few named scenes. The owner calls one of the DoUpdate overloads each
 * frame. The unit overload applies buff speed, stun, throw and push, ticks buff damage and the
 * queued _damages list, advances a jump, and returns the new hp. Movement switches between an
 * enabled agent and an enabled obstacle: StopMoving turns the obstacle on, and MoveTo re-enables
 * the agent over several calls. The lock timers, which count down only inside DoUpdate, block
 * MoveTo and RotateTo while they are positive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StaticData;
using UnityEngine.AI;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

[Serializable]
class UnitView : NetworkBehaviour
{
    /// <summary>
    /// Определение кликабельности юнита для взаимодействия 
    /// (нажатие, атаке и пр).
    /// </summary>
    [HideInInspector]
    public bool CanDrag { get; set; }

    /// <summary>
    /// Если истина, то один из юнитов отряда сейчас перетаскивается.
    /// </summary>
    public bool NowDraging { get; set; }

    private Animation _anims;
    private NavMeshAgent _agent;
    private NavMeshObstacle _obstacle;
    private Transform _self;

    /// <summary>
    /// Если задан _posHackPlace, то позицией считается
    /// позиция указанного объекта.
    /// </summary>
    [SerializeField]
    private Transform _posHackPlace;

    /// <summary>
    /// Радиус агента
    /// </summary>
    public float Radius { get; private set; }

    /// <summary>
    /// Высота агента
    /// </summary>
    public float Height { get; private set; }
        
    /// <summary>
    /// Position at the previous MoveTo or stop. MoveTo divides the distance from it by the frame
    /// time to set the walk clip speed.
    /// </summary>
    private Vector3 _lastPos;
    /// <summary>
    /// Last destination sent to the agent. StopMoving zeroes it, so the next MoveTo re-sends any
    /// target farther than 0.1 from the origin.
    /// </summary>
    private Vector3 _lastTargetPos;
    /// <summary>
    /// Yaw difference in degrees under which ForceRotateTo counts the unit as facing its target.
    /// Init sets it to 4 for size-1 units and 8 for others.
    /// </summary>
    private float _minAngle = 10;
    /// <summary>
    /// Pending hits and heals from ApplyDamage. DoUpdate applies each one once its Delay drops
    /// below zero, then removes it.
    /// </summary>
    private readonly List<Damage> _damages = new List<Damage>();
    /// <summary>
    /// Seconds left on the rotation lock, counted down in DoUpdate. A value of -1 or any value not
    /// above zero means unlocked.
    /// </summary>
    private float _lockRotationTime = -1;
    /// <summary>
    /// Seconds left on the move lock. MoveTo refuses while it is positive, CanMove reads it and
    /// GrantCanMove resets it to -1.
    /// </summary>
    private float _lockMoveTime = -1;
    private bool _needReposition;
    private OverHudTop _topOverHud;
    private UnitOverHud _overHud;

    public int Size { get; set; }
   
    /// <summary>
    /// Jump state set by DoJump. _jumpPos runs from 1 down to 0 over the flight, and -1 means no
    /// jump; the DoUpdate overloads interpolate from _jumpFrom to _jumpTo.
    /// </summary>
    private float _jumpHeight;
    private Vector3 _jumpFrom;
    private Vector3 _jumpTo;
    private float _jumpSpeed;
    /// <summary>
    /// Seconds to hold before the jump starts moving, counted down in DoUpdate only while _jumpPos
    /// is above zero.
    /// </summary>
    protected float JumpDelay;
    private float _jumpPos = -1;
    protected FxSwitcher Fx;
    private EquipsView _equips;
    /// <summary>
    /// Если прыгает, то возвращает true
    /// </summary>
    public bool IsJumping
    { 
        get
        { 
            return _jumpPos >= 0f;
        }
    }

    /// <summary>
    /// Multiplier in MoveTo that turns world speed (units per second) into the walk clip's
    /// normalizedSpeed.
    /// </summary>
    public float MoveAnimScale = 1;

    [Space(5)]
    public float BurstDelay = 0.3f;
    public Color StartColor = Color.white;

    [Space(10)]
    public float BlinRadius = 1f;
    public Vector3 BlinPos = new Vector3(0f, 2.65f, 15.61f);

    /// <summary>
    /// Colour written to Body's material on every DoUpdate, so UsePvpColor and SetArenaColor show
    /// on the next update.
    /// </summary>
    private Color _bodyColor;
    public GameObject Shadow;
    /// <summary>
    /// Per-clip hit delays, searched by GetAnimDelay and PlayAbility by clip name. The first match
    /// wins.
    /// </summary>
    public AnimDelay[] AnimDelays;

    [Space(5)]
    [SerializeField]
    private FxDuration[] _fxDurations;

    public Color PvPColor;
    public Renderer Body;
    public Renderer Sword;
    public ParticleSystem HeroGlow;

    //Sounds
    private AudioSource[] _sounds;
    /// <summary>
    /// Template for path markers. Awake hides it, and ShowPath clones it into _pathPool.
    /// </summary>
    [SerializeField] private ParticleSystem _pathPoint;
    /// <summary>
    /// Marker for the path's destination, cloned from HeroGlow in Awake. It only exists when
    /// HeroGlow is assigned.
    /// </summary>
    private ParticleSystem _pathEnd;
    readonly List<ParticleSystem> _pathPool = new List<ParticleSystem>(20);

    [Space(10)]
    public string DeadRes;
    public string WinRes;
    public string IdleRes;
    public string Attack0Res;
    public string Attack0VoRes;
    public string Attack1Res;
    public string Attack1VoRes;
    public string Attack2Res;
    public string Attack2VoRes;
    public string CritRes;
    public string CritVoRes;
    public string Ability1Res;
    public string Ability1VoRes;
    public string Ability2Res;
    public string Ability3Res;
    public string StunRes;
    public string ThrowRes;

    /// <summary>
    /// Clips loaded from the *Res names in Awake, and only in the listed scenes. Elsewhere they
    /// stay null and PlaySound skips them.
    /// </summary>
    private AudioClip Dead;
    private AudioClip Win;
    private AudioClip Idle;
    private AudioClip Attack0;
    private AudioClip Attack0Vo;
    private AudioClip Attack1;
    private AudioClip Attack1Vo;
    private AudioClip Attack2;
    private AudioClip Attack2Vo;
    private AudioClip Crit;
    private AudioClip CritVo;
    private AudioClip Ability1;
    private AudioClip Ability1Vo;
    private AudioClip Ability2;
    private AudioClip Ability3;
    private AudioClip Stun;
    private AudioClip Throw;
    
    [HideInInspector]
    public bool IsMinion;

    /// <summary>
    /// Set when a stun animation starts. While it is true, the end of stun and Die both stop the
    /// stun clip on channel 1.
    /// </summary>
    private bool _wasStunned;
    /// <summary>
    /// While _pushingState is true, Update slides the transform toward _pushTo and Position reports
    /// _pushTo.
    /// </summary>
    private bool _pushingState;
    private Vector3 _pushTo;

    void Awake()
    {
        // A resolved agent means Awake already ran, so a repeated call does nothing.
        if (_agent != null)
        {
            return;
        }
        // When _posHackPlace is set, navigation components come from that object, so the agent
        // moves it rather than this transform.
        if (_posHackPlace != null)
        {
            _agent = _posHackPlace.GetComponent<NavMeshAgent>();
            _obstacle = _posHackPlace.GetComponent<NavMeshObstacle>();
        }
        else
        {
            _agent = GetComponent<NavMeshAgent>();
            _obstacle = GetComponent<NavMeshObstacle>();
        }
        _anims = GetComponentInChildren<Animation>();
        // Without a "dead" clip the Animation is ignored entirely. Every later `_anims != null`
        // check then also means the clip set includes "dead".
        if (_anims != null && null == _anims.GetClip("dead"))
        {
            _anims = null;
        }
        _self = transform; 
        // Height and Radius are copied from the agent once here. Height places the HUD and Radius
        // is passed to PushTo's free-place search.
        Height = _agent.height;
        Radius = _agent.radius;
        // The overhead HUD sits on whichever transform carries the agent, lifted to Height + 0.3
        // (an agent 2 high puts it at y 2.3).
        _topOverHud = Helper.Clone<OverHudTop>(ResourcesStorage.GetPrefab("topOverHud"), _posHackPlace != null ? _posHackPlace : _self);
        var localPos = _topOverHud.transform.localPosition;
        localPos.y = Height + 0.3f;
        _topOverHud.transform.localPosition = localPos;
        Fx = GetComponent<FxSwitcher>();
        Fx.Init();

        _equips = GetComponent<EquipsView>();
        if (_equips != null)
        {
            _equips.EquipWeapon(string.Empty);
        }
        _bodyColor = StartColor;
        // A StartColor with zero alpha counts as unset and falls back to white.
        if (Helper.IsEqual(_bodyColor.a, 0))
        {
            _bodyColor = Color.white;
        }
        _sounds = GetComponents<AudioSource>();

        // The scene name is lowercased before comparing, so only these three scenes get unit sound
        // clips.
        var sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLowerInvariant();
        if (sceneName == "arena_adv" || sceneName == "battletest" || sceneName == "charactertest")
        {
            if (!string.IsNullOrEmpty(DeadRes))
            {
                Dead = ResourcesStorage.GetUnitSound(DeadRes);
            }
            if (!string.IsNullOrEmpty(WinRes))
            {
                Win = ResourcesStorage.GetUnitSound(WinRes);
            }
            if (!string.IsNullOrEmpty(IdleRes))
            {
                Idle = ResourcesStorage.GetUnitSound(IdleRes);
            }
            if (!string.IsNullOrEmpty(Attack0Res))
            {
                Attack0 = ResourcesStorage.GetUnitSound(Attack0Res);
            }
            if (!string.IsNullOrEmpty(Attack0VoRes))
            {
                Attack0Vo = ResourcesStorage.GetUnitSound(Attack0VoRes);
            }
            if (!string.IsNullOrEmpty(Attack1Res))
            {
                Attack1 = ResourcesStorage.GetUnitSound(Attack1Res);
            }
            if (!string.IsNullOrEmpty(Attack1VoRes))
            {
                Attack1Vo = ResourcesStorage.GetUnitSound(Attack1VoRes);
            }
            if (!string.IsNullOrEmpty(Attack2Res))
            {
                Attack2 = ResourcesStorage.GetUnitSound(Attack2Res);
            }
            if (!string.IsNullOrEmpty(Attack2VoRes))
            {
                Attack2Vo = ResourcesStorage.GetUnitSound(Attack2VoRes);
            }
            if (!string.IsNullOrEmpty(CritRes))
            {
                Crit = ResourcesStorage.GetUnitSound(CritRes);
            }
            if (!string.IsNullOrEmpty(CritVoRes))
            {
                CritVo = ResourcesStorage.GetUnitSound(CritVoRes);
            }
            if (!string.IsNullOrEmpty(Ability1Res))
            {
                Ability1 = ResourcesStorage.GetUnitSound(Ability1Res);
            }
            if (!string.IsNullOrEmpty(Ability1VoRes))
            {
                Ability1Vo = ResourcesStorage.GetUnitSound(Ability1VoRes);
            }
            if (!string.IsNullOrEmpty(Ability2Res))
            {
                Ability2 = ResourcesStorage.GetUnitSound(Ability2Res);
            }
            if (!string.IsNullOrEmpty(Ability3Res))
            {
                Ability3 = ResourcesStorage.GetUnitSound(Ability3Res);
            }
            if (!string.IsNullOrEmpty(StunRes))
            {
                Stun = ResourcesStorage.GetUnitSound(StunRes);
            }
            if (!string.IsNullOrEmpty(ThrowRes))
            {
                Throw = ResourcesStorage.GetUnitSound(ThrowRes);
            }
        }

        // HeroGlow stays hidden until ShowHeroGlow. Its clone becomes the path end marker, so the
        // marker shares the glow's look and team tint.
        if (HeroGlow != null)
        {
            HeroGlow.gameObject.SetActive(false);
            _pathEnd = Helper.Clone<ParticleSystem>(HeroGlow.gameObject);
        }
        if (_pathPoint != null)
        {
            _pathPoint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the first SkinsStorage material whose name equals skin.Prefub onto Body. With no match,
    /// no storage or no Body, the material is left as it was.
    /// </summary>
    public void ChangePetSkin(PetSkinModel skin)
    {
        if (Body != null)
        {
            var skinStorage = GetComponent<SkinsStorage>();
            if (skinStorage != null && skinStorage.Skins != null)
            {
                for (var i = 0; i < skinStorage.Skins.Length; i++)
                {
                    if (skinStorage.Skins[i].name == skin.Prefub)
                    {
                        Body.material = skinStorage.Skins[i];
                        break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Меняет отображение юнитов.
    /// </summary>
    public void SetUnitType(UnitType type, int level, Team team)
    {
        // Every unit gets the shield for its type and level, but only heroes get the team-coloured
        // glow.
        _topOverHud.SetShield(type, level);
        if (type == UnitType.Hero)
        {
            ShowHeroGlow(team);
        }
    }

    private void ShowHeroGlow(Team team)
    {
        if (HeroGlow != null)
        {
            HeroGlow.gameObject.SetActive(true);
            var color = HeroGlow.startColor;
            var newColor = team == Team.PLayer? Color.green : Color.red;
            // Only the hue changes with the team (green for PLayer, red otherwise). Each system
            // keeps its own alpha.
            newColor.a = color.a;
            HeroGlow.startColor = newColor;
            // The path markers take the same team hue with their own alpha. _pathEnd is not
            // null-checked here because Awake creates it whenever HeroGlow exists.
            if (_pathPoint != null)
            {
                newColor.a = _pathPoint.startColor.a;
                _pathPoint.startColor = newColor;
                newColor.a = _pathEnd.startColor.a;
                _pathEnd.startColor = newColor;
            }
            // The first child of the glow, if it has a ParticleSystem, is tinted too and keeps its
            // own alpha.
            if (HeroGlow.transform.childCount > 0)
            {
                var ring = HeroGlow.transform.GetChild(0).GetComponent<ParticleSystem>();
                if (ring != null)
                {
                    color = ring.startColor;
                    newColor = team == Team.PLayer? Color.green : Color.red;
                    newColor.a = color.a;
                    ring.startColor = newColor;
                }
            }
        }
    }

    /// <summary>
    /// Настройка юнита на основе данных из модели
    /// </summary>
    public virtual void Init(UnitModel data)
    {
        // Base speed is scaled by the global BattleController.UnitsSpeed. DoUpdate recomputes it
        // each frame with buffs added.
        _agent.speed = data.Speed * BattleController.UnitsSpeed;
        _agent.angularSpeed = data.AngularSpeed;
        // A size-1 unit gets 0.5 * 8 = 4 degrees of facing tolerance, and any other size gets 8.
        _minAngle = (data.Size == 1? 0.5f : 1) * 8f;
        // Seeding _lastPos keeps the first MoveTo from reading the whole spawn offset as one frame
        // of walking.
        _lastPos = Position;
        _topOverHud.SetShield(UnitType.None, 0);
    }

    public void EnableDragging(bool val)
    {
    }

    public void UsePvpColor()
    {
        _bodyColor = PvPColor;
    }

    public void SetArenaColor(Color c)
    {
        _bodyColor = c;
    }

    public void HideShadow()
    {
        if (Shadow != null)
        {
            Shadow.SetActive(false);
        }
    }

    /// <summary>
    /// Запускает анимацию смерти
    /// </summary>
    public void Die()
    {
        // A unit that dies in the air is dropped to its landing height at its current horizontal
        // spot, and the jump is cancelled.
        if (_jumpPos > 0)
        {
            _jumpPos = -1;
            var pos = Position;
            pos.y = _jumpTo.y;
            _self.position = pos;
        }
        Stop();
        HideShadow();
        if (_wasStunned)
        {
            StopSound(Stun, 1);
        }

        // Without a dead clip the length stays at the 0.3 default and the whole object is
        // deactivated at once.
        var animLength = 0.3f;
        if (_anims != null && _anims.GetClip("dead") != null)
        {
            _anims.Play("dead");
            animLength = _anims.GetClip("dead").length;
        }
        else
        {
            gameObject.SetActive(false);
        }

        // Turning off the obstacle stops the corpse from carving the navmesh that other agents
        // path on.
        _obstacle.enabled = false;

        if (Fx != null)
        {
            Fx.StopAll();
            Fx.Play("dead", 3, -1, Position);
            if(_anims != null) {
                // Once the death clip's length has passed, the model is tweened locally toward
                // Vector3.down * 5.
                new Tweens(_anims.transform).Wait(animLength).MoveLocalTo(Vector3.down * 5, 3, Vector3.zero);
            }
        }
        if (HeroGlow != null)
        {
            HeroGlow.gameObject.SetActive(false);
        }
        if (_equips != null && _equips.Weapon != null)
        {
            _equips.Weapon.StopAll();
        }
        if (_equips != null && _equips.Weapon2 != null)
        {
            _equips.Weapon2.StopAll();
        }

        // All current sounds are cut first, so the death sound on channel 0 does not overlap an
        // attack or voice clip.
        StopSounds();
        PlaySound(Dead);

        // Collider and gravity are turned off so the corpse no longer blocks or falls.
        var col = GetComponent<Collider>();
        if (col != null)
        {
            col.enabled = false;
        }
        var rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.useGravity = false;
        }
    }

    /// <summary>
    /// Stops at most the first two sources and handles arrays with zero or one source.
    /// </summary>
    public void StopSounds()
    {
        if (_sounds == null)
        {
            return;
        }
        if (_sounds.Length <= 0) 
        { 
            return;
        }
        _sounds[0].Stop();
        if (_sounds.Length <= 1)
        {
            return;
        }
        _sounds[1].Stop();
    }

    /// <summary>
    /// Stays silent when there are no sources, the channel is out of range, sounds are off in
    /// Options, the clip is null, or the source or its object is inactive. Otherwise it sets clip
    /// and loop on the source and hands playback with its delay to SoundController.
    /// </summary>
    private void PlaySound(AudioClip clip, int channel = 0, bool loop = false, float delay = 0.3f)
    {
        if (_sounds == null)
        {
            return;
        }
        if (_sounds.Length <= channel)
        {
            return;
        }
        if (!Options.Instance.SoundsOn)
        {
            return;
        }
        if (clip != null && _sounds[channel].enabled && _sounds[channel].gameObject.activeSelf)
        {
            _sounds[channel].clip = clip;
            _sounds[channel].loop = loop;
            SoundController.PlaySound(clip.name, _sounds[channel], delay);
        }
    }

    public void PlayThrowSound(float delay)
    {
        PlaySound(Throw, 0, delay:delay);
    }

    public void PlayStunSound(float delay)
    {
        PlaySound(Stun, 1, delay:delay);
    }

    public void PlayDieSound()
    {
        PlaySound(Dead, 1);
    }

    public void PlayWinSound()
    {
        PlaySound(Win, 1);
    }

    public void PlayAttak1_0Sound()
    {
        PlaySound(Attack0, 1);
    }

    public void PlayAttak1_1Sound()
    {
        PlaySound(Attack1, 1);
    }

    public void PlayAttak1_2Sound()
    {
        PlaySound(Crit, 1);
    }

    public void PlayAttak2_0Sound()
    {
        PlaySound(Attack2, 1);
    }

    public void PlayAbility1Sound()
    {
        PlaySound(Ability1, 1);
    }

    public void PlayAbility2Sound()
    {
        PlaySound(Ability2, 1);
    }

    public void PlayAbility3Sound()
    {
        PlaySound(Ability3, 1);
    }

    /// <summary>
    /// Stops the channel only if it still holds this clip, so a different sound that has replaced
    /// it keeps playing.
    /// </summary>
    private void StopSound(AudioClip clip, int channel = 0)
    {
        if (_sounds == null)
        {
            return;
        }
        if (_sounds.Length <= channel)
        {
            return;
        }
        if (clip != null && _sounds[channel].clip == clip)
        {
            _sounds[channel].Stop();
        }
    }

    /// <summary>
    /// Останавливает юнита на месте
    /// </summary>
    public void StopMoving()
    {
        // ResetPath only runs on an enabled agent. The agent is then turned off and the obstacle
        // on, so a standing unit blocks others' paths.
        if (_agent.enabled)
        {
            _agent.ResetPath();
        }
        _lastPos = Position;
        _agent.enabled = false;
        _obstacle.enabled = true;
        _lastTargetPos = Vector3.zero;
    }

    /// <summary>
    /// Returns the hp after this frame's damage and heals. Effects and weapons update even for a
    /// dead unit, but hp 0 returns at once, so nothing else runs.
    /// </summary>
    public virtual int DoUpdate(int hp, UnitModel data, BuffList buffs)
    {
        Fx.DoUpdate();
        if (_equips != null && _equips.Weapon != null)
        {
            _equips.Weapon.DoUpdate();
        }
        if (_equips != null && _equips.Weapon2 != null)
        {
            _equips.Weapon2.DoUpdate();
        }

        if (hp == 0)
        {
            return 0;
        }
        
        var speedBuff = buffs.GetValForStat(BuffStat.Speed);
        // The speed buff is added before global scaling and the result is clamped at zero (base 3
        // with a -5 buff gives speed 0).
        var speed = (data.Speed + speedBuff) * BattleController.UnitsSpeed;
        _agent.speed = speed > 0? speed : 0;

        var hpBuff = buffs.GetValForStat(BuffStat.HP);
        // Stun needs animations. It is also skipped while a jump is in flight (_jumpPos above
        // zero), so a jumping unit lands before it freezes.
        if (buffs.HasTypeActived(BuffType.Stun) && _anims != null)
        {
            if (_jumpPos <= 0f)
            {
                StopMoving();
                _anims.CrossFade("stun");
                Fx.Play("stun", 0.3f, -1, Position);
                _wasStunned = true;
            }
        }
        else
        {
            if (_wasStunned)
            {
                StopSound(Stun, 1);
            }
        }

        // The lock timers only expire while DoUpdate is being called.
        _lockRotationTime -= Time.deltaTime;
        _lockMoveTime -= Time.deltaTime;

        // Once the throw buff's apply delay has passed, the unit stops, plays "throw" and locks
        // rotation for the clip length minus 0.1. It turns toward Position - ForceDir, and the
        // buff's lifetime is capped at half that lock (a 1.1 s clip gives a 1.0 s lock and at most
        // 0.5 s of lifetime).
        var throwBuff = buffs.GetBuffByType(BuffType.Throw);
        if (throwBuff != null && throwBuff.ApplyDelay <= 0f)
        {
            if (_anims != null)
            {
                StopMoving();
                _anims.CrossFade("throw");
                _lockRotationTime = Mathf.Max(_lockRotationTime,
                    _anims.GetClip("throw").length - 0.1f);
                ForceRotateTo(Position - throwBuff.ForceDir);
                throwBuff.LifeTime = Mathf.Min(throwBuff.LifeTime, 
                    _lockRotationTime * 0.5f);
            }
        }

        //pushing
        if (throwBuff == null && buffs.HasTypeActived(BuffType.Pushing))
        {
            StopMoving();
            if (_anims != null)
            {
                _anims.CrossFade("idle");
            }
        }

        // Periodic buff damage skips buffs with no damage type or already dealt. When a buff's
        // DamageDelay drops below zero, its damage is shown, partly absorbed through DecHealthBufs
        // if an HP buff is active, applied with hp clamped at 0, and the delay restarts.
        for (var i = 0; i < buffs.Count; i++)
        {
            var buff = buffs[i];
            if (buff.DamageType == StaticData.DamageType.None || 
                buff.IsDamageDeal)
            {
                continue;
            }

            buff.DamageDelay -= Time.deltaTime;
            if (buff.DamageDelay < 0)
            {
                var dmg = buff.GetDamage();
                if (_overHud != null)
                {
                    _overHud.ShowDamage(-dmg, buff);
                }
                if (hpBuff > 0)
                {
                    dmg = buffs.DecHealthBufs(dmg);
                }
                hp = Math.Max(0, hp - dmg);
                buff.InitDamageDelay();
            }

        }

        // A negative Value is a heal capped at missing health: with HP 100, hp 90 and Value -25 it
        // becomes -10 and shows +10, while a cap to 0 shows nothing. Killer ends up as the
        // attacker of the last entry after which hp is 0.
        UnitController killer = null;
        for (var i = 0; i < _damages.Count; i++)
        {
            _damages[i].Delay -= Time.deltaTime;
            if (_damages[i].Delay < 0)
            {
                if (_damages[i].Value < 0)
                {
                    _damages[i].Value =
                        -Math.Min(-_damages[i].Value, data.HP - hp);
                    if (_damages[i].Value < 0 && _overHud != null)
                    {
                        _overHud.ShowHeal(-_damages[i].Value);
                    }
                }
                else
                {
                    if (_overHud != null)
                    {
                        _overHud.ShowDamage(-_damages[i].Value, _damages[i].Source);
                    }
                }
                hp = Math.Max(0, hp - _damages[i].Value);
                if (hp == 0)
                {
                    killer = _damages[i].Attacker;
                }
            }
        }
        // Expired entries are removed after the loop, so indices stay stable while it runs.
        _damages.RemoveAll(d => d.Delay < 0);
        // The jump only advances for a living unit. _jumpPos drops by _jumpSpeed per second (0.9
        // from DoJump, about 1.11 s per flight).
        if (hp > 0 && _jumpPos > 0f)
        {
            JumpDelay -= Time.deltaTime;
            if (JumpDelay < 0f)
            {
                _jumpPos -= _jumpSpeed * Time.deltaTime;
                if (_jumpPos <= 0f)
                {
                    Position = _jumpTo;
                    Stop();
                    if (Shadow != null)
                    {
                        Shadow.SetActive(true);
                    }
                }
                else
                {
                    // t runs from 0 to 1. The ground point is a straight interpolation and the
                    // lift is _jumpHeight * t * (1 - t), a parabola peaking at t = 0.5 (16 * 0.25
                    // = 4 units for an indirect jump).
                    var t = 1f - _jumpPos;
                    var diff = _jumpTo - _jumpFrom;
                    var pos = _jumpFrom + diff * t;
                    pos.y += _jumpHeight * t * _jumpPos;
                    Position = pos;
                }
            }
        }

        // hp is checked again because a later heal in the same frame can raise it after a killing
        // entry.
        if (killer != null && hp == 0)
        {
            killer.AddKill();
        }
        if (Body != null)
        {
            Body.material.color = _bodyColor;
        }
        return hp;
    }

    /// <summary>
    /// The pet path runs the same speed, lock and jump steps with no hp, buffs or damage, so a
    /// pet's jump advances with no alive check.
    /// </summary>
    public virtual void DoUpdate(PetModel data)
    {
        Fx.DoUpdate();
        var speed = data.Speed * BattleController.UnitsSpeed;
        _agent.speed = speed > 0 ? speed : 0;
        _lockRotationTime -= Time.deltaTime;
        _lockMoveTime -= Time.deltaTime;

        if (_jumpPos > 0f)
        {
            JumpDelay -= Time.deltaTime;
            if (JumpDelay < 0f)
            {
                _jumpPos -= _jumpSpeed*Time.deltaTime;
                if (_jumpPos <= 0f)
                {
                    Position = _jumpTo;
                    Stop();
                    if (Shadow != null)
                    {
                        Shadow.SetActive(true);
                    }
                }
                else
                {
                    var t = 1f - _jumpPos;
                    var diff = _jumpTo - _jumpFrom;
                    var pos = _jumpFrom + diff*t;
                    pos.y += _jumpHeight*t*_jumpPos;
                    Position = pos;
                }
            }
        }
        if (Body != null)
        {
            Body.material.color = _bodyColor;
        }
    }

    /// <summary>
    /// Позиция юнита в 3D мире
    /// </summary>
    public Vector3 Position
    {
        // While a push is running, the push target is reported instead of the transform, so
        // callers see where the unit will end up.
        get
        {
            if (_pushingState)
            {
                return _pushTo;
            }
            if (_posHackPlace != null)
            {
                return _posHackPlace.position;
            }
            return _self.position;
        }
        set
        {
            // Setting a position first stops an active agent, which also enables the obstacle, and
            // then moves this object's transform.
            if (_agent.enabled)
            {
                StopMoving();
            }

            _self.position = value;
            _lastPos = value;
        }
    }

    /// <summary>
    /// External position sync only applies while the agent is off, so it never fights agent-driven
    /// movement.
    /// </summary>
    public void SyncPos(Vector3 pos)
    {
        if (!_agent.enabled)
        {
            _self.position = pos;
            _lastPos = pos;
        }
    }

    /// <summary>
    /// Передвигает юнита в заданную точку
    /// </summary>
    /// <param name="pos">координаты точки назначения</param>
    public void MoveTo(Vector3 pos)
    {
        // Either lock refuses the move. From a stopped state one call only drops the obstacle, the
        // next enables the agent, and a later call sets the destination.
        if (_lockMoveTime > 0f || _lockRotationTime > 0f)
        {
            return;
        }
        if (!_agent.enabled)
        {
            if (_obstacle.enabled)
            {
                _obstacle.enabled = false;
                return;
            }
            _agent.enabled = true;
            _obstacle.enabled = false;
            _needReposition = true;            
            return;
        }

        // The agent is only given a new destination, and walk restarted, when the target moved
        // more than 0.1 since the last one sent.
        if ((_lastTargetPos - pos).magnitude > 0.1f)
        {
            _agent.SetDestination(pos);
            if (_anims != null)
            {
                _anims.Play("walk");
            }
            _lastTargetPos = pos;
        }

        if (_anims != null)
        {
            // Walk playback tracks real speed. Moving 0.05 in a 0.02 s frame with MoveAnimScale 1
            // sets normalizedSpeed to 2.5.
            _anims["walk"].normalizedSpeed = MoveAnimScale * (_lastPos - Position).magnitude/Time.deltaTime;
        }
        _lastPos = Position;
    }

    /// <summary>
    /// Состояние пути для проверки расчетной позиции (вспомогательная информация).
    /// </summary>
    public NavMeshPathStatus PathStatus
    {
        get
        {
            // A disabled agent reports PathComplete, so a stopped unit never reads as having a
            // partial or invalid path.
            return _agent.enabled ? _agent.pathStatus : NavMeshPathStatus.PathComplete;
        }
    }

    /// <summary>
    /// Останавливает передвижение юнита, если оно выполняется
    /// </summary>
    public void Stop()
    {
        StopMoving();
        _lastPos = Position;
    }

    public void PlayIdle()
    {
        if (_anims != null && _anims.GetClip("idle"))
        {
            _anims.CrossFade("idle");
        }
    }

    /// <summary>
    /// Запускает проигрывание анимации, вернёт её длительность
    /// </summary>
    public float PlayAnim(string clipName, float crossFade = 0.3f)
    {
        // Returns the clip length, or 0 when the unit has no such clip. Idle is queued after the
        // clip.
        if (_anims != null && _anims.GetClip(clipName))
        {
            _anims.CrossFade(clipName, crossFade);
            _anims.CrossFadeQueued("idle");
            return _anims.GetClip(clipName).length;
        }

        return 0;
    }

    /// <summary>
    /// Поворачивает юнита в заданную точку
    /// </summary>
    /// <param name="pos">координаты точки назначения</param>
    public bool RotateTo(Vector3 pos)
    {
        // Returns false while rotation is locked. Otherwise it returns ForceRotateTo's result,
        // true once the unit faces the target.
        if (_lockRotationTime > 0)
        {
            return false;
        }
        return ForceRotateTo(pos);
    }

    private void NormalizeQuaternion(ref Quaternion q)
    {
        float sum = 0;
        for (int i = 0; i < 4; ++i)
        {
            sum += q[i] * q[i];
        }
        if (sum < 0.001f)
        {
            q = Quaternion.identity;
            return;
        }
        var magnitude = 1f/Mathf.Sqrt(sum);
        for (int i = 0; i < 4; i++)
        {
            q[i] *= magnitude;
        }
    }

    /// <summary>
    /// Turns one step per call and returns true when the target is within 0.1 horizontally or the
    /// yaw gap is under _minAngle. The step is deltaTime * angularSpeed in radians, used as the
    /// Lerp fraction (120 deg/s over 0.02 s gives about 0.042). A gap no larger than that step
    /// snaps straight to the target rotation.
    /// </summary>
    private bool ForceRotateTo(Vector3 pos)
    {
        var diff = pos - Position;
        diff.y = 0;
        if (diff.magnitude < 0.1f)
        {
            return true;
        }
        pos.y = Position.y;
        var rot = Quaternion.LookRotation(pos - Position, Vector3.up);
        
        var angle = Mathf.Abs(rot.eulerAngles.y - _self.eulerAngles.y);
        if (angle < _minAngle)
        {
            return true;
        }
        var newAngle = Time.deltaTime * _agent.angularSpeed * Mathf.Deg2Rad;
        if (angle > Mathf.Abs(newAngle*Mathf.Rad2Deg))
        {
            _self.rotation = Quaternion.Lerp(_self.rotation, rot, newAngle);
        }
        else if (!Helper.IsEqual(Mathf.Abs(angle), 0))
        {
            _self.rotation = rot;
        }
        return false;
    }

    /// <summary>
    /// Turns instantly. The vertical offset is kept, so a target at another height tilts the unit;
    /// closer than 0.1 it does nothing.
    /// </summary>
    public void FullRotateTo(Vector3 pos)
    {
        if ((pos - Position).magnitude < 0.1f)
        {
            return;
        }
        _self.rotation = Quaternion.LookRotation(pos - Position, Vector3.up);
    }

    /// <summary>
    /// Returns the absolute yaw gap in degrees, or 0 when the target is less than 1 unit away
    /// horizontally.
    /// </summary>
    public float GetAngleTo(Vector3 pos)
    {
        var diff = pos - Position;
        diff.y = 0;
        if (diff.sqrMagnitude < 1)
        {
            return 0;
        }
        return Mathf.Abs(Quaternion.LookRotation(diff, Vector3.up).eulerAngles.y - _self.eulerAngles.y);
    }

    /// <summary>
    /// Only units with an "idle_sp" clip do this. They play the clip then idle, the idle sound, and
    /// the "idle_sp" effect for 5 s after a 0.3 s delay.
    /// </summary>
    public void PlaySpecialIdle()
    {
        if (_anims != null && _anims.GetClip("idle_sp") != null)
        {
            _anims.CrossFade("idle_sp");
            _anims.CrossFadeQueued("idle");
            PlaySound(Idle);
            PlayFx("idle_sp", 5, 0.3f, Position);
        }
    }

    /// <summary>
    /// Starts with "attack1_0", and each impact with a clip name replaces it if the unit has that
    /// clip. A missing "attack2…" clip falls back to "attack2_0" when present. The last qualifying
    /// impact wins.
    /// </summary>
    public float DoAttack(List<BattleImpact> impacts, out float animLength)
    {
        var anim = "attack1_0";
        foreach (var impact in impacts)
        {
            if (!string.IsNullOrEmpty(impact.AnimClip))
            {
                if(_anims.GetClip(impact.AnimClip) != null)
                {
                    anim = impact.AnimClip;
                }
                else if (impact.AnimClip.StartsWith("attack2") &&
                    _anims.GetClip("attack2_0") != null)
                {
                    anim = "attack2_0";
                }
            }
            if (!string.IsNullOrEmpty(impact.FxName))
            {
                // The impact's effect lasts the longer of the clip chosen so far and the impact's
                // AbilLifeTime.
                var lifeTime = Mathf.Max(_anims.GetClip(anim).length,
                                    impact.AbilLifeTime);
                Fx.Play(impact.FxName, lifeTime, 0, Position);
            }
        }

        // There is a 50% chance of an attack sound and a 12.5% chance that the voice plays in its
        // place. Crit and ability1 sounds are picked whatever the first roll gave, and ability2/3
        // replace only the sound when their clip exists.
        var needPlaySound = Random.Range(0f, 1f) < 0.5f;
        var playVoice = Random.Range(0f, 1f) < 0.125f;
        var sound = needPlaySound ? Attack0 : null;
        var voice = needPlaySound ? Attack0Vo : null;
        if(anim == "attack1_1" && needPlaySound)
        {
            voice = Attack1Vo;
            sound = Attack1;
        }
        if(anim == "attack1_2")
        {
            voice = CritVo;
            sound = Crit;
        }
        if(anim == "attack2_0" && needPlaySound)
        {
            voice = Attack2Vo;
            sound = Attack2;
        }
        if(anim == "ability" || anim == "ability1")
        {
            voice = Ability1Vo;
            sound = Ability1;
        }
        if (anim == "ability2" && Ability2 != null)
        {
            sound = Ability2;
        }
        if (anim == "ability3" && Ability3 != null)
        {
            sound = Ability3;
        }

        var clip = _anims.GetClip(anim);
        if (clip != null)
        {
            // Attack clips ending "_2" play "crit" when the crit effect exists, "attack2_0" plays
            // "attack_off", "attack1_1" plays "attack1" when present, and any other attack plays
            // "attack". Abilities lock rotation for the clip length instead.
            if (anim.StartsWith("attack"))
            {
                if (anim.EndsWith("_2") && Fx.Crit != null)
                {
                    Fx.Play("crit", clip.length, 0, Position);
                }
                else if (anim == "attack2_0")
                {
                    Fx.Play("attack_off", clip.length, 0, Position);
                }
                else if(anim == "attack1_1" && Fx.Attack1 != null)
                {
                    Fx.Play("attack1", clip.length, 0, Position);
                }
                else
                {
                    PlayFx("attack", clip.length, 0, Position);
                }
            }
            else //abilities
            {
                _lockRotationTime = clip.length;
            }
            _anims.CrossFade(anim, 0.3f);
            _anims.CrossFadeQueued("idle", 0.3f);
            animLength = _anims.GetClip(anim).length;
        }
        else
        {
            // With no clip the caller still gets a 0.3 s animation length.
            animLength = 0.3f;
        }

        if (sound != null)
        {
            if (playVoice && voice != null)
                PlaySound(voice, 0);
            else
                PlaySound(sound, 0);
        }

        // The returned hit delay comes from AnimDelays (0.3 by default) and is separate from
        // animLength.
        return GetAnimDelay(anim);
    }

    /// <summary>
    /// Проверяет можно ли сейчас перемещать юнита
    /// </summary>
    public bool CanMove()
    {
        return _lockMoveTime <= 0f;
    }

    /// <summary>
    /// Снимает запрет на перемещение юнита.
    /// </summary>
    public void GrantCanMove()
    {
        _lockMoveTime = -1f;
    }

    public float GetLockMoveTimer()
    {
        return _lockMoveTime;
    }

    /// <summary>
    /// A running move lock counts as an ability animation already playing: the new clip is not
    /// crossfaded and the locks are not extended. A non-looping clip returns its AnimDelays delay
    /// or its length. A looping or missing clip returns the ability's LifeTime, and an active
    /// ability then locks movement for that long.
    /// </summary>
    public virtual float PlayAbility(AbilityController ability, 
                                    Vector3 target, AmmoView ammo)
    {
        bool haveAnim = _lockMoveTime > 0;

        AudioClip sound = null;
        AudioClip voice = null;
        if(ability.Animation == "ability" || ability.Animation == "ability1")
        {
            voice = Ability1Vo;
            sound = Ability1;
        }
        if (ability.Animation == "ability2" && Ability2 != null)
        {
            sound = Ability2;
        }
        if (ability.Animation == "ability3" && Ability3 != null)
        {
            sound = Ability3;
        }
        if(sound != null)
        {
            if(voice != null && Random.Range(0f, 1f) < 0.125f)
                PlaySound(voice);
            else
                PlaySound(sound);
        }
        var clip = _anims.GetClip(ability.Animation);
        if (clip != null)
        {
            if (!haveAnim)
            {
                _anims.CrossFade(clip.name, 0.3f);
            }
            if (clip.wrapMode != WrapMode.Loop)
            {
                if (!haveAnim)
                {
                    StopMoving();
                    _anims.CrossFadeQueued("idle", 0.3f);
                    if (ability.IsActive)
                    {
                        _lockMoveTime = Mathf.Max(_lockMoveTime, clip.length);
                    }
                }
                //lookup animation delay
                foreach (var del in AnimDelays)
                {
                    if (del.Anim == clip.name)
                    {
                        return del.Delay;
                    }
                }
                return clip.length;
            }
        }
        if (!haveAnim && ability.IsActive)
        {
            _lockMoveTime = Mathf.Max(_lockMoveTime, ability.LifeTime);
        }
        return ability.LifeTime;
    }

    public void PlayFx(string fxName, float lifeTime, float delay, Vector3 target)
    {
        if (Fx != null && !string.IsNullOrEmpty(fxName))
        {
            Fx.Play(fxName, lifeTime, delay, target);
        }
    }

    public void PlayFx(FxView fxView, float lifeTime, float delay, Vector3 target)
    {
        if (Fx != null && fxView != null)
        {
            Fx.Play(fxView, lifeTime, delay, target);
        }
    }

    public bool HaveFx(string fxName)
    {
        return Fx != null && Fx.HaveFx(fxName);
    }

    /// <summary>
    /// The effect is played on each equipped weapon, main and second, at the unit's position.
    /// </summary>
    public void PlayEquipFx(string fxName, float lifeTime, float delay)
    {
        if (_equips != null && _equips.Weapon != null && !string.IsNullOrEmpty(fxName))
        {
            _equips.Weapon.Play(fxName, lifeTime, delay, Position);
        }
        if (_equips != null && _equips.Weapon2 != null && !string.IsNullOrEmpty(fxName))
        {
            _equips.Weapon2.Play(fxName, lifeTime, delay, Position);
        }
    }
    
    /// <summary>
    /// The damage is scaled by the global UnitsDamage and rounded (10 at 1.5 gives 15), then queued
    /// for DoUpdate. A negative value is a heal. Weapon hits play a random on-hit effect with the
    /// same delay, and only positive weapon damage with an attacker triggers its vampiric effect.
    /// </summary>
    public void ApplyDamage(int damage, float delay, bool weapon, 
        UnitController attacker, BattleImpact source)
    {
        var dmg = new Damage
        {
            Value = Helper.RoundToInt(damage * BattleController.UnitsDamage),
            Delay = delay, Attacker = attacker, Source = source
        };
        _damages.Add(dmg);
        if (weapon)
        {
            if (damage > 0 && attacker != null)
            {
                attacker.ApplyVampiric();
            }
            Fx.PlayRandomOnhit(delay, Position);
        }
    }

    /// <summary>
    /// Returns the first AnimDelays entry for the clip, or 0.3.
    /// </summary>
    public float GetAnimDelay(string anim)
    {
        foreach (var del in AnimDelays)
        {
            if (del.Anim == anim)
            {
                return del.Delay;
            }
        }
        return 0.3f;
    }

    public void Victory()
    {
        // As in Die, a mid-air unit is dropped to landing height, stopped, and its shadow is
        // restored.
        if (_jumpPos > 0)
        {
            _jumpPos = -1;
            var pos = Position;
            pos.y = _jumpTo.y;
            _self.position = pos;
            Stop();
            if (Shadow != null)
            {
                Shadow.SetActive(true);
            }
        }
        if (Fx != null)
        {
            Fx.StopAll();
        }
        StopMoving();
        if (_anims != null)
        {
            // Current animations stop, then "win" plays followed by idle, or idle alone when there
            // is no win clip.
            _anims.Stop();
            if (_anims.GetClip("win") != null)
            {
                _anims.CrossFade("win");
                _anims.CrossFadeQueued("idle");
            }
            else
            {
                _anims.CrossFade("idle");
            }
        }
        StopSounds();
        PlaySound(Win);
    }

    /// <summary>
    /// Faces the target and records the flight. An indirect trajectory arcs 16 high and hides the
    /// shadow until landing; a direct one stays flat.
    /// </summary>
    public void DoJump(Vector3 to, float speed, 
        TrajectoryType trajectory, float jumpDelay = 0f)
    {
        FullRotateTo(to);
        _jumpFrom = Position;
        _jumpTo = to;
        JumpDelay = jumpDelay;
        if (trajectory == TrajectoryType.Indirect)
        {
            if (Shadow != null)
            {
                Shadow.SetActive(false);
            }
            _jumpHeight = 16;
        }
        else
        {
            _jumpHeight = 0;
        }
        // A speed above 1000 starts at 0.001, so the unit lands on the first update after
        // JumpDelay. Otherwise the flight takes 1 / 0.9, about 1.11 s.
        _jumpPos = speed > 1000? 0.001f : 1f;
        _jumpSpeed = 0.9f;
    }

    public void EquipMainHand(string prefab)
    {
        if (_equips != null)
        {
            _equips.EquipWeapon(prefab);
        }
    }

    public void SetOverHud(UnitOverHud overHud)
    {
        _overHud = overHud;
    }

    public void StopFx(string fxname)
    {
        Fx.Stop(fxname);
    }

    public void StopFx()
    {
        Fx.StopAll();
    }

    public void StopAllAttackFxes()
    {
        Fx.StopAttackFxes();
    }

    /// <summary>
    /// The push target is adjusted by Helper.FoundEmptyPlace with the unit's radius before Update
    /// starts sliding toward it.
    /// </summary>
    public void PushTo(Vector3 pos)
    {
        pos = Helper.FoundEmptyPlace(Position, pos, Radius);
        _pushTo = pos;
        _pushingState = true;
    }

    void Update()
    {
        // Slides at 6 units per second (3 units take about 0.5 s). The push ends within 0.1 of the
        // target or when the next step would overshoot, and then the Position setter snaps the
        // unit there and stops the agent.
        if (_pushingState)
        {
            var v = _pushTo - _self.position;
            _pushingState = v.magnitude > 0.1f;
            if (_pushingState)
            {
                var di = v.normalized;
                var delta = 6 * Time.deltaTime * di;
                _self.position = _self.position + delta;
                _pushingState = delta.sqrMagnitude < v.sqrMagnitude;
            }
            if (!_pushingState)
            {
                Position = _pushTo;
            }
        }
    }

    /// <summary>
    /// pos is 1-based into the MinionPivot components in child order. The minion sits at the
    /// pivot's origin, and idle speed is staggered per slot (1 → 0.9, 2 → 1.0, 3 → 1.1).
    /// </summary>
    public void AddMinion(UnitView view, int pos)
    {
        var pivots = GetComponentsInChildren<MinionPivot>();
        pos--;
        view.transform.SetParent(pivots[pos].transform, false);
        view.transform.localPosition = Vector3.zero;
        view.transform.localRotation = Quaternion.identity;
        var anim = view.GetComponentInChildren<Animation>();
        anim["idle"].normalizedSpeed = 0.9f + pos * 0.1f;
    }

    /// <summary>
    /// Returns the transform that carries the agent and HUD: _posHackPlace when set, otherwise this
    /// object.
    /// </summary>
    public Transform Transform
    {
        get
        {
            return _posHackPlace != null ? _posHackPlace : _self;
        }
    }

    /// <summary>
    /// Возвращает длительность эффекта или значение по умолчанию.
    /// </summary>
    public float GetFxDuration(string fxName, float def)
    {
        // Returns the first matching entry's duration, or def when none matches.
        for (var i = 0; i < _fxDurations.Length; i++)
        {
            if (_fxDurations[i].FxName == fxName)
            {
                return _fxDurations[i].Duration;
            }
        }
        return def;
    }

    public void ShowPath()
    {
        // Needs both marker templates and a current agent path. Each corner-to-corner segment is
        // filled with markers from the pool, and the end marker is detached and placed at the
        // destination.
        if (_pathPoint != null && _pathEnd != null && _agent.hasPath)
        {
            var usedIdx = 0;
            var corners = _agent.path.corners;
            for (var i = 0; i < corners.Length - 1; i++)
            {
                usedIdx = ShowPath(corners[i], corners[i + 1], usedIdx);
            }

            _pathEnd.gameObject.SetActive(true);
            _pathEnd.transform.SetParent(null);
            _pathEnd.transform.position = _agent.destination;

            // The first pooled marker is always hidden, as is every marker past those placed this
            // call.
            if (_pathPool.Count > 0)
            {
                _pathPool[0].gameObject.SetActive(false);
                for (; usedIdx < _pathPool.Count; usedIdx++)
                {
                    _pathPool[usedIdx].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Places markers strictly between the segment ends and returns the next free pool index. A
    /// 5.5-long segment gives count = round(5) + 1 = 6, so five markers about 0.92 apart; a
    /// 0.4-long one gives none. New clones are unparented so they stay fixed in the world.
    /// </summary>
    private int ShowPath(Vector3 from, Vector3 to, int idx)
    {
        var distance = to - from;
        var count = Helper.RoundToInt(distance.magnitude / 1.1f) + 1;
        var len = distance.magnitude/count;
        distance = distance.normalized;
        for (var i = 0; i < count - 1; i++)
        {
            if (idx >= _pathPool.Count)
            {
                var effect = Helper.Clone<ParticleSystem>(_pathPoint.gameObject);
                effect.transform.SetParent(null);
                _pathPool.Add(effect);
            }
            _pathPool[idx].gameObject.SetActive(true);
            from += distance*len;
            _pathPool[idx].transform.position = from;
            idx++;
        }
        return idx;
    }

    /// <summary>
    /// Only acts while the end marker is visible. It then hides every pooled marker and the end
    /// marker.
    /// </summary>
    public void HidePath()
    {
        if (_pathEnd != null && _pathEnd.gameObject.activeSelf)
        {
            for (var i = 0; i < _pathPool.Count; i++)
            {
                _pathPool[i].gameObject.SetActive(false);
            }
            _pathEnd.gameObject.SetActive(false);
        }
    }

    private void UNetVersion()
    {
    }
}
