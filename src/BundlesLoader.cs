/*
 * Loads one GameObject from an asset bundle, either from a local file or through the WWW cache,
 * taking the bundle version from BundlesWebgl.Items. The constructor starts the request, and the
 * owner must call DoUpdate every frame until IsDone is true. When a request finishes, the asset
 * goes to the callback, and the bundle is unloaded with its loaded objects kept.
 */
using UnityEngine;

class BundlesLoader : IHaveUpdate
{
    /// <summary>
    /// True only while the WWW request exists; DoUpdate clears it once that download ends.
    /// </summary>
    public bool IsLoading
    {
        get { return _www != null; }
    }

    private AssetBundleCreateRequest _edtWww;
    private WWW _www;

    private readonly string _assetName;
    private readonly UnityEngine.Events.UnityAction<GameObject> _onLoaded;


    public BundlesLoader(string bundleName, string assetName, UnityEngine.Events.UnityAction<GameObject> onLoaded)
    {
        if (!string.IsNullOrEmpty(_assetName))
            return;

        _onLoaded = onLoaded;
        bundleName = bundleName.ToLowerInvariant();
        assetName = assetName.ToLowerInvariant();
        // An empty asset name falls back to the bundle name, so a bundle whose prefab shares its
        // name needs only the bundle name.
        _assetName = string.IsNullOrEmpty(assetName) ? bundleName : assetName;

        #region Load
        // Both names are lowercased first, so keys in BundlesWebgl.Items must be lowercase. A name
        // missing from the table makes the indexer throw KeyNotFoundException.
        var ver = BundlesWebgl.Items[bundleName].Version;


        if (DataLoader.IsLocalBundles)
        {
            var path = ResourcesStorage.GetBundlesPath() + ver + "/" + bundleName;
            Helper.Log("loadBundleFrom:" + path);
            _edtWww = AssetBundle.LoadFromFileAsync(path);
        }
        else
        {
            // The version serves as a path folder and as the cache version. For example, version 4
            // of act1 requests the bundles path plus "4/act1", and a cached copy is reused only
            // for that version.
            _www = WWW.LoadFromCacheOrDownload(ResourcesStorage.GetBundlesPath() + ver + "/" + bundleName, ver);
        }
        #endregion
    }


    public void DoUpdate(float dt)
    {

        #region WebGlLoader
        if (_www != null && _www.isDone)
        {
            // On a download error or a missing bundle, the callback is skipped, but IsDone still
            // turns true, so callers must be ready for no callback at all.
            if (string.IsNullOrEmpty(_www.error) && _www.assetBundle != null)
            {
                _onLoaded(_www.assetBundle.LoadAsset<GameObject>(_assetName));
                // Unload(false) frees the bundle but keeps the GameObject just passed to the
                // callback.
                _www.assetBundle.Unload(false);

            }
            IsDone = true;
            _www.Dispose();
            _www = null;
        }

        if (_edtWww != null && _edtWww.isDone)
        {
            if (_edtWww.assetBundle != null)
            {
                _onLoaded(_edtWww.assetBundle.LoadAsset<GameObject>(_assetName));
                _edtWww.assetBundle.Unload(false);

            }
            IsDone = true;
        }
        #endregion

    }

    public bool IsDone { get; private set; }
}
