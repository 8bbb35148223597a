/*
 * Tests three features: the rate-the-app answer stored as a user pref, local notifications, and
 * the HUD alert panel. The notification test sets a running upgrade and missing energy, then
 * schedules through DataLoader.UpdateLocalNotifs and reads each notification's delay with Delay.
 * Switching notifications off must empty the schedule. The alert test checks that
 * GlobalNotifPanel.DoUpdate reports a finished upgrade exactly once. Every test restores what it
 * changed and updates again.
 */
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job Q2 (rate the app), R2 with T2 (local notifications on and off) and T3 (HUD alerts).
    /// </summary>
    [Collection("Game")]
    public class OtherTests
    {
        private readonly GameFixture _game;

        public OtherTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void RateAnswerIsStoredAsAPref()
        {
            try
            {
                _game.Send(new CmdSetPrefs("rate", "later"));
                // GetUserPrefs returns the given default, here an empty string, when the key is
                // absent.
                Assert.Equal("later", DataStorage.GetUserPrefs("rate", string.Empty));
                Assert.NotNull(_game.LastRequest("user/prefs/rate/later"));
            }
            finally
            {
                DataStorage.UserPrefs.Remove("rate");
            }
        }

        [Fact]
        public void LocalNotificationsAreScheduledOnlyWhileSwitchedOn()
        {
            var options = Options.Instance;
            bool on = options.NotifsOn;
            // The first building with no upgrade running; First throws if every building is busy.
            var building = DataStorage.UserBuildings.First(x => x.Timer == 0);
            var res = DataStorage.UserRes;
            int energy = res.Energy, energyTimer = res.EnergyTimer;
            try
            {
                options.NotifsOn = true;
                // 600 s until the upgrade ends; with the 3 s spare its notice falls 603 s from
                // now, and the range allows one second to pass.
                building.Timer = UnixTimeStamp.TimeStamp + 600;
                res.Energy = DataStorage.UserProgress.GetEnergyCap() - 2;
                res.EnergyTimer = UnixTimeStamp.TimeStamp;
                DataLoader.UpdateLocalNotifs();
                // Each time has 3 s to spare; a point of energy takes 600 / (9 + hero level 1) s.
                Assert.InRange(Delay(LocalNotifType.Upgrade), 602, 603);
                // Two missing points at 60 s each make 120 s, plus the 3 s, giving 123.
                Assert.InRange(Delay(LocalNotifType.Energy), 122, 123);
                // 259200 s is three days of 86400 s and is checked exactly.
                Assert.Equal(259200, Delay(LocalNotifType.Day3));

                options.NotifsOn = false;
                DataLoader.UpdateLocalNotifs();
                Assert.Empty(NotificationManager.Scheduled);
            }
            finally
            {
                options.NotifsOn = on;
                building.Timer = 0;
                res.Energy = energy;
                res.EnergyTimer = energyTimer;
                // Scheduling again after the restore makes the pending notifications match the
                // player's real state.
                DataLoader.UpdateLocalNotifs();
            }
        }

        [Fact]
        public void FinishedUpgradeBecomesANewHudAlertOnce()
        {
            var building = DataStorage.UserBuildings.First(x => x.Timer == 0);
            try
            {
                // The first call takes any alerts already pending, so the next call's result comes
                // only from this building's finished timer.
                GlobalNotifPanel.DoUpdate(false);
                building.Timer = UnixTimeStamp.TimeStamp - 10;
                var top = GlobalNotifPanel.DoUpdate(false);
                Assert.Equal(GlobalNotifMode.Upgrade, top.Mode);
                Assert.Equal(building.Model.ID, top.Value);
                Assert.True(top.Big);
                // A third call gives null, so the same finished upgrade is not reported twice.
                Assert.Null(GlobalNotifPanel.DoUpdate(false));
            }
            finally
            {
                building.Timer = 0;
                GlobalNotifPanel.DoUpdate(false);
            }
        }

        private static int Delay(LocalNotifType type)
        {
            // Single throws unless exactly one scheduled notification has this type's ID; the
            // delay is truncated to whole seconds.
            return (int)NotificationManager.Scheduled.Single(x => x.Id == (int)type).Delay.TotalSeconds;
        }
    }
}
