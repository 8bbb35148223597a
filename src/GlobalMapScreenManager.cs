/*
 * Runs the world-map scene. Setup happens in stages through a preloader, then the player taps to
 * sail a NavMesh ship, taps islands to open their encounters, and a camera follows the ship.
 * OnUpdate calls UpdatePreloader first and returns while it reports true, so fields set in
 * LoadEncounters and FinalInit are only used after loading ends. The ship position is kept per act
 * in Options.Instance.ShipPoses, keyed by the number parsed from the scene name, and StoreShipPos
 * saves it. Tapping an island stores it in _island and steers toward it, and arriving there
 * triggers the encounter screen or the Island scene.
 */
using UnityEngine;
using DataStructs;
using UnityEngine.AI;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Events;

class GlobalMapScreenManager : ScreenManager
{
  public AudioSource Music;
  public Collider Water;
  public NavMeshAgent Ship;

  public GameObject Islands;
  public MessagesController Messages;

  public Collider EndOfSea;

  Vector3 _shipPos = Vector3.zero;

  Vector3 _offset;

  EnvView _island;

  float _shipCameraDist;
  Animation _shipSail;
  bool _sailOpened = false;

  GameObject _mover;
  float _moverShowTime;

  int _preloaderPhase;

  ShipView _shipView;

  float _nextShipSound = 0;

  bool _wasDown;

  float _moveSpeed = 10f;
  float _fovSpeed = 10f;

  List<EnvView> _islands;

  protected override void OnStart()
  {
    base.OnStart();

    Preloader.gameObject.SetActive(true);
  }

  /// <summary>
  /// Advances one phase per call, so loading takes at least four frames. Phases 0 and 2 wait for
  /// DataLoader.IsLoaded and then step to 1 and 3, reporting them as progress. Phase 1 loads
  /// encounters and steps to 2. Phase 3 runs FinalInit, steps to 4 and destroys the preloader,
  /// after which the method returns false.
  /// </summary>
  bool UpdatePreloader()
  {
    if (_preloaderPhase > 3)
    {
      return false;
    }

    if (_preloaderPhase % 2 == 0)
    {
      if (DataLoader.IsLoaded)
      {
        Preloader.SetProgress(_preloaderPhase += 1);
      }
    }
    else
    {
      if (_preloaderPhase == 3)
      {
        FinalInit();
        _preloaderPhase++;
        DestroyImmediate(Preloader.gameObject);
        Preloader = null;
        Resources.UnloadUnusedAssets();
      }
      else if (_preloaderPhase == 1)
      {
        LoadEncounters();
        _preloaderPhase++;
      }
    }

    return true;
  }

  void FinalInit()
  {
    // Zeroing x keeps the camera level with the ship sideways, while the height and depth offset
    // from the scene layout is kept.
    _offset = Camera.main.transform.position - Ship.transform.position;
    _offset.x = 0f;

    if (Music != null)
    {
      SoundController.PlayMusic(Music.clip.name, Music);
    }

    int actNum = Helper.Parse(SceneManager.GetActiveScene().name);

    // The encounters tutorial clears the saved position, so the ship starts from its scene
    // placement.
    if (Tutorial.Instance.DopTutor == DopTutors.Encounters)
    {
      _shipPos = Vector3.zero;
      Options.Instance.ShipPoses[actNum] = Vector3.zero;
    }

    // A zero _shipPos means no position was stored in this session; the scene's ship spot becomes
    // the fallback and also seeds an empty per-act slot.
    if (_shipPos == Vector3.zero)
    {
      _shipPos = Ship.transform.position;
      if (Options.Instance.ShipPoses[actNum] == Vector3.zero)
      {
        Options.Instance.ShipPoses[actNum] = _shipPos;
      }
    }

    _mover = Instantiate((GameObject)ResourcesStorage.GetPrefab("Props/move_arrow_tutorial"));
    _moverShowTime = Time.time;

    // The starting field of view is kept as the zoom target for UpdateCamera.
    _shipCameraDist = Camera.main.fieldOfView;

    // The agent is switched off while its transform is moved and switched back on afterwards, so
    // the saved position acts as a teleport.
    Ship.enabled = false;
    Ship.transform.position = Options.Instance.ShipPoses[actNum];
    Ship.enabled = true;
    Camera.main.transform.position = Ship.transform.position + _offset;

    _shipSail = Helper.GetChild<Animation>(Ship.gameObject, "sailRect");
    _shipView = Ship.GetComponent<ShipLoader>().Ship;

    Add("msg", Messages);
    Messages.gameObject.SetActive(true);
    SwitchScreen("global_islands");
    ShowGrats();

    // The rate screen is shown once, and only when no side tutorial is running; the flag is
    // cleared first.
    if (AdventureScreenManager.WantRate && !Tutorial.Instance.HaveDopTutors)
    {
      AdventureScreenManager.WantRate = false;
      SwitchScreen("rate");
    }
  }

  void LoadEncounters()
  {
    // Encounter data counts acts one above the number parsed from the scene name; a parsed 1 looks
    // up act 2.
    int act = 1 + Helper.Parse(SceneManager.GetActiveScene().name);
    EnvView[] envs = Islands.GetComponentsInChildren<EnvView>();
    _islands = envs.Where(x => x.EnvType == EnvType.Island).ToList();
    foreach (EnvView env in _islands)
    {
      int island = Helper.Parse(env.name);
      
      EncounterModel enc = DataStorage.Encounters.Values.FirstOrDefault(x => x.Island == island && x.Act == act);
      if (enc != null)
      {
        EncounterInfoItem item = env.GetComponentInChildren<EncounterInfoItem>();
        // This local copy is captured by the callback, so each info item steers toward its own
        // island.
        EnvView view = env;
        item.Setup(enc, () => { ShowHint(view); });
      }
    }
  }

  protected override void OnUpdate()
  {
    base.OnUpdate();

    if (UpdatePreloader())
    {
      return;
    }
		
    if (_mover.activeSelf && _moverShowTime < Time.time)
    {
      _mover.SetActive(false);
    }

    // An agent whose path end equals its position has arrived or has no path; the sail state
    // follows that.
    if (_sailOpened && Ship.pathEndPosition == Ship.transform.position)
    {
      _sailOpened = false;
      _shipSail.Play("close");
      _shipSail.CrossFadeQueued("closed");
			_shipView.StopSound();
    }
    if (!_sailOpened && Ship.pathEndPosition != Ship.transform.position)
    {
      _sailOpened = true;
      _shipSail.Play("open");
      _shipSail.CrossFadeQueued("wind");
      AudioClip clip = ResourcesStorage.GetSoundClip("sail_deploy");
      // The first ambient ship sound waits until the sail-deploy clip has finished.
      _nextShipSound = clip.length;
			_shipView.PlaySound(clip);
    }

    // The small island needs no distance check: reaching the exact path end loads the Island scene
    // after the position is saved.
    if (_island != null && _island.name == "small_island" && Ship.pathEndPosition == Ship.transform.position)
    {
      _island = null;
      
      StoreShipPos();
      Helper.LoadScene("Island");
    }

    if (CurScreen != null && CurScreen.name == "global_islands")
    {
      if (_islands != null)
      {
        Vector3 pos = Ship.transform.position;
        foreach (EnvView env in _islands)
        {
          // Islands are culled by squared distance. With Size 10 the limit is 16000 + 100 = 16100,
          // or about 127 units.
          env.gameObject.SetActive((pos - env.Position).sqrMagnitude < 16000f + env.Size() * env.Size());
        }
      }

      // When the countdown drops below zero, rnd 0–19 plays wood_crack1, 20–49 plays wood_crack2,
      // and 50–99 plays ship_water1 to 3 by rnd % 3; the next sound waits for the chosen clip's
      // length.
      if (_sailOpened && _nextShipSound > -0.5f)
      {
        _nextShipSound -= Time.deltaTime;
        if (_nextShipSound < 0)
        {
          int rnd = Random.Range(0, 100);
          AudioClip clip;
          if (rnd < 50)
          {
            clip = ResourcesStorage.GetSoundClip(rnd < 20 ? "wood_crack1" : "wood_crack2");
          }
          else
          {
            clip = ResourcesStorage.GetSoundClip("ship_water" + (rnd % 3 + 1));
          }
          _nextShipSound = clip.length;
          _shipView.PlaySound(clip);
        }
      }

      if (Input.GetMouseButtonDown(0))
      {
        // A release counts as a tap only if the press started outside the UI.
        _wasDown = !Helper.IsPointerOverUiObject();
      }

      if (Input.GetMouseButtonUp(0) && _wasDown)
      {
        _wasDown = false;

        EnvView view = RayCastView();
        if (view != null)
        {
          ShowHint(view);
        }
        else
        {
          _island = null;

          Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

          RaycastHit hit;
          
          // The tap must hit both Water and EndOfSea. The second Raycast overwrites hit, so the
          // ship sails to the EndOfSea point.
          if (Ship.enabled && Water.Raycast(ray, out hit, 5000) && EndOfSea.Raycast(ray, out hit, 5000))
          {
            if (_sailOpened)
            {
              SoundController.PlaySound(Random.Range(0, 100) < 50 ? "tap_water_1" : "tap_water_2", GetComponent<AudioSource>());
            }

            _mover.transform.position = hit.point;
            _mover.SetActive(true);
            // The move arrow is hidden again about one second later by the check at the top of
            // OnUpdate.
            _moverShowTime = Time.time + 1f;

            Ship.SetDestination(hit.point);
          }
        }
      }

      if (_island != null)
      {
        // Arrival is counted within (Size + 3) × 1.2; Size 10 gives 15.6 units. The agent's path
        // is then dropped so the ship stops.
        if ((_island.transform.position - Ship.transform.position).magnitude < (_island.Size() + 3f) * 1.2f)
        {
          Ship.ResetPath();
          if (_island.name != "small_island")
          {
            StoreShipPos();

            SwitchScreen("adv_info encounter " + _island.GetComponentInChildren<EncounterInfoItem>().Encounter);
            _island = null;
          }
        }
      }

      UpdateCamera();
    }
    else
    {
      // Pending taps are dropped while another screen is on top.
      _wasDown = false;
    }
  }

  /// <summary>
  /// Moves the camera toward the ship plus _offset at 2 × _moveSpeed units per second, which is 0.4
  /// units at 0.02 s per frame. It snaps to the target when within 0.01 or when the step would
  /// overshoot. The field of view steps toward _shipCameraDist in the same way.
  /// </summary>
  void UpdateCamera()
  {
    Vector3 dst = Ship.transform.position + _offset;
    float fieldDist = _shipCameraDist;

    Vector3 toDst = dst - Camera.main.transform.position;
    if (toDst.magnitude < 0.01f)
    {
      Camera.main.transform.position = dst;
    }
    else
    {
      Vector3 move = toDst.normalized * (2 * _moveSpeed * Time.deltaTime);
      if (move.sqrMagnitude > toDst.sqrMagnitude)
      {
        Camera.main.transform.position = dst;
      }
      else
      {
        Camera.main.transform.position += move;
      }
    }

    float fieldDif = fieldDist - Camera.main.fieldOfView;
    if (Mathf.Abs(fieldDif) < 0.01f)
    {
      Camera.main.fieldOfView = fieldDist;
    }
    else
    {
      float field = 2 * _fovSpeed * Time.deltaTime;
      if (Mathf.Abs(field) > Mathf.Abs(fieldDif))
      {
        Camera.main.fieldOfView = fieldDist;
      }
      else
      {
        Camera.main.fieldOfView += field;
      }
    }
  }

  /// <summary>
  /// Only the first collider hit within 3000 units is checked; if it has no EnvView the result is
  /// null, even when an island lies behind it.
  /// </summary>
  EnvView RayCastView()
  {
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit hit;
    if (Physics.Raycast(ray, out hit, 3000))
    {
      EnvView view = hit.collider.GetComponent<EnvView>();
      if (view != null)
      {
        return view;
      }
    }
    return null;
  }

  /// <summary>
  /// Non-island views are ignored. For an island, its Animator gets the "select" flag and the ship
  /// is sent to its centre; OnUpdate later handles arrival.
  /// </summary>
  public void ShowHint(EnvView view)
  {
    if (view.EnvType != EnvType.Island)
    {
      return;
    }

    Animator anim = view.GetComponent<Animator>();
    if (anim != null)
    {
      anim.SetBool("select", true);
    }

    _island = view;
    if (_sailOpened)
    {
      SoundController.PlaySound(Random.Range(0, 100) < 50 ? "tap_water_1" : "tap_water_2", GetComponent<AudioSource>());
    }

    Ship.SetDestination(_island.transform.position);
  }

  /// <summary>
  /// Updates both the in-session _shipPos and the saved per-act slot, then writes the save.
  /// </summary>
  public void StoreShipPos()
  {
    _shipPos = Ship.transform.position;
    int actNum = Helper.Parse(SceneManager.GetActiveScene().name);
    Options.Instance.ShipPoses[actNum] = Ship.transform.position;
    Saver.DoSave();
  }

  /// <summary>
  /// Puts the ship back at the last stored position and saves that again.
  /// </summary>
  public void ResetShipPos()
  {
    Ship.transform.position = _shipPos;
    StoreShipPos();
  }

  protected override void OnSwitchScreen(string switchArgs)
  {
    base.OnSwitchScreen(switchArgs);

    // Fullscreen screens cut the far clip plane to 5 units; other screens use 140.
    Camera.main.farClipPlane = CurScreen.IsFullscreen ? 5 : 140;
  }

  void ShowGrats()
  {
    // Each queued congratulation collection is shown, then the shared list is cleared so none
    // appears twice.
    if (AdventureScreenManager.GratsWindows.Count > 0)
    {
      foreach (UserData.GratsCollection coll in AdventureScreenManager.GratsWindows)
      {
        GratsWindow.CheckGratsAndShow(coll.type, coll.values);
      }
    }

    AdventureScreenManager.GratsWindows.Clear();
  }
}
