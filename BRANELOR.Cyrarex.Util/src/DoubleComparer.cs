using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Compares floating point values with a tolerance instead of exact equality.
    /// </summary>
    public static class DoubleComparer
    {
        /// <summary>
        /// True when a and b differ by no more than 1e-6, taken relative to the larger magnitude
        /// once that exceeds 1. Also callable as a.AlmostEquals(b).
        /// </summary>
        public static bool AlmostEquals(this double a, double b)
        {
            return AlmostEquals(a, b, 1e-6);
        }

        /// <summary>
        /// True when a and b differ by no more than tolerance, taken relative to the larger
        /// magnitude once that exceeds 1.
        /// </summary>
        public static bool AlmostEquals(double a, double b, double tolerance)
        {
            if (a == b)
                return true;
            double scale = Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
            return Math.Abs(a - b) <= tolerance * scale;
        }
    }
}
