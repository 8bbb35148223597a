// Stand-in for the Facebook SDK for Unity (Facebook.Unity.AccessToken): nobody logs in here, so none is ever made.
namespace Facebook.Unity
{
    public class AccessToken
    {
        private AccessToken()
        {
        }

        public string UserId { get; private set; }
    }
}
