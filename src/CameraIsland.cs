/*
 * Drives the island view camera in two ways. Without a SplineController, a mouse or one-finger
 * drag pans the camera within a box bounded by Left, Right, Back and Forward, with its height
 * rising toward Forward, and a two-finger pinch moves it along z. With a spline, a drag moves the
 * spline position instead, and the spline uses that position to place the camera and set the time
 * of day. SetBuildingMode flies the camera to a given Transform and back over about half a second.
 * No input is read during that flight, and the stored EventSystem is switched off meanwhile.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class CameraIsland: MonoBehaviour
{
    public Collider Ground;
    public float    Left = -30;
    public float    Right = 45;
    public float    Back = -50;
    public float    Forward = -16;

    bool            _drag;
    int             _rotate;
    Vector3         _lastPos;
    float           _distance, _angle;
    Camera          _camera;
    Transform       _self;
    Vector3         _center;
    bool            _dragEnabled = true;
    BlurOptimized   _blur;
    SplineController _spline;
    float           _initialY;
    /// <summary>
    /// -1 when no flight is running; otherwise flight progress from 0, ending once it passes 1.
    /// </summary>
    float           _jump = -1;
    /// <summary>
    /// Upper bound for the spline position, set by SetSplineLimit.
    /// </summary>
    float           _splineLimit = 1;
    bool            _buildingMode;
    /// <summary>
    /// Pose saved when entering building mode and used as the target of the return flight.
    /// </summary>
    Vector3         _storedPos;
    Quaternion      _storedRot;
    Transform       _buildingPos;
    EventSystem     _eventSystem;

    void Start()
    {
        // This runs before _blur is fetched, so only the CameraZoom part of the setter takes
        // effect here; blur is switched off below.
        DragEnabled = true;
        _self = transform;
        _camera = GetComponent<Camera>();
        UpdateRotate();
        _spline = GetComponent<SplineController>();
        if (_spline != null)
            _spline.Setup();
        _blur = GetComponent<BlurOptimized>();
        if (_blur != null)
            _blur.enabled = false;
        _initialY = _camera.transform.position.y;
        // A zero drag snaps the starting position into the limits and sets its height.
        DoDrag(Vector3.zero);
    }

    void UpdateRotate()
    {
        RaycastHit hit;
        // Center and distance come from the ground point under the screen middle; if the ray
        // misses, the old values stay.
        Ray ray = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        if (Ground != null && Ground.Raycast(ray, out hit, 3000))
        {
            _center = hit.point;
            _distance = (hit.point - _camera.transform.position).magnitude;
        }
    }

    void Update()
    {
        if (_jump > -0.5)
        {
            // Progress grows by 2 per second, so a flight lasts about half a second.
            _jump += 2 * Time.deltaTime;
            if (_buildingMode)
            {
                // Flying in goes from the stored pose to the target; flying out goes the reverse
                // way.
                _self.position = Vector3.Lerp(_storedPos, _buildingPos.position, _jump);
                _self.rotation = Quaternion.Lerp(_storedRot, _buildingPos.rotation, _jump);

            } 
            else
            {
                _self.position = Vector3.Lerp(_buildingPos.position, _storedPos, _jump);
                _self.rotation = Quaternion.Lerp(_buildingPos.rotation, _storedRot, _jump);
            }
            if (_jump > 1)
            {
                _jump = -1;
                _eventSystem.enabled = true;
                EventSystem.current = _eventSystem;
            }
            // No input is handled while a flight runs.
            return;
        }
        if (!DragEnabled || _buildingMode)
            return;
            
        if (Input.GetMouseButtonDown(0))
        {
            _lastPos = Input.mousePosition;
        }
        if (Input.GetMouseButton(0) && !_drag)
        {
            // A drag starts only when the squared pointer travel since the press exceeds 0.06
            // times the screen width, e.g. 60 on a 1000-pixel-wide screen, about 7.7 pixels.
            _drag = DragEnabled && (Input.mousePosition - _lastPos).sqrMagnitude > 0.06f * Screen.width;
            if (_drag)
            {
                _lastPos = Input.mousePosition;
            }
        }
        if (Input.GetMouseButtonUp(0)) _drag = false;


        // touch to drag
        if (Input.touchSupported && Input.touchCount > 1)
        {
            if (_spline == null && Input.touches.Length == 2)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (Input.GetTouch(1).phase == TouchPhase.Moved)
                    {
                        // Each finger's movement is projected onto the line between the two
                        // fingers, so sideways motion does not count.
                        Vector2 delta = Input.touches[0].rawPosition - Input.touches[1].rawPosition;

                        float length = delta.magnitude;
                        Vector2 unitDiff = delta/length;

                        Vector2 v0 = unitDiff*Vector2.Dot(Input.touches[0].deltaPosition, delta)/length;
                        Vector2 v1 = unitDiff*Vector2.Dot(Input.touches[1].deltaPosition, delta)/length;

                        // Start is the current finger gap and end is the gap one frame earlier, so
                        // zoomOut means the fingers moved together.
                        float vectorDiffStart = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                        float vectorDiffEnd = (Input.GetTouch(0).position 
                                   - Input.GetTouch(0).deltaPosition 
                                   - (Input.GetTouch(1).position
                                      - Input.GetTouch(1).deltaPosition)).magnitude;

                        bool zoomOut = vectorDiffStart < vectorDiffEnd;

                        // 25 units per pixel along the finger axis; DoDrag then scales by 0.05, so
                        // one pixel moves the camera 1.25 units in z.
                        float value = 25*(v0.magnitude + v1.magnitude); 

                        if (zoomOut)
                        {
                            DoDrag(new Vector3(0, 0, -value));
                        }
                        else
                        {
                            DoDrag(new Vector3(0, 0, value));
                        }
                    }
                }
            }
            // Multi-touch always cancels a one-finger drag.
            _drag = false;
        }
        else
        {
            // mouse to rotate
            if (Input.GetMouseButtonDown(1))
            {
                _lastPos = Input.mousePosition;
                _rotate = 1;
            }

            if (Input.GetMouseButtonUp(1))
            {
                _rotate = 0;
            }
        }

        if (_drag)
        {
            Vector3 dir = Input.mousePosition - _lastPos;

            if (_spline == null)
            {
                // The x axis is inverted so the ground follows the pointer; screen y maps to world
                // z, and height is left to ApplyLimits.
                dir.x = -dir.x;
                dir.z = -dir.y;
                dir.y = 0;
                DoDrag(dir);
            }
            else
            {
                // Only the larger of the two axes drives the spline, at 0.0004 per pixel, so 250
                // pixels move it by 0.1.
                float delta = dir.y;
                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
                    delta = dir.x;
                
                _spline.SplinePos -= delta * 0.0004f;
                // The position is kept within the limit and below 1, so it never reaches the
                // spline end exactly.
                _spline.SplinePos = Mathf.Clamp(_spline.SplinePos, 0, _splineLimit);
                _spline.SplinePos = Mathf.Clamp(_spline.SplinePos, 0, 0.9999f);
                _spline._splineInterpolator.lerpActivate = true; 
            }

            _lastPos = Input.mousePosition;
        }
            
        if (_rotate != 0 && _spline == null)
        {
            UpdateRotate();
            // Right-button rotation refreshes center and distance from the current view and keeps
            // _angle within ±45 degrees.
            _angle = Mathf.Clamp(_angle, -45, 45);
        }

        if (_spline != null)
        {
            // Applied every frame, dragged or not, so the spline position and the time of day stay
            // in step.
            _spline.SetCurrentTime(_spline.SplinePos, true);
            _spline.ApplyDayTime(_spline.SplinePos, false);
        }
    }

    public bool IsDragging
    {
        get { return _drag;}
    }

    public float GetSplineTime()
    {
        if (_spline != null)
            return _spline.SplinePos;
        return 0;
    }

    public void SetSplineTime(float time)
    {
        if (_spline != null)
        {
            _spline.SplinePos = time;
            _spline.ApplyDayTime(time, true);
        }
    }

    void DoRotate()
    {
        // Orbit pose with a fixed 27 degree pitch and _angle as yaw, placed _distance behind the
        // center.
        var rot = Quaternion.Euler(27, _angle, 0);
        _self.rotation = rot;
        var pos = rot * new Vector3(0, 0, -_distance) + _center;
        _self.position = pos;
    }

    public void DoDrag(Vector3 dir)
    {
        var pos = _self.position;
        // Movement is scaled by 0.05 before the limits are applied.
        pos += dir * 0.05f;
        _self.position = pos;
        ApplyLimits();
    }

    public void ApplyLimits()
    {
        var pos = _self.position;
        pos.x = Mathf.Clamp(pos.x, Left, Right);
        pos.z = Mathf.Clamp(pos.z, Back, Forward);
        // val runs from 0 at Back to 1 at Forward; with the defaults -50 and -16, z = -33 gives
        // 0.5 and raises the camera 3 units above its starting height.
        float val = (pos.z - Back)/(Forward - Back);
        pos.y = _initialY + val * 6;
        _self.position = pos;
        // Refreshed so that center and distance match the new position.
        UpdateRotate();
    }

	public bool DragEnabled
	{
		get { return _dragEnabled;}
		set
		{
			_dragEnabled = value;
			if (!value)
				_drag = false;
			if (_blur != null)
				_blur.enabled = !_dragEnabled;
			var cam = GetComponent<CameraZoom>();
			if (cam != null)
				cam.Enabled = value;
		}
	}

    public bool HaveSpline
    {
        get { return _spline != null; }
    }

    public void SetSpline(SplineController spline)
    {
        _spline = spline;
        if (_spline == null)
            DoDrag(Vector3.zero);
    }

    public void SetSplineLimit(float limit)
    {
        _splineLimit = limit;
    }

    public float SplineLimit
    {
        get { return _splineLimit;}
    }

    public void SetBuildingMode(Transform pos)
    {
        // The current EventSystem is kept so it can be switched off during the flight and restored
        // after it.
        if (EventSystem.current != null)
        {
            _eventSystem = EventSystem.current;
        }

        // A call during a flight restarts progress from 0 without saving a new pose.
        if (_jump > -0.5f)
        {
            // While a Tutorial extra tutor is running, building mode is entered even if pos is
            // null.
            if (Tutorial.Instance.DopTutor != DopTutors.None)
            {
                _buildingMode = true;
                _buildingPos = pos;
                _jump = 0;
            } else
            {
                _buildingMode = pos != null;

                if (_buildingMode)
                    _buildingPos = pos;
                _jump = 0;
            }
            _eventSystem.enabled = false;
            return;
        }

        // Outside a flight each call toggles: it leaves building mode by flying back, or enters it
        // by saving the pose and flying to pos.
        if (_buildingMode)
        {
            _jump = 0;
            _buildingMode = false;
        }
        else if (pos != null)
        {
            _buildingMode = true;
            _storedPos = _self.position;
            _storedRot = _self.rotation;
            _buildingPos = pos;
            _jump = 0;
        }
        // Input stays off only if a flight was started; a null pos outside building mode starts
        // none.
        _eventSystem.enabled = _jump < -0.5f;
    }

    public bool BuildingMode
    {
        // True only when the flag is set and either no flight runs or the flight is past halfway.
        get { return _buildingMode && Mathf.Abs(_jump) > 0.5f; } 
    }

    public bool BuildingModeTutor
    {
        // Raw flag, already true as soon as a flight toward the building begins.
        get { return _buildingMode; }
    }
}
