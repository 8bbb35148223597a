/*
 * Runs the tutorial sea map. On start it records the camera offset, starts the music, creates the
 * move arrow, takes the ship's first sail animation, and finds "enemy2". It registers the message
 * and start-tutorial screens and shows the start tutorial. Each frame it closes the sails on
 * arrival, and a tap either clicks the enemy ship or sails along the allowed corridor; taps on
 * water outside the corridor show a warning instead. The camera is placed at the ship plus the
 * offset each frame, with no smoothing.
 */
using UnityEngine;
using UnityEngine.AI;

class TutorialMapScreenManager : ScreenManager
{
  public AudioSource Music;
  public Collider Water;
  public Collider Corridor;
  public NavMeshAgent Ship;

  public MessagesController Messages;

  public GuiScreen StartTutor;

  Vector3 _offset;

  Animation _shipSail;
  bool _sailOpened = false;

  EnvView _enemyShip;

  GameObject _mover;

  float _moverShowTime;

  ShipView _shipView;

  bool _wasDown;

  protected override void OnStart()
  {
    base.OnStart();

    _offset = Camera.main.transform.position - Ship.transform.position;
    
    if (Music != null)
    {
      SoundController.PlayMusic(Music.clip.name, Music);
    }

    _mover = Instantiate((GameObject)ResourcesStorage.GetPrefab("Props/move_arrow_tutorial"));
    _moverShowTime = Time.time;
    _shipView = Ship.GetComponent<ShipLoader>().Ship;

    _shipSail = Ship.GetComponentInChildren<ShipCloth>().sails[0];

    _enemyShip = Helper.GetRootObject<EnvView>("enemy2");

    Add("msg", Messages);
    Messages.gameObject.SetActive(true);
    Add("tutorStart", StartTutor);

    SwitchScreen("tutorStart");

    // The analytics event is sent only during the main tutorial.
    if (Tutorial.Instance != null && Tutorial.Instance.IsMainTutorial)
    {
      Helper.AnaliticsEvent("tutorial", "hardTutorial", "globalMapTutor");
    }
  }

  protected override void OnUpdate()
  {
    base.OnUpdate();

    if (_sailOpened)
    {
      // Sails also close if the agent is disabled, since a stopped agent cannot reach its path
      // end.
      if (!Ship.enabled || Ship.pathEndPosition == Ship.transform.position)
      {
        _sailOpened = false;
        _shipSail.Play("close");
        _shipSail.CrossFadeQueued("closed");
      }
    }

    if (_mover.activeSelf && _moverShowTime < Time.time)
    {
      _mover.SetActive(false);
    }

    if (Input.GetMouseButtonDown(0))
    {
      // Pressing hides the arrow right away instead of waiting for its timer.
      _mover.SetActive(false);
      _wasDown = !Helper.IsPointerOverUiObject();
    }

    if (Input.GetMouseButtonUp(0) && _wasDown)
    {
      _wasDown = false;

      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      RaycastHit hit;
      
      // The enemy ship is checked first, so a tap on it never counts as a move order.
      if (_enemyShip.Collider.Raycast(ray, out hit, 5000))
      {
        _enemyShip.DoClick();
      }
      else if (Ship.enabled && Water.Raycast(ray, out hit, 5000))
      {
        // The Corridor raycast overwrites hit, so the destination is the corridor hit point, not
        // the water hit.
        if (!Corridor.Raycast(ray, out hit, 5000))
        {
          // Random.Range(0, 2) on ints gives 0 or 1, so one of two warning keys is shown for one
          // second.
          MessagesController.ShowMessage(Lang.Get("tutor_stage0_pirate_warning_" + Random.Range(0, 2)), 1f);
        }
        else
        {
          // The first tap deploys the sail with its sound; later taps while sailing play a water
          // splash instead.
          if (!_sailOpened)
          {
            _sailOpened = true;
            _shipSail.Play("open");
            _shipSail.CrossFadeQueued("wind");
            _shipView.PlaySound(ResourcesStorage.GetSoundClip("sail_deploy"));
          }
          else
          {
            SoundController.PlaySound(Random.Range(0, 100) < 50 ? "tap_water_1" : "tap_water_2", GetComponent<AudioSource>());
          }

          _mover.transform.position = hit.point;
          _mover.SetActive(true);
          _moverShowTime = Time.time + 1f;

          Ship.SetDestination(hit.point);
        }
      }
    }

    // Unlike the world map, the camera keeps the full scene offset, including x.
    Camera.main.transform.position = Ship.transform.position + _offset;
  }
}
