/*
 * Binds thirty island views, found by child name, to one act's adventures, forwards their clicks
 * and turns an island into a camera spline position. A position is found by stepping the camera
 * along the spline until the island nears screen centre, then putting the camera back. Awake must
 * run before Enable or any position query, since they use the cached camera path and island array.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Assertions;


internal class ActView : MonoBehaviour {
    private const int MaxIslands = 30;
    private const int FirstIslandsToInterpolate = 3;
    private const int CamDistToLastIslandOnScreen = 2;
    private const float CameraStep = 0.001f;
    private const float IslandsPerScreen = 30f;

    private CameraPath _cameraPath;
    private CharactersStorage _storage;
    private readonly AdventureView[] _missions = new AdventureView[MaxIslands];

    public Action<AdventureView> OnAdventureClick;

    /// <summary>
    /// Skips setup when the camera path is already cached. Array index i holds the child named
    /// mission_island(i + 1).
    /// </summary>
    private void Awake() {
        if (_cameraPath != null) {
            return;
        }
        _cameraPath = GetComponentInChildren<CameraPath>();
        for (int i = 0; i < MaxIslands; ++i) {
            _missions[i] = Helper.GetChild<AdventureView>(gameObject, "mission_island" + (i + 1));
        }
        _storage = GetComponent<CharactersStorage>();
        foreach (AdventureView mission in _missions) {
            mission.OnClick += OnMissionClick;
        }
    }

    private void OnMissionClick(AdventureView adventureView) {
        if (OnAdventureClick != null) OnAdventureClick(adventureView);
    }

    public SplineController CameraSpline { get { return _cameraPath.Spline; } }

    /// <summary>
    /// Index i receives the first adventure of this act whose island number is i + 1.
    /// </summary>
    public void Enable(int act) {
        _cameraPath.Enable();
        
        for (int i = 0; i < _missions.Length; ++i) {
            if (i < MaxIslands) {
                StaticData.AdventureModel model = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == act && x.Island == i + 1);
                _missions[i].Setup(model, _storage);
            } else {
                _missions[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A positive island is 1-based and maps to index island - 1. Otherwise the scan from index 1
    /// stops at the first locked island: indices 0 to 4 open and 5 locked gives needIsland 5, then
    /// SplinePosForIsland(4); with all open the scan ends at 30 and index 29 is used.
    /// </summary>
    public float GetSplinePosForIsland(int island = 0) {
        int needIsland = 1;
        if (island > 0) {
            needIsland = island;
        } else {
            for (; needIsland < _missions.Length; ++needIsland) {
                if (needIsland == island || (island == 0 && !_missions[needIsland].CanClick)) {
                    break;
                }
            }
        }
        return SplinePosForIsland(needIsland - 1);
    }

    /// <summary>
    /// Index i is passed as an island number, so a matching boss at index 6 aims the camera at
    /// index 5; with no match the last island is used.
    /// </summary>
    public float GetSplinePosForNextBoss() {
        for (int i = 1; i < _missions.Length; i++) {
            if (_missions[i].IsBoss) {
                if (!_missions[i].CanClick || (i + 1 < _missions.Length && !_missions[i + 1].CanClick)) {
                    return GetSplinePosForIsland(i);
                }
            }
        }
        return SplinePosForIsland(_missions.Length - 1);
    }

    /// <summary>
    /// The start guess is 0 up to index 3, else (island - 2) / 30, so index 10 starts at 8/30. Time
    /// then rises by 0.001 until the island is less than a thirtieth of the screen width right of
    /// centre, 64 pixels at 1920 wide; if that never happens the result clamps to 1.
    /// </summary>
    private float SplinePosForIsland(int island) {
        float pos = island > FirstIslandsToInterpolate ? (island - CamDistToLastIslandOnScreen) / (float)MaxIslands : 0;
        #region search by pixel x coord
        if (island < _missions.Length) {
            float oldPosition = _cameraPath.Spline.SplinePos;
            AdventureView view = _missions[island];
            Vector3 center = view.GetComponentInChildren<Collider>().bounds.center;
            Camera cam = Camera.main;
            _cameraPath.Spline._splineInterpolator.lerpActivate = false;
            for (; pos < 1; pos += CameraStep) {
                _cameraPath.Spline.SetCurrentTime(pos, true);
                var screenPos = cam.WorldToScreenPoint(center);
                if (screenPos.x - Screen.width / 2f < Screen.width / IslandsPerScreen) {
                    break;
                }
            }
            _cameraPath.Spline.SetCurrentTime(oldPosition, true); // return back after calc
        }
        #endregion
        pos = Mathf.Clamp(pos, 0, 1);
        return pos;
    }

    public Transform GetCurrentChest() {
        UserData.UserProgress progress = DataStorage.UserProgress;
        for (int i = 0; i < _missions.Length; ++i) {
            if (_missions[i].Adventure.Act != progress.Act || _missions[i].Adventure.Island != progress.Island) {
                continue;
            }
            Transform t = _missions[i].transform;
            return t;
        }
        return null;
    }

    /// <summary>
    /// idx counts only islands with a BossPlace, in array order; idx 1 returns the second such
    /// island, and a negative or too large idx returns null.
    /// </summary>
    public AdventureView GetBossAdventure(int idx) {
        for (int i = 0; i < _missions.Length; ++i) {
            if (_missions[i].BossPlace != null) {
                if (idx-- == 0) {
                    return _missions[i];
                }
            }
        }
        return null;
    }
}
