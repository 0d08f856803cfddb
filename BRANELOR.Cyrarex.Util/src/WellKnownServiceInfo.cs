namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Facts about the product's own services that the discovery code shares.
    /// </summary>
    public static class WellKnownServiceInfo
    {
        /// <summary>
        /// The version label services of this release publish in their endpoint addresses
        /// (the product's short version).
        /// </summary>
        public const string CurrentMasterVersionLabel = "8.10.2";
    }
}
