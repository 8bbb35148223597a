/*
 * Renders one objective as a row in a list and lets the player claim, reset, restart or delete it.
 * Awake caches the child widgets and wires the claim buttons. Setup then fills the row either as a
 * regular objective (Timer is 0), with progress, stars, avatar and reward, or as a timed one that
 * shows only the empty panel and a restart price. The first time a completed objective is shown in
 * a given place, ShowRewardAnim flips the reward icon through five random decoys before landing on
 * the real reward. The static _wasRewardAnim array, shared by every row, remembers per place that
 * the flip already played. Update counts down timed objectives and requests an objectives sync
 * once the timer runs out.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Math = System.Math;

// ReSharper disable RedundantDelegateCreation

/// <summary>
/// Для выполнения рандомной анимации выдачи наград разомне и за\звезду 
/// </summary>
internal class AchievItem : ExtMonoBeh
{
    /// <summary>
    /// One frame of the reward flip. Variant is a category from 0 to 5 (Equip, Gold, Wood, Stone,
    /// Real, Potion), or -1 when unset. Type and Value are passed to RewardItem.Setup.
    /// </summary>
    private struct RandomReward
    {
        public int Variant;
        public StaticData.RewardType Type;
        public int Value;
    }

    /// <summary>
    /// Static, so it is shared by all rows and indexed by place; Setup's place must therefore be 0,
    /// 1 or 2. True means the flip already played for that place. Claiming, deleting and restarting
    /// clear it so the next completed objective there flips again.
    /// </summary>
    private static bool[] _wasRewardAnim = new bool[3];

    private UserObjective _objective;
    private int _place;
    private Image _bkgDone;

    /// <summary>
    /// Paired with _progressIcons by star index; Setup enables exactly one icon of each pair.
    /// </summary>
    private readonly Image[] _completeIcons = new Image[3];
    private readonly Image[] _progressIcons = new Image[3];

    // Инфа на прогрессе
    private Slider _progress;
    private Text _curVal;
    private RewardItem _rewardItem;
    private Text _desc;
    private Text _descAva;
    private Image _descNode;
    private Image _descAvaNode;

    /// <summary>
    /// The first three children of the grid. Setup leaves index 0 alone and toggles 1 and 2 by the
    /// objective's slot count.
    /// </summary>
    private readonly GameObject[] _classItems = new GameObject[3];

    private Image _avatar;
    private Image _avaSquare;
    private Image _avaCircle;
    private RewardItem _equip;
    private Text _avaName;

    private Button _reward;
    private Button _rewardGray;
    private Button _reset;
    private Button _resetReseted;
    private Transform _icon;
    private Text _resetTimer;
    private Text _resetPrice;
    private Tweens _rewardTween;

    /// <summary>
    /// Six frames: indexes 0 to 4 are decoys and index 5 is the objective's real reward, so the
    /// flip ends on the true prize.
    /// </summary>
    private readonly RandomReward[] _randomRewards = new RandomReward[6];

    public GameObject Progress;
    public GameObject Empty;

    public UnityAction<UserObjective> OnReward;
    public UnityAction<Transform> OnShowHint;
    public UnityAction<UserObjective> OnRestart;
    public UnityAction<UserObjective> OnDelete;

    /// <summary>
    /// Gates Update. It is cleared after one sync request so an expired timer does not resend every
    /// frame, and it is set again by restart and delete.
    /// </summary>
    public bool OnUpdate;

    private void Awake()
    {
        // Both panels are switched on before the children are looked up; Setup later hides
        // whichever one doesn't apply.
        Empty.SetActive(true);
        Progress.SetActive(true);

        // The grid must have at least three children, one per class item.
        Transform grid = GetChild<GridLayoutGroup>("grid").transform;
        for (int i = 0; i < _completeIcons.Length; i++)
        {
            // Child names carry the index suffix 0 to 2, matching the three stars.
            _completeIcons[i] = GetChild<Image>("star_progress" + i);
            _progressIcons[i] = GetChild<Image>("star_locked" + i);
            _classItems[i] = grid.GetChild(i).gameObject;
        }

        _bkgDone = gameObject.GetChild<Image>("bkg_done");
        _progress = gameObject.GetChild<Slider>("progress");
        _curVal = gameObject.GetChild<Text>("txt_achiev_count");
        _rewardItem = gameObject.GetChild<RewardItem>("reward");

        _desc = gameObject.GetChild<Text>("txt_desc");
        _descAva = gameObject.GetChild<Text>("txt_avatar_desc");
        _descNode = gameObject.GetChild<Image>("desc");
        _descAvaNode = gameObject.GetChild<Image>("desc_avatar");

        _rewardGray = gameObject.GetChild<Button>("btn_reward_disable");
        _reward = gameObject.GetChild<Button>("btn_reward");
        _reset = gameObject.GetChild<Button>("btn_reset");
        _resetReseted = gameObject.GetChild<Button>("btn_reset_time");
        _resetPrice = GetChild<Text>("txt_real");
        _resetTimer = GetChild<Text>("txt_timer");

        _avatar = gameObject.GetChild<Image>("avatar");
        _avaSquare = GetChild<Image>("main_frame");
        _avaCircle = GetChild<Image>("support_frame");
        _equip = GetChild<RewardItem>("equip");
        _icon = gameObject.GetChild<Button>("icon").transform;
        _avaName = GetChild<Text>("txt_name");

        OnUpdate = true;
        
        // Claim: the flip is stopped and the icon is forced to the real reward at full scale, so
        // an interrupted animation doesn't leave a decoy or a squashed icon. The handler then
        // fires, and the place is re-armed for the next objective's animation.
        _reward.onClick.AddListener(() =>
        {
            if (_rewardTween != null)
            {
                _rewardTween.Stop();
            }
            _rewardItem.Setup(_randomRewards[5].Type, _randomRewards[5].Value, true);
            _rewardItem.transform.localScale = new Vector3(1, 1, 1);
            if (OnReward != null)
            {
                OnReward(_objective);
            }
            _wasRewardAnim[_place] = false;
        });
        // This disabled-looking button is shown while the warehouse is full, and clicking it only
        // explains why claiming is blocked.
        _rewardGray.onClick.AddListener(() => MessagesController.ShowMessage(Lang.Get("msg_free_storage"), 3));
    }

    /// <summary>
    /// place indexes the static _wasRewardAnim array, so it must be below 3.
    /// </summary>
    public void Setup(UserObjective m, int place)
    {
        _objective = m;
        _place = place;

        // Обычная цель
        if (_objective.Timer == 0)
        {
            // Regular objective: the progress panel replaces the empty one.
            Empty.SetActive(false);
            Progress.SetActive(true);

            _rewardItem.ShowBackFon();
            // Only stone and wood rewards can hit a cap. RewardType minus one is used as the
            // resource index for both the stock and the warehouse capacity. For example, a stock
            // of 5000 against a capacity of 5000 gives isCap true.
            bool isCap = false;
            if (_objective.RewardType == StaticData.RewardType.Stone ||
                _objective.RewardType == StaticData.RewardType.Wood)
            {
                StaticData.BuildingModel wh = UserData.UserBuilding.WareHouse;
                long cur = DataStorage.UserRes.GetResources((int) _objective.RewardType - 1);
                long cap = wh.GetCapacity((int) _objective.RewardType - 1);
                isCap = cur >= cap;
            }
            // Claiming is offered only when the objective is complete and storage has room. The
            // gray button follows the cap alone, even if the objective is still incomplete.
            _reward.gameObject.SetActive(!isCap && !(_objective.Current < _objective.Value));
            _rewardGray.gameObject.SetActive(isCap);
            // On first completion in this place the flip plays; after that the real reward is
            // shown at once, without the backdrop.
            if (_objective.Current >= _objective.Value)
            {
                if (!_wasRewardAnim[_place])
                {
                    ShowRewardAnim();
                }
                else
                {
                    _rewardItem.HideBackFon();                    
                    // ReSharper disable once PossibleInvalidOperationException
                    _rewardItem.Setup(_objective.RewardType, _objective.RewardValue, true);
                }
            }
            // Only an incomplete objective can be reset; Reseted chooses between the price button
            // and the already-reset button.
            _reset.gameObject.SetActive(_objective.Current < _objective.Value && !_objective.Reseted);
            _resetReseted.gameObject.SetActive(_objective.Current < _objective.Value && _objective.Reseted);

            // The avatar id picks the description layout: 0 uses plain text, and above 0 uses the
            // avatar panel. Both are hidden once the objective is complete.
            _descNode.gameObject.SetActive(_objective.Current < _objective.Value && _objective.Avatar == 0);
            _descAvaNode.gameObject.SetActive(_objective.Current < _objective.Value && _objective.Avatar > 0);
            _bkgDone.enabled = _objective.Current >= _objective.Value;

            // Clamps overshoot, so Current 12 with Value 10 shows "10/10" and a full slider.
            int realValue = Math.Min(_objective.Current, _objective.Value);
            _curVal.text = realValue + "/" + _objective.Value;
            
            // The slot count shows one to three class items; a slot of 1 or less leaves only the
            // first.
            _classItems[1].SetActive(_objective.Slot > 1);
            _classItems[2].SetActive(_objective.Slot > 2);
            // The stars are offset by progress. While the objective is incomplete, icon i lights
            // one tier early (for example, Stars Second lights icon 0). Once it is complete, icons
            // light at their own tier, so Stars Second lights icons 0 and 1.
            _completeIcons[0].enabled = _objective.Stars >= StaticData.AdvStars.Second && _objective.Current < _objective.Value ||
                                        _objective.Stars >= StaticData.AdvStars.First && !(_objective.Current < _objective.Value);
            // Each locked icon is the exact inverse of its lit twin.
            _progressIcons[0].enabled = !_completeIcons[0].enabled;

            _completeIcons[1].enabled = _objective.Stars >= StaticData.AdvStars.Third && _objective.Current < _objective.Value ||
                                        _objective.Stars >= StaticData.AdvStars.Second && !(_objective.Current < _objective.Value);
            _progressIcons[1].enabled = !_completeIcons[1].enabled;

            // The third icon uses equality rather than >=, so it lights only at Fourth while
            // incomplete and only at Third when complete.
            _completeIcons[2].enabled = _objective.Stars == StaticData.AdvStars.Fourth && _objective.Current < _objective.Value ||
                                        _objective.Stars == StaticData.AdvStars.Third && !(_objective.Current < _objective.Value);
            _progressIcons[2].enabled = !_completeIcons[2].enabled;

            // The slider range is the target value and its position is the clamped count.
            _progress.maxValue = _objective.Value;
            _progress.value = realValue;

            // The localisation key is "ObjectivesType" followed by the objective type's name.
            if (_objective.Avatar == 0)
            {
                _desc.text = Lang.Get("ObjectivesType" + _objective.Type);
            }
            else
            {
                _descAva.text = Lang.Get("ObjectivesType" + _objective.Type);
                // Buildings, kills and level-ups use the square frame, and supports use the circle
                // frame. Equip objectives use the RewardItem instead, so the avatar image appears
                // only when one of the frames does.
                _avaSquare.enabled = _objective.Type == StaticData.ObjectivesType.Building ||
                                     _objective.Type == StaticData.ObjectivesType.Kill ||
                                     _objective.Type == StaticData.ObjectivesType.Levelup;
                _avaCircle.enabled = _objective.Type == StaticData.ObjectivesType.Support ||
                                     _objective.Type == StaticData.ObjectivesType.SupportUpg;
                _equip.gameObject.SetActive(_objective.Type == StaticData.ObjectivesType.Equip);
                _avatar.gameObject.SetActive(_avaSquare.enabled || _avaCircle.enabled);

                if (_objective.Type == StaticData.ObjectivesType.Building)
                {
                    // Here Avatar is used directly as a building key, and the sprite path ends in
                    // the building type followed by "0".
                    StaticData.BuildingModel building = DataStorage.Buildings[_objective.Avatar];
                    _avatar.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + building.Type + 0);
                    _avaName.text = Lang.Get(building.Title);
                }

                if (_objective.Type == StaticData.ObjectivesType.Kill)
                {
                    // Units below level 11 are preferred, with any unit of that avatar as the
                    // fallback. If none is found, the "empty" portrait and an empty title are
                    // shown.
                    StaticData.UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _objective.Avatar && x.Level < 11);
                    if (unit == null)
                    {
                        unit = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _objective.Avatar);
                    }
                    _avatar.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + (unit != null ? unit.Prefub : "empty"));
                    _avaName.text = Lang.Get(unit != null ? unit.Title : string.Empty);
                }

                if (_objective.Type == StaticData.ObjectivesType.Levelup)
                {
                    // For level-ups, the player's own unit with this avatar is tried first, before
                    // the static unit tables.
                    UserData.UserUnit userUnit = DataStorage.UserUnits.FirstOrDefault(x => x.Model.Avatar == _objective.Avatar);
                    StaticData.UnitModel unit = userUnit != null ? userUnit.Model : DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _objective.Avatar && x.Level < 11);
                    if (unit == null)
                    {
                        unit = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _objective.Avatar);
                    }
                    _avatar.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + (unit != null ? unit.Prefub : "empty"));
                    _avaName.text = Lang.Get(unit != null ? unit.Title : string.Empty);
                }

                if (_objective.Type == StaticData.ObjectivesType.Support || _objective.Type == StaticData.ObjectivesType.SupportUpg)
                {
                    // If no support matches, the sprite path ends with an empty name and the title
                    // key is empty.
                    SupportModel model = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _objective.Avatar);
                    _avatar.sprite = ResourcesStorage.GetSprite("GUI/Supports/" + (model != null ? model.Icon : string.Empty));
                    _avaName.text = Lang.Get(model != null ? model.Title : string.Empty);
                }
                if (_objective.Type == StaticData.ObjectivesType.Equip)
                {
                    // For equip objectives the avatar id is passed as the equip id.
                    _equip.Setup(StaticData.RewardType.Equip, _objective.Avatar, true);
                }
            }
        }

        // Дневная цель
        else
        {
            // Timed objective: only the empty panel shows, with the restart price taken from the
            // "ObjectivesRestartPrice" constant (default 0).
            _bkgDone.enabled = false;

            Empty.SetActive(true);
            Progress.SetActive(false);

            _rewardItem.ShowBackFon();
            // The price text is written only when that child exists.
            if (_resetPrice != null)
                _resetPrice.text = DataStorage.GetConstant("ObjectivesRestartPrice", 0).ToString();
        }
    }

    /// <summary>
    /// The flag is set before the animation starts, so calling Setup again mid-flip won't start a
    /// second one.
    /// </summary>
    private void ShowRewardAnim()
    {
        _wasRewardAnim[_place] = true;
        GenerateRandomRewards(_objective.Stars, _objective.RewardType, _objective.RewardValue);
        const float speed = 0.1f;

        // Each of the six flips squashes the X scale to 0, swaps the content while the icon has no
        // width, and expands it back. The time arguments grow from 0.1 to 0.3 so the spin slows
        // before it lands on the real reward at index 5.
        _rewardTween = new Tweens(_rewardItem.transform);
        _rewardTween
            .ScaleTo(new Vector3(0, 1, 1), speed)
            .Wait(0, o =>
            {
                // The first swap also hides the backdrop that Setup turned on.
                _rewardItem.Setup(_randomRewards[0].Type, _randomRewards[0].Value, false);
                _rewardItem.HideBackFon();
            })
            .ScaleTo(new Vector3(1, 1, 1), speed)

            .ScaleTo(new Vector3(0, 1, 1), speed)
            .Wait(0, o => _rewardItem.Setup(_randomRewards[1].Type, _randomRewards[1].Value, false))
            .ScaleTo(new Vector3(1, 1, 1), speed)

            .ScaleTo(new Vector3(0, 1, 1), speed)
            .Wait(0, o => _rewardItem.Setup(_randomRewards[2].Type, _randomRewards[2].Value, false))
            .ScaleTo(new Vector3(1, 1, 1), speed)

            .ScaleTo(new Vector3(0, 1, 1), speed + 0.1f)
            .Wait(0, o => _rewardItem.Setup(_randomRewards[3].Type, _randomRewards[3].Value, false))
            .ScaleTo(new Vector3(1, 1, 1), speed + 0.1f)

            .ScaleTo(new Vector3(0, 1, 1), speed + 0.1f)
            .Wait(0, o => _rewardItem.Setup(_randomRewards[4].Type, _randomRewards[4].Value, false))
            .ScaleTo(new Vector3(1, 1, 1), speed + 0.2f)

            .ScaleTo(new Vector3(0, 1, 1), speed + 0.2f)
            .Wait(0, o => _rewardItem.Setup(_randomRewards[5].Type, _randomRewards[5].Value, false))
            .ScaleTo(new Vector3(1, 1, 1), speed + 0.2f);
    }

    /// <summary>
    /// Генерация рандомных призов для анимации
    /// </summary>
    /// <param name="star">номер за/сезды</param>
    /// <param name="type">тип основного приза</param>
    /// <param name="value">количество прозов</param>
    private void GenerateRandomRewards(StaticData.AdvStars star, StaticData.RewardType type, int value)
    {
        // Every variant is cleared to -1 so no category counts as taken from a previous run.
        for (int i = 0; i < _randomRewards.Length; i++)
        {
            _randomRewards[i].Variant = -1;
        }

        // The last entry is the real reward. Its category is recorded below so that no decoy
        // repeats it; types outside the six categories leave -1, which keeps all six available to
        // the decoys.
        int baseReward = _randomRewards.Length - 1;
        _randomRewards[baseReward].Type = type;
        _randomRewards[baseReward].Value = value;
        _randomRewards[baseReward].Variant = -1;

        if (type == StaticData.RewardType.Equip)
        {
            _randomRewards[baseReward].Variant = 0;
        }
        else
        {
            if (type == StaticData.RewardType.Gold)
            {
                _randomRewards[baseReward].Variant = 1;
            }
            else
            {
                if (type == StaticData.RewardType.Wood)
                {
                    _randomRewards[baseReward].Variant = 2;
                }
                else
                {
                    if (type == StaticData.RewardType.Stone)
                    {
                        _randomRewards[baseReward].Variant = 3;
                    }
                    else
                    {
                        if (type == StaticData.RewardType.Real)
                        {
                            _randomRewards[baseReward].Variant = 4;
                        }
                        else
                        {
                            if (type == StaticData.RewardType.Potion)
                            {
                                _randomRewards[baseReward].Variant = 5;
                            }
                        }
                    }
                }
            }
        }
        // Divisor for decoy resource amounts: 10 by default, 7 at Second, 5 at Third or above.
        // With a capacity of 10000, the upper bound is 1000, 1428 or 2000.
        int rate = 10;
        if (star >= StaticData.AdvStars.Third)
        {
            rate = 5;
        }
        else
        {
            if (star >= StaticData.AdvStars.Second)
            {
                rate = 7;
            }
        }

        for (int i = 0; i < _randomRewards.Length - 1; i++)
        {
            bool wasRand;
            // The integer Random.Range gives 0 to 5. A taken category is probed forward modulo 6,
            // and the scan restarts each time. At most five categories are taken when the last
            // decoy is picked, so a free one always exists and the loop ends, leaving all six
            // entries distinct.
            int currentVariantRand = Random.Range(0, 6);
            do
            {
                wasRand = false;
                for (int j = 0; j < _randomRewards.Length; j++)
                {
                    if (_randomRewards[j].Variant == currentVariantRand)
                    {
                        wasRand = true;
                        currentVariantRand = (currentVariantRand + 1) % 6;
                        break;
                    }
                }
            } while (wasRand);
            _randomRewards[i].Variant = currentVariantRand;
            int randomReward = _randomRewards[i].Variant;
            switch (randomReward)
                {
                    case 0:
                        _randomRewards[i].Type = StaticData.RewardType.Equip;
                        // The integer Random.Range excludes its upper bound, so quality is always
                        // 0, 1 or 2 by star tier.
                        int quality = Random.Range(0, 1);
                        if (star >= StaticData.AdvStars.Third)
                        {
                            quality = Random.Range(2, 3);
                        }
                        else
                        {
                            if (star >= StaticData.AdvStars.Second)
                            {
                                quality = Random.Range(1, 2);
                            }
                        }
                        int lvl = UserData.UserUnit.GetMaxHeroLevel(false);
                        // The first equip of that quality whose minimum level is within 2 of the
                        // top hero level is taken; for level 10 that means 8 to 12. The fallback
                        // is the first equip in the table, and 1 if the table is empty.
                        EquipModel equip = DataStorage.Equip.Values.FirstOrDefault(x => x.Quality == quality && x.MinUnitLevel >= lvl - 2 && !(x.MinUnitLevel > lvl + 2));
                        if (equip == null)
                        {
                            // ReSharper disable once LoopCanBeConvertedToQuery
                            foreach (var pair in DataStorage.Equip)
                            {
                                equip = pair.Value;
                                break;
                            }
                        }
                        _randomRewards[i].Value = equip != null ? equip.ID : 1;
                        break;
                    case 1:
                        _randomRewards[i].Type = StaticData.RewardType.Gold;
                        // Amounts are at least 10, even when the capacity divided by rate is
                        // smaller.
                        _randomRewards[i].Value = Math.Max(10, Random.Range(0, (int) UserData.UserBuilding.WareHouse.CapacityWood / rate));
                        break;
                    case 2:
                        _randomRewards[i].Type = StaticData.RewardType.Wood;
                        _randomRewards[i].Value = Math.Max(10, Random.Range(0, (int) UserData.UserBuilding.WareHouse.CapacityWood / rate));
                        break;
                    case 3:
                        _randomRewards[i].Type = StaticData.RewardType.Stone;
                        _randomRewards[i].Value = Math.Max(10, Random.Range(0, (int) UserData.UserBuilding.WareHouse.CapacityStone/ rate));
                        break;
                    case 4:
                        // Premium amounts by tier: 25 to 29 at Third or above, 10 to 24 at Second,
                        // and 3 to 9 otherwise.
                        _randomRewards[i].Type = StaticData.RewardType.Real;
                        if (star >= StaticData.AdvStars.Third)
                        {
                            _randomRewards[i].Value = Random.Range(25, 30);
                        }
                        else
                        {
                            if (star >= StaticData.AdvStars.Second)
                            {
                                _randomRewards[i].Value = Random.Range(10, 25);
                            }
                            else
                            {
                                _randomRewards[i].Value = Random.Range(3, 10);
                            }
                        }
                        break;
                    case 5:
                        _randomRewards[i].Type = StaticData.RewardType.Potion;
                        // The experience potion list must hold at least three entries; the star
                        // tier picks index 2, 1 or 0.
                        var potions = Potions.Get(StaticData.PotionType.Exp, false);
                        if (star >= StaticData.AdvStars.Third)
                        {
                            _randomRewards[i].Value = potions[2].ID;
                        }
                        else
                        {
                            if (star >= StaticData.AdvStars.Second)
                            {
                                _randomRewards[i].Value = potions[1].ID;
                            }
                            else
                            {
                                _randomRewards[i].Value = potions[0].ID;
                            }
                        }
                        break;
                }
        }
    }

    /// <summary>
    /// For regular objectives Timer is 0, so neither branch does anything. For timed ones the
    /// countdown shows until the timestamp passes Timer; then one Objectives sync is requested and
    /// updating stops.
    /// </summary>
    private void Update()
    {
        if (OnUpdate)
        {
            if (UnixTimeStamp.TimeStamp - 1 < _objective.Timer && _resetTimer != null)
            {
                _resetTimer.text = UnixTimeStamp.GetReadableTimeSpan(_objective.Timer);
            }
            else
            {
                if (_objective.Timer != 0)
                {
                    OnUpdate = false;
                    new CmdRequestUser(UserSync.Objectives).DoIt();
                }
            }
        }
    }

    /// <summary>
    /// The icon's transform is passed so the hint can be placed next to it.
    /// </summary>
    public void OnIconClick()
    {
        if (OnShowHint != null)
        {
            OnShowHint(_icon);
        }
    }

    #region Цель

    /// <summary>
    /// The place is re-armed first. Updating resumes only if a delete handler is attached.
    /// </summary>
    private void ConfirmDelete()
    {
        _wasRewardAnim[_place] = false;
        if (OnDelete != null)
        {
            OnDelete(_objective);
            OnUpdate = true;
        }
    }

    /// <summary>
    /// Deleting is blocked during the daily-quests tutorial; otherwise the player confirms first.
    /// </summary>
    public void OnDeleteClick()
    {
        if (Tutorial.Instance.DopTutor != DopTutors.DailyQuests)
        {
            MessagesController.ShowConfirm(Lang.Get("do_you_have_delete_objectives"), ConfirmDelete);
        }
    }

    #endregion

    #region Дневная цель

    /// <summary>
    /// Restart needs no confirmation. It re-arms the flip and resumes the timer updates once the
    /// handler has run.
    /// </summary>
    public void OnRestartClick()
    {
        _wasRewardAnim[_place] = false;
        if (OnRestart != null)
        {
            OnRestart(_objective);
            OnUpdate = true;
        }
    }

    #endregion
}
