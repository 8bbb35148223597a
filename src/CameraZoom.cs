/*
 * Zooms the camera from pinch and mouse wheel input. It changes CameraRotate.Distance when that
 * component is present, otherwise the orthographic size, or the field of view for a perspective
 * camera. MaxZoom is the lowest allowed value (closest) and MinZoom the highest. The value is
 * clamped to that range on each enabled frame and in Zoom.
 */
using UnityEngine;

class CameraZoom: MonoBehaviour
{
    private Camera _camera;
    private CameraRotate _rotCam;

    public int MaxZoom = 320;
    public int NormZoom = 500;
    public int MinZoom = 680;

    public void Start()
    {
        _camera = GetComponent<Camera>();
        _rotCam = GetComponent<CameraRotate>();
        // Other components, such as CameraIsland, may switch this off.
        Enabled = true;

        if (_rotCam != null)
        {
            // The orbit distance starts at NormZoom; without an orbit the camera starts fully
            // zoomed out at MinZoom.
            _rotCam.Distance = NormZoom;
        } 
        else if (_camera.orthographic)
        {
            _camera.orthographicSize = MinZoom;
        }
        else
        {
            _camera.fieldOfView = MinZoom;
        }
    }

    public bool Enabled { get; set; }

    public void Update()
    {
        if (!Enabled)
            return;

        if (Input.touchSupported && Input.touches.Length > 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    // Only movement along the line between the fingers counts, because each
                    // finger's frame delta is projected onto that line.
                    Vector2 delta = Input.touches[0].rawPosition - Input.touches[1].rawPosition;

                    float length = delta.magnitude;
                    Vector2 unitDiff = delta/length;

                    Vector2 v0 = unitDiff*Vector2.Dot(Input.touches[0].deltaPosition, delta)/length;
                    Vector2 v1 = unitDiff*Vector2.Dot(Input.touches[1].deltaPosition, delta)/length;

                    float vectorDiffStart = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                    float vectorDiffEnd = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition 
                        - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)).magnitude;

                    // A current gap smaller than the gap one frame earlier means the fingers
                    // closed, which zooms out.
                    bool zoomOut = vectorDiffStart < vectorDiffEnd;

                    // With the defaults this is 0.01 × 180 = 1.8 per pixel of combined movement
                    // along the finger axis.
                    float value = 0.01f*(NormZoom - MaxZoom)*(v0.magnitude + v1.magnitude); 

                    if (_rotCam != null)
                    {
                        if (zoomOut)
                        {
                            _rotCam.Distance += value;
                        }
                        else
                        {
                            _rotCam.Distance -= value;
                        }
                    } 
                    else if (_camera.orthographic)
                    {
                        if (zoomOut)
                        {
                            _camera.orthographicSize += value;
                        }
                        else
                        {
                            _camera.orthographicSize -= value;
                        }
                    }
                    else if (zoomOut)
                    {
                        _camera.fieldOfView += value;
                    }
                    else
                    {
                        _camera.fieldOfView -= value;
                    }
                }
            }
        }

        if (_rotCam != null)
        {
            // One wheel notch changes the value by a sixth of NormZoom - MaxZoom, 30 with the
            // defaults, and scrolling up zooms in; the clamp also bounds any pinch change made
            // earlier this frame.
            _rotCam.Distance -= Input.mouseScrollDelta.y * (NormZoom - MaxZoom) / 6;
            _rotCam.Distance = Mathf.Clamp(_rotCam.Distance, MaxZoom, MinZoom);
        } 
        else if (_camera.orthographic)
        {
            _camera.orthographicSize -= Input.mouseScrollDelta.y * (NormZoom - MaxZoom) / 6;
            _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, MaxZoom, MinZoom);
        } 
        else
        {
            _camera.fieldOfView -= Input.mouseScrollDelta.y * (NormZoom - MaxZoom) / 6;
            _camera.fieldOfView = Mathf.Clamp(_camera.fieldOfView, MaxZoom, MinZoom);
        }
    }

    /// <summary>
    /// A positive delta zooms in and a negative one zooms out; the result is clamped like wheel
    /// input and is applied even while Enabled is false.
    /// </summary>
    public void Zoom(float delta)
    {
        if (_rotCam != null)
        {
            _rotCam.Distance -= delta;
            _rotCam.Distance = Mathf.Clamp(_rotCam.Distance, MaxZoom, MinZoom);
        } 
        else if (_camera.orthographic)
        {
            _camera.orthographicSize -= delta;
            _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, MaxZoom, MinZoom);
        } 
        else
        {
            _camera.fieldOfView -= delta;
            _camera.fieldOfView = Mathf.Clamp(_camera.fieldOfView, MaxZoom, MinZoom);
        }
    }
}
