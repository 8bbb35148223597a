using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using utils;

/// <summary>
/// The "loader" screen: downloads the bundles of Pack (or, opened as "loader screen.&lt;name&gt;", of
/// that one screen), shows DataLoader.BundleProgress meanwhile, and goes back when they are in.
/// </summary>
internal class BundleLoaderWindow : GuiScreen
{
    /// <summary>
    /// The pack waiting to be loaded; None once it is in.
    /// </summary>
    public static BundlePack Pack = BundlePack.None;

    private readonly Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();
    private Text _loading;
    private Slider _slider;
    private Text _curBundle;
    private WWW _www;
    private bool _isLoading;

    protected override void OnStart()
    {
        base.OnStart();
        _loading = GetChild<Text>("txt_loading");
        _slider = GetChild<Slider>("slider");
        _curBundle = GetChild<Text>("txt_bundle");
    }

    public override void OnShow()
    {
        base.OnShow();
        // Shown again on top of the disc space message's return; the download is already running.
        if (_isLoading)
            return;

        var screen = _showTag.StartsWith("screen.") ? _showTag : string.Empty;
        _bundles.Clear();
        DataLoader.BundleLoaded = 0;
        DataLoader.BundleProgress = 0;
        DataLoader.BundleWeight = ResourcesStorage.AddBundlesFor(screen.Length > 0 ? BundlePack.None : Pack, _bundles, null, screen);
        if (_bundles.Count == 0)
        {
            Finish(screen.Length == 0);
            return;
        }
        _isLoading = true;
        StartCoroutine(Loading(screen.Length == 0));
    }

    private IEnumerator Loading(bool isPack)
    {
        var path = ResourcesStorage.GetBundlesPath();
        JSONNode info = null;
        if (!DataLoader.WebGl)
        {
            try
            {
                info = JSONNode.LoadFromFile(path + "_manifest");
            }
            catch (Exception)
            {
                info = new JSONClass();
            }
            Directory.CreateDirectory(path);
        }

        foreach (var bundle in _bundles)
        {
            DataLoader.CurBundleLangKey = "bundle_" + bundle.Key;
            DataLoader.CurBundleWeight = bundle.Value.Weight;
            var done = false;
            while (!done)
            {
                var url = "https://bundles.gamestudio.example/" + (DataLoader.WebGl ? "webgl/" : string.Empty) + bundle.Value.Version + "/" + bundle.Key;
                Helper.Log("Downloading from: " + url);
                using (_www = DataLoader.WebGl ? WWW.LoadFromCacheOrDownload(url, bundle.Value.Version) : new WWW(url))
                {
                    yield return _www;
                    if (!string.IsNullOrEmpty(_www.error))
                        Helper.LogError(bundle.Key + ": " + _www.error);
                    else if (DataLoader.WebGl)
                        done = true;
                    else
                        done = SaveBundle(path, bundle.Key, bundle.Value.Version, info);
                }
                _www = null;

                if (DataLoader.BundlesLoadError)
                {
                    // The disc space message clears the flag when the player asks to try again.
                    _manager.SwitchScreen("disc_space_problem");
                    while (DataLoader.BundlesLoadError)
                        yield return null;
                }
                else if (!done)
                {
                    yield return new WaitForSeconds(1f);
                }
            }
            DataLoader.BundleLoaded += bundle.Value.Weight;
        }

        _isLoading = false;
        Finish(isPack);
    }

    /// <summary>
    /// Writes the downloaded bundle, checks that it opens and records its version in the manifest.
    /// A failed write sets DataLoader.BundlesLoadError.
    /// </summary>
    private bool SaveBundle(string path, string key, int version, JSONNode info)
    {
        var file = path + key;
        try
        {
            File.WriteAllBytes(file, _www.bytes);
        }
        catch (Exception)
        {
            DataLoader.BundlesLoadError = true;
            return false;
        }

        var ab = AssetBundle.LoadFromFile(file);
        if (ab == null)
        {
            Helper.Log("Bad downloading bundle: " + key);
            return false;
        }
        ab.Unload(true);
        info.Add(key, version);
        info.SaveToFile(path + "_manifest");
        return true;
    }

    private void Finish(bool isPack)
    {
        DataLoader.CurBundleLangKey = string.Empty;
        DataLoader.BundleProgress = 1;
        if (isPack)
            Pack = BundlePack.None;
        // ScreenManager opens the screen that waited for its bundle instead of the previous one.
        _manager.MoveScreenBack();
    }

    private void Update()
    {
        if (_www != null && DataLoader.BundleWeight > 0)
            DataLoader.BundleProgress = (_www.progress * DataLoader.CurBundleWeight + DataLoader.BundleLoaded) / DataLoader.BundleWeight;

        _loading.text = Helper.RoundToInt(DataLoader.BundleProgress * 100) + "%";
        _slider.value = 100 * DataLoader.BundleProgress;
        _curBundle.text = Lang.Get(DataLoader.CurBundleLangKey);
    }
}
