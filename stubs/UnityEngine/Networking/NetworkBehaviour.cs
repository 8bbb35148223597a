// Stand-in for the Unity engine (UnityEngine.Networking.NetworkBehaviour): the UNet script base; there is
// no networking here, it is a plain MonoBehaviour.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
    }
}
