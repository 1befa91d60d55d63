namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Callbacks the native ad layer raises for ad lifecycle events, in the order loaded, opened,
    /// closing, closed.
    /// </summary>
    internal interface IAdListener
    {
        // method to be called when the ad is loaded.
        void FireAdLoaded();

        // method to be called when the ad is failed to load.
        void FireAdFailedToLoad(string message);

        // method to be called when an ad opens an overlay that covers the screen.
        void FireAdOpened();

        // method to be called when an ad is about to return to the application.
        void FireAdClosing();

        // method to be called when the user is about to return to the applicationafter
        //clicking on an ad.
        void FireAdClosed();

        // method to be called when an ad leaves the application.
        void FireAdLeftApplication();
    }
}
