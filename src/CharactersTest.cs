/*
 * Debug scene tool that loads a unit model by prefab name, then fills two pools of buttons: one
 * per animation clip found on the unit and one per known effect name the unit has. Each
 * UnitItemForCharacterTest button gets a back-reference in Start and, when clicked, sends its
 * label text to UnitAnimPlay or UnitPlayFx, which act on the single current unit. Loading a new
 * unit destroys the old one first, and Stop returns the current unit to idle and silences it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class CharactersTest : MonoBehaviour
{
    public CharactersStorage mc_storage;
	
    public InputField field;
	
    /// <summary>
    /// Animation buttons, filled front to back with clip names; buttons past the last clip found
    /// are hidden.
    /// </summary>
    public List<UnitItemForCharacterTest> listUICT = new List<UnitItemForCharacterTest>();
	
    /// <summary>
    /// Effect buttons, filled front to back in BuffNames order with only the effects the loaded
    /// unit has.
    /// </summary>
    public List<UnitItemForCharacterTest> ListSfx = new List<UnitItemForCharacterTest>();
	
    private UnitView _currentUnit;
    /// <summary>
    /// Effect names probed with HaveFx on each loaded unit; only those the unit has get a button,
    /// and they appear in this order.
    /// </summary>
    private static readonly string[] BuffNames =
    {
        "buff" , "bleed" , "curse" , "poison" , "berserc" , 
        "vampiric" , "onhit1" , "slow" , "aura" , "heal" , 
        "dead" , "rip" , "win"
    };

    /// <summary>
    /// Links every button in both lists back to this tester so their click handlers can reach the
    /// current unit.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < listUICT.Count; i++)
        {
            listUICT[i].mc_ch = this;
        }
		
        for (int i = 0; i < ListSfx.Count; i++)
        {
            ListSfx[i].mc_ch = this;
        }
    }
	
    /// <summary>
    /// Callback for unit instantiation and for the LoadUnit overload that takes a view. The unit is
    /// stored even when null, so a failed load leaves no current unit and Stop then does nothing.
    /// </summary>
    void OnUnitLoaded(UnitView unit)
    {
        _currentUnit = unit;
        if (unit != null)
        {
            // Clears any unit type and puts the unit on the neutral team before it is shown.
            unit.SetUnitType(StaticData.UnitType.None, 0, Team.Neutral);
            var animations = unit.gameObject.GetComponentInChildren<Animation>();
            // Iterating the Animation component yields its AnimationState entries; each clip name
            // becomes the label of the next button, which is also the name UnitAnimPlay later
            // plays.
            var en         = animations.GetEnumerator();
            int count      = 0;
            while (en.MoveNext())
            {
                var foundAnim = en.Current as AnimationState;
                listUICT[count].gameObject.SetActive(true);
                listUICT[count].txt_btn.text = foundAnim.name;
                count++;
            }
			
            for (int i = count; i < listUICT.Count; i++)
            {
                listUICT[i].gameObject.SetActive(false);
            }
			
            // count is reused to count filled effect buttons, so matches pack at the front of
            // ListSfx with no gaps: if only bleed and heal exist, they take buttons 0 and 1.
            count = 0;
            // Bounded by both lengths, so extra names or extra buttons are simply left out.
            for (int i = 0; i < BuffNames.Length && i < ListSfx.Count; i++)
            {
                if (unit.HaveFx(BuffNames[i]))
                {
                    ListSfx[count].gameObject.SetActive(true);
                    ListSfx[count].txt_btn.text = BuffNames[i];
                    count++;
                }
            }
			
            for (int i = count; i < ListSfx.Count; i++)
            {
                ListSfx[i].gameObject.SetActive(false);
            }
        }
    }
	
    /// <summary>
    /// Loads by the prefab name typed into the field. The old unit is destroyed and cleared before
    /// Instantiate is called, and the new unit arrives through the OnUnitLoaded callback.
    /// </summary>
    public void LoadUnit()
    {
        foreach (var obj in listUICT)
            obj.gameObject.SetActive(false);
        if (_currentUnit != null)
            Destroy(_currentUnit.gameObject);
        _currentUnit = null;
        StaticData.UnitModel unit = new StaticData.UnitModel();
        unit.Prefub = field.text;
        CharactersStorage.Instance.Instantiate(unit, OnUnitLoaded);
    }
	
    /// <summary>
    /// Shows an already existing view without instantiating or destroying anything.
    /// </summary>
    public void LoadUnit(UnitView view)
    {
        foreach (var obj in listUICT)
            obj.gameObject.SetActive(false);
        OnUnitLoaded(view);
    }
	
    /// <summary>
    /// Plays the clip and, for recognised clip names, a matching effect and sound; the effect name
    /// may differ from the clip, e.g. attack1_2 plays the crit effect and ability plays ability1.
    /// Unlisted clip names play only the animation. Running effects are stopped first so they don't
    /// stack.
    /// </summary>
    public void UnitAnimPlay(string clipName)
    {
        _currentUnit.StopFx();
        _currentUnit.PlayAnim(clipName, 0.3f);
        if (clipName == "dead") { _currentUnit.PlayFx(clipName, 0.3f, -1, _currentUnit.Position); _currentUnit.PlayDieSound(); } else
        if (clipName == "win") { _currentUnit.PlayFx(clipName, 0.3f, -1, _currentUnit.Position); _currentUnit.PlayWinSound(); } else
            if (clipName == "throw") { _currentUnit.PlayFx(clipName, 0.3f, -1, _currentUnit.Position); _currentUnit.PlayThrowSound(0.2f); } else
            if (clipName == "stun") { _currentUnit.PlayFx(clipName, 0.3f, -1, _currentUnit.Position); _currentUnit.PlayStunSound(0.2f); } else
        if (clipName == "attack1_0") { _currentUnit.PlayFx("attack", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAttak1_0Sound(); } else
        if (clipName == "attack1_1") { _currentUnit.PlayFx("attack1", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAttak1_1Sound(); } else
        if (clipName == "attack1_2") { _currentUnit.PlayFx("crit", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAttak1_2Sound(); } else
        if (clipName == "attack2_0") { _currentUnit.PlayFx("attack_off", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAttak2_0Sound(); } else
        if (clipName == "ability1" || clipName == "ability") { _currentUnit.PlayFx("ability1", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAbility1Sound(); } else
        if (clipName == "ability2") { _currentUnit.PlayFx("ability2", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAbility2Sound(); } else
        if (clipName == "ability3") { _currentUnit.PlayFx("ability3", 0.3f, -1, _currentUnit.Position); _currentUnit.PlayAbility3Sound(); }
    }
	
    /// <summary>
    /// Stops running effects, then plays the named effect at the unit's position; unlike
    /// UnitAnimPlay, no animation or sound is started.
    /// </summary>
    public void UnitPlayFx(string fxName)
    {
        _currentUnit.StopFx();
        _currentUnit.PlayFx(fxName, 5f, -1f, _currentUnit.Position);
    }
	
    /// <summary>
    /// Does nothing when no unit is loaded; otherwise ends effects, returns the unit to idle and
    /// stops its sounds.
    /// </summary>
    public void Stop()
    {
        if (_currentUnit != null)
        {
            _currentUnit.StopFx();
            _currentUnit.PlayIdle();
            _currentUnit.StopSounds();
        }
    }
}
