// Stand-in for the Unity engine's social API (the local user behind UnityEngine.Social.localUser): sign-in is
// unavailable, so Authenticate always answers false.
using System;

namespace UnityEngine.SocialPlatforms
{
    internal class LocalUser : ILocalUser
    {
        public string id
        {
            get { return string.Empty; }
        }

        public string userName
        {
            get { return string.Empty; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
