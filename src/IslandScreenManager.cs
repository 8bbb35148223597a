/*
 * Runs the island scene. OnUpdate drives a staged preloader one phase per frame. The last phase
 * calls FinalInit, which registers screens and wires building selection between the canvas and the
 * info and upgrade windows. After that, OnUpdate switches between the island screen and the
 * building buttons to follow the camera's building mode. The static StartScreen and GratsWindows
 * fields carry a requested start screen and queued congratulations into FinalInit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class IslandScreenManager : ScreenManager {
    public IslandCanvas IslandCanvas;
    public IslandScreen IslandScreen;
    public BuildingButtons Buildings;
    public MessagesController Messages;
    public AudioSource Music;

    public static string StartScreen = "island";

    private InfoWindow _info;
    private UpgradeWindow _upgrade;
    private CameraIsland _camera;
    private int _preloaderPhase = 0;

    public static List<UserData.GratsCollection> GratsWindows = new List<UserData.GratsCollection>();

    protected override void OnStart() {
        base.OnStart();
        Preloader.gameObject.SetActive(true);
        if(Music != null) {
            SoundController.PlayMusic(Music.clip.name, Music);
        }
    }

    /// <summary>
    /// A null building clears the info window, but the upgrade window still receives the value,
    /// null included. Upgrade changes route back through this method.
    /// </summary>
    public void OnSelectBuilding(UserData.UserBuilding building) {
        Buildings.SelectBuildings(building);
        if(building != null) {
            _info.Setup(building.Model);
        }else {
            _info.Setup(null);
        }
        _upgrade.Setup(building);
    }

    private void FinalInit() {
        Add("msg", Messages);
        Add("buildings", Buildings);
        Add("island", IslandScreen);

        CreateScreen("info", null);
        CreateScreen("upgrade", null);
        _info = GetScreen<InfoWindow>("info");
        _info.OnUserShipsChanged += () => {
            IslandCanvas.UpdateUserShips();
        };
        _upgrade = GetScreen<UpgradeWindow>("upgrade");
        _upgrade.OnUserShipsChanged += () => {
            IslandCanvas.UpdateUserShips();
        };
        _upgrade.OnBuildingChanged += OnSelectBuilding;

        Buildings.Visible = true;

        Messages.gameObject.SetActive(true);

        IslandCanvas.OnSelectBuilding += OnSelectBuilding;

        SwitchScreen("island");
        IslandCanvas.UpdateUserShips();

        // The requested start screen and the rate screen are skipped while extra tutorials are
        // pending. Because the rate check runs second, it wins when both apply.
        if(StartScreen != "island" && !Tutorial.Instance.HaveDopTutors) {
            SwitchScreen(StartScreen);
        }

        if(AdventureScreenManager.WantRate && !Tutorial.Instance.HaveDopTutors) {
            AdventureScreenManager.WantRate = false;
            SwitchScreen("rate");
        }

        _camera = Camera.main.GetComponent<CameraIsland>();
        if(!Tutorial.Instance.HaveDopTutors) {
            ShowGrats();
        }
    }

    /// <summary>
    /// Returns true while preloading is still in progress, which makes OnUpdate skip its normal
    /// work.
    /// </summary>
    private bool UpdatePreloader() {
        if(_preloaderPhase > 3) {
            return false;
        }
        // Even phases wait for DataLoader.IsLoaded. For example, phase 0 waits, then phase 1 plays
        // the surf sound and inits the canvas, phase 2 rechecks loading, phase 3 runs FinalInit,
        // and phase 4 ends preloading.
        if(_preloaderPhase %2 == 0) {
            if(DataLoader.IsLoaded) {
                Preloader.SetProgress(++_preloaderPhase);
            }
            return true;
        }
        if(_preloaderPhase == 3) {
            FinalInit();
            _preloaderPhase++;
            DestroyImmediate(Preloader.gameObject);
            Preloader = null;
            Resources.UnloadUnusedAssets();
        }else if(_preloaderPhase == 1) {
            SoundController.PlaySound("surf_loop", BaseCanvas.GetComponent<AudioSource>());
            IslandCanvas.Init();
            _preloaderPhase++;
        }
        return true;
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        if(UpdatePreloader()) {
            return;
        }
        if(_camera != null && GetCurScreen() == IslandScreen) {
            IslandScreen.Visible = !_camera.BuildingMode;
            Buildings.Visible = _camera.BuildingMode;
        }
    }

    protected override void OnSwitchScreen(string switchArgs) {
        base.OnSwitchScreen(switchArgs);
        // The island canvas is hidden under fullscreen screens. Dragging works only on the island
        // screen, and the far clip plane shrinks to 5 while a fullscreen screen is open.
        IslandCanvas.gameObject.SetActive(CurScreen == null || !CurScreen.IsFullscreen);
        Camera.main.GetComponent<CameraIsland>().DragEnabled = (CurScreen == IslandScreen);
        Camera.main.farClipPlane = (CurScreen != null && CurScreen.IsFullscreen ? 5 : 600);
    }

    private void ShowGrats() {
        if(GratsWindows.Count > 0) {
            foreach(var grats in GratsWindows) {
                GratsWindow.CheckGratsAndShow(grats.type, grats.values);
            }
        }
        // Each static queue is cleared after it is shown, so a later FinalInit doesn't show the
        // same congratulations again.
        GratsWindows.Clear();
        if(AdventureScreenManager.GratsWindows.Count > 0) {
            foreach(var grats in AdventureScreenManager.GratsWindows) {
                GratsWindow.CheckGratsAndShow(grats.type, grats.values);
            }
        }
        AdventureScreenManager.GratsWindows.Clear();
    }
}
