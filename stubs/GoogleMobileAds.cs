// Stand-in for the AdMob SDK (GoogleMobileAds): ads load and show at once, as the host's AdsHost says.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>Host knobs: Fill (loads succeed) and WatchToEnd (a shown ad is watched, else closed early).</summary>
    public static class AdsHost
    {
        public static bool Fill = true;
        public static bool WatchToEnd = true;

        public static void Reset()
        {
            Fill = true;
            WatchToEnd = true;
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("Ads: initialized " + appId);
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The extra is dropped here; the real builder adds it to the request.
            /// </summary>
            public Builder AddExtra(string key, string value)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>What both ad kinds share: loading, showing, failing and closing.</summary>
    public abstract class Ad
    {
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        bool loaded;
        string what;

        protected void Load(string what)
        {
            this.what = what;
            Debug.Log("Ads: load " + what + (AdsHost.Fill ? ": loaded" : ": no fill"));
            loaded = AdsHost.Fill;
            if (!loaded && OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Here the ad opens, rewards and closes at once inside this call. The real SDK shows it
        /// full screen and raises these events later, when the user closes it.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ads: show " + what);
            Shown();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Shown()
        {
        }
    }

    public class InterstitialAd : Ad
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load("interstitial " + adUnitId);
        }

        public void Destroy()
        {
            Debug.Log("Ads: destroy interstitial " + adUnitId);
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load("rewarded video " + adUnitId);
        }

        protected override void Shown()
        {
            Debug.Log("Ads: " + (AdsHost.WatchToEnd ? "watched to the end" : "closed early"));
            if (AdsHost.WatchToEnd && OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public static class UnityAds
    {
        /// <summary>
        /// This does nothing here; the real adapter passes the consent on to Unity Ads.
        /// </summary>
        public static void SetGDPRConsentMetaData(bool consent)
        {
        }
    }
}
