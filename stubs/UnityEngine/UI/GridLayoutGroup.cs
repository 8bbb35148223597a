// Stand-in for the Unity engine (UnityEngine.UI.GridLayoutGroup): a grid layout; lays nothing out.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
    }
}
