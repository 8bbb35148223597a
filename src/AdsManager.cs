/*
 * Wraps the IronSource SDK for rewarded videos and interstitials behind static methods that all
 * act through the one instance stored in Awake, so Awake must run before Init or any Show call.
 * Init sets the user ID, starts the SDK with the platform's app key, hooks SDK events and requests
 * the first interstitial. Interstitial load failures, show failures and closes each restart the
 * delayed LoadInter coroutine, so another interstitial is requested after every show attempt.
 * ShowVideo stores the caller's callback until the SDK's reward event fires, and ShowInter either
 * shows a ready interstitial or starts a load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

// ReSharper disable once CheckNamespace

#pragma warning disable 618
class AdsManager : ExtMonoBeh
{

    private static AdsManager _instance;
    private UnityAction _onComplete;
    /// <summary>
    /// Seconds LoadInter waits before it checks readiness and asks for a new interstitial.
    /// </summary>
    private readonly float updateInterDelay = 3f;

    void Awake(){
        _instance = this;
    }

    private void InitAds()
    {
        IronSource.Agent.setUserId(DataStorage.UserInfo.ID.ToString());
        // iOS players get their own app key, and every other platform takes the else branch; both
        // enable only the rewarded video and interstitial units.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IronSource.Agent.init("IRONSOURCE_IOS_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);
        }
        else
        {
            IronSource.Agent.init("IRONSOURCE_ANDROID_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);
        }

        // These lambdas ignore the error and only restart loading, so a failed load retries about
        // every three seconds until one succeeds.
        IronSourceEvents.onInterstitialAdLoadFailedEvent += (error) => StartCoroutine(LoadInter());
        IronSourceEvents.onInterstitialAdShowFailedEvent += (error) => StartCoroutine(LoadInter());
        IronSourceEvents.onInterstitialAdClosedEvent += () => StartCoroutine(LoadInter());

        // rewarded
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;

        if (!Net.IsProduction)
        {
            IronSource.Agent.validateIntegration();
        }

        StartCoroutine(LoadInter());
    }

    /// <summary>
    /// Logs the current state, waits updateInterDelay, then loads only if nothing became ready
    /// meanwhile, so overlapping coroutines request one load each only when still needed.
    /// </summary>
    private IEnumerator LoadInter()
    {
        Helper.Log("Inter ready: " + IronSource.Agent.isInterstitialReady());
        yield return new WaitForSeconds(updateInterDelay);
        if (!IronSource.Agent.isInterstitialReady())
        {
            IronSource.Agent.loadInterstitial();
        }
    }

    public static void Init()
    {
        _instance.InitAds();
    }

    public static bool HaveVideo()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public static void ShowVideo(UnityAction onComplete)
    {
        if (!HaveVideo())
        {
            return;
        }

        // Only the latest callback is kept; a second ShowVideo before the reward arrives replaces
        // the first.
        _instance._onComplete = onComplete;
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo();
        }
    }

    /// <summary>
    /// Invoked by the SDK once the player earns the reward; runs the callback stored by ShowVideo.
    /// </summary>
    void RewardedVideoAdRewardedEvent(IronSourcePlacement result)
    {
        _instance._onComplete();
        Helper.Log("The ad was successfully shown.");
    }

    private static bool WantInter()
    {
        // Outside production, or while user info or stats are missing, interstitials are always
        // wanted; only in production with both loaded does the stats flag decide.
        if (Net.IsProduction && DataStorage.UserInfo != null && DataStorage.UserStats != null)
        {
            return DataStorage.UserStats.WantInter;
        }

        return true;
    }

    public static void ShowInter()
    {
        // The editor and web player never show interstitials, whatever WantInter returns.
        if (Application.isEditor || Application.isWebPlayer || !WantInter())
        {
            return;
        }

        if (IronSource.Agent.isInterstitialReady())
        {
            IronSource.Agent.showInterstitial();
        }
        else
        {
            // With no interstitial ready, this call shows nothing and only starts a load for a
            // later call.
            _instance.StartCoroutine(_instance.LoadInter());
        }
    }
}
