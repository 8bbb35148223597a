/*
 * Validates a store purchase with the server and applies what it bought. The constructor works out
 * any special-offer bonus, builds the JSON body and signature from the store receipt, and clears
 * the shared Offer. DoIt then grants bank rewards locally before base.DoIt. OnComplete applies
 * chest and bag data from the answer, reports the purchase to analytics services, and may open the
 * unit upgrade screen. Each step looks up _sku in DataStorage.Bank again, so an SKU missing from
 * the bank grants nothing locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using utils;

/// <summary>
/// Команда верификации покупки
/// </summary>
internal class CmdPayChecker : NetCommand
{
    /// <summary>
    /// This field is static and shared by all instances. Each constructor reads it and then resets
    /// it to null, so an offer applies to at most the next command created.
    /// </summary>
    public static SpecialOffer Offer;
    private readonly string _sku;
    private readonly string _token;
    private readonly string _id;
    private readonly string _signature;
    private readonly string _json;
    private readonly PurchaseEventArgs _event;
    /// <summary>
    /// Extra premium currency from a special offer. It is sent to the server in the body and added
    /// to the Real reward in DoIt.
    /// </summary>
    private readonly int _bonus;
    /// <summary>
    /// Unit IDs from action rewards whose static level is below the max hero level. OnComplete
    /// passes them to the unit upgrade screen.
    /// </summary>
    private readonly List<int> _rewardUnit = new List<int>();

    public CmdPayChecker(string sku, string token, string transactionId, PurchaseEventArgs evnt)
    {
        _sku = sku;
        _token = token;
        _id = transactionId;
        _event = evnt;
        _bonus = 0;
        var item = DataStorage.Bank.FirstOrDefault(x => x.SKU == _sku);
        // The offer counts only when its product matches this SKU and the SKU is in the bank.
        if (item != null && Offer != null && Offer.product == _sku)
        {
            // The bonus is the offer's extra share of the pack: countFactor 1.5 on Real 100 plus
            // Bonus 20 gives 0.5 × 120 = 60.
            _bonus = ((Offer.countFactor - 1f)*(item.Real + item.Bonus)).RoundToInt();
        }
        Offer = null;
        var result = _event.purchasedProduct;
        // When store metadata is present, the receipt is read as JSON whose Payload field is
        // itself a JSON string holding json and signature. The inner json is sent base64-encoded
        // from UTF-8, and the signature is returned by GetSignature.
        if (result.metadata != null)
        {
            var dataJson = JSON.Parse(result.receipt);
            var payload = JSON.Parse(dataJson.GetKey("Payload", string.Empty));
            _signature = payload.GetKey("signature", string.Empty);
            _json =
                "{\"payload\":{\"receipt\":\"" +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(payload.GetKey("json", string.Empty))) + "\",\"bonus\":" +
                _bonus + "}}";
            Debug.Log("JSON: " + _json);
        }
        else
        {
            _signature = string.Empty;
            // Without metadata, the raw receipt is inserted unquoted, so it must already be valid
            // JSON. The transaction ID is added, and the signature stays empty.
            _json = "{\"payload\":{\"receipt\":" + result.receipt + ",\"transactionId\":\"" + _id + "\",\"bonus\":" +
                    _bonus + "}}";
        }
        NeedLock = true;
    }

    public override string GetSignature()
    {
        return _signature;
    }

    public override string GetUrl()
    {
        return "payments/google/validate";
    }

    public override bool IsJsonPostData()
    {
        return true;
    }

    public override string GetPostData()
    {
        return _json;
    }

    public override void DoIt()
    {
        // Rewards are applied locally before base.DoIt is called. Action packs grant their reward
        // list and plain packs grant currency. Chest packs grant nothing here, because OnComplete
        // reads the chest from the answer.
        var item = DataStorage.Bank.FirstOrDefault(x => x.SKU == _sku);
        if (item != null)
        {
            if (item.Action > 0)
            {
                ActionModel action = DataStorage.Actions[item.Action];
                foreach (var actionRewardModel in action.Rewards)
                {
                    // Potion rewards are granted one at a time, Count times, each with Value.
                    // Every other type is granted once with Value alone, and its Count is ignored.
                    if (actionRewardModel.Type == StaticData.RewardType.Potion)
                    {
                        for (int i = 0; i < actionRewardModel.Count; i++)
                        {
                            DataStorage.GainReward(actionRewardModel.Type, actionRewardModel.Value,
                                "buy_action", "bank");
                        }
                    }
                    else
                    {
                        DataStorage.GainReward(actionRewardModel.Type, actionRewardModel.Value,
                            "buy_action", "bank");
                        // A unit reward is queued for the upgrade screen only when the max hero
                        // level is above 1 and the unit's static Level is below it. For example,
                        // with max 5, a unit of level 3 is added.
                        if (actionRewardModel.Type == StaticData.RewardType.Unit && UserData.UserUnit.GetMaxHeroLevel() > 1)
                        {
                            if (DataStorage.Units[actionRewardModel.Value].Level < UserData.UserUnit.GetMaxHeroLevel())
                                _rewardUnit.Add(actionRewardModel.Value);
                        }
                    }
                }
                // Clears the current action model once its rewards are granted.
                DataStorage.UserAction.Model = null;
            }
            else if (item.Chest == 0)
            {
                // The currency granted is pack Real + pack Bonus + offer bonus, for example 100 +
                // 20 + 60 = 180.
                DataStorage.GainReward(StaticData.RewardType.Real, item.Real + item.Bonus + _bonus, "real_buying", "bank");
            }
        }
        base.DoIt();
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        // base.OnComplete runs first, and its result is the value returned at the end, whatever
        // the later steps do.
        var result = base.OnComplete(answer, errors);
        var item = DataStorage.Bank.FirstOrDefault(x => x.SKU == _sku);
        // For chest packs, UserChest is taken from the answer, NeedLock is cleared, the current
        // screen is left and the reward screen is opened.
        if (item != null && item.Chest > 0)
        {
            DataStorage.UserChest.Update(answer["UserChest"]);
            NeedLock = false;
            ScreenManager.Instance.MoveScreenBack();
            ScreenManager.Instance.SwitchScreen("reward_manager custom");
        }
        // A UserBag in the answer replaces the whole inventory. The player is then told that items
        // went to mail, and mail is fetched.
        if (answer != null && answer["UserBag"] != null)
        {
            DataStorage.Inventory = new List<UserData.UserEquip>();
            var arr = answer.GetArray("UserBag");
            for (int i = 0; i < arr.Count; i++)
            {
                DataStorage.Inventory.Add(UserData.UserEquip.FromJson(arr[i]));
            }
            MessagesController.ShowMessage(Lang.Get("inventory_overflow_tomail"), 3f);
            var mailCmd = new CmdMailGet();
            mailCmd.DoIt();
        }
        var result1 = _event.purchasedProduct;
        // Analytics run only when the store supplied metadata. The price is parsed from the
        // localized price string.
        if (result1.metadata != null)
        {
            DataStorage.UserStats.WantInter = false;
            float price = result1.metadata.localizedPriceString.ParsePrice();
            Analytics.Transaction(_event.purchasedProduct.definition.id,
                new decimal(price),
                result1.metadata.isoCurrencyCode,
                result1.receipt, null);
            Helper.Log(string.Format("SKU:{0}, CurrencyCode:{1}, ActualPriceValue:{2}", result1.definition.id, result1.metadata.isoCurrencyCode, price));
            if (item != null)
            {
                Kochava.Event kevent = new Kochava.Event(Kochava.EventType.Purchase);
                kevent.price = price;
                kevent.currency = result1.metadata.isoCurrencyCode;
                kevent.name = _event.purchasedProduct.definition.id;
                var dataJson = JSON.Parse(result1.receipt);
                var payload = JSON.Parse(dataJson.GetKey("Payload", string.Empty));
                var json = payload.GetKey("json", string.Empty);
                var sign = payload.GetKey("signature", string.Empty);
                // Receipt json and signature go to GameAnalytics, Unity Analytics, Facebook and
                // Kochava only on Android. On other platforms the Kochava event is still sent, but
                // without a receipt.
                if (Application.platform == RuntimePlatform.Android)
                {
                    // GameAnalytics gets the amount in hundredths, truncated to an int: 4.99
                    // becomes 499.
                    GameAnalytics.NewBusinessEventGooglePlay(result1.metadata.isoCurrencyCode,
                        (int) (new decimal(100)*result1.metadata.localizedPrice),
                        item.Action > 0 ? "action" : "inapp", result1.definition.id, "bank", json, sign);
                    Analytics.Transaction(result1.definition.id,
                        result1.metadata.localizedPrice,
                        result1.metadata.isoCurrencyCode, json, sign);
                    var dict = new Dictionary<string, object>();
                    dict["mygame_packagename"] = item.SKU;
                    FB.LogPurchase(price, result1.metadata.isoCurrencyCode, dict);
                    Helper.AnaliticsEvent("other", result1.definition.id, result1.metadata.isoCurrencyCode, price);
                    kevent.setReceiptFromGooglePlayStore(json, sign);
                }
                Kochava.Tracker.SendEvent(kevent);
            }
        }

        // When a plain pack yielded upgradable units, this closes up to two screens and opens the
        // unit upgrade screen.
        if (item != null && item.Chest == 0 && _rewardUnit.Count > 0)
        {
            NeedLock = false;
            ScreenManager.Instance.MoveScreenBack();
            // The second step back is taken only if a previous screen exists.
            if (!string.IsNullOrEmpty(ScreenManager.Instance.GetPrevScreen()))
            {
                ScreenManager.Instance.MoveScreenBack();
            }
            // Unit IDs are joined with commas: [12, 7] gives "unit_up_buy 12,7".
            var param = string.Empty;
            for (int i = 0; i < _rewardUnit.Count; i++)
            {
                if (i > 0)
                {
                    param += ",";
                }
                param += _rewardUnit[i];
            }
            ScreenManager.Instance.SwitchScreen("unit_up_buy " + param);
        }
        return result;
    }
}
