// Stand-in for the ads mediation plugin (Advertisements, BannerPosition, BannerType): ads that play to their end at once unless a test closes them early.
using UnityEngine;
using UnityEngine.Events;

public enum BannerPosition
{
    TOP,
    BOTTOM
}

public enum BannerType
{
    Banner,
    SmartBanner
}

/// <summary>
/// Once initialized, rewarded and interstitial ads are available and a shown ad plays to its end
/// at once (a rewarded one completes unless playToEnd is off). Setting adsAvailable to false makes
/// every ad unavailable.
/// </summary>
public class Advertisements
{
    public const string Advertiser = "StandInAds";

    /// <summary>
    /// For tests and the host: false makes every ad unavailable, so the "no ad" paths run.
    /// </summary>
    public static bool adsAvailable = true;

    /// <summary>
    /// For tests: false makes the viewer close a rewarded video before its end (not completed).
    /// </summary>
    public static bool playToEnd = true;

    private static Advertisements instance;

    public static Advertisements Instance
    {
        get
        {
            if (instance == null) { instance = new Advertisements(); }
            return instance;
        }
    }

    public bool UserConsent { get; private set; }
    public bool IsInitialized { get; private set; }
    public bool IsBannerVisible { get; private set; }
    public BannerPosition BannerPosition { get; private set; }

    public void SetUserConsent(bool accept)
    {
        UserConsent = accept;
    }

    public void Initialize()
    {
        IsInitialized = true;
    }

    public void ShowBanner(BannerPosition position, BannerType type = BannerType.SmartBanner)
    {
        if (IsInitialized == false || adsAvailable == false) { return; }

        BannerPosition = position;
        IsBannerVisible = true;
        Debug.Log("Ads: banner shown at " + position);
    }

    public void HideBanner()
    {
        IsBannerVisible = false;
        Debug.Log("Ads: banner hidden");
    }

    public bool IsRewardVideoAvailable()
    {
        return IsInitialized && adsAvailable;
    }

    public bool IsInterstitialAvailable()
    {
        return IsInitialized && adsAvailable;
    }

    public void ShowInterstitial(UnityAction onClosed = null)
    {
        if (IsInterstitialAvailable() == false) { return; }

        Debug.Log("Ads: interstitial played");
        if (onClosed != null) { onClosed(); }
    }

    public void ShowRewardedVideo(System.Action<bool, string> onComplete)
    {
        bool available = IsRewardVideoAvailable();
        Debug.Log(available ? (playToEnd ? "Ads: rewarded video played to the end" : "Ads: rewarded video closed early") : "Ads: no rewarded video");
        if (onComplete != null) { onComplete(available && playToEnd, available ? Advertiser : string.Empty); }
    }
}
