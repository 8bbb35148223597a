// Stand-in for the Unity engine (UnityEngine.EventSystems.IPointerExitHandler): receives pointer exit events.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
