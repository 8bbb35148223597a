/*
 * Shark feeding screen with six chest tiers. OnShow marks the tiers reached by the larger of Feed
 * and OldFeed, moves the glow to the current tier and fills the progress arc. Update switches
 * between a countdown with a speed-up price and an open state once the timer ends or rewards are
 * waiting. Buttons spend Real to skip the wait, open rewards through the reward manager screen, or
 * show item chances for a chest quality; closing is blocked while a chest is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets_Scripts_Network.NetCommands;

class SharkWindow : GuiScreen
{
    private readonly Text[] _chances = new Text[5];
    private readonly Outline[] _outlines = new Outline[5];
    /// <summary>
    /// Filled in OnStart from the labels' authored colours, then used as a palette by
    /// GetColorForChance.
    /// </summary>
    private readonly Color[] _colors = new Color[5];
    private Image _chestInfoIcon;
    private readonly Text[] _chestFeed = new Text[6];
    private readonly Image[] _chests = new Image[6];
    private readonly Image[] _quallity = new Image[6];
    private readonly Image[] _states = new Image[6];
    private Image _stateCircle;
    private ParticleSystem _stateCircleFx;
    private Text _sharkTime;
    private Text _unlockPrice;
    private Text _curFeed;
    private Material _grayscale;
    private GameObject _btnSpeedUp;
    private GameObject _btnOpen;
    private int _curChest;
    /// <summary>
    /// Set when a reward or speed-up command is sent, so that Update does not send CmdSharkReward
    /// again every frame.
    /// </summary>
    private bool _requestReward;

    protected override void OnStart()
    {
        base.OnStart();
        
        for (int i = 0; i < _chestFeed.Length; i++)
        {
            _chestFeed[i] = GetChild<Text>("val_powder" + i);
            _chests[i] = GetChild<Image>("chest" + i);
            _quallity[i] = GetChild<Image>("quallity_lock" + i);
            _states[i] = GetChild<Image>("state_chest" + i);
        }

        // The material of chest1 serves as the grayscale look for tiers not yet reached.
        _grayscale = _chests[1].material;
        if (BuildSettings.UseBundles)
                _grayscale.shader = Shader.Find(_grayscale.shader.name);

        _unlockPrice = GetChild<Text>("txt_real");
        _curFeed = GetChild<Text>("txt_full_powder");

        _chestInfoIcon = GetChild<Image>("chest");

        for (int i = 0; i < _chances.Length; i++)
        {
            _chances[i] = GetChild<Text>("txt_chance" + (i + 1));
            _colors[i] = _chances[i].color;
            _outlines[i] = _chances[i].GetComponent<Outline>();
        }

        _stateCircle = GetChild<Image>("pb_state_chest");
        _stateCircleFx = GetChild<ParticleSystem>("pb_state_chest_fx");
        if (_stateCircleFx != null)
            _stateCircleFx.gameObject.SetActive(false);
        _btnSpeedUp = GetChild<Button>("btn_speed_up").gameObject;
        _btnOpen = GetChild<Button>("btn_open").gameObject;
        _sharkTime = GetChild<Text>("txt_timer");
    }

    public override void OnShow()
    {
        base.OnShow();

        GetNode("node_info").gameObject.SetActive(false);
        GetNode("price_speed-up").SetActive(true);
        _btnOpen.SetActive(false);
        _btnSpeedUp.SetActive(true);

        // _curChest indexes ChestParams, _chests and chetDelta, so it must stay between 0 and 5.
        _curChest = DataStorage.GetChestForFeed(Math.Max(DataStorage.UserShark.Feed, DataStorage.UserShark.OldFeed));
        for (int i = 0; i < _chestFeed.Length && i < DataStorage.ChestParams.Count; i++)
        {
            _chestFeed[i].text = DataStorage.ChestParams[i].SharkScale.ToString();
            // Reached tiers drop the grayscale material and unreached tiers get it; only the
            // current tier shows its quality lock.
            _chests[i].material = _curChest >= i ? null : _grayscale;
            _quallity[i].enabled = (i == _curChest);
            _states[i].gameObject.SetActive(_curChest >= i);
        }
        _curFeed.text = Math.Max(DataStorage.UserShark.Feed, DataStorage.UserShark.OldFeed).ToString();

        GetNode("chest_glow").transform.SetParent(_chests[_curChest].transform, false);

        if (_curChest < 5)
        {
            // Maps the fraction of the way from the current tier's SharkScale to the next onto
            // that tier's arc segment. For example, with scales 100 and 300 and a feed of 200 at
            // tier 1, the fraction is 0.5 and the fill is 0.348 + 0.5 × 0.096 = 0.396.
            float[] chetDelta = { 0.243f, 0.348f, 0.444f, 0.55f, 0.652f, 0.772f };
            float curChestFullness = (float)(Math.Max(DataStorage.UserShark.Feed, DataStorage.UserShark.OldFeed) - DataStorage.ChestParams[_curChest].SharkScale) / 
                (DataStorage.ChestParams[_curChest + 1].SharkScale - DataStorage.ChestParams[_curChest].SharkScale);
            _stateCircle.fillAmount = chetDelta[_curChest] + curChestFullness * (chetDelta[_curChest + 1] - chetDelta[_curChest]);
        }
        else
            _stateCircle.fillAmount = 1;
    }

    void Update()
    {
        // A chest counts as ready when the timer has passed or rewards are already held; the price
        // then reads 0 and the open button replaces speed-up.
        if (DataStorage.UserShark.Timer <= UnixTimeStamp.TimeStamp || DataStorage.UserShark.Rewards.Count > 0)
        {
            _unlockPrice.text = "0";
            GetNode("price_speed-up").SetActive(false);
            GetNode("knopka_glow").SetActive(true);
            _sharkTime.text = Lang.Get("btn_open_chest");
            _btnSpeedUp.SetActive(false);
            _btnOpen.SetActive(true);
            // Rewards are requested only once. After that, or whenever rewards exist, the GiftsGod
            // extra tutorial starts unless it is already running or complete.
            if (!_requestReward && DataStorage.UserShark.Rewards.Count == 0)
            {
                _requestReward = true;
                new CmdSharkReward().DoIt();
            }
            else if(Tutorial.Instance.DopTutor != DopTutors.GiftsGod && !Tutorial.IsDopTutorComplete(DopTutors.GiftsGod))
                Tutorial.Instance.RunDopTutor(DopTutors.GiftsGod);            
        }
        else
        {
            _btnOpen.SetActive(false);
            _sharkTime.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserShark.Timer);

            // The cost is 1 plus remaining days × sharkSpeedUpCost1 (default 1) × the tier's
            // SpeedUp. For example, 43200 seconds left with SpeedUp 20 gives 1 + 10 = 11.
            int cost = 1 + Helper.RoundToInt(((DataStorage.UserShark.Timer - UnixTimeStamp.TimeStamp) / 86400f) *
                DataStorage.GetConstant("sharkSpeedUpCost1", 1f) * DataStorage.ChestParams[_curChest].SpeedUp);
            _unlockPrice.text = cost.ToString();
            GetNode("knopka_glow").SetActive(false);
        }
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_close" || btn.name == "btn_close_bkg")
        {
            // Closing is refused while a chest is ready, returning before GuiScreen can handle the
            // button.
            if (DataStorage.UserShark.Timer <= UnixTimeStamp.TimeStamp || DataStorage.UserShark.Rewards.Count > 0)
            {
                MessagesController.ShowMessage(Lang.Get("lock_shark_screen"), 3f);
                return;
            }
        }
        else if (btn.name == "btn_speed_up")
        {
            // The price is read back from the label Update last wrote, so the charge matches what
            // was shown.
            int cost = Helper.Parse(_unlockPrice.text);
            if (DataStorage.UserRes.Real < cost)
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, cost);
            else
            {
                if (cost > 0)
                {
                    _requestReward = true;
                    new CmdSharkSpeedup(cost).DoIt();
                }
                // When cost is positive and no rewards are held, one click sends both the speed-up
                // and the reward request.
                if (DataStorage.UserShark.Rewards.Count == 0)
                {
                    _requestReward = true;
                    new CmdSharkReward().DoIt();
                }
                else
                {
                    _manager.SwitchScreen("reward_manager shark");
                }
            }
        }
        else if (btn.name == "btn_open")
        {
            if (DataStorage.UserShark.Rewards.Count == 0)
            {
                // With no rewards yet, a locking Shark user sync is requested instead of opening
                // the reward manager.
                var cmd = new CmdRequestUser(UserSync.Shark);
                cmd.NeedLock = true;
                cmd.DoIt();
            }
            else
                _manager.SwitchScreen("reward_manager shark");
        }
        else if (btn.name.StartsWith("chest") && Tutorial.Instance.DopTutor == DopTutors.None)
        {
            // Chest info opens only when no extra tutorial is running and the chest is still
            // counting down with no rewards.
            if (DataStorage.UserShark.Timer > UnixTimeStamp.TimeStamp && DataStorage.UserShark.Rewards.Count == 0)
            {
                int idx = Helper.Parse(btn.name);
                ShowChestInfo(idx);
            }
        }
        else if (btn.name == "btn_hide_popup")
        {
            GetNode("node_info").gameObject.SetActive(false);
        }

        // Every button except a blocked close reaches GuiScreen handling, including the ones
        // handled above.
        base.OnBtnClick(btn);
    }

    private string GetKeyForChance(int chance)
    {
        // Chance bands are 500 and up, 300–499, 100–299, 40–99, and below 40; for example, 120
        // gives "chest_chance_3".
        if (chance >= 500)
            return Lang.Get("chest_chance_1");
        if (chance >= 300)
            return Lang.Get("chest_chance_2");
        if (chance >= 100)
            return Lang.Get("chest_chance_3");
        if (chance >= 40)
            return Lang.Get("chest_chance_4");
        return Lang.Get("chest_chance_5");
    }

    private Color GetColorForChance(int chance)
    {
        // Bands map to the palette in reverse order: 500 and up takes the colour of txt_chance5,
        // and below 40 takes that of txt_chance1. For example, 120 takes _colors[2].
        if (chance >= 500)
            return _colors[4];
        if (chance >= 300)
            return _colors[3];
        if (chance >= 100)
            return _colors[2];
        if (chance >= 40)
            return _colors[1];
        return _colors[0];
    }

    private void ShowChestInfo(int idx)
    {
        GetNode("node_info").gameObject.SetActive(true);
        // Uses the chest whose Quality, cast to int, equals idx; the icon path uses the Quality
        // name.
        ChestModel chest = DataStorage.Chests.Find(x => (int)x.Quality == idx);

        _chestInfoIcon.sprite = ResourcesStorage.GetSprite("GUI/Chest/" + chest.Quality);

        _chances[0].text = GetKeyForChance(chest.ItemStandartChance);
        _chances[0].color = GetColorForChance(chest.ItemStandartChance);
        _chances[1].text = GetKeyForChance(chest.ItemCommonChance);
        _chances[1].color = GetColorForChance(chest.ItemCommonChance);
        _chances[2].text = GetKeyForChance(chest.ItemUncommonChance);
        _chances[2].color = GetColorForChance(chest.ItemUncommonChance);
        _chances[3].text = GetKeyForChance(chest.ItemRareChance);
        _chances[3].color = GetColorForChance(chest.ItemRareChance);
        _chances[4].text = GetKeyForChance(chest.ItemLegendaryChance);
        _chances[4].color = GetColorForChance(chest.ItemLegendaryChance);

        for (int i = 0; i < _chances.Length; i++)
            _outlines[i].effectColor = _chances[i].color;
    }

}
