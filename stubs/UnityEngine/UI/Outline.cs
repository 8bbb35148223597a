// Stand-in for the Unity engine (UnityEngine.UI.Outline): an outline effect.
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
