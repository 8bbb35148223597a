// Stand-in for the Unity engine (UnityEngine.KeyCode): the keys the game asks about.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32
    }
}
