using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Writes numbers for files the same way on every machine.
    /// </summary>
    public static class BRANELORNumberToStringHandler
    {
        /// <summary>
        /// Invariant culture, up to 15 significant digits, so 6.0 is written "6" and 0.1*3 "0.3". Also callable as value.ToStringStandard().
        /// </summary>
        public static string ToStringStandard(this double value)
        {
            return value.ToString("G15", CultureInfo.InvariantCulture);
        }
    }
}
