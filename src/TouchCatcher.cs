/*
 * Forwards pointer down, up and exit events on this UI element to optional callbacks; any callback
 * left null is simply skipped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

class TouchCatcher : ExtMonoBeh, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public UnityAction OnTouchDown;
    public UnityAction OnTouchUp;
    public UnityAction OnTouchExit;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnTouchDown != null)
            OnTouchDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnTouchUp != null)
            OnTouchUp();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnTouchExit != null)
            OnTouchExit();
    }
}
