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
    ///     <item>y will have regular axis
    ///     and the value will be represented as is</item>
    /// </list>
    /// </remarks>
    public class LogLinearTransform : DataTransform
    {
        /// <summary>
        /// Domain
        /// </summary>
        DataRect domain = DataRect.FromPoints(double.Epsilon, double.MinValue,
                                              double.MaxValue / 2.0,
                                              double.MaxValue / 2.0);

        public override DataRect DataDomain
        {
            get { return domain; }
        }

        public override Point DataToViewport(Point pt)
        {
            double x = pt.X, y = pt.Y;
            // Negative x is pinned to the lowest viewport position; x equal to 0 passes to Log10
            // and gives negative infinity.
            if (x < 0)
                x = double.MinValue;
            else
                x = Math.Log10(x);

            return new Point(x, y);
        }

        public override Point ViewportToData(Point pt)
        {
            // Only x is inverted: viewport x of 3 returns data x 1000, with y unchanged.
            double x = Math.Pow(10, pt.X), y = pt.Y;

            return new Point(x, y);
        }

    }//LogLinear
}
