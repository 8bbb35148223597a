// Stand-in for the Unity engine (UnityEngine.SystemLanguage): the device's language.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Belarusian = 3,
        English = 10,
        Russian = 30,
        Ukrainian = 39
    }
}
