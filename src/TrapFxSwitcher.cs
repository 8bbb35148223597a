/*
 * Registers up to four trap effect objects under idle, activate, process and die. The Count check
 * keeps repeated Init calls from adding the same keys again.
 */
using UnityEngine;

class TrapFxSwitcher : FxSwitcherBase
{
	public GameObject Idle;
	public GameObject Activate;
	public GameObject Process;
	public GameObject Die;

	public override void Init()
	{
		base.Init();

		if (Count > 0) return;

		if (Idle != null) 			Add("idle", 			Idle);
		if (Activate != null) 		Add("activate", 		Activate);
		if (Process != null) 		Add("process", 			Process);
		if (Die != null) 			Add("die", 				Die);
	}
}
