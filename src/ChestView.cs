/*
 * Runs the chest sequence at the end of a battle. StartShow frees the battle camera clamp and caps
 * zoom. After a 1.5 second delay, Update glides the camera center toward the chest's starting
 * position, eases field of view toward 20 and rotates the camera by a negative share of its angle.
 * Once position and view settle, a win opens the chest, and IsShowFinished turns true when the
 * final countdown runs out. SetState shows an aura for a given state.
 */
using UnityEngine;

public class ChestView : MonoBehaviour {
    public ParticleSystem MoneyFx;
    public GameObject YellowAura;
    public GameObject PinkAura;
    public GameObject GreenAura;

    private Animation _anims;

    private float _cameraX;
    private float _cameraY;
    private float _cameraSpeed;
    private bool _started;
    private float _finDelay;
    private float _startDelay;

    private readonly int _cameraSize = 20;
    private bool _openReward;

    private void Awake() {
        if (_anims != null) {
            return;
        }
        _anims = GetComponent<Animation>();
        _cameraX = transform.position.x;
        _cameraY = transform.position.z;
        _cameraSpeed = 1.5f;
        // Safety countdown: if the camera never settles, IsShowFinished still turns true after 20
        // seconds of camera movement.
        _finDelay = 20f;
        if (MoneyFx != null) {
            MoneyFx.gameObject.SetActive(false);
        }
    }

    public void StartShow(bool win) {
        _finDelay = 20f;
        _started = true;
        _openReward = win;
        _startDelay = 1.5f;
        Camera.main.GetComponent<BattleCamera>().ClampEnambled = false;
        Camera.main.GetComponent<CameraZoom>().MaxZoom = _cameraSize - 1;
    }

    public bool IsShowFinished() {
        return _finDelay < 0;
    }

    // ReSharper disable once UnusedMember.Local
    private void Update() {
        if (_started && _startDelay < 0) {
            MoveCamera();
        } else {
            _startDelay -= Time.deltaTime;
        }
    }

    private void MoveCamera() {
        _finDelay -= Time.deltaTime;
        if (Camera.main != null) {
            if (!Helper.IsEqual(_cameraX, 0, 0.01f) || !Helper.IsEqual(_cameraY, 0, 0.01f)) {
                // Each frame closes the fraction speed*deltaTime of the remaining gap, and speed
                // grows by deltaTime each frame, so the approach starts at 1.5 per second and
                // quickens.
                var move = _cameraSpeed * Time.deltaTime;

                var battleCamera = Camera.main.GetComponent<BattleCamera>();
                var cameraRotate = Camera.main.GetComponent<CameraRotate>();

                var pos = battleCamera.Center;

                pos.x += (_cameraX - pos.x) * move;
                bool stop;
                pos.z += (_cameraY - pos.z) * move;

                battleCamera.Center = pos;
                stop = Helper.IsEqual(pos.z, _cameraY, 0.01f);

                Camera.main.fieldOfView += (_cameraSize - Camera.main.fieldOfView) * move;
                _cameraSpeed += Time.deltaTime;

                cameraRotate.Rotate(-cameraRotate.Angle * Time.deltaTime * 3f);
                if (Helper.IsEqual(pos.x, _cameraX, 0.01f) && stop && Helper.IsEqual(Camera.main.fieldOfView, _cameraSize, 0.01f)) {
                    // Zeroing the target makes later frames skip the move and only count down
                    // _finDelay: 2.5 seconds after the chest opens, or 0.5 on a loss.
                    _cameraX = 0;
                    _cameraY = 0;
                    if (_openReward) {
                        _anims.Play("open");
                        if (MoneyFx != null) {
                            MoneyFx.gameObject.SetActive(true);
                        }
                        _finDelay = 2.5f;
                    } else {
                        _finDelay = 0.5f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// State 0 plays the open animation and shows the green aura, 1 shows the yellow aura and 2 the
    /// pink one; other values change nothing.
    /// </summary>
    public void SetState(int state) {
        if (state == 0) {
            _anims.Play("open");
            if (GreenAura != null) {
                GreenAura.SetActive(true);
            }
        }

        if (state == 1 && YellowAura != null) {
            YellowAura.SetActive(true);
        }

        if (state == 2 && PinkAura != null) {
            PinkAura.SetActive(true);
        }
    }
}
