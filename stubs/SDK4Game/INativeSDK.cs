// Stand-in for the 4Game SDK (SDK4Game.INativeSDK): the native sign-in calls, implemented by the game's
// NativeAndroidSDK.
namespace SDK4Game
{
    public interface INativeSDK
    {
        void SignIn(string callbackObj, string callbackMethod);

        void SignOut(string callbackObj, string callbackMethod);

        string GetSignInError();

        string GetSignInCode();

        string GetSignature();
    }
}
