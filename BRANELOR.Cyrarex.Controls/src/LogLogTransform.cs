#region Namespace directives

using System;
using System.Windows;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.Common;

#endregion

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Axis will have logarithmic scale
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// The following conditions apply:
    /// </para>
    /// 
    /// <list type="bullet">
    ///     <item>x will have log axis 
    ///     and the value sent to axis will be log10(x)</item>
    ///     <item>y will have log axis 
    ///     and the value sent to axis will be log10(y)</item>
    /// </list>
    /// </remarks>
    public class LogLogTransform : DataTransform
    {
        /// <summary>
        /// Domain
        /// </summary>
        DataRect domain = DataRect.FromPoints(double.Epsilon, double.Epsilon,
                                              double.MaxValue / 2.0,
                                              double.MaxValue / 2.0);

        public override DataRect DataDomain
        {
            get { return domain; }
        }

        public override Point DataToViewport(Point pt)
        {
            double x = pt.X, y = pt.Y;
            // Each coordinate is pinned independently; a point negative in x alone is still placed
            // normally in y.
            if (x < 0)
                x = double.MinValue;
            else
                x = Math.Log10(x);

            //Set special bottom for negative values...
            if (y < 0)
                y = double.MinValue;
            else
                y = Math.Log10(y);

            return new Point(x, y);
        }

        public override Point ViewportToData(Point pt)
        {
            // Both coordinates inverted: viewport (1, -1) returns data (10, 0.1).
            double x = Math.Pow(10, pt.X), y = Math.Pow(10, pt.Y);

            return new Point(x, y);
        }

    }//LogLog
}
