/*
 * Runs in a transition scene. After a 0.2-second delay it tears down the old screen manager,
 * bundles, sounds and unused assets in timed steps, then loads LoadScene. The scene comes from a
 * downloaded or local asset bundle on WebGL, from a bundle file when BuildSettings.UseBundles is
 * set, or directly by name. The bundle is kept in the static _bundle and unloaded when the next
 * transition starts.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class InterimGui : MonoBehaviour {
	public static string LoadScene = string.Empty;
	private static AssetBundle _bundle;

	private UnityEngine.UI.Image _bar;
	private AssetBundleCreateRequest _edtWww;
	private bool _loadingStarted;
	private UnityEngine.UI.Text _progress;
	private float _wait = 0.2f;
	private WWW _www;

	private void Awake() {
		Time.timeScale = 1;
		_wait = 0.2f;
		TimersManager.Instance.Clear();

		_progress = Helper.GetChild<UnityEngine.UI.Text>(gameObject, "txt_progress");
		_bar = Helper.GetChild<UnityEngine.UI.Image>(gameObject, "pb_loading");

		if (DataLoader.IsLoaded) {
			if (_bundle != null) {
				// Unloads the previous scene bundle; outside WebGL, the objects loaded from it are
				// unloaded as well.
				_bundle.Unload(!DataLoader.WebGl);
				_bundle = null;
			}

			DataLoader.SyncUserData();
		}
	}

	private void Update() {
		// _wait counts down 0.2 seconds once; setting it to -1 afterwards makes Clean start only
		// once.
		if (_wait > -0.5f) {
			_wait -= Time.deltaTime;
			if (_wait < 0) {
				_wait = -1;
				StartCoroutine(Clean());
			}
		}
		if (!DataLoader.IsLoaded)
			DataLoader.MarkLoaded();

		if (_www != null) {
			_progress.enabled = true;
			_bar.enabled = true;
			_progress.text = Helper.RoundToInt(_www.progress*100) + "%";
			_bar.fillAmount = _www.progress;
		}

		if (_edtWww != null) {
			_progress.enabled = true;
			_bar.enabled = true;
			_progress.text = Helper.RoundToInt(_edtWww.progress*100) + "%";
			_bar.fillAmount = _edtWww.progress;
		}
	}

	/// <summary>
	/// Short waits between the steps spread the teardown over frames: screen manager, bundles,
	/// sounds with garbage collection, unused assets, then the scene switch.
	/// </summary>
	private IEnumerator Clean() {
		if (ScreenManager.Instance != null) {
			ScreenManager.Instance.DoCleanup();
			ScreenManager.Instance = null;
		}		
		yield return new WaitForSeconds(0.2f);
		Helper.Log("clear bundles");
		ResourcesStorage.ClearBundles();
		yield return new WaitForSeconds(0.1f);
		Helper.Log("garbage collect");
		SoundController.Clean();
		GC.Collect();
		yield return new WaitForSeconds(0.2f);
		Helper.Log("cleanup resources");
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.2f);
		SwitchScene();
	}

	private void SwitchScene() {
		Tutorial.Instance.DoUpdate();
		CommandsQueue.DoUpdate();

		// The queues are still pumped, but a call after loading has begun does nothing more.
		if (_loadingStarted) return;

		UserData.UserUnit.GetMaxHeroLevel(true);

		if (LoadScene == "Battle") LoadScene = "arena_adv";

		if (DataLoader.WebGl) {
			LoadScene = LoadScene.ToLowerInvariant();
			// The bundle's version is a folder in its path; for downloads, the same number also
			// keys Unity's cache.
			int v = BundlesWebgl.Items[LoadScene].Version;
			string url = ResourcesStorage.GetBundlesPath() + v + '/' + LoadScene;
			Helper.Log("loading from: " + url);

			if (DataLoader.IsLocalBundles)
				_edtWww = AssetBundle.LoadFromFileAsync(url);
			else
				_www = WWW.LoadFromCacheOrDownload(url, v);

			StartCoroutine(LoadSceneBundle());
		} else if (BuildSettings.UseBundles) {
			string bundlesPath = ResourcesStorage.GetBundlesPath();
			_bundle = AssetBundle.LoadFromFile(bundlesPath + LoadScene.ToLowerInvariant());

			// The scene to load is the file name of the first scene inside the bundle.
			LoadScene = Path.GetFileNameWithoutExtension(_bundle.GetAllScenePaths()[0]);
			Helper.Log("loading: " + LoadScene);
			_loadingStarted = true;
			SceneManager.LoadSceneAsync(LoadScene);
		} else {
			_loadingStarted = true;
			SceneManager.LoadSceneAsync(LoadScene);
		}
	}

	private IEnumerator LoadSceneBundle() {
		if (_www != null) {
			// Waits for the download; an error aborts with an exception before the bundle is read.
			yield return _www;
			if (_www.error != null)
				throw new Exception("WWW download had an error:" + _www.error + "(url: " + _www.url + ")");

			_bundle = _www.assetBundle;
			LoadScene = Path.GetFileNameWithoutExtension(_bundle.GetAllScenePaths()[0]);
			Helper.Log("loading: " + LoadScene);
			_loadingStarted = true;
			SceneManager.LoadSceneAsync(LoadScene);
		} else {
			yield return _edtWww;

			_bundle = _edtWww.assetBundle;
			LoadScene = Path.GetFileNameWithoutExtension(_bundle.GetAllScenePaths()[0]);
			Helper.Log("loading: " + LoadScene);
			_loadingStarted = true;
			SceneManager.LoadSceneAsync(LoadScene);
		}
	}
}
