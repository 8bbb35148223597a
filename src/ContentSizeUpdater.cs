/*
 * Resizes a scroll content rect to fit its last active child and holds the enclosing ScrollRect at
 * a stored position until the user touches. Each frame it counts the active children; when the
 * count changes, it recomputes the size along the scroll axis and starts waiting again. While
 * waiting, it sets the normalized position every frame, and a mouse press ends the wait. On
 * disable, the position is saved only if the user has taken over, and it is restored after the
 * next enable.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ContentSizeUpdater : ExtMonoBeh 
{
    private int _childCount;
    private ScrollRect _scroller;
    private RectTransform _self;
    /// <summary>
    /// While true, Update forces the scroll position every frame.
    /// </summary>
    private bool _wait = true;
    /// <summary>
    /// -1 means no saved position; Update then uses the start position, which is 0 horizontally and
    /// 1 vertically.
    /// </summary>
    private float _pos = -1;

    private void Awake()
    {
        // The search starts at the parent, so a ScrollRect on this object itself is not used.
        _scroller = transform.parent.GetComponentInParent<ScrollRect>();
        _self = transform as RectTransform;
    }

    private void OnEnable()
    {
        _wait = true;
    }

    private void OnDisable()
    {
        if(_wait)
        {
            return;
        }

        if(_scroller.horizontal)
        {
            _pos = _scroller.horizontalNormalizedPosition;
        }
        else
        {
            _pos = _scroller.verticalNormalizedPosition;
        }
    }

    private void Update()
    {
        RectTransform last = null;
        int n = 0;
        for (int i = 0; i < _self.childCount; i++)
        {
            Transform tr = _self.GetChild(i);
            if (tr.gameObject.activeSelf)
            {
                n++;
                last = tr as RectTransform;
            }
        }
        // The size changes only when the active-child count changes and at least one child is
        // active; with none active, the old size stays.
        if(_childCount != n && last != null)
        {
            _childCount = n;

            Vector2 v = _self.sizeDelta;
            if (_scroller.horizontal)
            {
                // Far edge of the last child: its x position plus the part of its width to the
                // right of its pivot. For example, x 900, width 200 and pivot 0.5 give 1000.
                v.x = last.anchoredPosition.x + last.sizeDelta.x * (1 - last.pivot.x);
            }
            else
            {
                // Children extend downward, so this adds the absolute y to the part below the
                // pivot. For example, y -700, height 100 and pivot 1 give 800.
                v.y = Mathf.Abs(last.anchoredPosition.y) + last.sizeDelta.y * (last.pivot.y);
            }

            _self.sizeDelta = v;
            _wait = true;
        }

        if (!_wait)
        {
            return;
        }

        if (_scroller.horizontal)
        {
            if (_pos < 0)
            {
                _pos = 0;
            }
            _scroller.horizontalNormalizedPosition = _pos;
        }
        else
        {
            // The vertical branch also rejects values above 1.
            if(_pos < 0 || _pos > 1)
            {
                _pos = 1;
            }
            _scroller.verticalNormalizedPosition = _pos;
        }

        // A new press or a held mouse button gives control of the scroll position back to the
        // user.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            _wait = false;
        }
    }
}
