/*
 * On Awake, switches on the optional start effect, runs the bundle material helper, and registers
 * the optional Vampiric object under the key "vampirism".
 */
using UnityEngine;

class WeaponView : FxSwitcherBase
{
    public GameObject Vampiric;
    public GameObject StartFx;

    private void Awake()
    {
        if ( StartFx != null )
        {
            StartFx.SetActive( true );
        }

        Helper.HackBundleMaterials( gameObject );

        if ( Vampiric != null )
        {
            Add( "vampirism", Vampiric );
        }
    }
}
