// Stand-in for the Unity engine (UnityEngine.LightType): the kinds of light.
namespace UnityEngine
{
    public enum LightType
    {
        Directional = 1,
        Point = 2
    }
}
