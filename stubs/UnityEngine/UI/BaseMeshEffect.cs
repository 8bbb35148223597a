// Stand-in for the Unity engine (UnityEngine.UI.BaseMeshEffect): the base of the effects that change a
// graphic's mesh; nothing is drawn here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }
}
