/*
 * Drives an effects test scene. It collects every UnitView once, ticks all of them each frame with
 * a fixed value and shared empty model and buff objects, and shows frames per second averaged over
 * half-second windows. Its public methods each play an animation and/or an effect on every
 * collected unit.
 */
using UnityEngine;
using UnityEngine.UI;

internal class SfxTestScene : MonoBehaviour
{
    private Text _fps;
    private int _frameCount;
    private float _dt;
    private UnitView[] _units;

    private readonly StaticData.UnitModel _model = new StaticData.UnitModel();
    private readonly BuffList _buffs = new BuffList();

    private void Awake()
    {
        // Guard so the unit list is gathered only once.
        if (_units != null)
        {
            return;
        }
        _units = FindObjectsOfType<UnitView>();
    }

    private void Update()
    {
        if (_fps == null)
        {
            _fps = Helper.GetChild<Text>(gameObject, "fps");
        }
        _frameCount++;
        _dt += Time.deltaTime;
        if (_dt > 0.5f)
        {
            // For example 31 frames in 0.52 s give about 59.6, shown as "FPS:60". Subtracting 0.5
            // rather than zeroing keeps the leftover time for the next window.
            var fps = _frameCount / _dt;
            _fps.text = "FPS:" + fps.ToString("####");
            _frameCount = 0;
            _dt -= 0.5f;
        }

        foreach (var unit in _units)
        {
            // Every unit gets the same fixed value and the same shared model and buff list on each
            // frame.
            unit.DoUpdate(1000, _model, _buffs);
        }
    }

    public void PlayAttack()
    {
        foreach (var u in _units)
        {
            u.PlayAnim("attack1_0", 0.3f);
            u.PlayFx("attack", 7f, 0.2f, u.Position);
        }
    }
    
    public void PlayAbility1()
    {
        foreach (var u in _units)
        {
            u.PlayAnim("ability1", 0.3f);
            u.PlayFx("ability1", 7f, 0.3f, u.Position);
        }
    }
    
    public void PlayAbility2()
    {
        foreach (var u in _units)
        {
            u.PlayAnim("ability2", 0.3f);
            u.PlayFx("onhit1", 7f, 0.3f, u.Position);
        }
    }
    
    public void PlayAbility3()
    {
        foreach (var u in _units)
        {
            u.PlayAnim("ability3", 0.3f);
            u.PlayFx("ability3", 7f, 0.3f, u.Position);
        }
    }
    
    public void PlayBuff()
    {
        foreach (var u in _units)
        {
            u.PlayFx("buff", 7f, 0.3f, u.Position);
        }
    }

    public void PlayCurse()
    {
        foreach (var u in _units)
        {
            u.PlayFx("curse", 37f, 0.3f, u.Position);
        }
    }
    
    public void PlayStun()
    {
        foreach (var u in _units)
        {
            u.PlayAnim("throw", 0.3f);
            u.PlayFx("stun", 7f, 0.3f, u.Position);
        }
    }

    public void PlayBleed()
    {
        foreach (var u in _units)
        {
            u.PlayFx("special1", 7f, 0.3f, u.Position);
        }
    }

    public void PlayPoison()
    {
        foreach (var u in _units)
        {
            u.PlayFx("aura", 7f, 0.3f, u.Position);
        }
    }

    public void PlaySlow()
    {
        foreach (var u in _units)
        {
            u.PlayFx("berserc", 7f, 0.3f, u.Position);
            u.PlayFx("vampiric", 7f, 0.3f, u.Position);
        }
    }

}
