// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms.IUserProfile).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }

        string userName { get; }
    }
}
