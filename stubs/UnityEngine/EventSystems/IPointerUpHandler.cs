// Stand-in for the Unity engine (UnityEngine.EventSystems.IPointerUpHandler): receives pointer up events.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
