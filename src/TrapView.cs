/*
 * Wraps a trap's transform, child animation and TrapFxSwitcher, caching them in Awake. Animation
 * and effect calls are ignored when the component or clip is missing.
 */
using UnityEngine;

class TrapView : ExtMonoBeh
{
	private Transform _self;
	private Animation _anims;
	private TrapFxSwitcher _fx;

	void Awake()
	{
		_self = transform;
		_anims = GetComponentInChildren<Animation>();
		_fx = GetComponent<TrapFxSwitcher>();
		if (_fx != null)
		{
			_fx.Init();
		}
    }

	public Vector3 Position
	{
		get
		{
			return _self.position;
		}
		set
		{
			_self.position = value;
		}
	}

	public void PlayAnim(string clip)
	{
		if (_anims != null && _anims.GetClip(clip) != null)
		{
			_anims.Play(clip);
		}
	}

	public void PlayFx(string fxName, float lifetime)
	{
		if (_fx != null)
		{
			// Effects play at the trap's current position.
			_fx.Play(fxName, lifetime, 0f, Position);
		}
	}

	public void StopAllFx()
	{
		if (_fx != null)
		{
			_fx.StopAll();
		}
	}
}
