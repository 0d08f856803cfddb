namespace BRANELOR.Cyrarex.Analytics
{
    /// <summary>
    /// Names of keyword file sections the models look for.
    /// </summary>
    internal static class AnalyticsCategories
    {
        /// <summary>
        /// The display input section, which holds what the visual model draws.
        /// </summary>
        public const string DISPINP_COLUMN_NAME = "DISPINP";
    }
}
