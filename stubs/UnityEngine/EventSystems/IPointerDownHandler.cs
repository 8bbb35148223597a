// Stand-in for the Unity engine (UnityEngine.EventSystems.IPointerDownHandler): receives pointer down events.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
