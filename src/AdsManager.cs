/*
 * Shows AdMob interstitial and rewarded video ads, and decides when an interstitial may appear.
 * Start initializes the SDK and loads one ad of each kind. The SDK event handlers only record an
 * outcome in adResult or rewardedAdResult. Update turns that outcome into the caller's callback
 * and schedules a reload ten real seconds later. CanShowAd allows an interstitial only when the
 * AdConfig chosen by the remote config permits it: enough time and enough games since the last
 * one. ConfigChangedHandler runs in Awake and again on each remote change, so config exists before
 * Start or any public method reads it.
 */
using System.Collections;
using System.Collections.Generic;

using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.UnityAds;
using Missiles;
using UnityEngine;
using UnityEngine.Events;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; any later copy destroys its own game object.
    /// </summary>
    public static AdsManager instance;

    [SerializeField] RemoteConfig remoteConfig;

    [Header("App Ids")]
    [SerializeField] string androidAdMobAppId;
    [SerializeField] string iosAdMobAppId;

    [Header("Ad Ids")]
    [SerializeField] string iosAdMobId;
    [SerializeField] string androidAdMobId;
    [SerializeField] string iosAdMobRewardedId;
    [SerializeField] string androidAdMobRewardedId;

    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardedAd;

    /// <summary>
    /// Decides which interval applies: firstAdInterval while this is 0, nextAdInterval afterwards.
    /// </summary>
    private int numAdsShowed;
    /// <summary>
    /// Counts CanShowAd calls that passed the time gate since the last interstitial slot was taken,
    /// and is compared against the interval.
    /// </summary>
    private float gamesWithoutAds;
    /// <summary>
    /// Unscaled time when the last interstitial slot was taken. Because it starts at 0, the minimum
    /// delay also counts from app launch.
    /// </summary>
    private float lastAdTime;
    private float lastRewardedAdTime;

    public delegate void AdClosed ();
    public delegate void AdFinished ();

    /// <summary>
    /// Callbacks stored by CanShowAd and ShowRewardedAd; Update runs them once and then clears
    /// them.
    /// </summary>
    private AdClosed adClosedDelegate;
    private AdFinished rewardedAdFinishedDelegate;
    private AdClosed rewardedAdClosedDelegate;

    /// <summary>
    /// Written by the SDK event handlers and consumed by Update, which resets it to None after
    /// acting.
    /// </summary>
    private enum AdResult { None, AdClosed, AdFailedToLoad };
    private AdResult adResult = AdResult.None;

    private enum RewardedAdResult { None, RewardedAdFailedToLoad, RewardedAdClosed };
    private RewardedAdResult rewardedAdResult = RewardedAdResult.None;
    /// <summary>
    /// Set true only by the reward event and cleared by ShowRewardedAd; Update uses it to choose
    /// between the finished and closed callbacks.
    /// </summary>
    private bool rewardedAdFinished;

    /// <summary>
    /// Built once in ConfigChangedHandler from the inspector defaults, then overwritten in place on
    /// each remote config change.
    /// </summary>
    private AdConfig config;

    [Header("Intervals")]
    [SerializeField] int showFirstAdInterval = 1;
    [SerializeField] int showNextAdInterval = 3;
    [SerializeField] float rewardDelay = 60f;
    [SerializeField] float minAdDelay = 102.3f;

    [SerializeField] bool showInterstitialAd = true;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // The listener is added before the first direct call, so every later remote update also
        // rewrites config.
        remoteConfig.adsConfigChanged.AddListener(ConfigChangedHandler);
        ConfigChangedHandler();
    }

    void Start()
    {
        // The SDK is initialized and the rewarded handlers are attached before either ad is
        // requested, so the first load's events already reach the handlers.
        InitAds();
        InitRewardedAdMob();

        LoadRewardedAd();
        LoadInterstitialAd();
    }

    void InitAds()
    {
        string appId = androidAdMobAppId;

        MobileAds.Initialize(appId);
    }

    void InitRewardedAdMob ()
    {
        // RewardBasedVideoAd is one shared instance, so the handlers are attached once here and
        // serve every later load.
        rewardedAd = RewardBasedVideoAd.Instance;
        rewardedAd.OnAdFailedToLoad += HandleRewardedAdFailedToLoad;
        rewardedAd.OnAdRewarded += HandleRewardedAdRewarded;
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;
        rewardedAd.OnAdLeavingApplication += HandleRewardedAdLeftApplication;
    }

    void LoadRewardedAd()
    {
        string adId = androidAdMobRewardedId;
        // With no id, no request is made, and no load event arrives to schedule a retry.
        if (adId == null)
            return;

        AdRequest request = null;
        // With personalization off, the request carries the AdMob extra npa=1 for non-personalized
        // ads, and Unity Ads mediation gets the matching GDPR consent flag.
        if (Settings.instance.PersonalizeAds)
        {
            UnityAds.SetGDPRConsentMetaData(true);
            request = new AdRequest.Builder().Build();
        }
        else
        {
            UnityAds.SetGDPRConsentMetaData(false);
            request = new AdRequest.Builder().AddExtra("npa", "1").Build();
        }

        rewardedAd.LoadAd(request, adId);
    }

    void LoadInterstitialAd()
    {
        // When interstitials are disabled nothing is created, so interstitial stays null and
        // CanLoadAd tries again on the next CanShowAd.
        if (!CanShowInterstitialAds)
            return;

        // Detach from the old instance and destroy it before replacing it, so a late event from it
        // can't set adResult for the new one.
        if (interstitial != null)
        {
            interstitial.OnAdFailedToLoad -= OnAdmobAdFailedToLoad;
            interstitial.OnAdClosed -= OnAdmobAdClosed;
            interstitial.Destroy();
        }

        AdRequest request = null;
        if (Settings.instance.PersonalizeAds)
        {
            UnityAds.SetGDPRConsentMetaData(true);
            request = new AdRequest.Builder().Build();
        }
        else
        {
            UnityAds.SetGDPRConsentMetaData(false);
            request = new AdRequest.Builder().AddExtra("npa", "1").Build();
        }

        string adId = androidAdMobId;

        // Each load builds a fresh InterstitialAd and reattaches the two handlers to it.
        interstitial = new InterstitialAd(adId);

        interstitial.OnAdFailedToLoad += OnAdmobAdFailedToLoad;
        interstitial.OnAdClosed += OnAdmobAdClosed;

        interstitial.LoadAd(request);
    }

    void OnAdmobAdClosed (object sender, System.EventArgs args)
    {
        adResult = AdResult.AdClosed;
    }

    void OnAdmobAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
    {
        adResult = AdResult.AdFailedToLoad;
    }

    /// <summary>
    /// Acts on the outcomes the handlers recorded. A close and a failed load both schedule a reload
    /// after 10 s, but only a close runs adClosedDelegate. The rewarded branch calls one of the two
    /// rewarded callbacks, chosen by rewardedAdFinished, then clears both.
    /// </summary>
    void Update ()
    {
        if (adResult == AdResult.AdClosed)
        {
            if (adClosedDelegate != null)
            {
                adClosedDelegate();
                adClosedDelegate = null;
            }

            // InvokeDelayed waits with WaitForSecondsRealtime, so the delay keeps running while
            // Time.timeScale is 0, as during a pause.
            StartCoroutine(InvokeDelayed(10f, () => LoadInterstitialAd()));

            adResult = AdResult.None;
        }
        else if (adResult == AdResult.AdFailedToLoad)
        {
            StartCoroutine(InvokeDelayed(10f, () => LoadInterstitialAd()));

            adResult = AdResult.None;
        }

        if (rewardedAdResult == RewardedAdResult.RewardedAdClosed)
        {
            if (rewardedAdFinished)
            {
                if (rewardedAdFinishedDelegate != null)
                    rewardedAdFinishedDelegate();
            }
            else
            {
                if (rewardedAdClosedDelegate != null)
                    rewardedAdClosedDelegate();
            }

            // Both callbacks are cleared whichever one ran, so a stale callback can't fire after a
            // later rewarded ad.
            rewardedAdFinishedDelegate = null;
            rewardedAdClosedDelegate = null;
            rewardedAdResult = RewardedAdResult.None;

            StartCoroutine(InvokeDelayed(10f, () => LoadRewardedAd()));
        }
        else if (rewardedAdResult == RewardedAdResult.RewardedAdFailedToLoad)
        {
            rewardedAdResult = RewardedAdResult.None;

            StartCoroutine(InvokeDelayed(10f, () => LoadRewardedAd()));
        }
    }

    /// <summary>
    /// Waits the given delay in unscaled real time, then runs action once.
    /// </summary>
    private IEnumerator InvokeDelayed (float delay, System.Action action)
    {
        yield return new WaitForSecondsRealtime(delay);
        action();
    }

    /// <summary>
    /// Creates and loads the first interstitial if none exists yet; later reloads come from Update.
    /// </summary>
    public void CanLoadAd ()
    {
        if (interstitial == null)
        {
            LoadInterstitialAd();
        }
    }

    /// <summary>
    /// Called once per finished game. With firstAdInterval 3 and no ad shown yet, the first two
    /// calls raise gamesWithoutAds to 1 and 2 and return false. The third call reaches 3: it sets
    /// lastAdTime, increments numAdsShowed, zeroes the counter, and shows the ad if it is loaded.
    /// Calls blocked by the time delay don't count a game.
    /// </summary>
    public bool CanShowAd(AdClosed adClosedDelegate)
    {
        CanLoadAd();

        if (!CanShowInterstitialAds)
            return false;

        if (Time.unscaledTime - lastAdTime < config.interstitialAdDelay)
            return false;

        if (interstitial != null)
        {
            gamesWithoutAds++;

            if ((numAdsShowed == 0 && config.firstAdInterval <= gamesWithoutAds) || 
                (numAdsShowed > 0 && config.nextAdInterval <= gamesWithoutAds))
            {
                // The slot is used up before IsLoaded is checked, so an ad that isn't loaded still
                // resets the count and restarts the delay.
                lastAdTime = Time.unscaledTime;
                numAdsShowed++;
                gamesWithoutAds = 0;

                if (interstitial.IsLoaded())
                {
                    // Stored only when the ad is actually shown; Update calls it after the close
                    // event.
                    this.adClosedDelegate = adClosedDelegate;

                    interstitial.Show();

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns false without storing callbacks when no rewarded ad is loaded. Otherwise one of the
    /// two callbacks runs from Update once the close, reward or leave-application event arrives.
    /// </summary>
    public bool ShowRewardedAd(AdFinished adFinishedDelegate, AdClosed adClosedDelegate)
    {
        if (IsRewardedAdReady())
        {
            lastRewardedAdTime = Time.unscaledTime;

            rewardedAdFinishedDelegate = adFinishedDelegate;
            rewardedAdClosedDelegate = adClosedDelegate;
            // Reset before showing, so a reward from an earlier ad can't mark this one finished.
            rewardedAdFinished = false;

            rewardedAd.Show();

            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the config allows interstitials and the player profile hasn't removed ads; both
    /// CanShowAd and LoadInterstitialAd check it.
    /// </summary>
    private bool CanShowInterstitialAds
    {
        get
        {
            return config.showInterstitialAd && !PlayerProfile.instance.AdsRemoved;
        }
    }

    public bool IsRewardedAdReady ()
    {
        // config is null only before Awake has run.
        if (config == null)
        {
            return false;
        }

        if (rewardedAd == null)
            return false;
        else
            return rewardedAd.IsLoaded();
    }

    public void HandleRewardedAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        rewardedAdResult = RewardedAdResult.RewardedAdFailedToLoad;
    }
    
    public void HandleRewardedAdClosed (object sender, System.EventArgs args)
    {
        rewardedAdResult = RewardedAdResult.RewardedAdClosed;
    }

    /// <summary>
    /// The reward event also sets the closed result, so Update can run the finished callback as
    /// soon as the reward arrives.
    /// </summary>
    public void HandleRewardedAdRewarded (object sender, Reward args)
    {
        rewardedAdFinished = true;

        rewardedAdResult = RewardedAdResult.RewardedAdClosed;
    }

    /// <summary>
    /// Leaving the app is handled like a close: the closed callback runs unless a reward already
    /// arrived.
    /// </summary>
    public void HandleRewardedAdLeftApplication (object sender, System.EventArgs args)
    {
        rewardedAdResult = RewardedAdResult.RewardedAdClosed;
    }

    /// <summary>
    /// Picks preset values by remoteConfig.AdsConfigId. For example, id 2 gives an interstitial
    /// every 2 games, at least 120 s apart, while ids 3 to 5 differ only in game count and use a 20
    /// s gap. Any other id restores the inspector values, and rewardedAdDelay is rewardDelay in
    /// every case.
    /// </summary>
    void ConfigChangedHandler()
    {
        if (config == null)
        {
            // Created only once; later calls assign only .Value, so the field objects built here
            // are kept.
            config = new AdConfig(showFirstAdInterval, showNextAdInterval, 
                rewardDelay, minAdDelay, showInterstitialAd);
        }

        switch (remoteConfig.AdsConfigId)
        {
            case 1:
                config.firstAdInterval.Value = 3;
                config.nextAdInterval.Value = 3;
                config.rewardedAdDelay.Value = rewardDelay;
                config.interstitialAdDelay.Value = 180f;
                config.showInterstitialAd.Value = true;
                break;
            case 2:
                config.firstAdInterval.Value = 2;
                config.nextAdInterval.Value = 2;
                config.rewardedAdDelay.Value = rewardDelay;
                config.interstitialAdDelay.Value = 120f;
                config.showInterstitialAd.Value = true;
                break;
            case 3:
                config.firstAdInterval.Value = 4;
                config.nextAdInterval.Value = 4;
                config.rewardedAdDelay.Value = rewardDelay;
                config.interstitialAdDelay.Value = 20f;
                config.showInterstitialAd.Value = true;
                break;

            case 4:
                config.firstAdInterval.Value = 3;
                config.nextAdInterval.Value = 3;
                config.rewardedAdDelay.Value = rewardDelay;
                config.interstitialAdDelay.Value = 20f;
                config.showInterstitialAd.Value = true;
                break;

            case 5:
                config.firstAdInterval.Value = 2;
                config.nextAdInterval.Value = 2;
                config.rewardedAdDelay.Value = rewardDelay;
                config.interstitialAdDelay.Value = 20f;
                config.showInterstitialAd.Value = true;
                break;

            default:
                config.firstAdInterval.Value = showFirstAdInterval;
                config.nextAdInterval.Value = showNextAdInterval;
                config.rewardedAdDelay.Value = rewardDelay;
                config.interstitialAdDelay.Value = minAdDelay;
                config.showInterstitialAd.Value = showInterstitialAd;
                break;
        }
    }

    /// <summary>
    /// Holds the active ad timing values in Salted wrapper types, each built with a random second
    /// argument between -500 and 500.
    /// </summary>
    class AdConfig
    {
        public SaltedInt firstAdInterval;
        public SaltedInt nextAdInterval;
        public SaltedFloat rewardedAdDelay;
        public SaltedFloat interstitialAdDelay;
        public SaltedBool showInterstitialAd;

        public AdConfig(int firstAdInterval, int nextAdInterval,
            float rewardedAdDelay, float interstitialAdDelay, bool showInterstitialAd)
        {
            this.firstAdInterval = new SaltedInt(firstAdInterval, Random.Range(-500, 500));
            this.nextAdInterval = new SaltedInt(nextAdInterval, Random.Range(-500, 500));
            this.rewardedAdDelay = new SaltedFloat(rewardedAdDelay, Random.Range(-500f, 500f));
            this.interstitialAdDelay = new SaltedFloat(interstitialAdDelay, Random.Range(-500f, 500f));
            this.showInterstitialAd = new SaltedBool(showInterstitialAd, Random.Range(-500, 500));
        }

        /// <summary>
        /// Formats all five values into one line.
        /// </summary>
        public override string ToString()
        {
            return string.Format("FirstAdInterval: {0}, NextAdInterval: {1}, RewardedAdDelay: {2}, InterstitialAdDelay: {3}, ShowInterstitialAd: {4}",
                firstAdInterval, nextAdInterval, rewardedAdDelay, interstitialAdDelay, showInterstitialAd);
        }
    }
}
