/*
 * Points the main camera at the attached spline and rewinds it to time zero; the first Enable
 * caches the components and sets the spline up.
 */
using UnityEngine;

[RequireComponent(typeof(SplineController))]
class CameraPath : MonoBehaviour {

	SplineController				_spline;
	SplineInterpolator				_interpretator;
	
	public SplineController Spline {
		get { return _spline; }
	}
	
	public void Enable() {
		if (_interpretator == null) {
			_spline = GetComponent<SplineController>();
			_interpretator = GetComponent<SplineInterpolator>();
			_spline.Setup();
		}
		_interpretator.Target = Camera.main.transform;
		_spline.SetCurrentTime(0, true);
	}
}
