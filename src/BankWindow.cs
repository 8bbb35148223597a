/*
 * Shop screen with a free tile, a chest tile, a row of paid packs and a time-limited offer shown
 * either as a bank banner or as a detail panel. OnStart collects the tiles, and OnShow fills them
 * from DataStorage.Bank, using store products when available. ShowCurAction is the single switch
 * between the "bank", "action", "non_action" and "info" nodes. Update keeps the offer countdown
 * current and falls back to the bank view once the offer expires or is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

internal class BankWindow : GuiScreen
{
    /// <summary>
    /// Slot 0 is the free tile, slot 1 the chest, and slots 2 onward hold the item0..item4 children
    /// that exist, in that order.
    /// </summary>
    readonly List<BankItem> _items = new List<BankItem>();
    readonly List<RewardItem> _rewards = new List<RewardItem>();
    Text _bankActionTimer;
    Text _infoActionTimer;
    RewardItem _sample;
    Text _actionPrice;

    protected override void OnStart()
    {
        base.OnStart();
        _items.Add(GetChild<BankItem>("item_free"));
        _items.Add(GetChild<BankItem>("item_chest"));
        // Missing children are skipped, so the number of pack slots equals the number of item
        // children present.
        for (var i = 0; i < 5; i++)
        {
            var rc = GetChild<BankItem>("item" + i);
            if (rc != null)
            {
                _items.Add(rc);
            }
        }

        _bankActionTimer = GetNode("bank").GetChild<Text>("txt_timer");
        _infoActionTimer = GetNode("info").GetChild<Text>("txt_timer");
        _sample = GetChild<RewardItem>("item0");
        _actionPrice = GetChild<Text>("txt_action_buy");
        GetNode("info").SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();

        GetNode("popup_info").SetActive(false);
        // The free tile is set up here, but Update hides it again every frame.
        _items[0].Setup();

        // The chest tile is offered only while some chest-sourced support is still unowned; the
        // first bank entry with Chest > 0 is then used as the chest product.
        BankModel chest = null;
        foreach (var support in DataStorage.Supports)
        {
            var chr = support.Value;
            if (!chr.IsFromChest)
            {
                continue;
            }

            var rc = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == chr.Avatar);
            if (rc == null)
            {
                chest = DataStorage.Bank.FirstOrDefault(x => x.Chest > 0);
                break;
            }
        }

        var armory = UserData.UserBuilding.Armory.Level;
        // The armory must be built (level above zero) for the chest to appear, even when a chest
        // entry was found.
        _items[1].Visible = chest != null && armory > 0;
        if (chest != null)
        {
            // On WebGL, or when the store lacks the SKU or its metadata, the tile is filled from
            // the bank model instead of the store product.
            var product = DataLoader.WebGl ? null : DataLoader.InApp.products.WithID(chest.SKU);
            if (product != null && product.metadata != null)
            {
                _items[1].Setup(product);
            }
            else
            {
                _items[1].Setup(chest);
            }
        }

        // Plain packs are the bank entries that are neither offers (Action 0) nor chests (Chest
        // 0), sorted by ascending Real.
        var realItems = new List<BankModel>();
        foreach (var item in DataStorage.Bank)
        {
            if (item.Action == 0 && item.Chest == 0)
            {
                realItems.Add(item);
            }
        }

        realItems = realItems.OrderBy(x => x.Real).ToList();
        // Slot i takes pack i - 2, so at least _items.Count - 2 plain packs must exist or the
        // indexing throws.
        for (var i = 2; i < _items.Count; i++)
        {
            var prod = DataLoader.WebGl ? null : DataLoader.InApp.products.WithID(realItems[i - 2].SKU);
            if (prod != null && prod.metadata != null)
            {
                _items[i].Setup(prod);
            }
            else
            {
                _items[i].Setup(realItems[i - 2]);
            }
        }

        // An "action" tag opens the offer details when an offer exists and the bank view
        // otherwise. The tag is cleared so that a later plain show does not reopen the details.
        if (_showTag == "action")
        {
            ShowCurAction(DataStorage.UserAction.Model == null);
            _showTag = string.Empty;
        }
        else
        {
            // Without the tag, the current view is kept: detail panel if it was open, bank
            // otherwise.
            ShowCurAction(!GetNode("info").activeSelf);
        }
    }

    void Update()
    {
        _items[0].Visible = false;
        // If the offer disappears while its details are open, the view returns to the bank.
        if (GetNode("info").activeSelf && DataStorage.UserAction.Model == null)
        {
            ShowCurAction(true);
        }

        if (DataStorage.UserAction.Model != null)
        {
            _bankActionTimer.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserAction.Timer);
            _infoActionTimer.text = _bankActionTimer.text;
            // On expiry the offer model is cleared here, which also stops the timer updates on
            // later frames.
            if (DataStorage.UserAction.Timer < UnixTimeStamp.TimeStamp)
            {
                DataStorage.UserAction.Model = null;
                ShowCurAction(true);
            }
        }
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn == null)
        {
            return;
        }

        if (btn.name == "btn_free")
        {
        }
        else if (btn.name == "btn_action" && (ScreenManager.Instance as BattleScreensManager) == null)
        {
            ShowCurAction(false);
        }
        else if (btn.name == "btn_action_buy")
        {
            // Buying returns the view to the bank first. The purchase uses the bank entry whose
            // Action equals the current offer ID, and the waiting screen is shown before the store
            // purchase starts.
            ShowCurAction(true);
            var bankItem = DataStorage.Bank.Find(x => x.Action == DataStorage.UserAction.Model.ID);
            Helper.AnaliticsEvent("other", "clickTransaction", bankItem.SKU, 0f);
            if (DataLoader.InApp != null)
            {
                _manager.SwitchScreen("waiting");
                DataLoader.InApp.InitiatePurchase(bankItem.SKU);
            }
        }
        else if (btn.name == "btn_chest_info")
        {
            GetNode("popup_info").SetActive(true);
        }
        else if (btn.name == "btn_hide_popup")
        {
            GetNode("popup_info").SetActive(false);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// bank = true shows the bank view and false shows the offer details. With a live offer, true
    /// shows "bank" and "action", while false shows only "info". With no offer or an expired one,
    /// "non_action" is shown, "info" is hidden, "bank" follows the argument, and nothing else is
    /// filled in.
    /// </summary>
    void ShowCurAction(bool bank)
    {
        var nonAction = DataStorage.UserAction.Model == null || DataStorage.UserAction.Timer < UnixTimeStamp.TimeStamp;
        GetNode("bank").SetActive(bank);
        GetNode("action").SetActive(bank && !nonAction);
        GetNode("non_action").SetActive(nonAction);
        GetNode("info").SetActive(!bank && !nonAction);
        if (nonAction)
        {
            return;
        }

        // The icon, timer and ribbon are filled in whichever node is visible.
        var node = bank ? GetNode("bank") : GetNode("info");
        node.GetChild<Image>("action_icon").sprite =
            ResourcesStorage.GetSprite("GUI/Action/" + DataStorage.UserAction.Model.Image);
        var timer = node.GetChild<Image>("action_timer");
        if (timer != null)
        {
            timer.gameObject.SetActive(true);
        }

        var ribbon = node.GetChild<Image>("ribbon");
        if (ribbon != null)
        {
            ribbon.gameObject.SetActive(true);
        }

        if (bank)
        {
            var create = node.GetChild<ButtonAnims>("btn_action");
            create.interactable = true;
            create.PaintToGreen();
            if (DataStorage.UserAction.Model == null)
            {
                GetNode("non_action").SetActive(true);
                GetNode("action").SetActive(false);
            }
            else
            {
                GetNode("non_action").SetActive(false);
                GetNode("action").SetActive(true);
            }
        }
        else if (DataStorage.UserAction.Model != null)
        {
            // The sample is switched on while cloning so that new reward items start active.
            // Earlier clones are reused by index, so the list only grows.
            _sample.gameObject.SetActive(true);
            for (var i = 0; i < DataStorage.UserAction.Model.Rewards.Count; i++)
            {
                var rwr = DataStorage.UserAction.Model.Rewards[i];
                if (i >= _rewards.Count)
                {
                    _rewards.Add(Helper.Clone<RewardItem>(_sample.gameObject));
                }

                _rewards[i].Setup(rwr.Type, rwr.Value, true);
                // A count is only set for rewards that carry one; others show just type and value.
                if (rwr.Count > 0)
                {
                    _rewards[i].SetCount(rwr.Count);
                }
            }

            _sample.gameObject.SetActive(false);

            if (_actionPrice != null)
            {
                var model = DataStorage.Bank.FirstOrDefault(x => x.Action == DataStorage.UserAction.Model.ID);
                // On WebGL the price comes from the bank model's Voice field; otherwise it is the
                // store's localized price, with fixed text when no product or metadata exists.
                if (DataLoader.WebGl && model != null)
                {
                    _actionPrice.text = model.Voice + " гол.";
                }
                else
                {
                    var product = model != null ? DataLoader.InApp.products.WithID(model.SKU) : null;
                    _actionPrice.text = product != null && product.metadata != null
                        ? product.metadata.localizedPriceString
                        : "$110";
                }
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }
}
