using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface provide an abstration around interstitial ad functionality
    /// in Google Mobile Ads SDK.
    /// </summary>
    internal interface IGoogleMobileAdsInterstitialClient
    {
        // Client interface to create the interstitial ad.
        void CreateInterstitialAd(string adUnitId);

        // Client interface to load the ad.
        void LoadAd(AdRequest request);

        // Client interface to check if the ad is loaded.
        bool IsLoaded();

        // Client interface to show the ad when it's loaded.
        void ShowInterstitial();

        // Client interface to destroy the ad.
        void DestroyInterstitial();
    }
}
