/*
 * Button item for the character test and battle test scenes, whose label text is also the name it
 * sends: an animation clip, an effect or an ability. Anim and Sfx clicks are ignored until
 * CharactersTest has linked itself.
 */
using UnityEngine;
using UnityEngine.UI;

class UnitItemForCharacterTest : MonoBehaviour
{
    public CharactersTest mc_ch;
	
    public Text txt_btn;
    public BattleTestManager BattleTest;
	
    public void ClickAnim()
    {
        if (mc_ch != null)
            mc_ch.UnitAnimPlay(txt_btn.text);
    }

    public void ClickSfx()
    {
        if (mc_ch != null)
            mc_ch.UnitPlayFx(txt_btn.text);
    }

    public void ClickAbility()
    {
        BattleTest.OnAbilityClick(txt_btn.text);
    }

}
