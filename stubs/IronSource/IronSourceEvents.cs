// Stand-in for the ironSource mediation SDK (IronSourceEvents): the game can subscribe; as no ad is ever loaded,
// none of these is ever raised.
using System;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;

    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;

    public static event Action onInterstitialAdClosedEvent;

    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
}
