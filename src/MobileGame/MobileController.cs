/*
 * Runs the game's central singleton: it loads encrypted player settings from disk, sets up
 * analytics, notifications, purchases and ads, and keeps audio, input and banner safe-area padding
 * in line with those settings. Awake does the one-time setup in a fixed order: it restores saved
 * prefs, registers remote defaults and handlers, queues SDK launchers, and finally hands the
 * stored consent answers to SetConsentEnabled. Consent flows through SetConsentEnabled and
 * UpdateSDKConsentSettings, and Update polls each frame for a newly confirmed consent.
 * Interstitials are paced by a counter or a timer, and rewarded videos hand their result to a
 * stored callback. Remote events are time windows whose bounds are stored as seconds since the
 * Unix epoch.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.Events;
using Five;
using Five.Module;
using UnityEngine.Analytics;
using MNPopup = MobileGame.UI.MNPopup;
using MNRateUsPopup = MobileGame.UI.MNRateUsPopup;
using MobileGame.UI;
using Five.Module.Launcher;

namespace MobileGame
{
    /// <summary>
    /// Main class to manage the game.
    /// </summary>
    public sealed class MobileController : Singleton<MobileController>
    {
        /// <summary>
        /// UTC Unix epoch; the remote event helpers add a stored seconds count to it, so a stored
        /// value of 1000 becomes 00:16:40 UTC on the epoch day.
        /// </summary>
        public static readonly System.DateTime UnixDate = new System.DateTime(1970, 1, 01, 0, 0, 0, 0, DateTimeKind.Utc);

        #region Structures

        /// <summary>
        /// Banner ad placements.
        /// </summary>
        public enum BannerAdPosition
        {
            /// <summary>
            /// Only these two placements exist; the banner actually shown by ShowBannerAdmob is
            /// always placed at the bottom of the screen.
            /// </summary>
            Bottom,
            Top
        }

        /// <summary>
        /// Interstitial ad placements.
        /// </summary>
        public enum InterstitialMethod
        {
            /// <summary>
            /// Counter shows an interstitial every Nth request, where N is interstitial_repeat;
            /// Timer shows one once interstitial_delay seconds have passed since the last one.
            /// ShowInterstitialAd reads the chosen mode.
            /// </summary>
            Counter,
            Timer
        }

        /// <summary>
        /// Raised with the success flag from the purchase manager's initialization result.
        /// </summary>
        [System.Serializable]
        public class InAppPurchaseInitializedEvent : UnityEvent<bool> { }

        /// <summary>
        /// Carries the Transform of the clicked button to inspector listeners.
        /// </summary>
        [System.Serializable]
        public class ButtonExClickedEvent : UnityEvent<Transform> { }

        /// <summary>
        /// Carries the notification payload; the push handlers below pass the JSON dictionary as a
        /// plain object.
        /// </summary>
        [System.Serializable]
        public class NotificationEvent : UnityEvent<object> { }

        /// <summary>
        /// Inspector entry for one extra store product; Awake registers each one with the purchase
        /// launcher.
        /// </summary>
        [System.Serializable]
        public struct IAPItem
        {
            /// <summary>
            /// Store product identifier, passed unchanged to IAPLauncher.AddProduct.
            /// </summary>
            public string id;
            public IAPType type;
        }

        /// <summary>
        /// Mirrors Unity Purchasing's product types; Awake converts each value to the matching
        /// ProductType one for one.
        /// </summary>
        public enum IAPType
        {
            Consumable,
            NonConsumable,
            Subscription
        }

        #endregion

        /// <summary>
        /// The indicator on whether the Mobile Controller is ready for use.
        /// </summary>
        public static bool IsReady
        {
            // Static so other code can check readiness without touching Instance; only the
            // instance that survives the singleton check in Awake sets it to true.
            get { return isReady; }
        }

        public string PersistentDataPath
        {
            get
            {
                // Caches the path in PlayerPrefs the first time it is read; after that the stored
                // string is returned even if Application.persistentDataPath would now give a
                // different one.
                string path = PlayerPrefs.GetString("persistentDataPath");
                if (string.IsNullOrEmpty(path))
                {
                    path = Application.persistentDataPath;
                    PlayerPrefs.SetString("persistentDataPath", path);
                    // The save makes the cached path persist even if the app exits before Unity
                    // writes PlayerPrefs on its own.
                    PlayerPrefs.Save();
                }
                return path;
            }
        }

        /// <summary>
        /// Key pair passed to SecurePrefs.Init in Awake; the save file written by SaveProgress is
        /// read back with the same keys, so changing them affects whether existing saves load.
        /// </summary>
        [Header("SecurePrefs")]
        public string securePrefsKey = "YOUR_SECURE_PREFS_KEY";
        /// <summary>
        /// File name joined to PersistentDataPath for both loading in Awake and writing in
        /// SaveProgress.
        /// </summary>
        public string securePrefsFilename = "save.dat";
        /// <summary>
        /// Local default for the Counter interstitial mode; Awake registers it as the
        /// "ads/interstitial_repeat" remote var, and that remote var is what ShowInterstitialAd
        /// reads.
        /// </summary>
        public int interstitialRepeat = 3;
        /// <summary>
        /// Local default, in seconds of unscaled time, for the Timer interstitial mode; registered
        /// as "ads/interstitial_delay".
        /// </summary>
        public float interstitialDelay = 60f;
        /// <summary>
        /// One of these is picked at random the first time the game runs and then kept in
        /// SecurePrefs for the user.
        /// </summary>
        public string[] segmentClasses = new string[] { "class_a", "class_b", "class_c", "class_d", "class_e" };
        public string securePrefsSerializeKey;

        #region PREFS

        /// <summary>
        /// Keys into SecurePrefs, not PlayerPrefs; they are encrypted and saved together in the
        /// file written by SaveProgress.
        /// </summary>
        private const string PrefsMuteMusic = "mute";
        private const string PrefsMuteSFX = "mute_sfx";
        private const string PrefsVibration = "vibration";
        private const string PrefsRemoveAds = "remove_ads";
        private const string PrefsUserSegmentClass = "user_segment_class";
        private const string PrefsUserLaunchDay = "user_launch_day";
        private const string PrefsGDPRApplicable = "gdpr_applicable";
        private const string PrefsGDPRConsentConfirmed = "gdpr_consent_confirmed";
        private const string PrefsGDPRAnalytics = "gdpr_analytics";
        private const string PrefsGDPRAds = "gdpr_ads";


        #endregion

        #region IAP id references

        /// <summary>
        /// Set in Awake from the application identifier plus ".ads.remove"; it stays null until
        /// then, so RemoveAdsPrice and PurchaseRemoveAds rely on Awake having run.
        /// </summary>
        private static string IAPRemoveAds;

        #endregion

        #region Ad unit ids

        /// <summary>
        /// RefreshAllAds marks a banner as created only when this id is not empty.
        /// </summary>
        private const string MAX_BANNER_ANDROID = "YOUR_MAX_BANNER_AD_UNIT_ID";
        /// <summary>
        /// Loads for this unit id are ignored by Max_OnAdLoadedEvent, so they never change the
        /// banner flags or the safe-area padding.
        /// </summary>
        private const string MAX_CROSS_PROMO_BANNER_ANDROID = "YOUR_MAX_CROSS_PROMO_BANNER_AD_UNIT_ID";

        #endregion

        #region Private Fields

        /// <summary>
        /// Static so IsReady can return it; set once in Awake.
        /// </summary>
        private static bool isReady;
        /// <summary>
        /// Returned by the Tracker readiness check that Awake installs; it becomes true only after
        /// the launchers have been queued.
        /// </summary>
        private static bool isEzLauncherReady;
        /// <summary>
        /// Guards SaveProgress, so an empty prefs set is never written over the file before it has
        /// been read.
        /// </summary>
        private bool isSecurePrefsLoaded;
        /// <summary>
        /// Child Touchable whose active state blocks input: active means input is off. Found lazily
        /// on first use.
        /// </summary>
        private Touchable inputBlocker;
        /// <summary>
        /// Together with the loaded and visible flags, this decides whether Update reserves banner
        /// padding in the safe area; all three must be true.
        /// </summary>
        private bool isBannerAdCreated;
        private bool isBannerAdLoaded;
        private bool isBannerAdVisible;
        /// <summary>
        /// Set while an ad is shown, so the pause that the ad itself causes does not close the
        /// session in OnApplicationPause.
        /// </summary>
        private bool isWatchingAd;
        /// <summary>
        /// Holds the caller's callback until the rewarded video finishes; it is cleared after the
        /// single call, and a second ShowRewardedVideo before completion replaces it.
        /// </summary>
        private System.Action<bool> rewardedAdCallback;
        private string rewardedAdSource;
        private bool rewardedAdApproved;
        private string moPubBannerAdId;
        private bool isAppsFlyerTrackAppLaunchCalled;
        private bool isPushNotificationRegistered;
        /// <summary>
        /// True while a consent answer is still awaited; Update watches it and runs the
        /// post-consent steps once when the answer arrives.
        /// </summary>
        private bool shouldCheckGDPR;
        private IAPLauncher iapLauncher;
        private FirebaseLauncher firebaseLauncher;
        private MaxLauncher maxLauncher;
        private FacebookLauncher facebookLauncher;
        private HapticManager hapticManager;
        /// <summary>
        /// GetIAPValidationQueue returns this same list object, so changes made by callers show up
        /// here.
        /// </summary>
        private List<UnityEngine.Purchasing.Product> iapValidationQueue = new List<UnityEngine.Purchasing.Product>();
        /// <summary>
        /// Launchers handed to EzLauncher.Launch; AddLauncher keeps them unique and non-null.
        /// </summary>
        private List<ILauncher> launchers = new List<ILauncher>();

        #endregion

        /// <summary>
        /// Indicates whether there is any audio being muted or not.
        /// </summary>
        public bool IsMuted
        {
            // Returns the stored music mute setting only; sound effects have their own flag.
            get { return SecurePrefs.GetBool(PrefsMuteMusic); }
        }

        /// <summary>
        /// Indicates whether sound effects are muted or not.
        /// </summary>
        public bool IsSFXMuted
        {
            get { return SecurePrefs.GetBool(PrefsMuteSFX); }
        }

        /// <summary>
        /// Indicates whether device vibration is enabled or not.
        /// </summary>
        public bool IsVibrationEnabled
        {
            get { return SecurePrefs.GetBool(PrefsVibration); }
        }

        /// <summary>
        /// Indicates whether ad removal purchase is complete or not.
        /// </summary>
        public bool HasRemoveAds
        {
            // The stored purchase flag or the optional customHasRemoveAds delegate can each grant
            // ad removal; the delegate is only called when the stored flag is false.
            get
            {
                if (customHasRemoveAds != null)
                {
                    return SecurePrefs.GetBool(PrefsRemoveAds) || customHasRemoveAds();
                }
                return SecurePrefs.GetBool(PrefsRemoveAds);
            }
        }

        public string RemoveAdsPrice
        {
            get
            {
                // Asks the purchase manager for the formatted price of the remove-ads product; it
                // depends on IAPRemoveAds having been set by Awake.
                return IAPManager.Instance.GetProductCompletePrice(IAPRemoveAds);
            }
        }

        /// <summary>
        /// Returns the availability of a rewarded video ad unit(s).
        /// </summary>
        public bool IsRewardedAdAvailable
        {
            get { return Advertisements.Instance.IsRewardVideoAvailable(); }
        }

        /// <summary>
        /// Returns the availability of an interstitial video ad unit(s).
        /// </summary>
        public bool IsInterstitialAdAvailable
        {
            get { return Advertisements.Instance.IsInterstitialAvailable(); }
        }

        /// <summary>
        /// Returns whether banner ad unit is loaded or not.
        /// </summary>
        public bool IsBannerAdLoaded
        {
            // Set by the ad loaded and failed handlers and cleared by ApplyRemoveAdsEffect.
            get { return isBannerAdLoaded; }
        }

        /// <summary>
        /// Stored consent answer; it gates every Tracker handler set up in Awake and whether logged
        /// events are flushed.
        /// </summary>
        public bool AnalyticsConsent
        {
            get { return SecurePrefs.GetBool(PrefsGDPRAnalytics); }
        }

        public bool AdsConsent
        {
            get { return SecurePrefs.GetBool(PrefsGDPRAds); }
        }

        /// <summary>
        /// Settable only inside this assembly; nothing in this class assigns it.
        /// </summary>
        public bool IsGDPRApplicable { get; internal set; }

        public bool IsGDPRConsentConfirmed
        {
            get { return SecurePrefs.GetBool(PrefsGDPRConsentConfirmed); }
        }

        /// <summary>
        /// Becomes true once consent is confirmed, either in Awake or in Update; RefreshAllAds
        /// loads nothing while it is false.
        /// </summary>
        public bool IsAllowedToPreloadAds { get; internal set; }

        /// <summary>
        /// Indicates whether input is enabled or not.
        /// </summary>
        public bool IsInputEnabled
        {
            get
            {
                // Lazy lookup shared with EnableInput and DisableInput; a missing Touchable child
                // would throw here.
                if (inputBlocker == null) { inputBlocker = GetComponentInChildren<Touchable>(); }
                // Input counts as enabled when the blocker object is inactive.
                return !inputBlocker.gameObject.activeSelf;
            }
        }

        #region Serialized Fields

        /// <summary>
        /// Listeners on these events are fired from Awake, from the purchase and notification
        /// handlers, and when SDK launching reaches full progress.
        /// </summary>
        [Header("Events")]
        public UnityEvent onSecurePrefsInitialized = new UnityEvent();
        public InAppPurchaseInitializedEvent onInAppPurchaseInitialized = new InAppPurchaseInitializedEvent();
        public ButtonExClickedEvent onButtonExClicked = new ButtonExClickedEvent();
        public NotificationEvent onPushNotificationReceived = new NotificationEvent();
        public NotificationEvent onPushNotificationOpened = new NotificationEvent();
        public UnityEvent onShouldShowGDPRConsent = new UnityEvent();
        public UnityEvent onSDKInitialized = new UnityEvent();
        public UnityEvent onRemoteVarsUpdated = new UnityEvent();

        [Header("AudioClips")]
        public AudioClip soundClick;

        [Header("Default Settings")]
        public InterstitialMethod interstitialMethod;
        public BannerAdPosition bannerAdPosition;
        /// <summary>
        /// Awake reads Length on this array directly, so it must be assigned, even if only to an
        /// empty array.
        /// </summary>
        public IAPItem[] iapItems;
        public bool forceGDPR;
        /// <summary>
        /// When set, SetConsentEnabled never adds the Firebase launcher, even with analytics
        /// consent.
        /// </summary>
        public bool disableFirebase;
        /// <summary>
        /// Optional extra source of ad removal, OR-ed into HasRemoveAds.
        /// </summary>
        public System.Func<bool> customHasRemoveAds;

        #endregion

        private void Reset()
        {
        }

        /// <summary>
        /// -1 means not started yet; Awake replaces it with 0, so in Counter mode the first
        /// interstitial waits for a full count.
        /// </summary>
        private int interstitialAdCounter = -1;
        /// <summary>
        /// -1 means no start time yet; Awake sets it to the current unscaled time, so in Timer mode
        /// the first interstitial waits for a full delay after startup.
        /// </summary>
        private float interstitialAdLastShown = -1f;

        protected override void Awake()
        {
            // The base singleton runs first; a duplicate instance then leaves Awake early without
            // touching any shared SDK state.
            base.Awake();

            if (Singleton<MobileController>.Instance != this) { return; }

            // Mobile Controller is ready.
            isReady = true;
            // Caps rendering at 60 frames per second for the whole app.
            Application.targetFrameRate = 60;


            // No consent until the saved answer is applied (UpdateSDKConsentSettings).
            Advertisements.Instance.SetUserConsent(false);
            // Ads are initialized with consent off; the stored answer is applied later through
            // UpdateSDKConsentSettings.
            Advertisements.Instance.Initialize();
            // The remove-ads product id depends on the bundle identifier, e.g. "com.x.y" gives
            // "com.x.y.ads.remove".
            IAPRemoveAds = Application.identifier + ".ads.remove";

            // Init must come before Deserialize so the file is decoded with the configured keys.
            SecurePrefs.Init(securePrefsKey, securePrefsSerializeKey);

            string prefsPath = Path.Combine(PersistentDataPath, securePrefsFilename);
            if (File.Exists(prefsPath))
            {
                try
                {
                    // A corrupt or unreadable save is logged and skipped; play goes on with empty
                    // prefs, which the defaults below then fill in.
                    SecurePrefs.Deserialize(File.ReadAllBytes(prefsPath));
                }
                catch (Exception e)
                {
                    Debug.LogError("Error parsing save file: " + e.Message);
                }
            }
            // From here on SaveProgress may write the file, because its contents have been loaded
            // or found missing.
            isSecurePrefsLoaded = true;
            // The banner request is made only when ads have not been removed, as judged by the
            // prefs just loaded.
            if (HasRemoveAds == false) { ShowBannerAdmob(); }

            if (!SecurePrefs.HasKey(PrefsUserSegmentClass))
            {
                if (segmentClasses != null && segmentClasses.Length > 0)
                {
                    // Random.Range with int bounds leaves out the upper bound, so every index from
                    // 0 to Length-1 can be picked; e.g. with five classes, index 0 to 4.
                    SecurePrefs.SetString(PrefsUserSegmentClass, segmentClasses[UnityEngine.Random.Range(0, segmentClasses.Length)]);
                }
            }

            // The music mute key stands in for all three audio settings: if it is missing, all
            // three are reset together, with vibration turned on.
            if (!SecurePrefs.HasKey(PrefsMuteMusic))
            {
                // Reset prefs back to default
                SecurePrefs.SetBool(PrefsMuteMusic, false);
                SecurePrefs.SetBool(PrefsMuteSFX, false);
                SecurePrefs.SetBool(PrefsVibration, true);
            }

            // Applies the restored mute settings to the audio manager before anything plays.
            if (IsMuted) { AudioManager.Instance.MuteMusic(); }
            if (IsSFXMuted) { AudioManager.Instance.MuteSFX(); }

            // Fired after prefs are loaded and defaulted, so listeners can read settled values.
            onSecurePrefsInitialized.Invoke();

            // Registers the inspector pacing values as the "ads" remote vars that
            // ShowInterstitialAd reads through RemoteVars.Get.
            RemoteVars.Add("ads", "interstitial_repeat", interstitialRepeat);
            RemoteVars.Add("ads", "interstitial_delay", interstitialDelay);

            RemoteVars.Add("ads", "applovin_max_android_api_level", 28);


            UTNotifications.Manager.Instance.Initialize(false, 0, true);

            // Purchase hooks are attached before the IAP launcher is queued, so initialization and
            // receipt events cannot fire before the handlers exist.
            IAPManager.Instance.customReceiptValidation += CustomReceiptValidation;
            IAPManager.Instance.onInitialized += OnInAppPurchaseInitialized;
            IAPManager.Instance.onReceiptValidated += OnReceiptValidated;
            IAPManager.Instance.onPurchaseFailed += OnPurchaseFailed;

            // Clears any input blocking left active in the scene.
            EnableInput();
            MobileGame.UI.ButtonRemoveAds.UpdateUI();
            Tracker.InitializeSession();
            // The Tracker treats itself as ready only after Awake has queued the launchers, when
            // isEzLauncherReady is set.
            Tracker.isReadyValidation += delegate
            {
                return isEzLauncherReady;
            };
            Tracker.onEventLogged += delegate (string eventId, Dictionary<string, string> payload)
            {
                if (AnalyticsConsent == false) { return; }

                // Whole days of total play time: integer division drops the rest, e.g. 36 hours of
                // ticks gives 1.
                long playTimeDays = Tracker.PlayTimeTotal / TimeSpan.TicksPerDay;

                long userSegmentLaunchDay = SecurePrefs.GetLong(PrefsUserLaunchDay);
                // The value is written only when the day count changes, to avoid a prefs write on
                // every logged event.
                if (playTimeDays != userSegmentLaunchDay)
                {
                    SecurePrefs.SetLong(PrefsUserLaunchDay, playTimeDays);
                }
            };
            Tracker.onUserPropertiesUpdated += delegate (Dictionary<string, string> userProperties)
            {
                if (AnalyticsConsent == false) { return; }
                if (SecurePrefs.HasKey(PrefsUserSegmentClass))
                {
                    // Adds the segment class stored on first launch to every user-properties
                    // update, when analytics consent is given.
                    userProperties["user.segmentClass"] = SecurePrefs.GetString(PrefsUserSegmentClass);
                }
            };
            Tracker.onUserPropertiesReady += delegate (Dictionary<string, string> userProperties)
            {
                if (AnalyticsConsent == false) { return; }
            };

            // The remove-ads product is always registered as non-consumable, ahead of the
            // inspector items.
            iapLauncher = new IAPLauncher().SetListener(IAPManager.Instance)
                .AddProduct(IAPRemoveAds, UnityEngine.Purchasing.ProductType.NonConsumable);

            for (int i = 0; i < iapItems.Length; i++)
            {
                // Consumable is the fallback type for any value the switch does not handle.
                UnityEngine.Purchasing.ProductType productType = UnityEngine.Purchasing.ProductType.Consumable;
                switch (iapItems[i].type)
                {
                    case IAPType.Consumable: productType = UnityEngine.Purchasing.ProductType.Consumable; break;
                    case IAPType.NonConsumable: productType = UnityEngine.Purchasing.ProductType.NonConsumable; break;
                    case IAPType.Subscription: productType = UnityEngine.Purchasing.ProductType.Subscription; break;
                }

                iapLauncher.AddProduct(iapItems[i].id, productType);
            }

            // Firebase is created here but only queued in SetConsentEnabled, where analytics
            // consent is known.
            firebaseLauncher = new FirebaseLauncher();
            facebookLauncher = new FacebookLauncher();

            //launch inmediately
            if (maxLauncher != null) { AddLauncher(maxLauncher); }

            // AddLauncher skips null and duplicate launchers, so calling it again for the same
            // launcher is harmless.
            AddLauncher(facebookLauncher);
            AddLauncher(iapLauncher);


            // Subscribed before SetConsentEnabled runs: when there are no launchers,
            // SetConsentEnabled reports full progress at once, and this handler must already be
            // listening.
            EzLauncher.onProgress += delegate (float p)
            {
                // Only full progress counts: events logged while waiting are flushed, consent is
                // applied to the SDKs, and ads are requested.
                if (p == 1f)
                {
                    if (AnalyticsConsent)
                    {
                        Tracker.Instance.FlushLogQueue();
                    }

                    UpdateSDKConsentSettings(AnalyticsConsent, AdsConsent);
                    RefreshAllAds();

                    onSDKInitialized.Invoke();
                }
            };


            // Applies the stored consent answers; on first launch these read as false until the
            // user answers.
            SetConsentEnabled(AnalyticsConsent, AdsConsent);

            // With no confirmed answer, Update will watch for one and run the post-consent steps
            // when it comes.
            shouldCheckGDPR = !IsGDPRConsentConfirmed;
            if (IsGDPRConsentConfirmed)
            {
                IsAllowedToPreloadAds = true;
            }

            isEzLauncherReady = true;

            if (interstitialAdCounter == -1)
            {
                interstitialAdCounter = 0;
            }

            if (interstitialAdLastShown == -1)
            {
                interstitialAdLastShown = Time.unscaledTime;
            }

            // Logs the parsed API level; 0 means the OS string could not be parsed.
            Debug.Log("Android API Level: " + GetAndroidAPILevel());

            // TriggerTaptic does nothing until this is created.
            hapticManager = new HapticManager();
        }

        private void AddLauncher(ILauncher launcher)
        {
            // Null and already-listed launchers are ignored, so each launcher is launched at most
            // once per Launch call.
            if (launcher == null) { return; }
            if (launchers.Contains(launcher)) { return; }

            launchers.Add(launcher);
        }

        public void SetConsentEnabled(bool analytics, bool ads)
        {
            // The answers are stored first, so the consent properties read the new values while
            // the SDKs are updated.
            SecurePrefs.SetBool(PrefsGDPRAnalytics, analytics);
            SecurePrefs.SetBool(PrefsGDPRAds, ads);

            // Firebase is added only with analytics consent and when not disabled.
            if (analytics && disableFirebase == false) { AddLauncher(firebaseLauncher); }

            if (launchers.Count > 0)
            {
                // Launches every queued launcher, passing a copy of the list.
                EzLauncher.Launch(launchers.ToArray());
            }
            else
            {
                // With nothing to launch, full progress is reported directly so the completion
                // handler in Awake still runs.
                if (EzLauncher.onProgress != null) { EzLauncher.onProgress(1f); }
            }

            UpdateSDKConsentSettings(analytics, ads);
        }

        private void UpdateSDKConsentSettings(bool analytics, bool ads)
        {
            if (FirebaseLauncher.IsInitialized)
            {
            }

            // Each Unity Analytics setting is in its own try, so a failure in one does not stop
            // the rest from being applied.
            try
            {
                Analytics.enabled = analytics;
            }
            catch (Exception e) { Debug.LogError(e); }
            try
            {
                Analytics.deviceStatsEnabled = analytics;
            }
            catch (Exception e) { Debug.LogError(e); }
            try
            {
                // Tracking is limited exactly when analytics consent is withheld.
                Analytics.limitUserTracking = analytics == false;
            }
            catch (Exception e) { Debug.LogError(e); }
            try
            {
                PerformanceReporting.enabled = analytics;
            }
            catch (MissingMethodException) { }
            catch (Exception e) { Debug.LogError(e); }

            // The ad consent flag is passed on only after the user has confirmed an answer; before
            // that the value set in Awake, false, stays in effect.
            if (IsGDPRConsentConfirmed)
            {
                Advertisements.Instance.SetUserConsent(ads);
                if (ads)
                {
                    try
                    {
                        if (MaxLauncher.IsLaunched)
                        {
                        }
                    }
                    catch (Exception) { }
                }
                else
                {
                    try
                    {
                        if (MaxLauncher.IsLaunched)
                        {
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        private void Update()
        {
            // Padding is reserved only while a banner is created, loaded and visible; in every
            // other case the safe area is reset to zero.
            if (isBannerAdCreated && isBannerAdLoaded && isBannerAdVisible)
            {
                var screenHeightInDp = PxToDp(Screen.height);

                int bannerHeight;

                // Banner height in dp is chosen from the screen height in dp: at least 720 gives
                // 90, at least 400 gives 50, anything smaller gives 32.
                if (screenHeightInDp >= 720)
                {
                    bannerHeight = 90;
                }
                else if (screenHeightInDp >= 400)
                {
                    bannerHeight = 50;
                }
                else
                {
                    bannerHeight = 32;
                }

                // Example: a 1920 px tall screen at 320 dpi is 960 dp, which selects 90 dp, which
                // converts back to 180 px of padding.
                var safeHeiPadding = DpToPx(bannerHeight);

                // Shifts the global safe area up by the banner height and shrinks its height by
                // the same amount, clearing space at the bottom where the banner is shown.
                SafeArea.globalSafeAreaPadding = new Rect(0f, safeHeiPadding, 0, -safeHeiPadding);
            }
            else
            {
                SafeArea.globalSafeAreaPadding = new Rect(0f, 0f, 0, 0);
            }

            // Polled every frame; the flag is cleared first, so the post-consent steps run only
            // once after consent is confirmed.
            if (shouldCheckGDPR && IsGDPRConsentConfirmed)
            {
                shouldCheckGDPR = false;

                IsAllowedToPreloadAds = true;

                if (AnalyticsConsent)
                {
                    Tracker.Instance.FlushLogQueue();
                }

                // Ads are requested now that preloading is allowed; RefreshAllAds would have
                // returned early before this point.
                RefreshAllAds();
            }
        }

        public enum SessionState
        {
            Uninitialized,
            Started,
            Closed
        }

        /// <summary>
        /// Starts as Uninitialized; a pause closes the session only from Started, and a resume
        /// starts one again only from Closed.
        /// </summary>
        private SessionState currentSessionState;

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // Nothing runs on pause before SecurePrefs is initialized, since both the session
                // logic and the save depend on it.
                if (SecurePrefs.IsInitialized)
                {
                    // A pause caused by an ad only clears the watching flag; it neither closes the
                    // session nor updates user properties.
                    if (isWatchingAd == false)
                    {
                        // Active play time in whole seconds; a zero-second session is never
                        // closed.
                        long secondsSinceStarted = Tracker.CurrentPlayTimeActive / TimeSpan.TicksPerSecond;

                        if (currentSessionState == SessionState.Started &&
                            secondsSinceStarted > 0 &&
                            Tracker.IsReady)
                        {
                            currentSessionState = SessionState.Closed;

                            Debug.Log("HCG: Session closed: " + secondsSinceStarted + "s");
                        }

                        Tracker.Instance.UpdateUserProperties();
                    }
                    else
                    {
                        isWatchingAd = false;
                    }

                    // Progress is saved on every pause, including those caused by ads.
                    SaveProgress();
                }
            }
            else
            {
                // Resuming after a closed session starts a new one and resets the tracker's start
                // time.
                if (currentSessionState == SessionState.Closed)
                {
                    currentSessionState = SessionState.Started;
                    Tracker.Instance.ForceResetInstantiateTime();

                    Debug.Log("HCG: New session started.");
                }

                // On resume, every pending and shown notification is cancelled and hidden, but
                // only if the notification manager finished initializing.
                if (UTNotifications.Manager.Instance.Initialized == true)
                {
                    UTNotifications.Manager.Instance.CancelAllNotifications();
                    UTNotifications.Manager.Instance.HideAllNotifications();
                }
            }
        }

        public void ConfirmGDPRConsent(bool analytics, bool ads)
        {
            // The confirmed flag is stored before SetConsentEnabled runs, so
            // UpdateSDKConsentSettings passes the ad consent on to the ad SDK, and Update sees the
            // answer on the next frame.
            SecurePrefs.SetBool(PrefsGDPRConsentConfirmed, true);
            SetConsentEnabled(analytics, ads);
            // The answer is saved at once, so it survives an app kill before the next pause.
            SaveProgress();
        }

        public void SaveProgress()
        {
            // Does nothing until Awake has loaded the save file, so an empty prefs set never
            // overwrites it.
            if (isSecurePrefsLoaded == false) { return; }

            byte[] bytes = SecurePrefs.Serialize();

            // A null result from Serialize writes nothing; write errors are logged and the
            // previous file is left as it was.
            if (bytes != null)
            {
                try
                {
                    File.WriteAllBytes(Path.Combine(PersistentDataPath, securePrefsFilename), bytes);
                }
                catch (Exception e)
                {
                    Debug.LogError("Error while saving data: " + e.Message);
                }
            }
        }

        public void EnableInput()
        {
            if (inputBlocker == null) { inputBlocker = GetComponentInChildren<Touchable>(); }
            // Hiding the blocker lets touches reach the UI again.
            inputBlocker.gameObject.SetActive(false);
        }

        public void DisableInput()
        {
            if (inputBlocker == null) { inputBlocker = GetComponentInChildren<Touchable>(); }
            // Showing the blocker catches touches, so the UI underneath gets no input.
            inputBlocker.gameObject.SetActive(true);
        }

        public void ToggleMuteMusic()
        {
            // The stored value is flipped first, and IsMuted then reads the new value to decide
            // which audio call to make.
            SecurePrefs.SetBool(PrefsMuteMusic, !SecurePrefs.GetBool(PrefsMuteMusic));

            if (IsMuted)
            {
                AudioManager.Instance.MuteMusic();
            }
            else
            {
                AudioManager.Instance.UnmuteMusic();
            }
        }

        public void ToggleMuteSFX()
        {
            SecurePrefs.SetBool(PrefsMuteSFX, !SecurePrefs.GetBool(PrefsMuteSFX));

            if (IsSFXMuted)
            {
                AudioManager.Instance.MuteSFX();
            }
            else
            {
                AudioManager.Instance.UnmuteSFX();
            }
        }

        public void ToggleVibration()
        {
            // Only stored; Vibrate and TriggerTaptic check this flag each time they are called.
            SecurePrefs.SetBool(PrefsVibration, !SecurePrefs.GetBool(PrefsVibration));
        }

        public void PurchaseRemoveAds(System.Action<IAPManager.PurchaseResult> callback)
        {
            // Result handling goes through the callback and through the receipt and failure
            // handlers attached in Awake.
            IAPManager.Instance.Purchase(IAPRemoveAds, callback);
        }

        private bool CustomReceiptValidation(UnityEngine.Purchasing.PurchaseEventArgs e)
        {
            //Logging

            if (AnalyticsConsent)
            {
                var googlePurchase = GooglePurchase.FromJson(e.purchasedProduct.receipt);

                // Two analytics events per purchase: one named after the product id and a generic
                // "player.buyIAP", which differ only in the final flag passed to PayloadIAP.
                Tracker.Instance.Log("IAP." + e.purchasedProduct.definition.id,
                    Tracker.PayloadBasic(),
                    Tracker.PayloadIAP(
                        e.purchasedProduct.definition.id,
                        e.purchasedProduct.metadata.isoCurrencyCode,
                        e.purchasedProduct.metadata.localizedPrice,
                        true)
                );

                Tracker.Instance.Log("player.buyIAP",
                    Tracker.PayloadBasic(),
                    Tracker.PayloadIAP(
                        e.purchasedProduct.definition.id,
                        e.purchasedProduct.metadata.isoCurrencyCode,
                        e.purchasedProduct.metadata.localizedPrice,
                        false)
                );
            }

            // Returns true whether or not consent allowed logging.
            return true;
        }

        /// <summary>
        /// Event handler which will be called once the Unity's In App Purchase has been initialized.
        /// </summary>
        /// <param name="success">Indicates whether the initialization succeeded.</param>
        private void OnInAppPurchaseInitialized(bool success)
        {
            // Passes the purchase manager's result on to inspector listeners.
            onInAppPurchaseInitialized.Invoke(success);
        }

        /// <summary>
        /// Event handler which will be called once a purchase receipt has been validated.
        /// </summary>
        /// <param name="id">The id of the purchased product.</param>
        private void OnReceiptValidated(string id)
        {
            // Only the remove-ads product changes local state here; other products are handled by
            // listeners elsewhere.
            if (id == IAPRemoveAds)
            {
                ApplyRemoveAds();
            }

            // Saves right away so the purchase flag survives a crash.
            SaveProgress();

            // Subscriptions get no thank-you popup; other products show localized text, or
            // built-in English when localization is not ready.
            if (IAPManager.Instance.IsProductSubscription(id) == false)
            {
                if (Localization.IsReady)
                {
                    MNPopup popup = new MNPopup(Localization.GetText("purchase"), Localization.GetText("thank_you_iap"));
                    popup.AddAction(Localization.GetText("ok"), () => { });
                    popup.Show();
                }
                else
                {
                    MNPopup popup = new MNPopup("Purchase", "Thank you for the purchase!");
                    popup.AddAction("Ok", () => { });
                    popup.Show();
                }
            }
        }

        private void OnPurchaseFailed(bool cancelled)
        {
            // A purchase the user cancels shows no popup; only real failures do.
            if (cancelled == false)
            {
                if (Localization.IsReady)
                {
                    MNPopup popup = new MNPopup(Localization.GetText("purchase"), Localization.GetText("purchase_failed"));
                    popup.AddAction(Localization.GetText("ok"), () => { });
                    popup.Show();
                }
                else
                {
                    MNPopup popup = new MNPopup("Purchase", "Purchase failed... Please try again later!");
                    popup.AddAction("Ok", () => { });
                    popup.Show();
                }
            }
        }

        /// <summary>
        /// Clears the same list that GetIAPValidationQueue returns.
        /// </summary>
        public void ClearIAPValidationQueue() { iapValidationQueue.Clear(); }
        public List<UnityEngine.Purchasing.Product> GetIAPValidationQueue() { return iapValidationQueue; }

        public void ApplyRemoveAds()
        {
            // The flag is stored before the effect runs, so HasRemoveAds is already true for
            // anything the effect triggers.
            SecurePrefs.SetBool(PrefsRemoveAds, true);
            ApplyRemoveAdsEffect();
        }

        public void ApplyRemoveAdsEffect()
        {
            // Clearing these flags makes Update drop the banner padding on the next frame.
            isBannerAdCreated = false;
            isBannerAdLoaded = false;
            isBannerAdVisible = false;
        }

        public void RefreshAllAds()
        {
            // Nothing loads while consent is awaited or preloading is not allowed.
            if (shouldCheckGDPR && IsGDPRConsentConfirmed == false) { return; }
            if (IsAllowedToPreloadAds == false) { return; }

            // Rewarded ads load even after ad removal; only interstitials and the banner are
            // skipped.
            LoadRewardedAd();

            if (HasRemoveAds == false)
            {
                LoadInterstitialAd();

                // Only marks the banner as created; the loaded and visible flags come from the ad
                // loaded handler.
                if (isBannerAdCreated == false && string.IsNullOrEmpty(MAX_BANNER_ANDROID) == false)
                {
                    isBannerAdCreated = true;
                }
            }
        }

        public void LoadInterstitialAd()
        {
            // The no-argument overloads pass force = false.
            LoadInterstitialAd(false);
        }

        public void LoadInterstitialAd(bool force)
        {
        }

        public void LoadRewardedAd()
        {
            LoadRewardedAd(false);
        }

        public void LoadRewardedAd(bool force)
        {
        }

        /// <summary>
        /// Enables weak device vibration.
        /// </summary>
        public void Vibrate()
        {
            // Checks the stored setting on every call, so ToggleVibration takes effect at once.
            if (SecurePrefs.GetBool(PrefsVibration) == false) { return; }

            Handheld.Vibrate();
        }

        /// <summary>
        /// Triggers Taptic device vibration.
        /// </summary>
        public void TriggerTaptic(float power)
        {
            // Does nothing before Awake has created the haptic manager.
            if (hapticManager == null) { return; }
            if (SecurePrefs.GetBool(PrefsVibration) == false) { return; }

            hapticManager.Execute(power);
        }

        public void PlayClickSound()
        {
            // With no click clip assigned, this does nothing.
            if (soundClick != null)
            {
                AudioManager.Instance.Play(soundClick);
            }
        }

        private void MuteAllSounds()
        {
            // Mutes only the channels the user left on, so the user's own mute choices stay as
            // they are and UnmuteAllSounds restores just those.
            if (IsReady == false) { return; }

            if (!IsMuted) { AudioManager.Instance.MuteMusic(); }
            if (!IsSFXMuted) { AudioManager.Instance.MuteSFX(); }
        }

        private void UnmuteAllSounds()
        {
            // Mirrors MuteAllSounds: a channel the user muted stays muted.
            if (IsReady == false) { return; }

            if (!IsMuted) { AudioManager.Instance.UnmuteMusic(); }
            if (!IsSFXMuted) { AudioManager.Instance.UnmuteSFX(); }
        }

        private void Max_OnAdLoadedEvent(string adUnitId)
        {
            // Loads of the cross-promo banner leave the main banner flags untouched.
            if (adUnitId == MAX_CROSS_PROMO_BANNER_ANDROID) { return; }

            isBannerAdLoaded = true;
            isBannerAdVisible = true;

            // A banner that finishes loading after ads were removed is hidden at once, and its
            // flags are cleared again.
            if (HasRemoveAds)
            {
                HideBannerAd(adUnitId);
                isBannerAdCreated = false;
                isBannerAdLoaded = false;
                isBannerAdVisible = false;
            }

            Debug.Log("Max_OnAdLoadedEvent " + adUnitId);
        }

        private void Max_OnAdFailedEvent(string adUnitId, int arg2)
        {
            // A failed load clears loaded and visible, so Update drops the padding; the created
            // flag stays set.
            isBannerAdLoaded = false;
            isBannerAdVisible = false;

            Debug.Log("Max_OnAdFailedEvent " + adUnitId + " " + arg2);
        }

        public void ShowInterstitialAd(System.Action<bool> callback)
        {
            // The callback basically will return whether the ad
            // has been shown successfully or not.

            if (HasRemoveAds)
            {
                // The callback is called without a null check on every path, so callers must pass
                // one.
                callback(false);
                return;
            }

            bool showInterstitial = false;
            if (interstitialMethod == InterstitialMethod.Counter)
            {
                // This branch runs only if the counter is -1, which Awake replaces with 0.
                if (interstitialAdCounter == -1)
                {
                    showInterstitial = true;
                    interstitialAdCounter = 0;
                }

                if (showInterstitial == false)
                {
                    interstitialAdCounter++;

                    // Example with interstitial_repeat 3 and the counter at 0: calls one and two
                    // raise it to 1 and 2 and show nothing; call three reaches 3 and, if an ad is
                    // available, shows it and resets the counter to 0. If none is available the
                    // counter keeps rising and the next call checks again.
                    if (interstitialAdCounter >= RemoteVars.Get<int>("ads", "interstitial_repeat") && IsInterstitialAdAvailable)
                    {
                        showInterstitial = true;
                        interstitialAdCounter = 0;
                    }
                }
            }
            else if (interstitialMethod == InterstitialMethod.Timer)
            {
                if (interstitialAdLastShown == -1f)
                {
                    showInterstitial = true;
                    interstitialAdLastShown = Time.unscaledTime;
                }

                // Example with interstitial_delay 60: a request 45 seconds after the last showing
                // returns false, one at 61 seconds shows an ad if available and restarts the
                // timer. Unscaled time keeps counting while timeScale is 0.
                if (showInterstitial == false &&
                    Time.unscaledTime - interstitialAdLastShown >= RemoteVars.Get<float>("ads", "interstitial_delay") && IsInterstitialAdAvailable)
                {
                    showInterstitial = true;
                    interstitialAdLastShown = Time.unscaledTime;
                }
            }

            if (showInterstitial)
            {
                // Set before showing, so the pause the ad causes does not close the session.
                isWatchingAd = true;

                // Availability is checked again just before showing; if nothing is available the
                // callback gets false.
                if (Advertisements.Instance.IsInterstitialAvailable())
                {
                    Advertisements.Instance.ShowInterstitial(() =>
                    {
                        Debug.Log("ShowInterstitialAd complete");
                        callback(true);
                    });
                    return;
                }
            }

            callback(false);
        }
        public void ShowRewardedAd(System.Action<bool> callback, string source)
        {
            // When no rewarded video is available, an error popup is shown and the callback, if
            // any, gets false.
            if (IsRewardedAdAvailable == false)
            {
                if (Localization.IsReady)
                {
                    MNPopup popup = new MNPopup(Localization.GetText("whoops"), Localization.GetText("rewarded_ad_error"));
                    popup.AddAction(Localization.GetText("ok"), () => { });
                    popup.Show();
                }
                else
                {
                    MNPopup popup = new MNPopup("Whoops!", "We are having trouble connecting to the network.\nPlease check your connection or try again later.");
                    popup.AddAction("Ok", () => { });
                    popup.Show();
                }

                if (callback != null) { callback(false); }
                return;
            }

            // The source is stored with the callback while the video plays.
            ShowRewardedVideo(callback, source);
        }


        public void ShowBannerAd()
        {

            // Only flips visibility for a banner that has already loaded and when ads have not
            // been removed.
            if (HasRemoveAds == false && isBannerAdLoaded == true)
            {
                isBannerAdVisible = true;
            }
        }

        public void ShowBannerAd(string unitId)
        {

        }

        public void HideBannerAd()
        {

        }

        public void HideBannerAd(string unitId)
        {

        }

        public void ShowRateUs(
        string urlOrAppId,
        string title,
        string message,
        string rateUs,
        string decline,
        string remind,
        MNPopup.MNPopupAction rateUsCallback,
        MNPopup.MNPopupAction declineCallback,
        MNPopup.MNPopupAction remindCallback,
        MNPopup.MNPopupAction dismissCallback)
        {
            MNRateUsPopup popup = new MNRateUsPopup(title, message, rateUs, decline, remind);
            // Builds the Google Play details page link from the given app id.
            popup.SetAndroidAppUrl("https://play.google.com/store/apps/details?id=" + urlOrAppId);
            // Each of the four popup outcomes goes to its own callback.
            popup.AddRateUsListener(rateUsCallback);
            popup.AddDeclineListener(declineCallback);
            popup.AddRemindListener(remindCallback);
            popup.AddDismissListener(dismissCallback);
            popup.Show();
        }

        public void ScheduleRemoteEvent(string collection, long startTest = 0L, long finishTest = 0L)
        {
            // Bounds are seconds since the Unix epoch; both default to 0, which is the epoch
            // itself.
            RemoteVars.Add(collection, "start", startTest);
            RemoteVars.Add(collection, "finish", finishTest);
        }

        public DateTime GetRemoteEventStartDate(string collection)
        {
            // An empty or null collection returns default(DateTime), year 1, instead of reading
            // remote vars.
            if (String.IsNullOrEmpty(collection)) { return new DateTime(); }

            long startTest = RemoteVars.Get<long>(collection, "start");

            // Example: a start value of 86400 gives the day after the epoch, at midnight UTC.
            return UnixDate.AddSeconds(startTest);
        }


        public DateTime GetRemoteEventExpiredDate(string collection)
        {
            if (String.IsNullOrEmpty(collection)) { return new DateTime(); }

            long finishTest = RemoteVars.Get<long>(collection, "finish");

            return UnixDate.AddSeconds(finishTest);
        }

        public bool IsRemoteEventActive(string collection)
        {
            DateTime now = System.DateTime.UtcNow;
            // Both bounds are inclusive. For an empty collection both dates are year 1, so the
            // current time is after the end and the result is false.
            return now >= GetRemoteEventStartDate(collection) && now <= GetRemoteEventExpiredDate(collection);
        }

        public TimeSpan GetRemoteEventDuration(string collection)
        {
            TimeSpan diff = (GetRemoteEventExpiredDate(collection) - System.DateTime.UtcNow);
            // An event that has already ended gives a zero span, never a negative one.
            if (diff.Ticks < 0L) { diff = new TimeSpan(0L); }
            return diff;
        }

        public void ScheduleNotification(System.DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            // Calls made before the notification manager has initialized are dropped.
            if (UTNotifications.Manager.Instance.Initialized == false) { return; }

            UTNotifications.Manager.Instance.ScheduleNotification(triggerDateTime, title, text, id, userData, notificationProfile, badgeNumber, null);
        }


        private float DpToPx(float dp)
        {
            // Uses 160 dpi as the baseline density: e.g. 50 dp at 320 dpi is 100 px. If Screen.dpi
            // reports 0, the result is 0.
            return dp * (Screen.dpi / 160f);
        }

        private float PxToDp(float px)
        {
            // Inverse of DpToPx: 1920 px at 320 dpi is 960 dp.
            return px * (160f / Screen.dpi);
        }

        // returns the size of the diagonal in inches
        public float ScreenSizeInInches()
        {
            float wInches = Screen.width / Screen.dpi;
            float hInches = Screen.height / Screen.dpi;
            // Pythagoras on width and height in inches: 1080x1920 px at 440 dpi is about 2.45 by
            // 4.36 inches, a diagonal of about 5.0.
            return Mathf.Sqrt(Mathf.Pow(wInches, 2) + Mathf.Pow(hInches, 2));
        }

        public bool IsTablet()
        {
            // Any diagonal of 7 inches or more counts as a tablet.
            return this.ScreenSizeInInches() >= 7f;
        }

        public int GetAndroidAPILevel()
        {
            try
            {
                string sysInfo = SystemInfo.operatingSystem;
                // Parses the three characters after the first hyphen in the OS string; if there is
                // no hyphen, IndexOf returns -1 and parsing starts at the first character. Any
                // parse or range error ends in the 0 fallback below.
                return int.Parse(sysInfo.Substring(sysInfo.IndexOf("-") + 1, 3));
            }
            catch (Exception)
            {
            }

            return 0;
        }

        public void OnNotificationReceived(Dictionary<string, object> notificationJson)
        {
            // Passes the raw notification dictionary on to listeners as an object.
            onPushNotificationReceived.Invoke(notificationJson);
        }

        public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
        {
            onPushNotificationOpened.Invoke(notificationJson);
        }

        public void ShowRewardedVideo(System.Action<bool> callback, string source)
        {
            // Stored in fields so the completion lambda can reach them and clear the callback
            // after its single call.
            rewardedAdCallback = callback;
            rewardedAdSource = source;
            isWatchingAd = true;

            if (IsRewardedAdAvailable)
            {
                Debug.Log("Begin ShowRewardedVideo");

                Advertisements.Instance.ShowRewardedVideo((complete, advertiser) =>
                {
                    Debug.Log("ShowRewardedVideo is complete = " + complete + " ,source = " + advertiser);

                    // A completed view passes true and an incomplete one passes false, each at
                    // most once, because the callback is cleared after it is called.
                    if (complete == true)
                    {
                        if (rewardedAdCallback != null)
                        {
                            rewardedAdCallback(true);
                            rewardedAdCallback = null;

                            rewardedAdSource = advertiser;
                            rewardedAdSource = null;
                        }
                    }
                    else if (rewardedAdCallback != null)
                    {
                        rewardedAdCallback(false);
                        rewardedAdCallback = null;
                    }

                    // After any finish the watching flag is cleared, a new rewarded ad is
                    // requested with force, and the sounds muted for the ad are restored.
                    isWatchingAd = false;
                    LoadRewardedAd(true);
                    UnmuteAllSounds();
                });


                isWatchingAd = true;
                // Audio is muted after the show call returns; the completion lambda unmutes it.
                MuteAllSounds();
            }
            else
            {
                // When no video is available, the stored callback gets false right away and is
                // cleared.
                if (rewardedAdCallback != null)
                {
                    rewardedAdCallback(false);
                    rewardedAdCallback = null;
                }
            }
        }

        public void ShowBannerAdmob()
        {
            // Always a smart banner at the bottom, whatever bannerAdPosition is set to.
            Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM, BannerType.SmartBanner);
        }

        public void HiddenBannerAdmod()
        {

            // Hides the banner through the ad SDK; the banner flags that drive the safe-area
            // padding are not changed here.
            Advertisements.Instance.HideBanner();
        }
    }
}
