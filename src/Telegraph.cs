/*
 * Places and validates a ground marker for aiming a battle action. In circle, sector or line
 * shape, it follows the mouse while dragging from the source place toward a target point. Setup
 * stores the action and its allowed distances, and ForceDrag starts a drag. Each frame,
 * DoUpdateInput moves the target and Update validates it and resizes the marker. When the mouse
 * button is released, StopDrag clamps and adjusts the target and calls Apply or Cancel. The
 * inspector field Type picks the marker's shape and movement, while the action's own telegraph
 * type picks the distance limits and the line obstacle checks.
 */
using System;
using UnityEngine;

class Telegraph : MonoBehaviour
{
    public StaticData.TelegraphType Type;
    public Color ValidColor = Color.green;
    public Color InvalidColor = Color.red;

    public IBattleAction Action { get; private set; }

    private Renderer _plane;
    private BattleCamera _camera;
    private Transform _self;
    private bool _drag;
    private IPlace _sourcePlace;
    private float _distMin;
    private float _distMax;
    private bool _isValid;
    private BattleField _field;

    public Action<Telegraph> Apply;
    public Action<Telegraph> Cancel;

    private void Awake()
    {
        _camera = Camera.main.GetComponent<BattleCamera>();
        _self = transform;
        _plane = GetComponent<Renderer>();
        // X = 90 lays the plane flat on the ground.
        _self.localEulerAngles = new Vector3(90, 180, 0);
        _field = Helper.GetRootObject<BattleField>();
    }

    /// <summary>
    /// Sector actions use AoeRange as the far limit; all others use RangeMax. RangeMin is the near
    /// limit in both cases.
    /// </summary>
    public void Setup(IPlace hero, IBattleAction action)
    {
        Action = action;
        _sourcePlace = hero;
        if (Action.TelegraphType == StaticData.TelegraphType.Sector)
        {
            _distMin = Action.RangeMin;
            _distMax = Action.AoeRange;
        }
        else
        {
            _distMin = Action.RangeMin;
            _distMax = Action.RangeMax;                
        }
    }

    /// <summary>
    /// Used without an action: the plane is scaled to a diameter of twice range and, through
    /// Update, just follows the source place.
    /// </summary>
    public void Setup(IPlace hero, float range)
    {
        _sourcePlace = hero;
        _self.localScale = new Vector3(range * 2f, range * 2f, 1f);
    }

    public void Update()
    {
        if (Action == null)
        {
            if (_sourcePlace != null)
                _self.position = _sourcePlace.Position;

            return;
        }

        Validate();

        // Circle diameter is twice TelegraphSize. A sector is twice the size wide and sin(angle) *
        // size deep; size 5 and angle 30 give 10 by 2.5. A line is as wide as twice the smaller of
        // size and target distance.
        if (Type == StaticData.TelegraphType.Circle)
        {
            _self.localScale = new Vector3(Action.TelegraphSize * 2, Action.TelegraphSize * 2, 1);
        }
        else if (Type == StaticData.TelegraphType.Sector)
        {
            _self.localScale = new Vector3(Action.TelegraphSize * 2f,
                Mathf.Sin(Mathf.Deg2Rad * Action.TelegraphAngle) * Action.TelegraphSize, 1);            
        }
        else
        {
            var dist = (TargPosition - _self.position).magnitude;
            var width = 2f * Mathf.Min(Action.TelegraphSize, dist); 
            _self.localScale = new Vector3(width, Action.TelegraphAngle * 2f, 1f);        
                
        }
    }

    /// <summary>
    /// Must be called every frame by the owner while aiming; the drag ends on the first frame mouse
    /// button 0 is not held.
    /// </summary>
    public void DoUpdateInput()
    {
        if (_drag)
        {
            ProcessSingleTouch(Input.mousePosition);

            if (!Input.GetMouseButton(0))
            {
                if (!_isValid)
                    Validate();

                StopDrag();
            }
        }
    }

    private void StopDrag()
    {
        _drag = false;
        // Gives dragging back to the battle camera once aiming ends.
        _camera.DragEnabled = true;

        if (_isValid)
        {
            var _diff = TargPosition - _sourcePlace.Position;
            var dist = _diff.magnitude;

            if (dist > _distMax)
            {
                // Pulls the target back onto the far limit. Example: source at the origin, target
                // (10,0,0) and limit 6 give (6,0,0).
                TargPosition = _sourcePlace.Position + _diff.normalized*_distMax;
            }

            if (Action.TelegraphType == StaticData.TelegraphType.Line)
            {
                // Uses the distance measured before clamping, capped by RangeMax. Each layer 9 hit
                // nearer than that replaces the target with a free spot found toward the hit
                // point, so the last such hit in the returned array decides.
                float dist0 = Mathf.Min(dist, Action.RangeMax);
                var hits = Physics.RaycastAll(new Ray(_sourcePlace.Position, _diff), dist0);
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.gameObject.layer == 9)
                    {
                        var d = (hits[i].point - _sourcePlace.Position).magnitude;
                        if (d < dist0)
                        {
                            TargPosition = Helper.FoundEmptyPlace(_sourcePlace.Position, hits[i].point,
                                Action.OwnerRadius);
                        }
                    }
                }
            }            
            else if (Action.BulletType != StaticData.BulletType.None &&
                     Action.BulletType != StaticData.BulletType.Bullet)
            {
                // Actions with a projectile type other than None or Bullet have their target moved
                // to a free spot for the owner's radius.
                TargPosition = Helper.FoundEmptyPlace(_sourcePlace.Position, TargPosition, Action.OwnerRadius);
            }

            // Apply is invoked without a null check, so it must be set before a drag can end in
            // this branch.
            Apply(this);
        }
        else
        {
            if (Cancel != null)
                Cancel(this);
        }
    }

    private void ProcessSingleTouch(Vector2 pos)
    {
        var ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        if (_camera.Ground.Raycast(ray, out hit, 1000f))
        {
            var p = hit.point;
            // The target is never placed lower than the source place.
            p.y = Mathf.Max(_sourcePlace.Position.y, p.y);
            TargPosition = p;
            if (Type == StaticData.TelegraphType.Circle)
                _self.position = p;
            else
                RotateTo(p);
        }
    }

    public Vector3 TargPosition { get; private set; }

    /// <summary>
    /// Circles need the target between the near and far limits; other shapes pass this check. Self
    /// and CurrentTarget actions must also land within 2 units of the box spanned by the field's
    /// first and last cells. For example, cells at x 0 and 20 and z 0 and 8 allow x from -2 to 22
    /// and z from -2 to 10. Line actions are then rejected by any layer 9 hit along the path.
    /// </summary>
    private void Validate()
    {
        _isValid = false;

        if (_sourcePlace == null)
            return;

        var diff = TargPosition - _sourcePlace.Position;
        var dist = diff.magnitude;
        if (Type == StaticData.TelegraphType.Circle)
        {
            _isValid = dist >= _distMin && dist <= _distMax;
        }
        else
        {
            _isValid = true;
        }

        if (_isValid)
        {
            if (Action.BulletType == StaticData.BulletType.Self ||
                Action.BulletType == StaticData.BulletType.CurrentTarget)
            {
                var pos0 = _field.GetPos(0);
                var pos1 = _field.GetPos(_field.NumCells - 1);

                var l = Mathf.Min(pos0.x, pos1.x) - 2f;
                var r = Mathf.Max(pos0.x, pos1.x) + 2f;
                var b = Mathf.Min(pos0.z, pos1.z) - 2f;
                var t = Mathf.Max(pos0.z, pos1.z) + 2f;

                if (TargPosition.x < l
                    || TargPosition.x > r
                    || TargPosition.z < b
                    || TargPosition.z > t)
                {
                    _isValid = false;
                }
            }
        }

        if (_isValid && Action.TelegraphType == StaticData.TelegraphType.Line)
        {
            float dist0 = Mathf.Min(dist, Action.RangeMax);
            var hits = Physics.RaycastAll(new Ray(_sourcePlace.Position, diff), dist0);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.gameObject.layer == 9)
                {
                    _isValid = false;
                }
            }
        }

        // The plane's _TintColor shows the check result: ValidColor or InvalidColor.
        _plane.material.SetColor("_TintColor", _isValid ? ValidColor : InvalidColor);

        _isValid = true;
    }

    /// <summary>
    /// Begins a drag from the current mouse point without waiting for a touch, snapping the marker
    /// to where the ray meets the ground.
    /// </summary>
    public void ForceDrag()
    {
        _drag = true;
        var pos = (Vector2) Input.mousePosition;
        var ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        if (_camera.Ground.Raycast(ray, out hit, 1000f))
        {
            TargPosition = hit.point;
            if (Type == StaticData.TelegraphType.Circle)
                _self.position = hit.point;
            else
                RotateTo(hit.point);
        }
    }

    /// <summary>
    /// Keeps the plane at the source place, levelled to the target's height, and turns it about the
    /// vertical axis to face the target. The -90 turns the rotation LookRotation returns into the
    /// plane's own facing.
    /// </summary>
    public void RotateTo(Vector3 target)
    {
        var p0 = _sourcePlace.Position;
        p0.y = target.y;
        _self.position = p0;
        var v = Quaternion.LookRotation(target - _self.position, Vector3.forward).eulerAngles;
        _self.localEulerAngles = new Vector3(90, v.y - 90, 0);
    }

    public void SetPlaneVis(bool val)
    {
        _plane.enabled = val;
    }
}
