// Stand-in for the IronSource ads SDK: ads load, show and close at once; rewarded videos reward; nothing is capped.
// Only a test's own call can make the next show fail.
using System;
using UnityEngine;

/// <summary>
/// Unlike the SDK, an init here never fails and the ad-unit and app-key arguments are ignored.
/// </summary>
public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    private bool availabilityPending, initialized, interstitialReady, bannerLoaded, bannerShown, failNextShow;

    public static void FailNextShowForTest() => Agent.failNextShow = true;

    static IronSource()
    {
        // 보상형 광고는 init 다음 프레임에 로드된다
        Engine.Tickers.Add((dt, udt) =>
        {
            if (!Agent.availabilityPending) return;
            Agent.availabilityPending = false;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent?.Invoke(true);
        });
        Engine.Resetters.Add(() =>
        {
            var a = Agent;
            a.availabilityPending = a.initialized = a.interstitialReady = a.bannerLoaded = a.bannerShown = a.failNextShow = false;
        });
    }

    public void init(string appKey, string[] adUnits)
    {
        initialized = true;
        availabilityPending = true;
    }

    public void validateIntegration() => Debug.Log("[Ads] integration valid");
    /// <summary>
    /// These bodies are empty and their arguments are ignored, while the SDK turns on adapter debug
    /// logs and network-state tracking and handles app pauses.
    /// </summary>
    public void setAdaptersDebug(bool enabled) { }
    public void shouldTrackNetworkState(bool track) { }
    public void onApplicationPause(bool pause) { }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        bannerLoaded = initialized;
        if (bannerLoaded)
        {
            IronSourceEvents.onBannerAdLoadedEvent?.Invoke();
        }
    }

    public void displayBanner() => SetBanner(bannerLoaded);
    public void hideBanner() => SetBanner(false);

    private void SetBanner(bool show)
    {
        if (show != bannerShown)
        {
            Debug.Log(show ? "[Ads] banner shown" : "[Ads] banner hidden");
        }
        bannerShown = show;
    }

    public void loadInterstitial() => interstitialReady = initialized;
    public bool isInterstitialReady() => interstitialReady;
    public bool isInterstitialPlacementCapped(string placementName) => false;

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady)
        {
            return;
        }
        interstitialReady = false;
        if (ShowFailed(IronSourceEvents.onInterstitialAdShowFailedEvent))
        {
            return;
        }
        Debug.Log("[Ads] interstitial " + placementName);
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    public bool isRewardedVideoAvailable() => initialized;
    public bool isRewardedVideoPlacementCapped(string placementName) => false;

    public void showRewardedVideo(string placementName)
    {
        if (!initialized || ShowFailed(IronSourceEvents.onRewardedVideoAdShowFailedEvent))
        {
            return;
        }
        Debug.Log("[Ads] rewarded video " + placementName);
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placementName, "Reward", 1));
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }

    private bool ShowFailed(Action<IronSourceError> showFailedEvent)
    {
        if (!failNextShow)
        {
            return false;
        }
        failNextShow = false;
        showFailedEvent?.Invoke(new IronSourceError());
        return true;
    }
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdClosedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onBannerAdLoadedEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent, onRewardedVideoAdShowFailedEvent;

    static IronSourceEvents()
    {
        Engine.Resetters.Add(() =>
        {
            onInterstitialAdClosedEvent = onRewardedVideoAdClosedEvent = onBannerAdLoadedEvent = null;
            onRewardedVideoAvailabilityChangedEvent = null;
            onRewardedVideoAdRewardedEvent = null;
            onInterstitialAdShowFailedEvent = onRewardedVideoAdShowFailedEvent = null;
        });
    }
}

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO = "rewardedvideo";
    public static string INTERSTITIAL = "interstitial";
    public static string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}

/// <summary>
/// Empty here, while the SDK's error carries an error code and a description.
/// </summary>
public class IronSourceError
{
}

public class IronSourcePlacement
{
    private readonly string placementName, rewardName;
    private readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    /// <summary>
    /// Only the placement name has a getter here; the SDK also gives the reward name and amount.
    /// </summary>
    public string getPlacementName() => placementName;

    public override string ToString() => placementName + " : " + rewardName + " : " + rewardAmount;
}
