/*
 * Drags a copy of a crew item under the mouse and reports which child area it lands on. StartDrag
 * clones the item under this object, Update moves the clone with the mouse, and the mouse release
 * calls OnDrop. OnDrop tests the clone's position against each cached child RectTransform and
 * calls OnDropToArea with the original item and the name of the first area that matches. The clone
 * is destroyed after every drop, whether or not it hit an area.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class DragController : MonoBehaviour
{
    private RectTransform[] _areas;
    private GameObject _drag;
    private GameObject _item;
    private Vector3 _offset;

    public Action<GameObject, string> OnDropToArea;

    private void Awake()
    {
        if (_areas != null)
        {
            return;
        }
        // The result includes this object's own RectTransform, which OnDrop skips. The list is
        // cached once, so areas added later are not seen.
        _areas = GetComponentsInChildren<RectTransform>();
    }

    public void StartDrag(CrewItem item)
    {
        _item = item.gameObject;
        _drag = Helper.Clone(item.gameObject);

        _drag.transform.SetParent(transform, true);

        Vector2 sz = _drag.GetComponent<RectTransform>().sizeDelta;
        // For example, a 200x100 item gives an offset of (-100, -50), so the clone's position sits
        // half its size down and to the left of the cursor.
        _offset.x = -sz.x * 0.5f;
        _offset.y = -sz.y * 0.5f;
    }

    public void OnDrop()
    {
        if (_drag != null)
        {
            Vector3 p = _drag.transform.position;

            // Scales screen-pixel distances to a width of 2560. On a 1280-wide screen mul is 2, so
            // a 50-pixel gap becomes 100 units before the comparison with rect.
            float mul = 2560.0f / Screen.width;

            foreach (RectTransform rc in _areas)
            {
                if (rc.gameObject == gameObject)
                {
                    continue;
                }

                //check bounds for crew areas
                var w = (p - rc.transform.position) * mul;
                // rect is measured from the area's pivot, so the test uses the offset from the
                // area's position. The first area in hierarchy order wins.
                if (rc.rect.Contains(w))
                {
                    if (OnDropToArea != null)
                    {
                        OnDropToArea(_item, rc.name);
                    }
                    break;
                }
            }

            _item = null;
            Destroy(_drag);
        }
    }

    private void Update()
    {
        if (_drag != null)
        {
            if (!Input.GetMouseButton(0))
            {
                OnDrop();
            }
            else
            {
                _drag.transform.position = Input.mousePosition + _offset;
            }
        }
    }
}
