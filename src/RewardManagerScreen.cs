/*
 * Runs the chest reward screen. On its first show it picks a chest quality from the server answer,
 * the stored user chest or the shark feed tier. It spawns that chest prefab into the render
 * texture and fills the feed and inventory bars. A tap on the big picture, or an automatic call
 * for the custom and bank cases, runs ShowRewards, which opens the chest, fills up to five reward
 * slots and unlocks the buttons. The reward button checks inventory capacity, grants the rewards
 * and sends the assignment command. Update then animates the feed bar by the collected feed, and
 * DoExit leaves to a scene or the previous screen. Setup must come before the first OnShow for the
 * answer to count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal class RewardManagerScreen : GuiScreen
{
    private GameObject _chest;

    private AudioSource _chestDown;
    private AudioSource _chestOpen;
    private AudioSource _soundWin;
    private ButtonAnims _rewardBtn;
    private RawImage _bigPic;
    private Slider _powder;
    private Slider _powderReward;
    private Image _chestIcon;
    private Sprite _imageIcon;
    private Text _feedBonus;
    private Image _pbFill;
    private Image _pbFull;
    private Text _capacity;
    private RewardPowder _powderSfx;
    private ButtonAnims _advReal;
    private Text _advRewardReal;
    private Animator _win;
    private Animator _splash;
    private Animator _reward;
    /// <summary>
    /// Index into DataStorage.ChestParams for the tier the shark feed has reached; Update advances
    /// it as the bar passes a tier's upper bound.
    /// </summary>
    private int _curChest;
    /// <summary>
    /// Feed granted on collect: a base of 0 or 10 plus every Feed slot's value. It is recomputed on
    /// each GetChestSelectedEquips call, which Update makes every frame before collection.
    /// </summary>
    private int _addFeed;
    /// <summary>
    /// Set once the feed bar animation ends; from then on Update skips its capacity and counter
    /// work while DoExit waits.
    /// </summary>
    private bool _waitExit;
    /// <summary>
    /// Number shown in the feed label, stepped by Update toward UserShark.Feed + _addFeed.
    /// </summary>
    private int _curFeed;
    /// <summary>
    /// Step of the chest icon swap in ChangeSpriteEffect; it starts at FadeIn, the enum's zero
    /// value.
    /// </summary>
    private ChangeState _state;
    private utils.JSONNode _answer;
    /// <summary>
    /// Five fixed slots bound to children "item_0".."item_4" in OnStart; ShowRewards fills them in
    /// order from index 0.
    /// </summary>
    private readonly RewardItem[] _rewards = new RewardItem[5];
    /// <summary>
    /// Becomes true when ShowRewards first runs; it makes ShowRewards run only once and unlocks
    /// every button except big_pic.
    /// </summary>
    private bool _skip;
    /// <summary>
    /// Guards the one-time setup in OnShow; later shows, such as returning from inventory_resize,
    /// only restore the reward animator state.
    /// </summary>
    private bool _wasShowed;
    /// <summary>
    /// Count of filled reward slots, also used as the reward animator's "state" integer.
    /// </summary>
    private int _rewardStateIdx;

    /// <summary>
    /// Resolves child widgets by name. Reward slots start hidden and are filled only in
    /// ShowRewards.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        _reward = GetChild<Animator>("reward");
        for (var i = 0; i < _rewards.Length; i++)
        {
            _rewards[i] = GetChild<RewardItem>("item_" + i);
            _rewards[i].gameObject.SetActive(false);
        }

        _chestDown = GetChild<AudioSource>("chest_down");
        _chestOpen = GetChild<AudioSource>("chest_open");
        _soundWin = GetChild<AudioSource>("sound_win");
        _rewardBtn = GetChild<ButtonAnims>("btn_reward");
        _bigPic = GetChild<RawImage>("big_pic");
        // big_pic displays the texture that Unit2Texture renders, and OnShow later places the
        // chest model there.
        _bigPic.texture = ScreenManager.Instance.Unit2Texture.GetTexture();
            
        _powder = GetChild<Slider>("powder");
        _powderReward = GetChild<Slider>("powder_reward");
        _chestIcon = GetChild<Image>("shark_chest");
        _feedBonus = GetChild<Text>("txt_bounus");
        _pbFill = GetChild<Image>("pb_fill");
        _pbFull = GetChild<Image>("pb_full");
        _capacity = GetChild<Text>("txt_capacity");
        _powderSfx = GetComponentInChildren<RewardPowder>();
        _advReal = GetChild<ButtonAnims>("btn_video_reward_real");
        _advRewardReal = GetChild<Text>("txt_reward_val_real");
        _win = GetChild<Animator>("win");
        _splash = GetChild<Animator>("splash");
    }

    /// <summary>
    /// Stores the server answer; only its "UserChest" node is read, in OnShow for quality and in
    /// ShowRewards for the open sound.
    /// </summary>
    public void Setup(utils.JSONNode answer)
    {
        _answer = answer;
    }

    /// <summary>
    /// Feed still left to animate on the bar. -1 means idle; Update treats values below 0.5 as "not
    /// collected yet" and values above -0.5 as "animating". The collect callback sets it to
    /// _addFeed.
    /// </summary>
    private float _curAddFeed = -1.0f;
    public override void OnShow()
    {
        base.OnShow();

        if (_wasShowed)
        {
            // Re-sets the animator integer so the slot animation matches the filled count again; 0
            // means nothing was shown yet.
            if (_rewardStateIdx > 0)
            {
                _reward.SetInteger("state", _rewardStateIdx);
            }
            return;
        }

        _wasShowed = true;
        GetNode("node_powder").SetActive(false);
        // The tag "shark" selects the splash panel, any other tag the win panel, so exactly one of
        // them starts active.
        _splash.gameObject.SetActive(_showTag == "shark");
        _win.gameObject.SetActive(!_splash.gameObject.activeSelf);
        _rewardBtn.gameObject.SetActive(false);
        _advReal.gameObject.SetActive(false);
        ScreenManager.Instance.Unit2Texture.gameObject.SetActive(true);

        // Quality precedence: Common by default, then the answer's UserChest, then the stored
        // chest if it holds rewards, otherwise the shark feed tier for the "shark" tag.
        var quality = StaticData.ChestQuality.Common; 

        if (_answer != null)
        {
            var uc = _answer["UserChest"];
            quality = uc.GetEnum("Quality", StaticData.ChestQuality.Common);
            // Updating the stored chest first lets the Rewards.Count check below see the rewards
            // that came with the answer.
            DataStorage.UserChest.Update(uc);
        }

        if (DataStorage.UserChest.Rewards.Count > 0)
        {
            quality = DataStorage.UserChest.Quality;
            var t = DataStorage.UserChest.Type;
            // Shark, bank and untyped chests swap to the splash panel; other chest types keep the
            // win panel with its star animation.
            if (t == StaticData.ChestType.Shark 
                || t == StaticData.ChestType.Bank 
                || t == StaticData.ChestType.None)
            {
                _win.gameObject.SetActive(false);
                _splash.gameObject.SetActive(true);
                _splash.Play("splashReward");
            }
            else
            {
                _win.Play("splashVictoryStars1");
            }
        }
        else if (_showTag == "shark")
        {
            _splash.Play("splashReward");
            // Uses the larger of Feed and OldFeed; for example Feed 40 and OldFeed 55 give the
            // tier for 55. That tier index is cast straight to ChestQuality.
            quality = (StaticData.ChestQuality) DataStorage.GetChestForFeed(Math.Max(DataStorage.UserShark.Feed, DataStorage.UserShark.OldFeed));
            DataStorage.UserShark.Timer = UnixTimeStamp.TimeStamp + 24*3600; // выдали награду до след.дня (можно забыть) 
        }

        // Only inside a battle manager: PvP stats, music volume tween, win sound and
        // congratulation queues.
        var bm = _manager as BattleScreensManager; 
        if (bm != null)
        {
            if (BattleScreensManager.PvpCrew != null) // новый вид для учёта побед в пвпа
            {
                DataStorage.UserStats.PvpaAttacks++;
                DataStorage.UserStats.PvpaWins++;
            }

            if (Options.Instance.SoundsOn)
            {
                if (Options.Instance.MusicVolume > 0.2f)
                {
                    // Changes the battle music volume using half the option volume, holds for 9.3
                    // s, then changes it back; this is skipped when the music option is 0.2 or
                    // lower.
                    TimersManager.Add(
                        new Tweens(transform)
                            .Volume(bm.Music, Options.Instance.MusicVolume*0.5f, 0.1f, 0.3f)
                            .Wait(9.3f)
                            .Volume(bm.Music, 0.1f, Options.Instance.MusicVolume*0.5f));
                }

                SoundController.PlaySound(_soundWin.clip.name, _soundWin);
            }

            CheckGrats();
        }

        // The prefab path uses the quality enum name. The chest is parented to this screen, plays
        // "jump" and then cross-fades into a queued "idle".
        _chest = Helper.Clone(ResourcesStorage.GetPrefab("Props/chest_" + quality), transform);
        var an = _chest.GetComponentInChildren<Animation>();
        an.Play("jump");
        an.CrossFadeQueued("idle", 0.3f);
            
        if (_chestDown != null)
        {
            SoundController.PlaySound(_chestDown.clip.name, _chestDown);
        }

        _manager.Unit2Texture.ShowChest(_chest);

        // Bar range: the minimum is the current tier's SharkScale - 1 and the maximum is the next
        // tier's SharkScale, or the current one at the last tier. For example, tier 0 with scales
        // 10 and 30 and feed 15 gives min 9, max 30 and the label "15/30".
        _curChest = DataStorage.GetChestForFeed(DataStorage.UserShark.Feed);
        var max = _curChest < DataStorage.ChestParams.Count-1
            ? DataStorage.ChestParams[_curChest + 1].SharkScale
            : DataStorage.ChestParams[_curChest].SharkScale;
        _powder.maxValue = max;
        _powder.minValue = DataStorage.ChestParams[_curChest].SharkScale - 1;
        _powder.value = DataStorage.UserShark.Feed;
        _powderReward.maxValue = max;
        _powderReward.minValue = DataStorage.ChestParams[_curChest].SharkScale - 1;
        _powderReward.value = DataStorage.UserShark.Feed;

        _chestIcon.sprite = ResourcesStorage.GetSprite("GUI/Chest/" + DataStorage.ChestParams[_curChest].Quality);
        _curFeed = DataStorage.UserShark.Feed;
        _feedBonus.text = _curFeed + "/" + max;
            

        // Inventory bar from unequipped item count over capacity; for example 18 of 20 gives fill
        // 0.9 and the full marker off.
        var used = DataStorage.CountUnequipedItems();
        _capacity.text = used + "/" + DataStorage.UserRes.Inventory;
        _pbFill.fillAmount = (float)used / (float)DataStorage.UserRes.Inventory;
        _pbFull.enabled = used >= DataStorage.UserRes.Inventory;

        // Custom chests, and bank chests shown under "unknown", open at once without waiting for a
        // tap.
        if (_showTag == "custom"
            || (_showTag == "unknown" && DataStorage.UserChest.Type == StaticData.ChestType.Bank))
        {
            ShowRewards();
        }
    }

    /// <summary>
    /// Rebuilds the congratulation queues of the adventure and island managers. A boss adventure at
    /// its first star counts only in a plain adventure battle, not in PvP or an encounter. A
    /// division gain counts when progress exceeds the saved option. A level-up counts when the
    /// first ship's captain has Exp below BattleExp.
    /// </summary>
    private void CheckGrats()
    {
        AdventureScreenManager.GratsWindows.Clear();

        if (BattleScreensManager.AdventureId > 0
            && BattleScreensManager.PvpCrew == null
            && BattleScreensManager.EncounterId <= 0)
        { 
            var a = DataStorage.UserAdventures.FirstOrDefault(x => x.Model.ID == BattleScreensManager.AdventureId);
            if (a != null 
                && a.Model.Type == StaticData.AdventureType.Boss 
                && a.Stars == StaticData.AdvStars.First)
            {
                AdventureScreenManager.GratsWindows.Add(new UserData.GratsCollection { type = StaticData.SharingType.Adventure, values = BattleScreensManager.AdventureId });

                // One fixed act and island pair also sets the WantRate flag.
                if (a.Model.Island == 5 && a.Model.Act == 1)
                {
                    AdventureScreenManager.WantRate = true;
                }
            }
        }

        IslandScreenManager.GratsWindows.Clear();

        if (DataStorage.UserProgress.Division > Options.Instance.Division)
        {
            IslandScreenManager.GratsWindows.Add(new UserData.GratsCollection { type = StaticData.SharingType.Division, values = DataStorage.UserProgress.Division });
            // Saving the new division at once keeps the same division grat from being queued again
            // on a later battle.
            Options.Instance.Division = DataStorage.UserProgress.Division;
            Saver.DoSave();
        }

        var c = DataStorage.UserShips[0].GetCaptain();
        if (c != null && c.Exp < c.BattleExp)
        {
            AdventureScreenManager.GratsWindows.Add(new UserData.GratsCollection { type = StaticData.SharingType.LevelUp, values = c.Model.ID });
        }
    }

    /// <summary>
    /// big_pic always goes to ShowRewards, which ignores repeats. Every other button, including
    /// those passed to the base class, is ignored until _skip shows that the rewards were revealed.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "big_pic")
        {
            ShowRewards();
            return;
        }

        if (!_skip)
        {
            return;
        }

        if (btn.name == "btn_reward")
        {                
            // The callback runs only when CollectChestReward passes its capacity check. It hides
            // the buttons, starts the powder effect from each Feed slot, grants the summed feed
            // and starts Update's bar animation through _curAddFeed.
            CollectChestReward(() =>
            {
                btn.gameObject.SetActive(false);
                _advReal.gameObject.SetActive(false);

                for (var i = 0; i < _rewards.Length; i++)
                {
                    if (_rewards[i].Type == StaticData.RewardType.Feed)
                    {
                        _powderSfx.Run(i, _chestOpen);
                    }
                    // Setting the type to None stops GetChestSelectedEquips from counting this
                    // slot as equipment or feed afterwards.
                    _rewards[i].Type = StaticData.RewardType.None;
                    _rewards[i].SetCheckboxEnabled(false);
                }

                DataStorage.GainReward(StaticData.RewardType.Feed, _addFeed, string.Empty, string.Empty, true);
                // Starts Update's bar animation. With _addFeed 0 the first step of 0.1 takes
                // _curAddFeed to -0.1, so DoExit starts on the next frame.
                _curAddFeed = _addFeed;

                // OldFeed is cleared only after collecting, so the shark tier in OnShow stops
                // using it afterwards.
                DataStorage.UserShark.OldFeed = 0;

                if (DataStorage.UserChest.Rewards.Count > 0)
                {
                    DataStorage.UserChest.Rewards.Clear();
                }
            });
        }
        else if (btn.name == "btn_buy")
        {
            _manager.SwitchScreen("inventory_resize");
        }
        else if (btn.name == "btn_video_reward_real")
        {
            ShowRewardedAd();
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Runs once, guarded by _skip. It turns the stored chest rewards, or the shark rewards for the
    /// "shark" tag, into one JSON list and fills the slots. It sets the reward animator state,
    /// plays the chest open, and after 0.8 s reveals the collect button, the powder node and, in
    /// battle, the video button.
    /// </summary>
    private void ShowRewards()
    {
        if (_skip)
        {
            return;
        }

        _skip = true;
        if (Options.Instance.SoundsOn && _answer != null)
        {
            var uc = _answer["UserChest"];
            // A Common answer plays the bag sound; a missing UserChest node falls back to Casual
            // and so plays the chest sound.
            var quality = uc != null ? uc.GetEnum("Quality", StaticData.ChestQuality.Common) : StaticData.ChestQuality.Casual;
            if (quality == StaticData.ChestQuality.Common) // bag
            {
                SoundController.PlaySound("bag_open", _chestOpen);
            }
            else
            {
                SoundController.PlaySound("open_chest", _chestOpen);
            }
        }

        var idx = 0;
        utils.JSONArray ja = null;
        // Both sources are written into the same JSON shape, with Type as the enum name, so one
        // parsing loop handles them.
        if (DataStorage.UserChest.Rewards.Count > 0) // battle & custom chest
        {
            ja = new utils.JSONArray();
            for (int i = 0; i < DataStorage.UserChest.Rewards.Count; i++)
            {
                var r = DataStorage.UserChest.Rewards[i];
                
                var jo = new utils.JSONClass();
                jo.Add("Type", (utils.JSONNode)r.Type.ToString());
                jo.Add("Value", r.Value);
                jo.Add("Idx", r.Idx);
                
                ja.Add(jo);
            }
        }
        else if (_showTag == "shark")
        {
            ja = new utils.JSONArray();
            for (int i = 0; i < DataStorage.UserShark.Rewards.Count; i++)
            {
                var r = DataStorage.UserShark.Rewards[i];

                var jo = new utils.JSONClass();
                jo.Add("Type", (utils.JSONNode)r.Type.ToString());
                jo.Add("Value", r.Value);
                jo.Add("Idx", r.Idx);

                ja.Add(jo);
            }
        }

        if (ja != null)
        {
            var animate = _manager is BattleScreensManager;
            for (var i = 0; i < ja.Count; i++)
            {
                var type = ja[i].GetEnum("Type", StaticData.RewardType.None);
                // Exp, Energy and ObjectivePoint take no slot, so idx can end below ja.Count; for
                // example three entries with one Exp give state 2.
                if (type == StaticData.RewardType.Exp || type == StaticData.RewardType.Energy || type == StaticData.RewardType.ObjectivePoint)
                {
                    continue;
                }
                
                // Each slot is activated for Setup and ShowFxses and then deactivated again; only
                // the animator integer set after the loop is changed for display here.
                _rewards[idx].gameObject.SetActive(true);
                _rewards[idx].Setup(type, ja[i].GetInt("Value", 0), true);
                _rewards[idx].AssignIdx = ja[i].GetInt("Idx", 0);
                _rewards[idx].FeedPrice = 0f;
                _rewards[idx].ShowFxses(animate);
                _rewards[idx].gameObject.SetActive(false);
                idx++;
            }
            _rewardStateIdx = idx;
            _reward.SetInteger("state", _rewardStateIdx); // bag animation (fly from up to down)
        }

        var chestFx = _chest.GetComponent<RewardChestView>();
        if (chestFx != null)
        {
            chestFx.ShowOpenFx();
        }

        var a = _chest.GetComponentInChildren<Animation>();
        a.Play("open");

        TimersManager.Add(new EasyTimer(0.8f, () =>
        {
            _rewardBtn.gameObject.SetActive(true);
            GetNode("node_powder").SetActive(Tutorial.IsDopTutorComplete(DopTutors.GiftsGod)
                                             || Tutorial.Instance.DopTutor == DopTutors.GiftsGod);

            var animate = _manager is BattleScreensManager;
            if (animate)
            {
                // The video button stays hidden in act 1 on islands below 4, or when no video is
                // available; its label shows the VideoRewardReal constant with a sign.
                var s = DataStorage.UserProgress.Act == 1 && DataStorage.UserProgress.Island < 4
                        || !AdsManager.HaveVideo();
                _advReal.gameObject.SetActive(!s);
                _advRewardReal.text = DataStorage.GetConstant("VideoRewardReal", 1).Signed();
            }

            _bigPic.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// The button is hidden first so it cannot be pressed twice; OnCompleteVideo is passed as the
    /// completion callback.
    /// </summary>
    public void ShowRewardedAd()
    {
        _advReal.gameObject.SetActive(false);
        AdsManager.ShowVideo(OnCompleteVideo);
    }

    /// <summary>
    /// Grants a Real reward through a command and counts watched videos in user prefs, reading a
    /// default of 1. It sends a tracker event when the count is 5, 10, 50 or 100, then stores n +
    /// 1; the first completion reads 1 and stores 2.
    /// </summary>
    void OnCompleteVideo()
    {
        Helper.AnaliticsEvent("other", "showRewardVideo");
        new CmdAdvReward(StaticData.RewardType.Real).DoIt();
        
        var n = DataStorage.GetUserPrefs("watched_rewarded_ads", 1);
        if (n == 5 || n == 10 || n == 50 || n == 100)
        {
            Kochava.Tracker.SendEvent("watched_rewarded_ads_" + n);
        }
        
        new CmdSetPrefs("watched_rewarded_ads", n + 1).DoIt();
    }
        
    /// <summary>
    /// Over capacity it opens inventory_resize and returns, granting nothing and skipping
    /// onComplete; a total exactly equal to capacity passes. Otherwise it grants each visible slot
    /// except Feed, sends the inventory slot indexes and then runs onComplete.
    /// </summary>
    private void CollectChestReward(UnityAction onComplete)
    {
        var totalUsed = DataStorage.CountUnequipedItems() + GetChestSelectedEquips();
        if (totalUsed > DataStorage.UserRes.Inventory)
        {
            _manager.SwitchScreen("inventory_resize");
            return;
        }

        // Source precedence: the "shark" tag, then battle adventure, encounter or boss mode, then
        // the chest type for "unknown", then "custom". If none matches the source stays empty, and
        // GainReward then gets true as its last argument.
        var bm = _manager as BattleScreensManager;
        var source = string.Empty;
        if (_showTag == "shark")
        {
            source = "daily_shark_reward";
        }
        else if (bm != null && (BattleScreensManager.AdventureId > 0))
        {
            source = "adventure_reward";
        }
        else if (bm != null && (BattleScreensManager.EncounterId > 0))
        {
            source = "encounter_reward";
        }
        else if (bm != null && BattleScreensManager.BossMode)
        {
            source = "bigboss_reward";
        }
        else if (_showTag == "unknown")
        {
            switch (DataStorage.UserChest.Type)
            {
                case StaticData.ChestType.Adventure:
                    source = "adventure_reward";
                    break;
                case StaticData.ChestType.Bank:
                    source = "buy_custom_chest";
                    break;
                case StaticData.ChestType.Bigboss:
                    source = "bigboss_reward";
                    break;
                case StaticData.ChestType.Encounter:
                    source = "encounter_reward";
                    break;
                case StaticData.ChestType.Shark:
                    source = "daily_shark_reward";
                    break;
                default:
                    source = "unknown_reward";
                    break;
            }
        }
        else if (_showTag == "custom")
        {
            source = "buy_custom_chest";
        }

        // AssignIdx values of inventory slots joined by commas, for example "0,2"; when there are
        // none the command gets an empty string.
        var invIdxses = string.Empty;
        var count = 0;
        for (var i = 0; i < _rewards.Length; i++)
        {
            if (!_rewards[i].Visible)
            {
                continue;
            }

            if (_rewards[i].IsForInventory)
            {
                if (invIdxses.Length > 0)
                {
                    invIdxses += ",";
                }
                invIdxses += _rewards[i].AssignIdx.ToString();
                count++;
                
                DataStorage.GainReward(_rewards[i].Type, _rewards[i].Value, source, "reward", String.IsNullOrEmpty(source));
            }
            else if (_rewards[i].Type != StaticData.RewardType.Feed)
            {
                DataStorage.GainReward(_rewards[i].Type, _rewards[i].Value, source, "reward", String.IsNullOrEmpty(source));
            }

            if (_rewards[i].Type == StaticData.RewardType.Support)
            {
                // A Support reward's Value is matched against a model's Avatar to get the title
                // for the analytics event.
                var model = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _rewards[i].Value);
                if (model != null)
                {
                    Helper.AnaliticsEvent("other", "support_unlocked", model.Title);
                }
            }
        }

        if (count == 0)
        {
            new CmdChestAssign(string.Empty).DoIt();
        }
        else
        {
            new CmdChestAssign(invIdxses).DoIt();
        }
        onComplete();
    }

    /// <summary>
    /// Hides the item's back background and scales it to one over 0.2 s; objects that are not a
    /// RewardItem are ignored.
    /// </summary>
    private void OnFinishItemRotate(UnityEngine.Object item)
    {
        var ri = item as RewardItem;
        if (ri != null)
        {
            ri.HideBackFon();
            new Tweens(ri.transform).ScaleTo(Vector3.one, 0.2f);
        }
    }

    /// <summary>
    /// Previews how many unequipped items the inventory slots would add. It adds each one to
    /// UserEquip, counts, then removes them again. As a side effect it recomputes _addFeed: 0 in
    /// boss mode or with any show tag, else 10, plus Feed slot values. For example, no tag and Feed
    /// slots 5 and 7 give 22.
    /// </summary>
    private int GetChestSelectedEquips()
    {
        _addFeed = BattleScreensManager.BossMode || !string.IsNullOrEmpty(_showTag) ? 0 : 10; 
        
        var before = DataStorage.CountUnequipedItems();
        for (var i = 0; i < _rewards.Length; i++)
        {
            if (_rewards[i].IsForInventory)
            {
                if (_rewards[i].Type == StaticData.RewardType.Equip)
                {
                    UserData.UserEquip.Add(StaticData.BagItemType.Equip, _rewards[i].Value);
                }
                else if (_rewards[i].Type == StaticData.RewardType.Potion)
                {
                    UserData.UserEquip.Add(StaticData.BagItemType.Potion, _rewards[i].Value);
                }
                else if (_rewards[i].Type == StaticData.RewardType.Pet)
                {
                    UserData.UserEquip.Add(StaticData.BagItemType.Pet, _rewards[i].Value);
                }
            }
            else if (_rewards[i].Type == StaticData.RewardType.Feed)
            {
                _addFeed += _rewards[i].Value;
            }
        }
        var diff = DataStorage.CountUnequipedItems() - before;

        // The matching removals restore UserEquip, so the count is only a preview and nothing
        // stays added.
        for (var i = 0; i < _rewards.Length; i++)
        {
            if (_rewards[i].IsForInventory)
            {
                if (_rewards[i].Type == StaticData.RewardType.Equip)
                {
                    UserData.UserEquip.Remove(StaticData.BagItemType.Equip, _rewards[i].Value);
                }
                else if (_rewards[i].Type == StaticData.RewardType.Potion)
                {
                    UserData.UserEquip.Remove(StaticData.BagItemType.Potion, _rewards[i].Value);
                }
                else if (_rewards[i].Type == StaticData.RewardType.Pet)
                {
                    UserData.UserEquip.Remove(StaticData.BagItemType.Pet, _rewards[i].Value);
                }
            }
        }

        return diff;
    }

    /// <summary>
    /// Swaps the chest icon to _imageIcon in steps, one step per frame. FadeOut raises alpha by
    /// deltaTime each frame, about one second from 0 to full. Complete clears _imageIcon, which
    /// stops Update from calling this.
    /// </summary>
    private void ChangeSpriteEffect()
    {
        Color toColor = _chestIcon.color;

        switch (_state)
        {
            case ChangeState.FadeIn:
                _state = ChangeState.ChangeImage;
                _chestIcon.color = new Color(toColor.r, toColor.g, toColor.b, toColor.a - 1f * Time.deltaTime);
                // Enables the icon's first child at the start of the swap.
                _chestIcon.transform.GetChild(0).gameObject.SetActive(true);
                if (_chestIcon.color.a <= 0f)
                {
                    _state = ChangeState.ChangeImage;
                }
                break;

            case ChangeState.ChangeImage:
                _chestIcon.sprite = _imageIcon;
                _state = ChangeState.FadeOut;
                break;

            case ChangeState.FadeOut:
                _chestIcon.color = new Color(toColor.r, toColor.g, toColor.b, toColor.a + 1f * Time.deltaTime);

                if (_chestIcon.color.a >= 1f)
                {
                    _state = ChangeState.Complete;
                }
                break;

            case ChangeState.Complete:
                _imageIcon = null;
                break;
        }
    }
        
    private enum ChangeState { FadeIn = 0, ChangeImage = 1, FadeOut = 2, Complete = 3 };

    /// <summary>
    /// Before collection it refreshes the capacity bar every frame and runs the inventory tutorial
    /// check when over capacity. During the feed animation it moves the bar and returns early.
    /// Otherwise it steps the feed label toward its target.
    /// </summary>
    private void Update()
    {
        if (_curAddFeed < 0.5f && !_waitExit)
        {
            var used = DataStorage.CountUnequipedItems() + GetChestSelectedEquips();
            _capacity.text = used + "/" + DataStorage.UserRes.Inventory;
            _pbFill.fillAmount = (float)used / (float)DataStorage.UserRes.Inventory;
            _pbFull.enabled = used >= DataStorage.UserRes.Inventory;
            if (used > DataStorage.UserRes.Inventory)
            {
                Tutorial.CheckDopTutorInventory();
            }
        }

        if (_imageIcon != null)
        {
            ChangeSpriteEffect();
        }

        if (_curAddFeed > -0.5f)
        {
            // Step is deltaTime * _addFeed * 0.5, with a floor of 0.1. For example _addFeed 20 at
            // 60 fps gives about 0.167 per frame and drains in about 2 s; small amounts move at
            // 0.1 per frame.
            var df1 = Time.deltaTime*_addFeed*0.5f;
            if (df1 < 0.1f)
            {
                df1 = 0.1f;
            }
            _curAddFeed -= df1;
            var val = _powder.value + df1;
            // Caps the bar at the stored Feed, so it can show only feed that UserShark.Feed
            // already holds.
            val = Mathf.Min(val, DataStorage.UserShark.Feed);
            // Passing the current range's maximum moves to the next tier. It recomputes the range
            // as OnShow does, hides the preview bar and queues the next tier's icon unless a swap
            // is already running.
            if (val >= _powder.maxValue && _curChest < DataStorage.ChestParams.Count-1)
            {
                var c = _curChest + 1;
                _powderReward.gameObject.SetActive(false);
                _powder.maxValue = c < DataStorage.ChestParams.Count-1 
                    ? DataStorage.ChestParams[c+1].SharkScale
                    : DataStorage.ChestParams[c].SharkScale;
                _powder.minValue = DataStorage.ChestParams[c].SharkScale - 1;
                if (_imageIcon == null)
                {
                    _imageIcon = ResourcesStorage.GetSprite("GUI/Chest/" + DataStorage.ChestParams[c].Quality);
                }
                _curChest++;
                _feedBonus.text = _curFeed + "/" + _powder.maxValue.RoundToInt();
            }
            _powder.value = val;
            // Setting -1 makes this exit branch run only once; _waitExit then keeps Update idle
            // until DoExit changes scene or screen.
            if (_curAddFeed < 0.05f)
            {
                _waitExit = true;
                _powderReward.gameObject.SetActive(false);
                _curAddFeed = -1f;
                StartCoroutine(DoExit());
            }
            return;
        }

        if (_waitExit)
        {
            return;
        }

        // Moves _curFeed by the truncated deltaTime * _addFeed, or by the sign when that truncates
        // to 0, for example _addFeed 10 at 60 fps. The value is clamped if it passes the target in
        // the sign's direction.
        if (_curFeed != DataStorage.UserShark.Feed + _addFeed)
        {
            var sign = Math.Sign(DataStorage.UserShark.Feed + _addFeed - _curFeed);
            var diff = (int)(Time.deltaTime*_addFeed);
            if (diff == 0)
            {
                diff = sign;
            }
            _curFeed += diff;
            if ((sign < 0 && _curFeed < DataStorage.UserShark.Feed + _addFeed)
                || (sign > 0 && _curFeed > DataStorage.UserShark.Feed + _addFeed))
            {
                _curFeed = DataStorage.UserShark.Feed + _addFeed;
            }
            _feedBonus.text = _curFeed + "/" + _powder.maxValue.RoundToInt();
        }
        // The preview bar shows stored feed plus the pending _addFeed.
        _powderReward.value = DataStorage.UserShark.Feed + _addFeed;
    }

    /// <summary>
    /// Waits one second after the bar stops. In battle it routes scenes through DoExitFromBattle;
    /// otherwise it clears the shark rewards and moves back a screen.
    /// </summary>
    private IEnumerator DoExit()
    {
        yield return new WaitForSeconds(1f);

        if (_manager is BattleScreensManager)
        {
            DoExitFromBattle();
        }
        else
        {
            DataStorage.UserShark.Rewards.Clear();
            _manager.MoveScreenBack();
        }
    }

    /// <summary>
    /// Checks in order: encounter goes to the global map for its act, PvP goes to Island, main
    /// tutorial or boss mode goes to Adventures or Island by tutorial phase. Any other case is a
    /// plain adventure, which may queue a bundle pack before loading Adventures.
    /// </summary>
    public static void DoExitFromBattle()
    {
        if (BattleScreensManager.EncounterId > 0)
        {
            // The scene suffix is Act - 1, so act 2 loads "global_map1".
            var act = DataStorage.Encounters[BattleScreensManager.EncounterId].Act - 1;
            Helper.LoadScene("global_map" + act);
            return;
        }

        if (BattleScreensManager.PvpCrew != null)
        {
            IslandScreenManager.StartScreen = Tutorial.Instance.HaveDopTutors ? "island" : "choice_pvp";
            Helper.LoadScene("Island");
            return;
        }


        if (Tutorial.Instance.IsMainTutorial 
            || BattleScreensManager.BossMode)
        {
            if (DataStorage.UserBoss != null)
            {
                DataStorage.UserBoss.Friend = null;
            }

            // The tutorial phase is stored in prefs as the enum name, with Start as the default.
            var ut = DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString());
            if (ut == TutorPhase.ResIsland.ToString() 
                || ut == TutorPhase.SecondAdv.ToString() 
                || ut == TutorPhase.ThirdAdv.ToString())
            {
                Helper.LoadScene("Adventures");
            }
            else
            {
                IslandScreenManager.StartScreen = "island";
                Helper.LoadScene("Island");
            }
            return;
        }

        var adv = DataStorage.Adventures[BattleScreensManager.AdventureId];
        

        // Island thresholds come from constants with defaults, plus one fixed value.
        // BundleLoaderWindow.Pack is set only when AddBundlesFor returns more than zero.
        if (adv.Act == 1 && adv.Island == DataStorage.GetConstant("MissionForEncounters", 5)
            && !Tutorial.IsDopTutorComplete(DopTutors.Encounters))
        {
            var encountersBundle = ResourcesStorage.AddBundlesFor(BundlePack.Encounters);
            if (encountersBundle > 0)
            {
                BundleLoaderWindow.Pack = BundlePack.Encounters;
            }
        }
        else if (adv.Act == 1 && adv.Island == DataStorage.GetConstant("MissionForPvp", 15))
        {
            var encountersBundle = ResourcesStorage.AddBundlesFor(BundlePack.PvP);
            if (encountersBundle > 0)
            {
                BundleLoaderWindow.Pack = BundlePack.PvP;
            }
        }
        else if (adv.Act == 1 && adv.Island == 29)
        {
            var act2Bundle = ResourcesStorage.AddBundlesFor(BundlePack.Act2);
            if (act2Bundle > 0)
            {
                BundleLoaderWindow.Pack = BundlePack.Act2;
            }
        }

        Helper.LoadScene("Adventures");
    }
}
