/*
 * Bridges UI sign-in and sign-out requests to the native Android SDK and shows the outcome in a
 * scene Text named AuthText. SignIn and SignOut pass this object's name plus a method name, so the
 * native side can report back to LoginFinished or LogoutFinished.
 */
using SDK4Game;
using UnityEngine;
using UnityEngine.UI;

public class GameApplication : Singleton<GameApplication>
{

    private INativeSDK sdk;

    /// <summary>
    /// The SDK is chosen here, so every call goes to the Android implementation.
    /// </summary>
    protected GameApplication()
    {
        sdk = new NativeAndroidSDK();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SignIn()
    {
        sdk.SignIn(name, "LoginFinished");
    }

    public void SignOut()
    {
        sdk.SignOut(name, "LogoutFinished");
    }

    /// <summary>
    /// Only the exact string SUCCEED counts as success; any other result shows the SDK's error text
    /// instead of the code and signature.
    /// </summary>
    public void LoginFinished(string result)
    {
        Text authText = GameObject.Find("AuthText").GetComponent<Text>();
        if (result == "SUCCEED")
        {
            authText.text = "LoginFinished.\nSignInCode: " + sdk.GetSignInCode() + "\nSignature: " + sdk.GetSignature();
        }
        else
        {
            authText.text = sdk.GetSignInError();
        }
    }

    public void LogoutFinished(string result)
    {
        Text authText = GameObject.Find("AuthText").GetComponent<Text>();
        authText.text = "LogoutFinished";
    }
}
