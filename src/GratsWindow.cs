/*
 * Shows a congratulation screen for a sharing entry of type adventure, unit, division or level-up,
 * with its reward. A division gets a league splash animation, and the other types get the portrait
 * layout. Sharing to the VK wall claims the reward and returns to the previous screen.
 * CheckGratsAndShow decides whether an achievement should open this screen or the level-up screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class GratsWindow : GuiScreen
{
    private Text _desc;

    private Image _icon;

    private Text _rewardVal;

    private Image _rewardIcon;

    private SharingModel _share;

    private Animator _league;

    private Text _leagueName;

    private Image _leagueIcon;


    protected override void OnStart()
    {
        base.OnStart();
        _desc = GetChild<Text>("txt_desc");
        _icon = GetChild<Image>("icon");
        _rewardVal = GetChild<Text>("txt_reward_val");
        _rewardIcon = GetChild<Image>("reward_icon");
        _league = GetChild<Animator>("splash");
        _leagueName = GetChild<Text>("ratingText_name");
        _leagueIcon = GetChild<Image>("skull5");
    }

    public override void OnShow()
    {
        base.OnShow();
        _share = DataStorage.Sharings[_showParam];
        Helper.AnaliticsEvent("other", "sharingShow", _share.Type + ":" + _share.Value);
        // The division and portrait layouts are mutually exclusive, so one node is shown and the
        // other hidden.
        var division = _share.Type == StaticData.SharingType.Division;
        GetNode("level_up").SetActive(!division);
        GetNode("splash").SetActive(division);
        if (division)
        {
            _league.Play("splashLeague");            
        }
        if (_share.Type == StaticData.SharingType.Adventure)
        {
            // The portrait is the first hero among the adventure's first-star unit crew. If there
            // is no such hero, the sprite left from an earlier show stays.
            var crew = DataStorage.AdventuresCrew.Values.Where(x => x.Adventure == _share.Value && x.Stars == StaticData.AdvStars.First && x.Type == StaticData.CrewType.Unit);
            foreach (var c in crew)
            {
                if (c.Type == StaticData.CrewType.Unit && DataStorage.Units[c.CrewID].UnitType == StaticData.UnitType.Hero)
                {
                    _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + DataStorage.Units[c.CrewID].Prefub);
                    break;
                }
            }
        }
        else if (_share.Type == StaticData.SharingType.Unit)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + DataStorage.Units[_share.Value].Prefub);
        }
        else if (_share.Type == StaticData.SharingType.Division)
        {
            var model = DataStorage.Divisions[_share.Value];
            _leagueIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + model.Icon);
            _leagueName.text = Lang.Get(model.League);
        }
        else if (_share.Type == StaticData.SharingType.LevelUp)
        {
            var model = DataStorage.Units[_share.Value];
            var pref = model.Prefub;
            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + pref);
        }
        _desc.text = Lang.Get(_share.TxtScreen);
        // Gold rewards get the gold icon, and every other reward type gets the skull icon.
        _rewardIcon.sprite = ResourcesStorage.GetSprite(_share.RewardType == StaticData.RewardType.Gold ? "GUI/Resources/gold" : "GUI/Resources/skull");
        _rewardVal.text = _share.RewardValue.ToString();
    }


    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_share_vk")
        {
            DataLoader.VkApi.PushWallPost(Lang.Get(_share.TxtSharing), _share.Photo, OnShareComplete);
            // The press event is logged as soon as the post is requested, before it completes.
            Helper.AnaliticsEvent("other", "sharingPress", _share.Type + ":" + _share.Value);
        }
        else base.OnBtnClick(btn);
    }

    private void OnShareComplete()
    {
        new CmdSharingReward(_share).DoIt();
        _manager.MoveScreenBack();
    }

    /// <summary>
    /// Returns true only when it opened a screen. It returns false during tutorials, when no
    /// sharing entry matches the type and value, or when the user's sharing list already holds the
    /// entry. Level-up entries open the hero level screen, and every other type opens this screen.
    /// </summary>
    public static bool CheckGratsAndShow(StaticData.SharingType type, int value)
    {
        if (Tutorial.Instance.IsMainTutorial || Tutorial.Instance.HaveDopTutors)
            return false;
        var model = DataStorage.Sharings.Values.FirstOrDefault(x => x.Value == value && x.Type == type);
        if (model == null)
            return false;
        if (DataStorage.UserSharing != null && DataStorage.UserSharing.Contains(model.ID))
            return false;
        if (model.Type == StaticData.SharingType.LevelUp)
        {
            ScreenManager.Instance.SwitchScreen("hero_level  " + model.ID);
        }
        else
        {
            ScreenManager.Instance.SwitchScreen("grats_social  " + model.ID);
        }
        return true;
    }
}
