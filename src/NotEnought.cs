/*
 * Popup listing what the player still lacks. SetupPrice shows one reward item for each resource
 * below the required amount and chooses where the button leads: the market, or the bank when
 * skulls are short. Any button press closes the popup, and btn_bank then opens the chosen screen.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

class NotEnought : GuiScreen
{
    readonly List<RewardItem> _items = new List<RewardItem>();
    GameObject _sampleItem;
    Text _btnText;
    string _switch;
    protected override void OnStart()
    {
        base.OnStart();
        _sampleItem = GetChild<RewardItem>("item").gameObject;
        // Four clones cover the four possible shortfalls; they are made while the sample is still
        // active.
        for (var i = 0; i < 4; i++)
        {
            var rc = Helper.Clone<RewardItem>(_sampleItem);
            _items.Add(rc);
        }

        _sampleItem.SetActive(false);
        _btnText = GetChild<Text>("txt_bank");
    }

    public void SetupPrice(int wood, int stone, int gold, int skull)
    {
        _btnText.text = Lang.Get("market");
        _switch = "market";
        _sampleItem.SetActive(true);
        // c counts the shown items; each shortage takes the next clone, and the rest are hidden
        // afterwards.
        var c = 0;
        if (wood > DataStorage.UserRes.Wood)
        {
            var rc = _items[c++];
            rc.gameObject.SetActive(true);
            rc.Setup(RewardType.Wood, wood - DataStorage.UserRes.Wood, true);
            // The target gains one word pair per missing resource. Needing 120 wood with 100 gives
            // "market wood 20", and the resource words are the same tags Market.OnShow reacts to.
            _switch += " wood " + (wood - DataStorage.UserRes.Wood);
        }

        if (stone > DataStorage.UserRes.Stone)
        {
            var rc = _items[c++];
            rc.gameObject.SetActive(true);
            rc.Setup(RewardType.Stone, stone - DataStorage.UserRes.Stone, true);
            _switch += " stone " + (stone - DataStorage.UserRes.Stone);
        }

        if (gold > DataStorage.UserRes.Gold)
        {
            var rc = _items[c++];
            rc.gameObject.SetActive(true);
            rc.Setup(RewardType.Gold, gold - (int)DataStorage.UserRes.Gold, true);
            _switch += " gold " + (gold - (int)DataStorage.UserRes.Gold);
        }

        if (skull > DataStorage.UserRes.Real)
        {
            var rc = _items[c++];
            rc.gameObject.SetActive(true);
            rc.Setup(RewardType.Real, skull - DataStorage.UserRes.Real, true);
            _btnText.text = Lang.Get("Bank");
            // A skull shortage overrides any market target, since skulls come from the bank.
            _switch = "bank";
        }

        for (; c < _items.Count; c++)
        {
            _items[c].gameObject.SetActive(false);
        }

        _sampleItem.SetActive(false);
    }

    public override void OnBtnClick(Button btn)
    {
        var rc = btn.name;
        // The popup closes on every button; only btn_bank continues to the chosen screen.
        _manager.MoveScreenBack();
        if (rc == "btn_bank")
        {
            _manager.SwitchScreen(_switch);
        }
    }
}
