/*
 * Plays a delayed one-shot effect: Play starts a timer, and Update shows the effect once the delay
 * passes and hides it after its duration. With the defaults it appears after 0.3 s and hides at
 * 2.8 s.
 */
using UnityEngine;

internal class FxView : ExtMonoBeh {
    [SerializeField]
    private GameObject _fx;

    [SerializeField]
    private float _delay = 0.3f;

    [SerializeField]
    private float _duration = 2.5f;

    private Transform _self;
    /// <summary>
    /// A value of -1 means idle, and Update ignores any value below -0.5.
    /// </summary>
    private float _liveTime = -1;

    private void Awake() {
        if (_fx != null) {
            _fx.SetActive(false);
        }
    }

    public void Play() {
        _liveTime = 0;
    }

    // ReSharper disable once UnusedMember.Local
    private void Update() {
        if (_liveTime < -.5f || _fx == null) {
            return;
        }

        _liveTime += Time.deltaTime;
        if (_liveTime > _delay && !_fx.activeSelf) {
            _fx.SetActive(true);
        }
        if (_liveTime > _delay + _duration) {
            _fx.SetActive(false);
            _liveTime = -1;
        }
    }

    public Vector3 Position {
        set {
            if (_self == null) {
                _self = transform;
            }
            _self.position = value;
        }
    }
}
