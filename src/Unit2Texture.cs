/*
 * Renders one preview object (a unit, a pet or a chest) through this object's camera into its
 * target texture. Each Show method first calls HideUnit to destroy what was shown before. Units
 * and pets are requested from CharactersStorage, and OnUnitLoaded receives the view, parents it
 * under the "place" child and sizes the "base" child to it. A chest is parented directly and moved
 * to fit the texture. DoUpdate is not a Unity message, so idle animation cycling and drag rotation
 * happen only when a caller invokes it each frame.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using StaticData;
using UserData;

#region class Unit2Texture

class Unit2Texture : MonoBehaviour
{
    #region Fields

    Transform _place;
    Transform _blin;

    UserUnit _userUnit;
    UnitModel _unitModel;
    PetSkinModel _petSkin;
    PetModel _petModel;

    UnitView _unit;
    int _unitLastAnim = 0;
    /// <summary>
    /// Holds seconds until the next idle animation, and -1 means no timer is running; DoUpdate
    /// tests against -0.5 rather than comparing floats for equality.
    /// </summary>
    float _unitNextAnimDelay = -1f;
    /// <summary>
    /// With a single entry, Random.Range(0, 1) in DoUpdate always picks index 0.
    /// </summary>
    readonly string[] _unitAnimNames = { "idle_sp" };

    GameObject _chest;

    /// <summary>
    /// When true, the loaded unit is drawn with _DiffuseValue 0, and HideUnit sets it back to 1
    /// before destroying it.
    /// </summary>
    bool _black;

    #endregion

    #region private custom variable
    /// <summary>
    /// Holds the last mouse position seen during a left-button drag, so each frame rotates only by
    /// the new movement.
    /// </summary>
    Vector3 _dragMouse = Vector3.zero;
    bool _isPress = false;
    #endregion

    #region Public methods
    void Awake()
    {
        _place = Helper.GetChild<Transform>(gameObject, "place");
        _blin = Helper.GetChild<Transform>(gameObject, "base");
        GetComponent<Camera>().farClipPlane = 33;
    }
    public Texture GetTexture()
    {
        return GetComponent<Camera>().targetTexture;
    }

    /// <summary>
    /// Runs 20 correcting passes. Each pass measures screen pixels per world unit along x, converts
    /// the bounds center's pixel offset from the texture center into world units, and adjusts z so
    /// the larger on-screen extent approaches width minus 128. Width stands in for height too, so
    /// the texture is treated as square. Example with width 512 (target 384): an extent of 192
    /// gives z 0.25*384/192 = 0.5, and an extent of 768 gives -0.25*768/384 = -0.5. Each offset is
    /// subtracted from the position.
    /// </summary>
    void DoCenter(Collider box)
    {
        var camera = GetComponent<Camera>();
        float textureSize = camera.targetTexture.width;
        float safe = 128;
        for (int i = 0; i < 20; i++)
        {
            Bounds bounds = box.bounds;

            float scale = (camera.WorldToScreenPoint(bounds.max).x - camera.WorldToScreenPoint(bounds.min).x) / bounds.size.x;
            Vector3 center = camera.WorldToScreenPoint(bounds.center);

            Vector3 offset = new Vector3((center.x - textureSize / 2) / scale, (center.y - textureSize / 2) / scale);

            float chestDist;
            if (Mathf.Abs(bounds.size.x) < Mathf.Abs(bounds.size.y))
            {
                chestDist = Mathf.Abs(camera.WorldToScreenPoint(bounds.max).y - camera.WorldToScreenPoint(bounds.min).y);
            }
            else
            {
                chestDist = Mathf.Abs(camera.WorldToScreenPoint(bounds.max).x - camera.WorldToScreenPoint(bounds.min).x);
            }

            if (chestDist < textureSize - safe)
            {
                offset.z = 0.25f * (textureSize - safe) / chestDist;
            }
            else
            {
                offset.z = -0.25f * chestDist / (textureSize - safe);
            }

            box.transform.position -= offset;
        }
    }

    public void ShowUnit(UnitModel unitModel, UserUnit userUnit, bool black=false)
    {
        if(_blin != null)
        {
            _blin.gameObject.SetActive(false);
        }

        // Clearing the skin makes the ChangePetSkin call in OnUnitLoaded do nothing for a plain
        // unit.
        _petSkin = null;
        HideUnit();
        _unitModel = unitModel;
        _userUnit = userUnit;
        _black = black;
        if (CharactersStorage.Instance != null)
        {
            // Without a storage instance, nothing is loaded and the preview stays empty.
            CharactersStorage.Instance.Instantiate(_unitModel, OnUnitLoaded);
        }
    }

    public void ShowPet(PetModel petModel, PetSkinModel petSkin)
    {
        if (_blin != null)
        {
            _blin.gameObject.SetActive(false);
        }

        HideUnit();
        // With no user unit, UpdateEquip equips an empty main-hand prefab for pets.
        _userUnit = null;
        _black = false;
        _petModel = petModel;
        _petSkin = petSkin;
        if (CharactersStorage.Instance != null)
        {
            CharactersStorage.Instance.Instantiate(_petModel, OnUnitLoaded);
        }
    }

    public void ShowChest(GameObject chest)
    {
        HideUnit();
        if (_blin != null)
        {
            _blin.gameObject.SetActive(false);
        }

        _chest = chest;
        _chest.transform.SetParent(_place, false);
        _chest.transform.localPosition = Vector3.zero;
        // The chest needs a Collider, because DoCenter reads its bounds.
        DoCenter(_chest.GetComponent<Collider>());
    }

    void OnUnitLoaded(UnitView unit)
    {
        _unit = unit;
        _isPress = false;
        if (_unit != null)
        {
            _unit.SetUnitType(StaticData.UnitType.None, 0, Team.Neutral);
            // The first idle replay waits for the value PlayAnim returns plus 1 second.
            _unitNextAnimDelay = _unit.PlayAnim(_unitAnimNames[_unitLastAnim], 0.3f) + 1f;

            _unit.transform.SetParent(_place, false);
            _unit.transform.localPosition = _unit.BlinPos;

            if (_blin != null)
            {
                _blin.gameObject.SetActive(true);
                // Puts the base under the unit and scales it uniformly by the unit's BlinRadius.
                _blin.localPosition = _unit.transform.localPosition;

                float scale = _unit.BlinRadius;
                _blin.localScale = new Vector3(scale, scale, scale);
            }

            UpdateEquip();
            if (_black)
            {
                SetBlackPower(0);
            }

            ChangePetSkin(_petSkin);
        }
    }

    public void ChangePetSkin(PetSkinModel skin)
    {
        _petSkin = skin;
        if (_petSkin != null)
        {
            // Needs a loaded _unit, because the skin is applied to the view itself.
            _unit.ChangePetSkin(_petSkin);
        }
    }
    public void HideUnit()
    {
        if (_unit != null)
        {
            if (_black)
            {
                SetBlackPower(1);
            }

            DestroyImmediate(_unit.gameObject);
            _unit = null;
        }

        if (_chest != null)
        {
            DestroyImmediate(_chest.gameObject);
            _chest = null;
        }
    }

    public void SetBlackPower(float val)
    {
        // Renderer.materials returns this renderer's own material instances, so the change affects
        // only this unit.
        var renderers = _unit.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            for (int i = 0; i < renderer.materials.Length; i++)
            {
                renderer.materials[i].SetFloat("_DiffuseValue", val);
            }
        }
    }

    public void DoUpdate()
    {
        if (_unit != null)
        {
            if (_unitNextAnimDelay > -0.5f)
            {
                _unitNextAnimDelay -= Time.deltaTime;
                if (_unitNextAnimDelay < 0f)
                {
                    _unitLastAnim = Random.Range(0, _unitAnimNames.Length);

                    // Later replays wait for the returned value plus 4.5 seconds.
                    _unitNextAnimDelay = _unit.PlayAnim(_unitAnimNames[_unitLastAnim], 0.3f) + 4.5f;
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                _isPress = true;
                _dragMouse = Input.mousePosition;
            }
            if (Input.GetMouseButtonUp(0))
            {
                _isPress = false;
            }

            // Uses the global mouse, not clicks on the texture. Moving from x 300 to 310 rotates
            // both the unit and the base by -10 degrees about the up axis.
            if (_isPress && !Helper.IsEqual(Vector3.Distance(_dragMouse, Input.mousePosition), 0, 0.001f))
            {
                _unit.transform.Rotate(Vector3.up, _dragMouse.x - Input.mousePosition.x);
                if (_blin != null)
                {
                    _blin.Rotate(Vector3.up, _dragMouse.x - Input.mousePosition.x);
                }
                _dragMouse = Input.mousePosition;
            }
        }
    }

    public void UpdateEquip()
    {
        if (_unit == null)
        {
            return;
        }

        // Uses the equip entry only when a user unit exists and MainHand is positive; otherwise an
        // empty prefab name is passed.
        EquipModel eqipMainHand = _userUnit != null && _userUnit.MainHand > 0 ? DataStorage.Equip[_userUnit.MainHand] : null;
        _unit.EquipMainHand(eqipMainHand != null ? eqipMainHand.Prefab : string.Empty);

        // Only the first AmmoView found in the children is hidden.
        var ammo = _unit.GetComponentInChildren<AmmoView>();
        if(ammo != null)
        {
            ammo.gameObject.SetActive(false);
        }
    }
    #endregion
}
#endregion
