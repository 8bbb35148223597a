/*
 * Keeps a UI element over a world Transform, lifted by Height along the camera's up direction.
 * Each FixedUpdate projects that point to the screen with the canvas camera, converts it into the
 * canvas rect's local space and then to world space for this transform. The canvas comes from
 * ScreenManager.Instance and is fetched lazily. GetPosSlowly does the same projection once for any
 * target and offset.
 */
using UnityEngine;

internal class OverHUD : ExtMonoBeh
{
    private Transform _self;
    private Canvas _canvas;
    private RectTransform _rect;

    public Transform Target;
    public float Height;

    private void Awake()
    {
        _self = transform;
    }

    private void InitCanvas()
    {
        if(ScreenManager.Instance != null)
        {
            _canvas = ScreenManager.Instance.Canvas;
            _rect = (_canvas.transform) as RectTransform;
        }
    }

    public void Setup(Transform target)
    {
        Target = target;
        // A null target hides the element.
        gameObject.SetActive(Target != null);
    }

    private void FixedUpdate()
    {
        if(Target == null)
        {
            return;
        }

        // Waits until a ScreenManager exists; the tick that caches the canvas skips positioning,
        // so movement starts on the following tick.
        if(_canvas == null)
        {
            InitCanvas();
            return;
        }

        if(_self == null)
        {
            _self = transform;
        }

        // Offsetting along the camera's up vector keeps the lift pointing up on screen even when
        // the camera is tilted.
        Vector2 p = RectTransformUtility.WorldToScreenPoint(_canvas.worldCamera, Target.position + _canvas.worldCamera.transform.up * Height);
        Vector2 w;
        // The conversion goes from screen point to canvas-local point and then to world, so the
        // result lines up with the canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, p, _canvas.worldCamera, out w);
        _self.position = _rect.TransformPoint(w);
    }

    /// <summary>
    /// Needs ScreenManager.Instance and its canvas to exist, because nothing here is null-checked.
    /// </summary>
    public static Vector3 GetPosSlowly(Transform target, Vector3 offset)
    {
        Canvas can = ScreenManager.Instance.Canvas;
        Vector2 p = RectTransformUtility.WorldToScreenPoint(can.worldCamera, target.position + offset);
        Vector2 w;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(can.transform as RectTransform, p, can.worldCamera, out w);
        return can.transform.TransformPoint(w);
    }
}
