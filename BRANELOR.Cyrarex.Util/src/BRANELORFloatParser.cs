using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Parses numbers written to files, independent of the user's culture.
    /// </summary>
    public static class BRANELORFloatParser
    {
        /// <summary>
        /// Parses text written with the invariant culture; on failure result is 0 and the return
        /// is false.
        /// </summary>
        public static bool TryParse(string s, out float result)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
