/*
 * Drives the settings the options screens change and checks their effect. It covers music volume
 * on a playing source, a save and load round trip through Saver, and switching language and
 * reading localized time text. It also covers Lang's fallback when no server languages are loaded,
 * sending the player's name, and toggling full screen. Each test records the global values it
 * touches and restores them in finally, saving again where settings were saved.
 */
using UnityEngine;
using utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs R1–R8 through what the options screens call: sound volume, saved settings, language,
    /// the player's name and full screen; and the built-in language table.
    /// </summary>
    [Collection("Game")]
    public class OptionsTests
    {
        private readonly GameFixture _game;

        public OptionsTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void VolumeChangesAtOnceAndSettingsSurviveAReload()
        {
            var options = Options.Instance;
            // The starting values are kept so they can be restored and saved again at the end, so
            // the saved settings don't keep the test's values.
            float music = options.MusicVolume;
            bool notifs = options.NotifsOn;
            var source = new GameObject("music").AddComponent<AudioSource>();
            try
            {
                SoundController.PlayMusic("theme", source);
                // What the slider's OnMusicChange does.
                options.MusicVolume = 0.3f;
                SoundController.MusicVolume(options.MusicVolume);
                // Music plays at half the chosen volume, as PlayMusic sets it.
                Assert.Equal(0.15f, source.volume);

                options.NotifsOn = false;
                // After saving, the in-memory values are changed to 1 and true, so the load must
                // bring back the saved 0.3 and false.
                Saver.DoSave();
                options.MusicVolume = 1f;
                options.NotifsOn = true;
                Saver.Instance.Load();
                Assert.Equal(0.3f, Options.Instance.MusicVolume);
                Assert.False(Options.Instance.NotifsOn);
            }
            finally
            {
                options.MusicVolume = music;
                options.NotifsOn = notifs;
                Saver.DoSave();
                Object.Destroy(source.gameObject);
            }
        }

        [Fact]
        public void ChosenLanguageGivesItsTexts()
        {
            var all = DataStorage.AllLangs;
            var localization = DataStorage.Localization;
            int cur = DataStorage.CurLang;
            string lang = Options.Instance.Lang;
            try
            {
                // A two-language table holding only the time_days text.
                DataStorage.AllLangs = JSON.Parse("[{\"Lang\": \"EN\", \"Data\": {\"time_days\": \" days\"}}, " +
                                                  "{\"Lang\": \"RU\", \"Data\": {\"time_days\": \" дн.\"}}]");
                Options.Instance.Lang = "RU";
                DataStorage.SwitchLang(Options.Instance.Lang);
                // Called after the switch so the readable time text uses the new language's words.
                UnixTimeStamp.OnLangChanged();
                // 90000 s is one day (86400 s) plus 3600 s, one hour, so the text starts with 1,
                // the day word, then 1.
                Assert.StartsWith("1 дн. 1", UnixTimeStamp.GetReadable(90000));
            }
            finally
            {
                DataStorage.AllLangs = all;
                DataStorage.Localization = localization;
                DataStorage.CurLang = cur;
                Options.Instance.Lang = lang;
                // Called again after the restore so later readable times use the original
                // language.
                UnixTimeStamp.OnLangChanged();
            }
        }

        [Fact]
        public void LangReadsTheBuiltInTableWithoutAServerLanguage()
        {
            var all = DataStorage.AllLangs;
            var localization = DataStorage.Localization;
            int cur = DataStorage.CurLang;
            try
            {
                // With both tables null, Lang.Get must fill them from the built-in table. A key
                // such as rate_caption1 comes back unchanged, an empty key gives an empty string,
                // and the current entry's Lang must equal the chosen option.
                DataStorage.AllLangs = null;
                DataStorage.Localization = null;
                Assert.Equal("rate_caption1", Lang.Get("rate_caption1"));
                Assert.Equal(string.Empty, Lang.Get(string.Empty));
                Assert.Equal(Options.Instance.Lang, DataStorage.AllLangs[DataStorage.CurLang].GetKey("Lang"));
            }
            finally
            {
                DataStorage.AllLangs = all;
                DataStorage.Localization = localization;
                DataStorage.CurLang = cur;
            }
        }

        [Fact]
        public void NewNameIsSentOnceAndAnEmptyOneNotAtAll()
        {
            string name = DataStorage.UserInfo.Name;
            try
            {
                _game.Send(new CmdPlayerSetName("Tom&Jerry=1"));
                Assert.Equal("Tom&Jerry=1", DataStorage.UserInfo.Name);
                var request = _game.LastRequest("setname");
                Assert.Equal("POST", request.Method);
                // The name goes out as a POST form body; & and = are percent-encoded as %26 and
                // %3D so they aren't read as field separators.
                Assert.Equal("name=Tom%26Jerry%3D1", request.Body);

                // An empty name sends no request and keeps the name set above.
                _game.Send(new CmdPlayerSetName(string.Empty));
                Assert.Null(_game.LastRequest("setname"));
                Assert.Equal("Tom&Jerry=1", DataStorage.UserInfo.Name);
            }
            finally
            {
                DataStorage.UserInfo.Name = name;
            }
        }

        [Fact]
        public void FullScreenSwitchesToA1000x750WindowAndBack()
        {
            int width = Screen.width, height = Screen.height;
            bool full = Screen.fullScreen;
            try
            {
                // "0" gives a 1000 by 750 window and "1" goes back to full screen. The earlier
                // size and mode are restored with SetResolution in finally.
                DataLoader.Instance.SetFullScreen("0");
                Assert.False(Screen.fullScreen);
                Assert.Equal(1000, Screen.width);
                Assert.Equal(750, Screen.height);
                DataLoader.Instance.SetFullScreen("1");
                Assert.True(Screen.fullScreen);
            }
            finally
            {
                Screen.SetResolution(width, height, full);
            }
        }
    }
}
