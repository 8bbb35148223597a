// Stand-in for the Unity engine (UnityEngine.QualitySettings): holds the chosen quality level.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        private static int _level;

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index)
        {
            _level = index;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            _level = index;
        }
    }
}
