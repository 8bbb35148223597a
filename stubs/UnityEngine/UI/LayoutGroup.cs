// Stand-in for the Unity engine (UnityEngine.UI.LayoutGroup): the base of the layout components; lays
// nothing out here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }
}
