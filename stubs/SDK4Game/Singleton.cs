// Stand-in for the 4Game SDK (SDK4Game.Singleton<T>): the MonoBehaviour base of the game's GameApplication.
using UnityEngine;

namespace SDK4Game
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
    }
}
