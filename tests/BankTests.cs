using System;
using System.Linq;
using System.Text;
using StaticData;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs P1–P4, P6, P9: packs paid through the billing stand-in (the test completes the purchase
    /// the store would have paid), offers, the rewarded video's crystals, web orders.
    /// </summary>
    [Collection("Game")]
    public class BankTests
    {
        /// <summary>
        /// The validation path that every paid pack is expected to post its receipt to.
        /// </summary>
        private const string Validate = "payments/google/validate";
        private readonly GameFixture _game;

        public BankTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void PaidCrystalPackIsGrantedAndItsReceiptValidated()
        {
            var real = DataStorage.UserRes.Real;
            // Cleared first, so the count below shows this purchase alone.
            _game.Server.ClearRequests();
            DataLoader.InApp.InitiatePurchase("crystals_500");
            Assert.Equal(real, DataStorage.UserRes.Real);
            // Set on purpose, so the test can see that the purchase clears it.
            DataStorage.UserStats.WantInter = true;
            UnityPurchasing.CompleteTestPurchase("crystals_500", Receipt("tok500"));
            // The crystals_500 pack is expected to give 550.
            Assert.Equal(real + 550, DataStorage.UserRes.Real);
            Assert.True(GameFixture.Run(() => !DataStorage.UserStats.WantInter), "no interstitial may follow a purchase");
            var body = _game.LastRequest(Validate).Body;
            // The store json, with its purchase token, is expected in the body as Base64 of its
            // UTF-8 bytes.
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"purchaseToken\":\"tok500\"}")), body);
            Assert.Equal(1, _game.Server.Requests.Count(r => r.Path == Validate));
        }

        [Fact]
        public void PaidChestPackGivesTheServersChest()
        {
            var real = DataStorage.UserRes.Real;
            // When the validation answer carries a UserChest, the chest is granted instead of
            // crystals.
            _game.Server.SetAnswer(Validate, "{\"UserChest\": {\"Type\": \"Bank\", \"Slots\": [{\"Type\": \"Gold\", \"Value\": 300}]}}");
            try
            {
                UnityPurchasing.CompleteTestPurchase("chest_pack", Receipt("tokchest"));
                Assert.True(GameFixture.Run(() => DataStorage.UserChest.Type == ChestType.Bank));
                Assert.Equal(300, DataStorage.UserChest.Rewards.Single().Value);
                Assert.Equal(real, DataStorage.UserRes.Real);
            }
            finally
            {
                _game.Server.SetAnswer(Validate, null);
                // Puts back an empty chest so later tests see none.
                DataStorage.UserChest.Update(utils.JSON.Parse("{\"Type\": \"None\", \"Quality\": \"Casual\", \"Slots\": []}"));
            }
        }

        [Fact]
        public void PaidActionBundleGivesEveryRewardAndEndsTheAction()
        {
            // An action must be active for starter_pack to pay out its bundle.
            DataStorage.UserAction.Model = DataStorage.Actions[1];
            var real = DataStorage.UserRes.Real;
            var gold = DataStorage.UserRes.Gold;
            var potion = UserData.UserEquip.FindPotion(1);
            // The potion may not be owned yet, which counts as zero.
            var potions = potion != null ? potion.Count : 0;
            UnityPurchasing.CompleteTestPurchase("starter_pack", Receipt("tokaction"));
            Assert.Equal(real + 100, DataStorage.UserRes.Real);
            Assert.Equal(gold + 1000, DataStorage.UserRes.Gold);
            Assert.Equal(potions + 2, UserData.UserEquip.FindPotion(1).Count);
            Assert.Null(DataStorage.UserAction.Model);
            // Takes back the two potions granted above. This is not in a finally block, so it is
            // skipped when an assertion fails.
            UserData.UserEquip.FindPotion(1).Count -= 2;
        }

        [Fact]
        public void OfferBonusIsPaidOnceOnTopOfThePack()
        {
            // No offer may be pending, otherwise it would change what the packs give.
            Assert.Null(OfferManager.GetNearestOffer());
            var real = DataStorage.UserRes.Real;
            _game.Server.ClearRequests();
            // With a factor of 1.5, crystals_100 is expected to pay 150 once. The second purchase
            // pays the plain 100, and the first validation reports the extra 50 as "bonus".
            CmdPayChecker.Offer = new SpecialOffer { product = "crystals_100", countFactor = 1.5f };
            UnityPurchasing.CompleteTestPurchase("crystals_100", Receipt("tokoffer1"));
            UnityPurchasing.CompleteTestPurchase("crystals_100", Receipt("tokoffer2"));
            Assert.Equal(real + 150 + 100, DataStorage.UserRes.Real);
            Assert.True(GameFixture.Run(() => _game.Server.Requests.Count(r => r.Path == Validate) == 2));
            Assert.Contains("\"bonus\":50", _game.Server.Requests.First(r => r.Path == Validate).Body);
        }

        [Fact]
        public void WatchedVideoPaysItsCrystals()
        {
            var real = DataStorage.UserRes.Real;
            // What the video's end (RewardManagerScreen.OnCompleteVideo) sends.
            _game.Send(new CmdAdvReward(RewardType.Real));
            Assert.Equal(real + 5, DataStorage.UserRes.Real);
            Assert.NotNull(_game.LastRequest("videoreward/real"));
        }

        [Fact]
        public void WebOrderOfCrystalsIsGrantedWhenThePageReportsSuccess()
        {
            // The component is added to a GameObject with this name; ShowOrderBox alone grants
            // nothing until the page reports success.
            var api = new GameObject("NetworkANDDataObject").AddComponent<VKAPI_Social>();
            var real = DataStorage.UserRes.Real;
            api.ShowOrderBox("crystals_100");
            Assert.Equal(real, DataStorage.UserRes.Real);
            api.onOrderSuccess();
            Assert.Equal(real + 100, DataStorage.UserRes.Real);
            // Removes the object so it does not stay in the scene for later tests.
            UnityEngine.Object.Destroy(api.gameObject);
        }

        /// <summary>
        /// A Google Play receipt as the store hands it over: the payload (store json, signature) as a JSON string.
        /// </summary>
        private static string Receipt(string token)
        {
            // The nesting is two levels deep. For token "t" the result is
            // {"Payload":"{\"json\":\"{\\\"purchaseToken\\\":\\\"t\\\"}\",\"signature\":\"sig\"}"}.
            return "{\"Payload\":" + Quote("{\"json\":" + Quote("{\"purchaseToken\":\"" + token + "\"}") + ",\"signature\":\"sig\"}") + "}";
        }

        private static string Quote(string s)
        {
            // Backslashes are escaped before quotes; in the other order, the backslashes just
            // added before the quotes would be doubled.
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
