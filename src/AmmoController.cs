/*
 * Fires one projectile at a time by cloning a hidden sample view. It moves the clone from the
 * sample's position to the target over a computed time, along a straight or arced path. When the
 * flight ends it plays the hit and schedules the clone's fade-out. An optional delay timer
 * postpones the launch, and a dead timer covers the hit; while either is pending, DoUpdate does
 * nothing and IsReadyForShoot stays false.
 */
using UnityEngine;

class AmmoController
{
    /// <summary>
    /// Template that stays inactive. Each shot clones it and launches from its current position.
    /// </summary>
    private readonly AmmoView _sampleView;

    private AmmoView _view;
    private Vector3 _target;
    private float _fullTime;
    private Vector3 _startPos;
    private AudioClip _hitSound;
    private StaticData.TrajectoryType _trajectory;

    private float _curTime = -1;
    private EasyTimer _deadTimer;
    private EasyTimer _delayTimer;
    
    public AmmoController(AmmoView bullet)
    {
        _sampleView = bullet;
        _sampleView.gameObject.SetActive(false);

        View = _sampleView;
    }

    public AmmoView View { get; private set; }

    public bool IsReadyForShoot()
    {
        // Ready only when no delay or hit timer is pending and the last flight has ended.
        return _delayTimer == null && _deadTimer == null && _curTime < 0;
    }

    public float DoShoot(Vector3 target, float speed, float delay, StaticData.TrajectoryType trajectory, AudioClip hit = null)
    {
        _trajectory = trajectory;
        _hitSound = hit;
        _target = target;

        // A Direct shot aims at least half a unit above the target, or at the sample's height if
        // that is higher. An Indirect shot only lifts the target by 0.05.
        if (_trajectory == StaticData.TrajectoryType.Direct)
            _target.y = Mathf.Max(target.y + 0.5f, _sampleView.transform.position.y);
        else
            _target.y += 0.05f;

        // The sample is switched on just for cloning and back off. The clone stays hidden until
        // OnStart.
        _sampleView.gameObject.SetActive(true);
        _view = _sampleView.gameObject.Clone<AmmoView>();
        _sampleView.gameObject.SetActive(false);

        // Speeds under 0.5 become 9999, making the flight almost instant.
        if (speed < 0.5f)
            speed = 9999;

        // Flight time minus 0.1 s: 10 units at speed 20 give 0.4 s, and an Indirect shot stretches
        // this to 0.6 s.
        _curTime = (_target - _view.transform.position).magnitude / speed - 0.1f;

        if (_trajectory == StaticData.TrajectoryType.Indirect)
            _curTime *= 1.5f;

        _view.gameObject.SetActive(false);

        // With no delay, OnStart is called at once to set _fullTime and the start pose and to show
        // the clone.
        if (delay > 0)
        {
            _delayTimer = new EasyTimer(delay, OnStart);
            TimersManager.Add(_delayTimer);
        }
        else
            OnStart();

        // The returned time excludes any launch delay.
        return _curTime;
    }

    private void OnStart()
    {
        // Clones afresh if no view exists when the delay fires.
        if (_view != null)
            _view.gameObject.SetActive(true);
        else
            _view = _sampleView.gameObject.Clone<AmmoView>();

        if (_view.Bullet != null)
            _view.Bullet.SetActive(true);

        _view.transform.SetParent(null, true);
        _view.transform.position = _sampleView.transform.position;

        _startPos = _view.transform.position;
        
        Vector3 direct = _target - _startPos;
        if (_trajectory == StaticData.TrajectoryType.Direct)
            direct.y = 0;
        _view.transform.rotation = Quaternion.LookRotation(direct, new Vector3(0, 1, 0));

        // The total time is kept so DoUpdate can turn the remaining time into progress.
        _fullTime = _curTime;
        _delayTimer = null;
    }

    private void OnDie()
    {
        _view.SmoothAlphaDestroy();

        _view = null;
        _deadTimer = null;
    }

    public void DoUpdate()
    {
        if (_view == null || _delayTimer != null || _deadTimer != null)
            return;

        _curTime -= Time.deltaTime; 
        if (_curTime < 0)
        {
            _curTime = -1;
            _view.transform.position = _target;
            _view.PlaySound(_hitSound);

            _view.transform.rotation = Quaternion.identity;

            // The clone lingers for the longer of the hit animation and the hit sound before
            // fading.
            _deadTimer = new EasyTimer(Mathf.Max(_view.DoHit(), _hitSound != null ? _hitSound.length : 0), OnDie);
            TimersManager.Add(_deadTimer);
        }
        else
        {
            // `value` runs from 1 down to 0. For Indirect shots the height 50·inv·value peaks at
            // 12.5 above the target midway, where both factors are 0.5.
            float value = _curTime/_fullTime;
            float invValue = 1.0f - value;
            
            Vector3 pos = _startPos + (_target - _startPos)*invValue;
            if(_trajectory == StaticData.TrajectoryType.Indirect)
                pos.y = _target.y + 50*invValue * value;
            else
                pos.y = _target.y;

            _view.transform.position = pos;
        }
    }
}
