// Stand-in for the Unity engine (UnityEngine.AssetBundle): asset bundles are built by the editor and cannot be read here, so
// none ever loads (LoadFromFile gives null, as Unity does for a file it cannot open).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            EngineLoop.RunNextFrame(request.Complete);
            return request;
        }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
