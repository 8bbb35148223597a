// Stand-in for the Unity engine (UnityEngine.EventSystems.UIBehaviour): the base of the UI components;
// its engine messages are virtual so the UI classes and the game's subclasses can extend them.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
