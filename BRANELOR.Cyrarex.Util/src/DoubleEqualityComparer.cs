using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Treats two doubles as equal when DoubleComparer.AlmostEquals holds for the given tolerance,
    /// e.g. to collect the distinct values of a series in a HashSet.
    /// </summary>
    public class DoubleEqualityComparer : IEqualityComparer<double>
    {
        private readonly double threshold;

        public DoubleEqualityComparer(double threshold)
        {
            this.threshold = threshold;
        }

        public bool Equals(double x, double y)
        {
            return DoubleComparer.AlmostEquals(x, y, threshold);
        }

        /// <summary>
        /// One hash for every value: values within the tolerance of each other must share a hash,
        /// so the comparison is left to Equals.
        /// </summary>
        public int GetHashCode(double obj)
        {
            return 0;
        }
    }
}
