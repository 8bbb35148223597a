/*
 * Tests pet purchases, upgrades through a Pet craft, and pet skins, each checked against local
 * state and the recorded request path. The buying test checks the lazy crystal price for one and
 * two copies. The upgrade test first unequips a worn copy, then crafts the next pet from three
 * copies and completes the craft. The skin test shows that activation does nothing until the skin
 * is owned. PetCount and SetPetCount read and rewrite the pet stacks in DataStorage.Inventory so
 * each test can put the counts back.
 */
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs J1–J3: buying pet copies, upgrading a pet through a Pet craft, pet skins.
    /// </summary>
    [Collection("Game")]
    public class PetTests
    {
        private readonly GameFixture _game;

        public PetTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void BuyingTwoCopiesPaysTheLazyPriceAndAddsBoth()
        {
            var pet = DataStorage.Pets[1];
            var count = PetCount(1);
            var real = DataStorage.UserRes.Real;
            try
            {
                _game.Send(new CmdPetBuy(pet, 2));
                // PriceCrystals 10: lazyCraftCoef2 (5) for two copies, lazyCraftCoef1 (2) for one.
                Assert.Equal(real - 50, DataStorage.UserRes.Real);
                // One copy costs 10 × 2 = 20 and two copies 10 × 5 = 50, so the two-copy
                // coefficient is applied once for the pair.
                Assert.Equal(20, pet.GetCraftBuyPrice(1));
                Assert.Equal(count + 2, PetCount(1));
                Assert.NotNull(_game.LastRequest("pets/buy/1/2"));
            }
            finally
            {
                SetPetCount(1, count);
            }
        }

        [Fact]
        public void UpgradeFreesAWornCopyTakesThreeAndCollectsTheNextPet()
        {
            var count = PetCount(1);
            var nextCount = PetCount(2);
            // Three copies with one worn by unit 3 leave two unequipped, as checked next.
            SetPetCount(1, 3);
            var unit = DataStorage.UserUnits.First(u => u.Idx == 3);
            unit.Pet = 1;
            var gold = DataStorage.UserRes.Gold;
            try
            {
                // What CraftWindow.DoPetUpgrade does when a copy is worn: the UI's pet slot 2 goes out as 4.
                Assert.Equal(2, DataStorage.CountUnequipedPets(1));
                _game.Send(new CmdUnitEquip(unit, null, 2));
                Assert.Equal(3, DataStorage.CountUnequipedPets(1));
                // The 3 in the path is the unit's Idx.
                Assert.NotNull(_game.LastRequest("equip/wear/0/3/4"));

                var now = UnixTimeStamp.TimeStamp;
                // The upgrade must use up the whole stack of pet 1, take 200 gold and start a Pet
                // craft for item 2.
                _game.Send(new CmdPetUpgrade(UserEquip.FindPet(1), DataStorage.Pets[2]));
                Assert.Null(UserEquip.FindPet(1));
                Assert.Equal(gold - 200, DataStorage.UserRes.Gold);
                var craft = DataStorage.Crafts.Single(c => c.Type == CraftType.Pet && c.Item == 2);
                // The 125 s craft timer is bounded by the time before the send and the time now,
                // which covers the clock ticking in between.
                Assert.InRange(craft.Timer, now + 125, UnixTimeStamp.TimeStamp + 125);
                Assert.NotNull(_game.LastRequest("craft/create/Pet/1"));

                _game.Send(new CmdCraftComplete(craft));
                Assert.Equal(nextCount + 1, PetCount(2));
            }
            finally
            {
                unit.Pet = 0;
                // Removes every Pet craft, not only the one made here.
                DataStorage.Crafts.RemoveAll(c => c.Type == CraftType.Pet);
                SetPetCount(1, count);
                SetPetCount(2, nextCount);
            }
        }

        [Fact]
        public void OnlyAnOwnedSkinCanBeActivatedAndABoughtOneIsWorn()
        {
            var pet = DataStorage.Pets[1];
            var plain = DataStorage.PetSkins[1];
            var red = DataStorage.PetSkins[2];
            // Any owned red skin is removed first so the activation below is refused.
            DataStorage.UserPetSkins.RemoveAll(s => s.Skin == red.ID);
            var real = DataStorage.UserRes.Real;
            try
            {
                // Not owned yet: nothing changes locally.
                _game.Send(new CmdPetSkinActivate(pet, red));
                Assert.Equal(plain.ID, pet.GetCurSkin().ID);

                _game.Send(new CmdPetBuySkin(pet, red));
                Assert.Equal(real - red.Cost, DataStorage.UserRes.Real);
                Assert.Equal(red.ID, pet.GetCurSkin().ID);
                Assert.NotNull(_game.LastRequest("pets/skins/buy/2"));

                _game.Send(new CmdPetSkinActivate(pet, plain));
                Assert.Equal(plain.ID, pet.GetCurUserSkin().Skin);
                // Exactly one skin of this pet may be active after switching back.
                Assert.Single(DataStorage.UserPetSkins, s => s.Pet == pet.Avatar && s.IsActive);
                Assert.NotNull(_game.LastRequest("pets/skins/activate/1"));
            }
            finally
            {
                DataStorage.UserPetSkins.RemoveAll(s => s.Skin == red.ID);
                // First throws if the plain skin isn't owned; it is made active again to leave the
                // starting state.
                DataStorage.UserPetSkins.First(s => s.Skin == plain.ID).IsActive = true;
            }
        }

        private static int PetCount(int id)
        {
            var stack = UserEquip.FindPet(id);
            return stack == null ? 0 : stack.Count;
        }

        private static void SetPetCount(int id, int count)
        {
            // The whole stack is removed and then rebuilt with the given count; a count of 0
            // leaves no stack.
            DataStorage.Inventory.RemoveAll(e => e.Type == BagItemType.Pet && e.Pet.ID == id);
            if (count > 0)
                UserEquip.Add(BagItemType.Pet, id, count, false);
        }
    }
}
