// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms.ILocalUser).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
