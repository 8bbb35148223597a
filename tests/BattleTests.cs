/*
 * These tests run the battle's rule objects (BuffList, BattleBuff, the armour table in
 * DataStorage, BattleController's damage factor and AbilityController) without any unit. Time is
 * moved on by calling Update or DoUpdate once per frame and adding Time.deltaTime, with a cap of
 * 1000 frames on every loop. Times are compared with a margin of one frame, because a loop stops
 * on the first frame at or past the target.
 */
using StaticData;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The battle's rules that run without unit views (buffs, damage, ability cooldowns). Units
    /// themselves need their prefabs, so the rules inside UnitController are not run here.
    /// </summary>
    [Collection("Game")]
    public class BattleTests
    {
        /// <summary>
        /// The fixture is not stored; these tests only read and change static game state.
        /// </summary>
        public BattleTests(GameFixture game)
        {
        }

        [Fact]
        public void DelayedBuffCountsOnceAppliedAndLastsItsFullTime()
        {
            var buffs = new BuffList();
            // The last argument is a 0.5-second delay before the buff applies.
            buffs.AddBuff(new BattleBuff { Type = BuffType.Curse, Stat = BuffStat.Armor, Value = 5, LifeTime = 1 }, 100, Vector3.zero, 0.5f);
            buffs.AddBuff(new BattleBuff { Type = BuffType.Immune, Stat = BuffStat.Damage, LifeTime = 1 }, 100, Vector3.zero, 0.5f);

            // Only the armour curse waits for its delay; the immunity counts at once.
            Assert.Equal(0, buffs.GetValForStat(BuffStat.Armor));
            Assert.True(buffs.HasImmun(BuffStat.Damage));
            var time = 0f;
            for (var i = 0; i < 1000 && buffs.GetValForStat(BuffStat.Armor) == 0; i++)
            {
                buffs.Update();
                time += Time.deltaTime;
            }
            // The curse applies once 0.5 seconds have passed, give or take one frame.
            Assert.InRange(time, 0.499f, 0.501f + Time.deltaTime);
            Assert.Equal(5, buffs.GetValForStat(BuffStat.Armor));
            for (var i = 0; i < 1000 && buffs.Count > 0; i++)
            {
                buffs.Update();
                time += Time.deltaTime;
            }
            // 0.5 seconds of delay plus the full 1-second lifetime: the delay does not eat into
            // the lifetime.
            Assert.InRange(time, 1.499f, 1.501f + Time.deltaTime);

            buffs.AddBuff(new BattleBuff { Type = BuffType.Pushing, LifeTime = 3 }, 100, Vector3.zero);
            buffs.AddBuff(new BattleBuff { Type = BuffType.Pushing, LifeTime = 3, Value = 2 }, 100, Vector3.zero);
            // A second Pushing buff does not add an entry. The existing one takes the new value 2,
            // and its lifetime is 0.8, not the 3 that was given.
            Assert.Equal(1, buffs.Count);
            Assert.Equal(2, buffs[0].Value);
            Assert.Equal(0.8f, buffs[0].LifeTime);
        }

        [Fact]
        public void DamageGoesThroughShieldsAndScalesByArmourAndGlobalFactors()
        {
            var buffs = new BuffList();
            buffs.AddBuff(new BattleBuff { Type = BuffType.Curse, Stat = BuffStat.HP, Value = 30, LifeTime = 10 }, 100, Vector3.zero);
            buffs.AddBuff(new BattleBuff { Type = BuffType.Curse, Stat = BuffStat.HP, Value = 50, LifeTime = 10 }, 100, Vector3.zero);
            // The two HP curses form an 80-point shield. A 60-point hit is fully absorbed, leaving
            // 20, so the second hit of 35 lets 15 through.
            Assert.Equal(0, buffs.DecHealthBufs(60));
            Assert.Equal(20, buffs.GetValForStat(BuffStat.HP));
            Assert.Equal(15, buffs.DecHealthBufs(35));

            var poison = new BattleBuff { Damage = 7.6f, AoeDamage = 3, BurstDelayMin = 0.2f, BurstDelayMax = 0.2f, LifeTime = 4 };
            // A damage of 7.6 plus 3 area damage comes back as 11.
            Assert.Equal(11, poison.GetDamage());
            poison.InitDamageDelay();
            // After InitDamageDelay the delay is 4, the lifetime, not the 0.2 burst delay.
            Assert.Equal(4, poison.DamageDelay);

            try
            {
                // With no constant for the pair, the armour factor is 1.
                Assert.Equal(1, DataStorage.GetArmoryDps(ArmorType.None, DamageType.Pierce));
                DataStorage.Constants.Add("None_Pierce", 1.5f);
                DataStorage.Constants.Add("UnitsDamageCoef", 0);
                // Load reads UnitsDamageCoef; a coefficient of 0 is expected to give a damage
                // factor of 0.1.
                new BattleController().Load(new BattleData(), null);
                Assert.Equal(1.5f, DataStorage.GetArmoryDps(ArmorType.None, DamageType.Pierce));
                Assert.Equal(0.1f, BattleController.UnitsDamage);
            }
            finally
            {
                DataStorage.Constants.Remove("None_Pierce");
                DataStorage.Constants.Add("UnitsDamageCoef", 1);
                BattleController.UnitsDamage = 1;
            }
        }

        /// <summary>
        /// A chance-based attack ability rolls once per cooldown: the roll starts the cooldown even
        /// when it fails (chance 0 in data.json), and rolls during the cooldown are refused.
        /// </summary>
        [Fact]
        public void AttackAbilityRollsOncePerCooldown()
        {
            // Ability 3 is set up for the player's team with no owner; its chance is 0, so every
            // roll fails.
            var ability = new AbilityController(DataStorage.Abilities[3], Team.PLayer, null);

            Assert.Null(ability.ProcessAttack(null, null, null));
            // The failed roll still starts the full cooldown.
            Assert.Equal(1, ability.GetNormalizedCooldown());
            var time = 0f;
            for (var i = 0; i < 1000 && time < 4; i++)
            {
                ability.DoUpdate(null, (UnitController)null, 0);
                time += Time.deltaTime;
            }
            // A roll during the cooldown is refused, and it does not restart the cooldown.
            Assert.Null(ability.ProcessAttack(null, null, null));
            // The cooldown is 8 seconds. After 4 seconds the normalised value is (8 − 4) / 8 =
            // 0.5.
            Assert.Equal((8 - time) / 8, ability.GetNormalizedCooldown(), 3);
            for (var i = 0; i < 1000 && ability.GetCooldown() > 0; i++)
            {
                ability.DoUpdate(null, (UnitController)null, 0);
                time += Time.deltaTime;
            }
            // The cooldown ends 8 seconds after the first roll, within one frame.
            Assert.InRange(time, 7.999f, 8.001f + Time.deltaTime);
        }
    }
}
