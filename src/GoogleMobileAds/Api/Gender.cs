namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Describes a user's gender for purposes of ad targeting.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Gender is either unknown or unspecified.
        /// </summary>
        Unknown,

        /// <summary>
        /// The user is male.
        /// </summary>
        Male,

        /// <summary>
        /// The user is female.
        /// </summary>
        Female
    }
}
