/*
 * Registers a unit's effect objects with FxSwitcherBase under fixed lowercase names and adds
 * unit-specific play and stop helpers. Init first instantiates the FxStorage prefabs found on the
 * same GameObject, then adds the objects assigned in the inspector. FxSwitcherBase.Play starts a
 * registered name_pair object automatically alongside its base name.
 */
using StaticData;
using UnityEngine;

/// <summary>
/// Pending request that FxSwitcherBase.Play queues when delay is positive. DoUpdate counts Delay
/// and Lifetime down together while the request waits.
/// </summary>
class DelayedFx
{
	public string FxName;
	public float Lifetime;
	public float Delay;
	public Vector3 Target;
}

class FxSwitcher : FxSwitcherBase
{
	public GameObject Attack;
	public GameObject AttackPair;
	public GameObject Attack1;
	public GameObject Attack1Pair;
	public GameObject Crit;
	public GameObject CritPair;
	public GameObject AttackOff;
	public GameObject AttackOffPair;
	public GameObject Berserc;
	public GameObject BersercPair;
	public GameObject Ability1;
	public GameObject Ability1Pair;
	public GameObject Ability2;
	public GameObject Ability2Pair;
	public GameObject Ability3;
	public GameObject Ability3Pair;
	public GameObject Special1;
	public GameObject Special2;
	public GameObject Special3;
	public GameObject Dead;
	public GameObject IdleSp;

	void Awake()
	{
	}

	/// <summary>
	/// Does nothing when the item has no pivot, has an empty prefab name, or the FX/ path loads
	/// nothing. The clone is made under the pivot and deactivated before registration, so it stays
	/// hidden until played.
	/// </summary>
	void InitFromPrefab(FxStorageItem item, string fxName)
	{
		if (item.Pivot != null && !string.IsNullOrEmpty(item.Prefab))
		{
			GameObject pref = ResourcesStorage.GetPrefab("FX/" + item.Prefab);
			if (pref != null)
			{
				pref = Helper.Clone(pref, item.Pivot);
				pref.SetActive(false);
				Add(fxName, pref);
			}
		}
	}

	public override void Init()
	{
		base.Init();

		// Keeps Init idempotent. Add uses Dictionary.Add, which throws on a repeated key, and
		// HackBundleMaterials calls Init again.
		if (Count > 0) return;

		FxStorage storage = GetComponent<FxStorage>();
		if (storage != null)
		{
			InitFromPrefab(storage.Stun, "stun");
			InitFromPrefab(storage.Buff, "buff");
			InitFromPrefab(storage.Bleed, "bleed");
			InitFromPrefab(storage.Curse, "curse");
			InitFromPrefab(storage.Poison, "poison");
			// The Onhit slot is registered as onhit1, the name that PlayRandomOnhit plays.
			InitFromPrefab(storage.Onhit, "onhit1");
			InitFromPrefab(storage.Vampiric, "vampiric");
			InitFromPrefab(storage.Slow, "slow");
			InitFromPrefab(storage.Aura, "aura");
			InitFromPrefab(storage.Heal, "heal");
			InitFromPrefab(storage.Rip, "rip");
			InitFromPrefab(storage.Win, "win");
			InitFromPrefab(storage.WinPair, "win_pair");
			InitFromPrefab(storage.Roots, "roots");
		}


		// Null slots are skipped, so HaveFx reports which of these names exist.
		if (Attack != null) 			Add("attack", 			Attack);
		if (AttackPair != null) 		Add("attack_pair", 		AttackPair);

		if (Attack1 != null) 			Add("attack1", 			Attack1);
		if (Attack1Pair != null) 		Add("attack1_pair", 	Attack1Pair);

		if (Crit != null) 				Add("crit", 			Crit);
		if (CritPair != null) 			Add("crit_pair", 		CritPair);
		
		if (AttackOff != null) 			Add("attack_off", 		AttackOff);
		if (AttackOffPair != null) 		Add("attack_off_pair", 	AttackOffPair);
		
		if (Berserc != null) 			Add("berserc", 			Berserc);
		if (BersercPair != null) 		Add("berserc_pair", 	BersercPair);

		if (Ability1 != null) 			Add("ability1", 		Ability1);
		if (Ability1Pair != null) 		Add("ability1_pair", 	Ability1Pair);

		if (Ability2 != null) 			Add("ability2", 		Ability2);
		if (Ability2Pair != null) 		Add("ability2_pair", 	Ability2Pair);

		if (Ability3 != null) 			Add("ability3", 		Ability3);
		if (Ability3Pair != null) 		Add("ability3_pair", 	Ability3Pair);

		if (Special1 != null) 			Add("special1", 		Special1);
		if (Special2 != null) 			Add("special2", 		Special2);
		if (Special3 != null) 			Add("special3", 		Special3);
		
		if (Dead != null) 				Add("dead", Dead);
		if (IdleSp != null) 			Add("idle_sp", IdleSp);
	}

	/// <summary>
	/// Plays onhit1 with a one-second lifetime. The name is fixed and is not picked at random.
	/// </summary>
	public void PlayRandomOnhit(float delay, Vector3 target)
	{
		string name = "onhit1";

		Play(name, 1, delay, target);
	}

	/// <summary>
	/// Stops each attack, crit, attack_off and ability name and its pair one at a time, because
	/// Stop removes only one exact name. Berserc, special, dead and idle_sp effects keep running.
	/// </summary>
	public void StopAttackFxes()
	{
		Stop("attack");
		Stop("attack_pair");
		Stop("attack1");
		Stop("attack1_pair");
		Stop("crit");
		Stop("crit_pair");
		Stop("attack_off");
		Stop("attack_off_pair");
		Stop("ability1");
		Stop("ability1_pair");
		Stop("ability2");
		Stop("ability2_pair");
		Stop("ability3");
		Stop("ability3_pair");
	}
}
