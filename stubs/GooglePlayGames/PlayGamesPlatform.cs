// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): activating it does nothing;
// nobody is ever signed in.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform _instance = new PlayGamesPlatform();

        private PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Activate()
        {
            return _instance;
        }
    }
}
