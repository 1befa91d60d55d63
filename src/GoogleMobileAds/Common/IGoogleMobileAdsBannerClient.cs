using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Platform layer behind a banner view; CreateBannerView must run before the other calls.
    /// </summary>
    internal interface IGoogleMobileAdsBannerClient
    {
        // Creates an instance of a BannerView.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Requests an ad.
        void LoadAd(AdRequest request);

        // Shows the created BannerView on the screen.
        void ShowBannerView();

        // Hides the BannerView from the screen.
        void HideBannerView();

        // Destroys the BannerView.
        void DestroyBannerView();
    }
}
