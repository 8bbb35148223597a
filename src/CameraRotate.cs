/*
 * Orbits the camera: every frame it sets the rotation from DefaultX as pitch and DefaultY plus the
 * accumulated angle as yaw, then places the camera Distance units from the center point.
 */
using UnityEngine;

class CameraRotate: MonoBehaviour
{
    private float _angle;
    private Camera _camera;
    private Vector3 _center;

    public float Distance = 68;
    public float DefaultX = 35;
    public float DefaultY = 225;

    public void Start()
    {
        _camera = GetComponent<Camera>();
    }

    public void Update()
    {
        var rot = Quaternion.Euler(DefaultX, DefaultY + _angle, 0);
        _camera.transform.rotation = rot;
        // Rotating (0,0,-Distance) puts the camera behind the center along its view direction, so
        // it looks at _center.
        var pos = rot* new Vector3(0, 0, -Distance) + _center;
        _camera.transform.position = pos;
    }

    public Vector3 GetCenter()
    {
        return _center;
    }

    public void SetCenter(Vector3 pos)
    {
        _center = pos;
    }

    public void Rotate(float delta)
    {
        _angle += delta;
    }

    public float Angle { get { return _angle;}}

    public void SetDistance(float val)
    {
        Distance = val;
    }
}
