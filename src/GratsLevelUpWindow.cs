/*
 * Shows a level-up congratulation for the sharing entry named by the screen parameter. It compares
 * the unit's new level with the previous level and shows the gains in HP, armor and damage per
 * second. Sharing to the VK wall claims the sharing reward and closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

internal class GratsLevelUpWindow : GuiScreen
{
    private Text _caption;

    private Text _hp;

    private Text _armor;

    private Text _damage;

    private Image _icon;

    private Text _level;

    private SharingModel _share;


    protected override void OnStart()
    {
        base.OnStart();
        _caption = GetChild<Text>("txt_desc");
        _hp = GetChild<Text>("txt_val_hp");
        _armor = GetChild<Text>("txt_val_armor");
        _damage = GetChild<Text>("txt_val_dps");
        _icon = GetChild<Image>("icon");
        _level = GetChild<Text>("txt_level");
    }

    public override void OnShow()
    {
        base.OnShow();
        _share = DataStorage.Sharings[_showParam];

        // Any other sharing type closes the screen at once.
        if (_share.Type != StaticData.SharingType.LevelUp)
        {
            _manager.MoveScreenBack();
            return;
        }
        var nextLvl = DataStorage.Units[_share.Value];
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + nextLvl.Prefub);
        _level.text = string.Format(Lang.Get("unit_level"), nextLvl.Level);

        // Searches for the same avatar one level lower. If none exists, prev stays equal to
        // nextLvl and every delta shows as zero.
        var prev = nextLvl;
        foreach (var model in DataStorage.Units.Values)
        {
            if (model.Avatar == nextLvl.Avatar && model.Level == nextLvl.Level - 1)
            {
                prev = model;
                break;
            }
        }

        _hp.text = Helper.Signed(nextLvl.HP - prev.HP);
        _armor.text = Helper.Signed(nextLvl.Armor - prev.Armor);


        // DPS is main-hand damage times the coefficient, divided by the mean burst delay, plus AoE
        // damage when it is positive. Example: damage 10, coefficient 1 and delays 0.4 and 0.6
        // give 10 / 0.5 = 20.
        var unitDps = DataStorage.GetConstant("UnitsDamageCoef", 1f);
        var nextDps = 0;
        var currentDps = 0;

        var weapon = nextLvl.DefaultMainHand > 0 ? DataStorage.Weapons[nextLvl.DefaultMainHand] : null;
        if (weapon != null)
        {
            var avgDelay = 0.5f * (weapon.BurstDelayMin + weapon.BurstDelayMax);
            nextDps += Helper.RoundToInt(weapon.Damage * unitDps / avgDelay);
            if (weapon.AoEDamage > 0)
                nextDps += Helper.RoundToInt(weapon.AoEDamage * unitDps / avgDelay);
        }

        // A unit with no main-hand weapon contributes 0 DPS.
        weapon = prev.DefaultMainHand > 0 ? DataStorage.Weapons[prev.DefaultMainHand] : null;
        if (weapon != null)
        {
            var avgDelay = 0.5f * (weapon.BurstDelayMin + weapon.BurstDelayMax);
            currentDps += Helper.RoundToInt(weapon.Damage * unitDps / avgDelay);
            if (weapon.AoEDamage > 0)
                currentDps += Helper.RoundToInt(weapon.AoEDamage * unitDps / avgDelay);
        }

        _damage.text = Helper.Signed(nextDps - currentDps);
        _caption.text = Lang.Get(_share.TxtScreen);
    }


    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_share_vk")
        {
            DataLoader.VkApi.PushWallPost(Lang.Get(_share.TxtSharing), _share.Photo, OnShareComplete);
        }
        else base.OnBtnClick(btn);
    }

    /// <summary>
    /// Runs only after the wall post completes, so the reward is claimed only for a finished share.
    /// </summary>
    private void OnShareComplete()
    {
        new CmdSharingReward(_share).DoIt();
        _manager.MoveScreenBack();
    }
}
