using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Interpolation helpers. NaN and infinite sample points are dropped before interpolation; the
    /// two-point overloads throw on them instead.
    /// </summary>
    public static class Interpolator
    {
        /// <summary>
        /// Straight-line estimate through (x0,y0) and (x1,y1), also used beyond the interval. For
        /// example, x=15 on (10,2)-(20,6) gives 2+4*0.5=4.
        /// </summary>
        public static double Interpolate(double x, double x0, double x1, double y0, double y1)
        {
            if (IsInvalidValue(x) || IsInvalidValue(x0) || IsInvalidValue(x1) || IsInvalidValue(y0) || IsInvalidValue(y1))
            {
                throw new InvalidOperationException(HiddenStrings.Lookup(1661406753));
            }

            // Equal y values return early, which also skips the division when x0 equals x1.
            if (y0 == y1)
            {
                return y0;
            }

            double x_diff = x1 - x0;
            double y_diff = y1 - y0;

            // Coincident x values would divide by zero, so the first y is returned instead.
            if (x_diff == 0)
            {
                return y0;
            }

            double interpol = (x - x0) / x_diff;

            return y0 + y_diff * interpol;
        }

        /// <summary>
        /// Bilinear: first along y on each x edge (z0/z2 at x0, z1/z3 at x1), then along x between
        /// those two results.
        /// </summary>
        public static double Interpolate2D(double x, double y, double x0, double x1, double y0, double y1, double z0, double z1, double z2, double z3)
        {
            double Yz0 = Interpolate(y, y0, y1, z0, z2);
            double Yz1 = Interpolate(y, y0, y1, z1, z3);

            return Interpolate(x, x0, x1, Yz0, Yz1);
        }
        
        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="data">data to do interpolation on (first column = X, second column = Y, other columns ignored)</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="linear">Is interpolation linear or follows catmull-rom curve</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double Interpolate(double[,] data, double x, bool linear = true, bool assumeSorted = true, double defaultReturn = 0)
        {
            if (!linear)
            {
                return InterpolateCubic(data, x, assumeSorted, defaultReturn); ;
            }

            return InterpolateLinear(data, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="xData">data to do interpolation on (X coordinates)</param>
        /// <param name="yData">data to do interpolation on (Y coordinates)</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="linear">Is interpolation linear or follows catmull-rom curve</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double Interpolate(double[] xData, double[] yData, double x, bool linear = true, bool assumeSorted = true, double defaultReturn = 0)
        {
            if (!linear)
            {
                return InterpolateCubic(xData, yData, x, assumeSorted, defaultReturn);
            }

            return InterpolateLinear(xData, yData, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="data">data to do interpolation on</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="linear">Is interpolation linear or follows catmull-rom curve</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double Interpolate(IEnumerable<Tuple<double, double>> data, double x, bool linear = true, bool assumeSorted = true, double defaultReturn = 0)
        {
            if (!linear)
            {
                return InterpolateCubic(data, x, assumeSorted, defaultReturn);
            }

            return InterpolateLinear(data, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs linear interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="data">data to do interpolation on (first column = X, second column = Y, other columns ignored)</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double InterpolateLinear(double[,] data, double x, bool assumeSorted = true, double defaultReturn = 0)
        {
            int xCount  = data == null ? 0 : data.GetLength(0);
            int cols = data == null ? 0 : data.GetLength(1);

            // Only columns 0 and 1 are read. A table with fewer than two columns, or no rows,
            // returns defaultReturn.
            if (xCount < 1 || cols < 2)
            {
                return defaultReturn;
            }

            List<Tuple<double, double>> points = new List<Tuple<double, double>>();

            for (int i = 0; i < xCount; ++i)
            {
                if (!IsInvalidValue(data[i, 0]) && !IsInvalidValue(data[i, 1]))
                {
                    points.Add(new Tuple<double, double>(data[i, 0], data[i, 1]));
                }
            }

            return InterpolateLinear(points, x, assumeSorted, defaultReturn); ;
        }

        /// <summary>
        /// Performs linear interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="xData">data to do interpolation on (X coordinates)</param>
        /// <param name="yData">data to do interpolation on (Y coordinates)</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double InterpolateLinear(double[] xData, double[] yData, double x, bool assumeSorted = true, double defaultReturn = 0)
        {
            int xCount = xData == null ? 0 : xData.GetLength(0);
            int yCount = yData == null ? 0 : yData.GetLength(0);

            // Mismatched lengths are cut to the shorter array, and the extra values are ignored.
            int count = Math.Min(xCount, yCount);

            if (count < 1)
            {
                return defaultReturn;
            }

            List<Tuple<double, double>> points = new List<Tuple<double, double>>();

            for (int i = 0; i < count; ++i)
            {
                if (!IsInvalidValue(xData[i]) && !IsInvalidValue(yData[i]))
                {
                    points.Add(new Tuple<double, double>(xData[i], yData[i]));
                }
            }

            return InterpolateLinear(points, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs linear interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="data">data to do interpolation on</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <returns>interpolated value</returns>
        public static double InterpolateLinear(IEnumerable<Tuple<double, double>> data, double x, bool assumeSorted = true, double defaultReturn = 0)
        {
            List<Tuple<double, double>> points = new List<Tuple<double, double>>();

            // A null data sequence throws here; it does not return defaultReturn.
            foreach (Tuple<double, double> row in data)
            {
                if (!IsInvalidValue(row.Item1) && !IsInvalidValue(row.Item2))
                {
                    points.Add(row);
                }
            }

            return InterpolateLinear(points, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X
        /// </summary>
        /// <param name="points">points to do interpolation on</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        private static double InterpolateLinear(List<Tuple<double, double>> points, double x, bool assumeSorted, double defaultReturn)
        {
            if (points == null || points.Count < 1)
            {
                return defaultReturn;
            }

            int rows = points.Count;

            // only one available data point
            if (rows == 1)
            {
                // we return this point regardless how far is it from correct value
                return points[0].Item2;
            }

            if (!assumeSorted)
            {
                // List<Tuple>.Sort orders by Item1 and then Item2, so duplicate x values stay
                // grouped.
                points.Sort();
            }

            // first data point
            double prevX = points[0].Item1;
            double prevY = points[0].Item2;

            for (int r = 1; r < rows; ++r)
            {
                double nextX = points[r].Item1;
                double nextY = points[r].Item2;

                // Unsorted data passed with assumeSorted true throws here rather than giving a
                // wrong value.
                if (nextX < prevX)
                {
                    throw new InvalidOperationException(HiddenStrings.Lookup(1661406795));
                }

                // we got point with bigger x value than one we search for                
                if (x < nextX || r == rows - 1)
                {
                    return Interpolate(x, prevX, nextX, prevY, nextY);
                }

                prevX = nextX;
                prevY = nextY;
            }

            // Not reachable: the loop always returns at its last row, since there are at least two
            // points here.
            return 0;
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X. If there are only two X s specified returns linear interpolation.
        /// </summary>
        /// <param name="data">data to do interpolation on (first column = X, second column = Y, other columns ignored)</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double InterpolateCubic(double[,] data, double x, bool assumeSorted = true, double defaultReturn = 0)
        {
            int xCount  = data == null ? 0 : data.GetLength(0);
            int cols = data == null ? 0 : data.GetLength(1);

            if (xCount < 1 || cols < 2)
            {
                return defaultReturn;
            }

            List<Tuple<double, double>> points = new List<Tuple<double, double>>();

            for (int i = 0; i < xCount; ++i)
            {
                if (!IsInvalidValue(data[i, 0]) && !IsInvalidValue(data[i, 1]))
                {
                    points.Add(new Tuple<double, double>(data[i, 0], data[i, 1]));
                }
            }

            return InterpolateCubic(points, x, assumeSorted, defaultReturn); ;
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X. If there are only two X s specified returns linear interpolation.
        /// </summary>
        /// <param name="xData">data to do interpolation on (X coordinates)</param>
        /// <param name="yData">data to do interpolation on (Y coordinates)</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double InterpolateCubic(double[] xData, double[] yData, double x, bool assumeSorted = true, double defaultReturn = 0)
        {
            int xCount = xData == null ? 0 : xData.GetLength(0);
            int yCount = yData == null ? 0 : yData.GetLength(0);

            int count = Math.Min(xCount, yCount);

            if (count < 1)
            {
                return defaultReturn;
            }

            List<Tuple<double, double>> points = new List<Tuple<double, double>>();

            for (int i = 0; i < count; ++i)
            {
                if (!IsInvalidValue(xData[i]) && !IsInvalidValue(yData[i]))
                {
                    points.Add(new Tuple<double, double>(xData[i], yData[i]));
                }
            }

            return InterpolateCubic(points, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X. If there are only two X s specified returns linear interpolation.
        /// </summary>
        /// <param name="data">data to do interpolation on</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        public static double InterpolateCubic(IEnumerable<Tuple<double, double>> data, double x, bool assumeSorted = true, double defaultReturn = 0)
        {
            List<Tuple<double, double>> points = new List<Tuple<double, double>>();

            foreach (Tuple<double, double> row in data)
            {
                if (!IsInvalidValue(row.Item1) && !IsInvalidValue(row.Item2))
                {
                    points.Add(row);
                }
            }

            return InterpolateCubic(points, x, assumeSorted, defaultReturn);
        }

        /// <summary>
        /// Performs interpolation returning interpolated Y value for given X. If there are only two X s specified returns linear interpolation.
        /// </summary>
        /// <param name="points">points to do interpolation on</param>
        /// <param name="x">X value to interpolate by</param>
        /// <param name="assumeSorted">Does performance optimization by sorting data only if this parameter is false</param>
        /// <param name="defaultReturn">Value to return in case of error</param>
        /// <returns>interpolated value</returns>
        private static double InterpolateCubic(List<Tuple<double, double>> points, double x, bool assumeSorted, double defaultReturn)
        {
            if (points == null || points.Count < 1)
            {
                return defaultReturn;
            }

            int rows = points.Count;

            if (!assumeSorted)
            {
                points.Sort();
            }

            // if less than three data points, or x outside of sampling space, return linear interpolation
            if (rows < 3 || x <= points[0].Item1 || x >= points[rows - 1].Item1)
            {
                return InterpolateLinear(points, x, assumeSorted, defaultReturn);
            }

            // These are the so called tangents between two cubic systems.
            double[] tangent = new double[rows];

            // End tangents are one-sided differences. Inner tangents average the two neighbouring
            // y differences, with no scaling for x spacing.
            tangent[0] = points[1].Item2 - points[0].Item2;
            tangent[rows - 1] = points[rows - 1].Item2 - points[rows - 2].Item2;

            for (int i = 1; i < rows - 1; ++i)
            {
                // For example, y values 1, 3, 4 give a tangent of (2+1)/2=1.5 at the middle point.
                tangent[i] = (points[i].Item2 - points[i - 1].Item2 + (points[i + 1].Item2 - points[i].Item2)) / 2;
            }

            double prevX = points[0].Item1;
            double prevY = points[0].Item2;
            double prevTan = tangent[0];

            for (int i = 1; i < rows; ++i)
            {
                double nextX = points[i].Item1;
                double nextY = points[i].Item2;
                double nextTan = tangent[i];

                // Search to see if x is in the actual range. If so, interpolate the value and then exit the loop.
                // if it isn't in this range then go onto the next range. If it isn't in any, then do the default 
                // simple linear interpolation.
                if (x < nextX)
                {
                    // These calculate the blending between the neighbouring points.
                    double t = (x - prevX) / (nextX - prevX);

                    // Cubic Hermite basis on t in [0,1]. At t=0, h1=1 and the rest are 0; at t=1,
                    // h3=1, so the curve passes through both points.
                    double h1 = 2 * Math.Pow(t, 3) - 3 * Math.Pow(t, 2) + 1;
                    double h2 = Math.Pow(t, 3) - 2 * Math.Pow(t, 2) + t;
                    double h3 = -2 * Math.Pow(t, 3) + 3 * Math.Pow(t, 2);
                    // Tangents are scaled per unit t, not per unit x, so uneven x spacing bends
                    // the curve.
                    double h4 = Math.Pow(t, 3) - Math.Pow(t, 2);

                    // These compute the points using the tangents and the original points.
                    return prevY * h1 + prevTan * h2 + nextY * h3 + nextTan * h4;
                }

                prevX = nextX;
                prevY = nextY;
                prevTan = nextTan;
            }

            // In case of error.
            return InterpolateLinear(points, x, assumeSorted, defaultReturn);
        }
        
        private static bool IsInvalidValue(double value)
        {
            return Double.IsInfinity(value) || Double.IsNaN(value);
        }
    }
}
