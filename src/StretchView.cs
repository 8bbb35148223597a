/*
 * Each frame, sets a serialized object's particle length scale from its distance to the target
 * given by Setup.
 */
using UnityEngine;

internal class StretchView : ExtMonoBeh
{
	[SerializeField]
	private GameObject _onTarget;
	[SerializeField]
	private float _coef = 1f;

	private Transform _obj;
	private Vector3 _target;
	private ParticleSystemRenderer _fx;

	public void Setup(Vector3 to)
	{
		_target = to;
	}

	void Awake()
	{
		_obj = _onTarget != null ? _onTarget.transform : null;
		_fx = _onTarget != null ? _onTarget.GetComponent<ParticleSystemRenderer>() : null;
	}

	void Update()
	{
		if (_obj != null && _fx != null)
		{
			// For example, 4 units away with _coef 0.5 gives a length scale of 2.
			_fx.lengthScale =(_obj.position - _target).magnitude * _coef;
		}
	}
}
