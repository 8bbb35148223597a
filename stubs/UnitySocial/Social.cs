// Stand-in for the Unity engine's social API (UnityEngine.Social): there is no platform here, so the local user
// is never signed in.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser _localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return _localUser; }
        }
    }
}
