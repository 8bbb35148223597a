// Stand-in for the Unity engine (UnityEngine.Rendering.AmbientMode): where ambient light comes from.
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1,
        Flat = 3
    }
}
