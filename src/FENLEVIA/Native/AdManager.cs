/*
 * Wraps the IronSource agent for banner, interstitial and rewarded-video ads, and turns its static
 * events into per-call callbacks. InitAdManager must run first: it reads the user's ad-removal
 * flag, starts the SDK, subscribes the event handlers and sets isInit, which ShowBanner and both
 * ShowInterstitial overloads check before doing anything. Callers pass actions to ShowInterstitial
 * and ShowRewardVideo; these are kept in fields and invoked by the matching closed event, then
 * cleared. Banner state is tracked in isLoadedBanner and isShownBanner so a banner that finishes
 * loading later is shown or hidden to match the last request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FENLEVIA.Data;
using FENLEVIA.Libraries;
namespace FENLEVIA.Native
{
    public class AdManager : Singleton<AdManager>
    {
        /// <summary>
        /// Created by either init method; RewardedVideoAvailabilityChangedEvent and
        /// RewardedVideoAdRewardedEvent forward to its members.
        /// </summary>
        public AdListener adListener = null;
        /// <summary>
        /// Only read by InitAdManager, so it must be set before that call to enable integration
        /// validation and adapter debug logging.
        /// </summary>
        public bool isDebug = false;
        bool isInit = false;

        /// <summary>
        /// True from showRewardedVideo until the closed event; while it is set, further
        /// ShowRewardVideo calls return without showing anything.
        /// </summary>
        [HideInInspector] public bool isRewardVideoShown = false;
        /// <summary>
        /// Cleared when a video starts and set by the rewarded event; the closed event reads it to
        /// choose between the success and the fail callback.
        /// </summary>
        public bool isRewarded = false;

        /// <summary>
        /// Callbacks held between a show call and the SDK's closed event; each is set to null right
        /// after it runs.
        /// </summary>
        Action _interEndAction = null;
        Action _rewardSucess = null;
        Action _rewardFail = null;

        /// <summary>
        /// isLoadedBanner is only ever set to true, by the first banner-loaded event; isShownBanner
        /// records the last requested visibility so OnLoadedBannerEvent can apply it.
        /// </summary>
        bool isLoadedBanner = false;
        bool isShownBanner = false;

        bool _isShowBannerDuringBackground = false;
        public bool IsShowBannerDuringBackground
        {
            get { return _isShowBannerDuringBackground; }
            // Any pending delayed show is cancelled first, so switching true then false quickly
            // cannot leave a show queued; true shows the banner after 0.1 s through
            // ShowDelayBanner, false hides it at once.
            set
            {
                _isShowBannerDuringBackground = value;
                CancelInvoke("ShowDelayBanner");

                if (_isShowBannerDuringBackground) Invoke("ShowDelayBanner",0.1f);
                else ShowBanner(false);
            }
        }

        Coroutine ChangeDelayCo = null;
        UserInfo _userInfo;

        public void TestInitAdManager()
        {
            adListener = new AdListener();
        }

        /// <summary>
        /// Must run after GameDataManager has its userInfo, because every later ad check reads
        /// _userInfo.isRemovedAd through the stored reference.
        /// </summary>
        public void InitAdManager()
        {
            _userInfo = GameDataManager.Instance.userInfo;
            adListener = new AdListener();
            IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", new string[]
            {
                IronSourceAdUnits.REWARDED_VIDEO,
                IronSourceAdUnits.INTERSTITIAL,
                IronSourceAdUnits.BANNER
            });

            if (isDebug){
                IronSource.Agent.validateIntegration();
                IronSource.Agent.setAdaptersDebug(true);
            }
            
            IronSource.Agent.shouldTrackNetworkState(true);


            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            // Show failures go to the same close handlers, so a pending interstitial callback
            // still runs and a rewarded show failure ends in the fail callback, since isRewarded
            // is still false.
            IronSourceEvents.onInterstitialAdShowFailedEvent += error => InterstitialAdClosedEvent();
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += error => RewardedVideoAdClosedEvent();
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;

            IronSourceEvents.onBannerAdLoadedEvent += OnLoadedBannerEvent;

            // Users who removed ads skip the initial banner and interstitial loads; rewarded
            // videos stay available to them.
            if (!_userInfo.isRemovedAd)
            {
                IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
                IronSource.Agent.loadInterstitial();
            }

            // Set last, after all handlers are subscribed, so the show methods never act on a
            // half-initialized SDK.
            isInit = true;
        }

        /// <summary>
        /// Waits about delay seconds of accumulated frame time, ending early as soon as the device
        /// reports no network.
        /// </summary>
        IEnumerator ChangeDelay(float delay)
        {
            float currTime = 0;
            while (currTime <= delay)
            {
                currTime += Time.deltaTime;
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Stops stopCo if one is given and starts startCo, returning the new coroutine, or null,
        /// for the caller to store.
        /// </summary>
        Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
            {
                StopCoroutine(stopCo);
                stopCo = null;
            }

            if (startCo != null)
            {
                return StartCoroutine(startCo);
            }

            return null;
        }

        /// <summary>
        /// Showing displays a loaded banner or starts a load whose loaded event will display it;
        /// hiding only calls the SDK once something has loaded. isShownBanner records the request
        /// either way, except for a show request from a user with ads removed, which returns first.
        /// </summary>
        public void ShowBanner(bool isShow)
        {
            if (!isInit) return;
            if (isShow)
            {
                if (_userInfo.isRemovedAd) return;
                if (isLoadedBanner)
                {
                    IronSource.Agent.displayBanner();
                }
                else
                {
                    IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
                }
            }
            else
            {
                if (isLoadedBanner)
                {
                    IronSource.Agent.hideBanner();
                }
            }
            isShownBanner = isShow;
        }

        /// <summary>
        /// Applies isShownBanner to the freshly loaded banner, so a hide requested while loading
        /// still takes effect and a pending show appears.
        /// </summary>
        void OnLoadedBannerEvent()
        {
            Debug.Log("[YC] BANNER LOADED!!!");
            isLoadedBanner = true;
            if (!isShownBanner)
            {
                IronSource.Agent.hideBanner();
            }
            else
            {
                IronSource.Agent.displayBanner();
            }
        }

        /// <summary>
        /// callBack runs immediately when ads are not initialized, removed or capped for this
        /// placement, or when no interstitial is ready (a load is then started for next time);
        /// otherwise it is stored and run by InterstitialAdClosedEvent.
        /// </summary>
        public void ShowInterstitial(Action callBack = null, InterPlacement interPlacement = InterPlacement.DefaultInterstitial)
        {
            if (!isInit || _userInfo.isRemovedAd || IsCappedIntersitial(interPlacement))
            {
                if (callBack != null) callBack();
                return;
            }

            if (IronSource.Agent.isInterstitialReady())
            {
                _interEndAction = callBack;
                IronSource.Agent.showInterstitial(interPlacement.ToString());
            }
            else
            {
                IronSource.Agent.loadInterstitial();
                if (callBack != null) callBack();
            }
        }

        public bool IsCappedIntersitial(InterPlacement intersitialPlacement)
        {
            return IronSource.Agent.isInterstitialPlacementCapped(intersitialPlacement.ToString());
        }


        /// <summary>
        /// Shows an interstitial only when at least intervalMin minutes have passed since oldTime;
        /// for example intervalMin 3 gives 180 s, so an oldTime 200 s ago shows one and 120 s ago
        /// does not.
        /// </summary>
        public void ShowInterstitial(System.DateTime oldTime, int intervalMin)
        {
            if (!isInit) return;
            if (_userInfo.isRemovedAd) return;

            Debug.Log("TIME DIFF :" + (System.DateTime.Now - oldTime).TotalSeconds);

            int interval = intervalMin * 60;
            if ((System.DateTime.Now - oldTime).TotalSeconds >= interval)
            {
                ShowInterstitial(null);
            }
        }

        /// <summary>
        /// Serves both the closed and the show-failed events; after the stored callback runs, the
        /// next interstitial is loaded so one is ready for the following call.
        /// </summary>
        void InterstitialAdClosedEvent()
        {
            Debug.Log("[YC] INTER_AD_CLOSE");
            if (_interEndAction != null)
            {
                _interEndAction();
                _interEndAction = null;
            }
            IronSource.Agent.loadInterstitial();
        }

        /// <summary>
        /// If the placement is capped, no video is available or one is already showing, neither
        /// callback is invoked; IsRewardedVideoReady lets callers test the first two conditions
        /// beforehand.
        /// </summary>
        public void ShowRewardVideo(RewardPlacement rewardPlacement,Action rewardSuccess, Action rewardFail)
        {
            if (IsCapped(rewardPlacement))
            {
                Debug.Log("[YC] RewardVideo Capped!!, Placement: " + rewardPlacement.ToString());
                return;
            }
            else if (!IronSource.Agent.isRewardedVideoAvailable())
            {
                Debug.Log("[YC] RewardVideo Available Fail..");
                return;
            }

            if (isRewardVideoShown) return;

            _rewardSucess = rewardSuccess;
            _rewardFail = rewardFail;

            // Clearing isRewarded here keeps a reward from an earlier video from making this one
            // succeed.
            isRewardVideoShown = true;
            isRewarded = false;
            IronSource.Agent.showRewardedVideo(rewardPlacement.ToString());
        }

        void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            if(adListener.OnChangedRewardAvailablity != null)
            {
                adListener.OnChangedRewardAvailablity(available);
            }
            Debug.Log("[YC] Reward_Ad_Can_Availablitiy : " + available);
        }


        /// <summary>
        /// Success is chosen only if RewardedVideoAdRewardedEvent set isRewarded before this close
        /// arrives; a failed show also lands here and takes the fail path.
        /// </summary>
        void RewardedVideoAdClosedEvent()
        {
            isRewardVideoShown = false;
            if (isRewarded)
            {
                if (_rewardSucess != null)
                {
                    _rewardSucess();
                    _rewardSucess = null;
                }
            }
            else
            {
                if (_rewardFail != null)
                {
                    _rewardFail();
                    _rewardFail = null;
                }
            }
            Debug.Log("[YC] Reward_Ad_Close_Event");
        }
        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            Debug.Log("[YC] Reward Event!: " + placement.ToString());
            isRewarded = true;

            string rewardPlacement = placement.getPlacementName();
            // The SDK placement name must match a RewardPlacement member name exactly, the same
            // string ShowRewardVideo passed via rewardPlacement.ToString().
            RewardPlacement rewardPlacementType = (RewardPlacement)System.Enum.Parse(typeof(RewardPlacement), rewardPlacement);
            adListener.OnShowDoneRewardVideo(rewardPlacementType);
        }


        public bool IsCapped(RewardPlacement rewardPlacement)
        {
            return IronSource.Agent.isRewardedVideoPlacementCapped(rewardPlacement.ToString());
        }

        public bool IsRewardedVideoReady(RewardPlacement rewardPlacement)
        {
            // True only when the SDK has a video and this placement is not capped, the first two
            // conditions ShowRewardVideo checks.
            return IronSource.Agent.isRewardedVideoAvailable() && !IsCapped(rewardPlacement);
        }

        /// <summary>
        /// Always forwards pause state to the SDK; when background banner handling is on, the
        /// banner is hidden on pause and shown 0.5 s after resume.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);

            if (IsShowBannerDuringBackground)
            {
                CancelInvoke("ShowDelayBanner");
                if(isPaused) ShowBanner(false);
                else Invoke("ShowDelayBanner", 0.5f);
            }
        }

        /// <summary>
        /// Called by name through Invoke and CancelInvoke, so renaming it breaks those string
        /// references; it skips the call when the banner is already marked shown.
        /// </summary>
        void ShowDelayBanner()
        {
            if (isShownBanner) return;
            ShowBanner(true);
        }
    }
}
