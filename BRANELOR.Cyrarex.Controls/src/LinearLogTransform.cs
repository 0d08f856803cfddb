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
    /// X axis will have linear scale, Y axis will have logarithmic scale
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// The following conditions apply:
    /// </para>
    /// 
    /// <list type="bullet">
    ///     <item>x will have regular axis
    ///     and the value will be represented as is</item>
    ///     <item>y will have log axis
    ///     and the value sent to axis will be log10(y)</item>
    /// </list>
    /// </remarks>
    public class LinearLogTransform : DataTransform
    {
        /// <summary>
        /// Domain
        /// </summary>
        DataRect domain = DataRect.FromPoints(double.MinValue, double.Epsilon,
                                              double.MaxValue / 2.0,
                                              double.MaxValue / 2.0);

        public override DataRect DataDomain
        {
            get { return domain; }
        }

        public override Point DataToViewport(Point pt)
        {
            double x = pt.X, y = pt.Y;

            //Set special bottom for negative values...
            if (y < 0)
                y = double.MinValue;
            else
                y = Math.Log10(y);

            return new Point(x, y);
        }

        public override Point ViewportToData(Point pt)
        {
            // Inverse of DataToViewport for positive y: viewport 2 maps back to data 100. A pinned
            // negative comes back as 0, not the original value.
            double x = pt.X, y = Math.Pow(10, pt.Y);

            return new Point(x, y);
        }

    }//LinearLog
}
