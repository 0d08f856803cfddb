using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Helpers for lists of (x, y) pairs such as soil curves and depth profiles.
    /// </summary>
    public static class TupleDoubleListExtender
    {
        /// <summary>
        /// Multiplies, in place, each first value by xFactor and each second value by yFactor.
        /// </summary>
        public static void Scale(this List<Tuple<double, double>> list, double xFactor, double yFactor)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i] = new Tuple<double, double>(list[i].Item1 * xFactor, list[i].Item2 * yFactor);
            }
        }

        /// <summary>
        /// The mean of the second values weighted by the first values, i.e. the trapezoidal area
        /// under the profile over its span. One pair gives its own value; none gives 0.
        /// </summary>
        public static double GetAreaBasedAverage(this List<Tuple<double, double>> list)
        {
            if (list == null || list.Count == 0)
                return 0.0;
            double area = 0.0;
            for (int i = 1; i < list.Count; i++)
            {
                area += (list[i].Item1 - list[i - 1].Item1) * (list[i].Item2 + list[i - 1].Item2) / 2.0;
            }
            double span = list[list.Count - 1].Item1 - list[0].Item1;
            return span == 0.0 ? list[0].Item2 : area / span;
        }
    }
}
