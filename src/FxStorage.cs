/*
 * Inspector-filled slots, one FxStorageItem per status or event effect. FxSwitcher.Init on the
 * same GameObject reads them to clone prefabs under each item's pivot.
 */
using UnityEngine;

class FxStorage : ExtMonoBeh
{
	public FxStorageItem Stun;
	public FxStorageItem Buff;
	public FxStorageItem Bleed;
	public FxStorageItem Curse;
	public FxStorageItem Poison;
	public FxStorageItem Onhit;
	public FxStorageItem Vampiric;
	public FxStorageItem Slow;
	public FxStorageItem Aura;
	public FxStorageItem Heal;
	public FxStorageItem Rip;
	public FxStorageItem Win;
	public FxStorageItem WinPair;
	public FxStorageItem Roots;
}
