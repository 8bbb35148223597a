/*
 * Drives one projectile's visuals. Awake hides the bullet and hit effects, and DoHit swaps the
 * bullet for the explosion and hit effects and reports how long they run. SmoothAlphaDestroy then
 * fades the explosion decal's tint alpha over Update frames before destroying the object, or
 * destroys it at once when there is no decal.
 */
using UnityEngine;

internal class AmmoView : ExtMonoBeh {
    public GameObject TrackExplosion;
    public GameObject Bullet;
    public Component Hit;

    private AudioSource _sound;
    private bool _isAlphaSmooth;
    private Color _defColor;
    private Renderer _renderer;
    private float _destroyTm;

    private void Awake() {
        // A sound source that is already set means Awake already ran, so the setup is not
        // repeated.
        if (_sound != null) {
            return;
        }
        if (BuildSettings.UseBundles) {
            Helper.HackBundleMaterials(gameObject);
        }
        if (Bullet != null) {
            Bullet.SetActive(false);
        }
        if (Hit != null) {
            Hit.gameObject.SetActive(false);
        }
        _sound = GetComponent<AudioSource>();
    }

    public void PlaySound(AudioClip clip) {
        if (clip != null && _sound != null) {
            SoundController.PlaySound(clip.name, _sound);
        }
    }

    /// <summary>
    /// Returns the seconds the caller should wait: 0.1 with no effects and 1.1 with a track
    /// explosion. With Hit set, the result becomes the particle system's duration plus one (2 s
    /// gives 3), or 1.1 when there is no particle system.
    /// </summary>
    public float DoHit() {
        if (Bullet != null) {
            Bullet.SetActive(false);
        }
        var maxTm = 0.1f;
        if (TrackExplosion != null) {
            TrackExplosion.SetActive(true);
            Helper.HackBundleMaterials(TrackExplosion);
            // Random.Range with int arguments excludes its upper bound, so the uniform scale is 6
            // to 12.
            var random = Random.Range(6, 13);
            TrackExplosion.transform.rotation = Quaternion.Euler(90, Random.Range(0, 359), 0);
            TrackExplosion.transform.localPosition = new Vector3(0, 0.1f, 0);
            TrackExplosion.transform.localScale = new Vector3(random, random, random);
            maxTm = 1.1f;
        }
        if (Hit != null) {
            var cam = Camera.main.GetComponent<BattleCamera>();
            if (cam != null) {
                cam.DoShake(0.9f);
            }
            Hit.gameObject.SetActive(true);
            Helper.HackBundleMaterials(Hit.gameObject);
            var fx = Hit.GetComponentInChildren<ParticleSystem>();
            if (fx != null) {
                maxTm = fx.main.duration + 1;
            } else {
                maxTm = 1.1f;
            }
        }
        return maxTm;
    }

    public void SmoothAlphaDestroy() {
        if (TrackExplosion != null) {
            _renderer = TrackExplosion.GetComponent<Renderer>();
            _isAlphaSmooth = true;
            if (_renderer != null) {
                _defColor = _renderer.material.GetColor("_TintColor");
            }
            // One second of fade: alpha drops by one per second, so a full-alpha tint reaches zero
            // as the object is destroyed.
            _destroyTm = 1;
            return;
        }
        Destroy(gameObject);
    }

    // ReSharper disable once UnusedMember.Local
    private void Update() {
        if (_isAlphaSmooth) {
            _destroyTm -= Time.deltaTime;
            if (_renderer != null) {
                _defColor.a -= Time.deltaTime;
                _renderer.material.SetColor("_TintColor", _defColor);
            }
            if (_destroyTm <= 0) {
                Destroy(gameObject);
            }
        }
    }
}
