/*
 * Drives one building in the town scene. Init looks up the user's building record by BuildingType,
 * and Update then polls that record every frame. Each frame it refreshes the upgrade clock, swaps
 * the model prefab when the model's Sprite changes, adds or removes the ConstructionView scaffold
 * as the timer changes, and decides whether the gather and complete buttons show. OnCollectClick
 * sends the gather command or opens the craft screen, and CompeteUpgrade forces the scaffold and
 * model refresh and then notifies OnSelect. The title fades in as the camera moves away along z.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class BuildingView : ExtMonoBeh
{
    /// <summary>
    /// Button shown when resources or a finished craft can be collected; for Sawmill and Quarry its
    /// red or yellow colour also marks warehouse overflow.
    /// </summary>
    GatherButton _gather;
    GatherButton _complete;
    Text _title;
    Image _titleBkg;
    /// <summary>
    /// Model instantiated by UpdateView; it is destroyed and replaced whenever the prefab name
    /// changes.
    /// </summary>
    GameObject _mesh;
    public StaticData.BuildingType BuildingType;
    public AudioClip EnterSound;
    public AudioClip BuildSound;
    public UserData.UserBuilding Building { get; private set; }
    /// <summary>
    /// Scaffold instance under BuildMesh while construction runs; the reference is dropped once
    /// ShowFinish takes over its teardown.
    /// </summary>
    ConstructionView _lesa;
    public GameObject BuildMesh;
    public GameObject GatherFx;
    public GameObject Mesh;
    public Transform CameraPos;
    public Action<BuildingView> OnSelect;
    /// <summary>
    /// Name of the last requested prefab; UpdateView compares against it so that its per-frame call
    /// reloads only on a change.
    /// </summary>
    string _loadedPrefab;
    
    void Awake()
    {
        if (_title != null) return;
        _gather = GetChild<GatherButton>("btn_gather");
        _complete = GetChild<GatherButton>("btn_complete");
        _clock = GetChild<BuildingUpgradeClock>("upgrade_clock");
        if (_clock != null)
            _clock.Visible = false;
        _title = Helper.GetChild<Text>(gameObject, "txt_title");
        _titleBkg = Helper.GetChild<Image>(gameObject, "title");
        if (BuildMesh != null) BuildMesh.SetActive(false);
    }
    
    public void Init()
    {
        // Can be null when the user has no record of this type; Update then returns early every
        // frame.
        Building = UserData.UserBuilding.Building(BuildingType);
        if (Building != null)
            UpdateView();
        SetOutline(false);
    }
    
    void UpdateView()
    {
        var newPrefab = Building.Model.Sprite;
        
        if (_loadedPrefab == newPrefab) return;
        // After DestroyImmediate, _mesh compares equal to null, so on the WebGL path the shared
        // placement block below is skipped and the callback places the mesh instead.
        if (_mesh != null)
            DestroyImmediate(_mesh);
        // Set before any load starts, so later frames do not request the asynchronous WebGL load
        // again while it is still pending.
        _loadedPrefab = newPrefab;

        // Only WebGL with a built level loads asynchronously from the per-type bundle; on WebGL,
        // level 0 falls through to the branches below.
        if (DataLoader.WebGl && Building.Model.Level > 0)
        {
            TimersManager.Add(new BundlesLoader(string.Format("building_{0}", Building.Model.Type),
                                                _loadedPrefab,
                                                (obj) =>
                                                    {
                                                        // Runs when the bundle arrives and repeats the
                                                        // placement that the block below does for
                                                        // synchronous loads.
                                                        _mesh = Instantiate(obj);
                                                        Helper.HackBundleMaterials(_mesh);
                                                        if (_mesh != null)
                                                        {
                                                            _mesh.transform.SetParent(transform.parent, false);
                                                            _mesh.transform.localPosition = Vector3.zero;
                                                            _mesh.transform.localRotation = Quaternion.identity;
                                                            _mesh.transform.localScale = Vector3.one;
                                                            _mesh.name = "mesh2";
                                                            _mesh.SetActive(true);
                                                            if (Mesh != null)
                                                            {
                                                                _mesh.transform.SetParent(Mesh.transform, false);
                                                            }
                                                        }
                                                    })
                             );
        }
        else if (!BuildSettings.UseBundles)
        {
            // Without bundles the model comes from a Buildings/ path, and a missing prefab leaves
            // no mesh.
            var prefab = ResourcesStorage.GetBundlePrefab("Buildings/" + _loadedPrefab, string.Empty);
            if (prefab != null)
                _mesh = Instantiate(prefab);
        }
        else
        {
            // Level 0 models come from the shared building_t0 bundle, built levels from the
            // building_<Type> bundle.
            if (Building.Model.Level == 0)
            {
                _mesh = Instantiate(ResourcesStorage.GetBundlePrefab("building_t0", _loadedPrefab));
                Helper.HackBundleMaterials(_mesh);
            }
            else
            {
                _mesh = Instantiate(ResourcesStorage.GetBundlePrefab(string.Format("building_{0}", Building.Model.Type), _loadedPrefab));
                Helper.HackBundleMaterials(_mesh);
            }
        }
        
        if (_mesh != null)
        {
            // Parenting uses worldPositionStays false, so the reset local values hold; if Mesh is
            // set, the model moves under it with the same local pose and sits at Mesh's origin.
            _mesh.transform.SetParent(transform.parent, false);
            _mesh.transform.localPosition = Vector3.zero;
            _mesh.transform.localRotation = Quaternion.identity;
            _mesh.transform.localScale = Vector3.one;
            _mesh.name = "mesh2";
            _mesh.SetActive(true);
            if (Mesh != null)
            {
                _mesh.transform.SetParent(Mesh.transform, false);
            }
        }
        
        // The title text is refreshed only when the model changed; OnLangChanged covers language
        // switches.
        if (_title != null)
        {
            _title.text = Lang.Get(Building.Model.Title);
        }
    }
    
    public void OnLangChanged()
    {
        if (_title != null && Building != null)
        {
            _title.text = Lang.Get(Building.Model.Title);
        }
    }
    
    public void CompeteUpgrade()
    {
        UpdateBuildMesh();
        UpdateView();
        if (OnSelect != null) OnSelect(null);
    }
    
    void UpdateBuildMesh()
    {
        // Any nonzero timer counts as construction, including an expired one still waiting for
        // completion; BuildMesh.activeSelf holds the current state, so work happens only on a
        // change.
        var inConstrustion = Building.Timer > 0;
        if (BuildMesh != null)
        {
            if (!inConstrustion && BuildMesh.activeSelf)
            {
                if (_lesa != null)
                {
                    // ShowFinish reparents the scaffold to BuildMesh's parent before BuildMesh is
                    // deactivated below, so the finish effect keeps playing until the scaffold
                    // destroys itself.
                    _lesa.ShowFinish();
                    _lesa = null;
                }
                BuildMesh.SetActive(false);
            }
            else if (inConstrustion && !BuildMesh.activeSelf)
            {
                BuildMesh.SetActive(true);
                
                if (_lesa == null)
                {
                    // The prefab name is the enum name plus _lesa, taken from a lesa/ path without
                    // bundles or from the building_lesa bundle with them.
                    var lesaName = BuildingType + "_lesa";
                    if (!BuildSettings.UseBundles)
                    {
                        _lesa = Helper.Clone<ConstructionView>(ResourcesStorage.GetBundlePrefab("lesa/" + lesaName, string.Empty), null);
                    }
                    else
                    {
                        _lesa = Helper.Clone<ConstructionView>(ResourcesStorage.GetBundlePrefab("building_lesa", lesaName), null);
                        Helper.HackBundleMaterials(_lesa.gameObject);
                    }
                    // This SetParent keeps the world pose, so the local values are reset
                    // explicitly to put the scaffold at BuildMesh's origin.
                    _lesa.transform.SetParent(BuildMesh.transform);
                    _lesa.transform.localPosition = Vector3.zero;
                    _lesa.transform.localRotation = Quaternion.identity;
                    _lesa.transform.localScale = Vector3.one;
                }
            }
        }
    }
    
    BuildingUpgradeClock _clock;
    
    void Update()
    {
        // Building types from Sawmill to VooDoo in the enum order get no per-frame update at all;
        // BuildingType puts VooDoo before Sawmill, so the range is empty and the Sawmill branch
        // below runs.
        if ((BuildingType >= StaticData.BuildingType.Sawmill && BuildingType <= StaticData.BuildingType.VooDoo) || Building == null)
            return;
        
        if (_clock != null)
        {
            // Shown while the building timer is still in the future.
            _clock.Visible = Building.Timer > UnixTimeStamp.TimeStamp; //upgrading

            //fix: smith craft timer
            if (!_clock.Visible && BuildingType == StaticData.BuildingType.Smithy && DataStorage.Crafts.Count > 0)
                _clock.Visible = DataStorage.Crafts[0].Timer > UnixTimeStamp.TimeStamp;
        }

        // If the building timer is not positive, visibility can only have come from the Smithy
        // check above, so the first craft's timer is shown instead.
        if (_clock != null && _clock.Visible)
        {
            if (Building.Timer > 0)
            {
                _clock.ShowTimer(Building.Timer);
            }
            else
            {
                _clock.ShowTimer(DataStorage.Crafts[0].Timer);
            }
        }

        // Both run every frame; UpdateView returns at once unless the prefab name changed, and
        // UpdateBuildMesh acts only when the construction state changes.
        UpdateView();
        UpdateBuildMesh();
        
        _complete.Visible = IsUpgradeComplete();
        if (_gather != null && Building.Model != null)
        {
            if (Building.Model.Level == 0)
            {
                _gather.Visible = false;
            }
            else if (BuildingType == StaticData.BuildingType.Smithy)
            {
                // The reward can be collected once the first craft's timer has passed; the icon is
                // an Equip or a Pet item, depending on the craft type.
                _gather.Visible = DataStorage.Crafts.Count > 0 && DataStorage.Crafts[0].Timer < UnixTimeStamp.TimeStamp;
                if (_gather.Visible)
                {
                    if (DataStorage.Crafts[0].Type == StaticData.CraftType.Equip)
                    {
                        _gather.SetupReward(StaticData.RewardType.Equip, DataStorage.Crafts[0].Item);
                    }
                    else
                    {
                        _gather.SetupReward(StaticData.RewardType.Pet, DataStorage.Crafts[0].Item);
                    }
                    Helper.HackBundleMaterials(_gather.gameObject);
                }
            }
            else
            {
                var res = DataStorage.UserRes;
                if (BuildingType == StaticData.BuildingType.Sawmill)
                {
                    // A red button turns yellow again once the warehouse has room for wood, e.g.
                    // capacity 500 with 480 stored leaves 20.
                    if (_gather.IsRed)
                    {
                        var storageWood = UserData.UserBuilding.WareHouse.CapacityWood - DataStorage.UserRes.Wood;
                        if (storageWood > 0) _gather.SetYellow();
                    }
                    // Shown once a production period has passed since WoodTimer, or while mined
                    // wood is waiting; e.g. WoodTimer 1000 with period 3600 shows it after 4600.
                    _gather.Visible = res.WoodTimer + Building.Model.ProductionPeriod < UnixTimeStamp.TimeStamp || res.MineWood > 0;
                }
                    
                if (BuildingType == StaticData.BuildingType.Quarry)
                {
                    if (_gather.IsRed)
                    {
                        var storageStone = UserData.UserBuilding.WareHouse.CapacityStone - DataStorage.UserRes.Stone;
                        if (storageStone > 0) _gather.SetYellow();
                    }
                    // Same rule as for the Sawmill, using the stone timer, stone capacity and
                    // mined stone.
                    _gather.Visible = res.StoneTimer + Building.Model.ProductionPeriod < UnixTimeStamp.TimeStamp || res.MineStone > 0;
                }
            }
        }

        if (_title != null)
        {
            // The title is hidden within 15 units of the camera along z and fades in over the next
            // 3 units: at 16.5, alpha is (16.5-15)/3 = 0.5, and beyond 18 it is 1.
            var distance = 15;
            var distance2 = Math.Abs(Camera.main.transform.position.z - _title.transform.position.z);
            _title.enabled = distance2 > distance;
            _titleBkg.enabled = distance2 > distance;
            if (_title.enabled)
            {
                var color = _title.color;
                color.a = distance2 > distance + 3 ? 1 : ((distance2 - distance) / 3);
                _title.color = color;
                color = _titleBkg.color;
                color.a = distance2 > distance + 3 ? 1 : ((distance2 - distance) / 3);
                _titleBkg.color = color;
            }
        }
    }

    public void OnCollectClick()
    {
        if (_gather != null && _gather.Visible)
        {
            // For the Smithy, the gather button opens the craft screen instead of sending a gather
            // command.
            if (BuildingType == StaticData.BuildingType.Smithy)
            {
                ScreenManager.Instance.SwitchScreen("craft");
                return;
            }
            
            new CmdGatherRes(Building).DoIt();
            PlayGatherFx();
            
            var audio = _gather.GetComponent<AudioSource>();
            if (audio != null)
                SoundController.PlaySound(audio.clip.name, audio);
            
            // Mined wood still left after gathering means the warehouse overflowed, so the button
            // turns red and a message shows; Update turns it yellow again once there is room.
            if (BuildingType == StaticData.BuildingType.Sawmill)
            {
                if (DataStorage.UserRes.MineWood > 0)
                    _gather.SetRed();
                else
                    _gather.SetYellow();
                if (DataStorage.UserRes.MineWood > 0)
                    MessagesController.ShowMessage(Lang.Get("warehouse_overflow_message"), 3);
            }

            if (BuildingType == StaticData.BuildingType.Quarry)
            {
                if (DataStorage.UserRes.MineStone > 0)
                    _gather.SetRed();
                else
                    _gather.SetYellow();
                if (DataStorage.UserRes.MineStone > 0)
                    MessagesController.ShowMessage(Lang.Get("warehouse_overflow_message"), 3);
            }
        }
    }
    
    void PlayGatherFx()
    {
        if (GatherFx != null)
        {
            GatherFx.SetActive(true);
            if (BuildSettings.UseBundles)
            {
                Helper.HackBundleMaterials(GatherFx);
            }
            var ps = GatherFx.GetComponent<ParticleSystem>();
            ps.Play();
            // Deactivates the effect half a second after the particle duration ends, e.g. a 2 s
            // duration switches it off after 2.5 s.
            TimersManager.Add(new EasyTimer(ps.main.duration + 0.5f, () => GatherFx.SetActive(false)));
        }
    }

    bool _gained;

    public void SetOutline(bool val)
    {
        _gained = val;
    }

    public bool IsGained
    {
        get { return _gained; }
    }
    
    public bool IsUpgradeComplete()
    {
        // True only when a timer is set and has already passed; a timer of 0 means no upgrade is
        // running.
        return Building != null && Building.Timer > 0 && Building.Timer < UnixTimeStamp.TimeStamp;
    }
}
