// Stand-in for the Facebook SDK for Unity (Facebook.Unity.HideUnityDelegate): FB.Init's second callback; never called.
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
