/*
 * Implements INativeSDK by forwarding each call to a static Java method on one Android activity
 * class, passing the callback object and method names through unchanged.
 */
using SDK4Game;
using UnityEngine;

public class NativeAndroidSDK : INativeSDK
{

    private AndroidJavaClass activityClass;

    /// <summary>
    /// Creates the Java class handle on first use and reuses it afterwards, so the class is looked
    /// up only once, on the first call.
    /// </summary>
    private AndroidJavaClass ActivityClass
    {
        get
        {
            if (activityClass == null)
            {
                activityClass = new AndroidJavaClass("eu.inn.unity.UnityPlayerActivity");
            }
            return activityClass;
        }
    }

    public virtual void SignIn(string callbackObj, string callbackMethod)
    {
        ActivityClass.CallStatic("signIn", new object[] { callbackObj, callbackMethod });
    }

    public virtual void SignOut(string callbackObj, string callbackMethod)
    {
        ActivityClass.CallStatic("signOut", new object[] { callbackObj, callbackMethod });
    }

    /// <summary>
    /// The three getters read results held on the Java side; GameApplication reads them only after
    /// the sign-in callback arrives.
    /// </summary>
    public virtual string GetSignInError()
    {
        return ActivityClass.CallStatic<string>("getSignInError");
    }

    public virtual string GetSignInCode()
    {
        return ActivityClass.CallStatic<string>("getSignInCode");
    }

    public virtual string GetSignature()
    {
        return ActivityClass.CallStatic<string>("getSignature");
    }

}
