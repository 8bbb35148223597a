// Stand-in for the Unity engine (UnityEngine.AssetBundleCreateRequest): loading a bundle from a file; here it ends the next
// frame without a bundle.
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle
        {
            get { return null; }
        }
    }
}
