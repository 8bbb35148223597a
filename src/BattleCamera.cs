/*
 * Pans a battle camera by dragging across the Ground collider, and keeps its orbit center inside a
 * box around the starting center whose size depends on zoom distance. It holds no camera position
 * of its own. Center reads and writes the CameraRotate center, and CameraRotate places the camera
 * from it each frame. CameraZoom supplies the distance range used to size the box. A short random
 * shake started with DoShake moves the same center and is clamped back into the box when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class BattleCamera: MonoBehaviour
{
    public Collider Ground;
    public Vector2  FarLuft;
    public Vector2  NearLuft;

    Camera          _camera;
    CameraRotate    _rotCamera;
    CameraZoom      _zoomCamera;
    bool            _drag;
    bool            _moved;
    bool            _dragEnabled = true;
    Vector3         _lastPos;
    /// <summary>
    /// The clamp box is centered on this point, which is taken once in Start.
    /// </summary>
    Vector3         _startPos = Vector3.zero;
    bool            _enableClamp = true;
    float           _lastZoom;
    Vector3         _shakeOffset = Vector3.zero;
    /// <summary>
    /// -1 means no shake is running; any value above -0.5 is the seconds left.
    /// </summary>
    float           _shakeTime = -1;
    
    public bool Enabled
    {
        get; set;
    }

    void Start()
    {
        Enabled = true;
        _camera = GetComponent<Camera>();
        _rotCamera = GetComponent<CameraRotate>();
        _zoomCamera = GetComponent<CameraZoom>();

        RaycastHit hit;
        // A ray through the middle of the screen, up to 3000 units, hits the ground so the orbit
        // center starts at the spot the camera looks at.
        Ray ray = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        if (Ground.Raycast(ray, out hit, 3000))
        {
            _rotCamera.SetCenter(hit.point);
        }

        _startPos = Center;
        _lastZoom = _camera.fieldOfView;
    }

    void Update()
    {
        if (!Enabled)
            return;


        if (Input.GetMouseButtonDown(0))
        {
            _lastPos = Input.mousePosition;
            _drag = DragEnabled;
            // On WebGL a press counts as a pan at once; elsewhere the pointer must first travel
            // past the dead zone below.
            _moved = DataLoader.WebGl;
            if (Input.touchSupported)
            {
                // Two or more touches belong to pinch zoom, so they never start a pan.
                _drag = DragEnabled && Input.touches.Length < 2;
            }
        }
        if (Input.GetMouseButtonUp(0)) _drag = false;
            
        if (_drag)
        { 
            if (_moved)
            {
                RaycastHit hit1;
                RaycastHit hit2;
                Ray ray1 = _camera.ScreenPointToRay(Input.mousePosition);
                Ray ray2 = _camera.ScreenPointToRay(_lastPos);
                // Shifting the center by the last ground hit minus the current one keeps the same
                // ground spot under the pointer; if either ray misses, nothing pans this frame but
                // _lastPos still advances.
                if (Ground.Raycast(ray1, out hit1, 3000) && Ground.Raycast(ray2, out hit2, 3000))
                {
                    _rotCamera.SetCenter(_rotCamera.GetCenter() + (hit2.point - hit1.point));
                }
                _lastPos = Input.mousePosition;
            }
            else
            {
                // The dead zone is 5% of screen height, e.g. 54 pixels on a 1080-pixel screen, so
                // a tap is not taken as a pan.
                if ((_lastPos - Input.mousePosition).magnitude > Screen.height * 0.05f)
                    _moved = true;
            }
        }

        // Re-clamp whenever the center may have moved or the zoom distance changed, since the
        // allowed box depends on the distance.
        if (_drag ||  (_rotCamera != null && !Helper.IsEqual(_lastZoom, _rotCamera.Distance, 0.001f)))
        {
            ClampPosition();
            _lastZoom = _rotCamera.Distance;
        }

        if (_shakeTime > -0.5)
        {
            _shakeTime -= Time.deltaTime;
            if (_shakeTime < 0)
            {
                // When the time runs out, the offset is cleared and the center is pulled back into
                // the box.
                _shakeOffset = Vector3.zero;
                ClampPosition();
                _shakeTime = -1;
            } 
            else
            {
                // Mathf.Sign returns 1 for zero, so the first nudge is negative; each later nudge
                // takes the opposite sign of the previous one on each axis, up to 0.2 units.
                float signX = Mathf.Sign(_shakeOffset.x);
                float signZ = Mathf.Sign(_shakeOffset.z);

                _shakeOffset.x = signX < 0 ? UnityEngine.Random.Range(0f, 0.2f) : UnityEngine.Random.Range(-0.2f, 0f); 
                _shakeOffset.z = signZ < 0 ? UnityEngine.Random.Range(0f, 0.2f) : UnityEngine.Random.Range(-0.2f, 0f);

                Center += _shakeOffset;
            }
        }
    }

    void ClampPosition()
    {
        if (_enableClamp)
        {
            var pos = Center;

            float dist = _zoomCamera.MinZoom - _zoomCamera.MaxZoom;
            // part is 1 at the nearest distance (MaxZoom) and 0 at the farthest (MinZoom); with
            // 320 and 680, a distance of 500 gives part 0.5 and a box halfway between FarLuft and
            // NearLuft.
            float part = 1 - (_rotCamera.Distance - _zoomCamera.MaxZoom) / dist;

            var luft = FarLuft + (NearLuft - FarLuft) * part;

            pos.x = Mathf.Clamp(pos.x, _startPos.x - luft.x, _startPos.x + luft.x);
            // Along z the box reaches 1.4 times further toward negative z than toward positive z.
            pos.z = Mathf.Clamp(pos.z, _startPos.z - luft.y*1.4f, _startPos.z + luft.y);

            Center = pos;
        }
    }

    public bool ClampEnambled
    {
        get { return _enableClamp; }
        set
        {
            _enableClamp = value;
        }
    }

    /// <summary>
    /// Stays true after release until the next press resets it, so callers can tell a pan from a
    /// tap.
    /// </summary>
    public bool IsDragged()
    {
        return _moved;
    }

    public bool DragEnabled
    {
        get { return _dragEnabled;}
        set
        {
            _dragEnabled = value;
            // Switching dragging off also cancels a pan in progress.
            if (!value)
                _drag = false;
        }
    }

    public Vector3 Center
    {
        get
        {
            return _rotCamera.GetCenter();
        }
        set
        {
            _rotCamera.SetCenter(value);
        }
    }

    public void DoShake(float time)
    {
        _shakeTime = time;
    }
}
