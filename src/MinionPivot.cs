/*
 * Exposes a serialized, inspector-set index as a read-only Idx property.
 */
using UnityEngine;

class MinionPivot : ExtMonoBeh
{
	[SerializeField]
	private int _idx;

	public int Idx
	{
		get
		{
			return _idx;
		}
	}
}
