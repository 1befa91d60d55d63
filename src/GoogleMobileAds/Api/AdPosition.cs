namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the position of an ad within the view.
    /// </summary>
    public enum AdPosition
    {
        // The ad fills in the top of the view.
        Top,

        // The ad fills in the bottom of the view.
        Bottom
    };
}
