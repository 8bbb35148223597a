// Stand-in for the Unity engine's standard assets (UnityStandardAssets.ImageEffects.BlurOptimized): a
// camera blur effect; blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
