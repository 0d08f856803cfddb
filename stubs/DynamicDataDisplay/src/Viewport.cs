// Stand-in for Microsoft Research DynamicDataDisplay (D3): rectangles, the viewport and the
// data transform base. Only the types and members BRANELOR.Cyrarex.Controls calls.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>A rectangle in viewport coordinates.</summary>
    public struct DataRect
    {
        public DataRect(double xMin, double yMin, double width, double height)
        {
            XMin = xMin;
            YMin = yMin;
            Width = width;
            Height = height;
        }

        public double XMin { get; }
        public double YMin { get; }
        public double Width { get; }
        public double Height { get; }

        public Point XMinYMin => new Point(XMin, YMin);
        public Point XMaxYMax => new Point(XMin + Width, YMin + Height);

        public static DataRect FromPoints(double x1, double y1, double x2, double y2)
        {
            return new DataRect(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        public static implicit operator DataRect(Rect rect)
        {
            return rect.IsEmpty ? new DataRect() : new DataRect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    /// <summary>
    /// Maps data coordinates to viewport coordinates and back. The base computes nothing: the
    /// derived transforms do the work.
    /// </summary>
    public abstract class DataTransform
    {
        public abstract Point DataToViewport(Point pt);

        public abstract Point ViewportToData(Point pt);

        /// <summary>The data rectangle where the transform is defined.</summary>
        public virtual DataRect DataDomain => new DataRect(double.MinValue / 2, double.MinValue / 2, double.MaxValue, double.MaxValue);
    }

    /// <summary>The plotter's default transform: data and viewport coordinates are the same.</summary>
    public sealed class IdentityTransform : DataTransform
    {
        public override Point DataToViewport(Point pt) => pt;

        public override Point ViewportToData(Point pt) => pt;
    }

    /// <summary>Maps screen points (in the plotter's output rectangle) to data.</summary>
    public class CoordinateTransform
    {
        private readonly Viewport2D viewport;

        internal CoordinateTransform(Viewport2D viewport)
        {
            this.viewport = viewport;
        }

        public Point ScreenToData(Point screen)
        {
            Rect output = viewport.Output;
            DataRect visible = viewport.Visible;
            if (output.Width <= 0 || output.Height <= 0)
                return new Point(double.NaN, double.NaN);
            double x = visible.XMin + (screen.X - output.X) / output.Width * visible.Width;
            double y = visible.YMin + (output.Bottom - screen.Y) / output.Height * visible.Height;
            return viewport.Plotter.DataTransform.ViewportToData(new Point(x, y));
        }
    }

    /// <summary>The visible part of the chart and the screen rectangle it is drawn in.</summary>
    public class Viewport2D
    {
        internal Viewport2D(ChartPlotter plotter)
        {
            Plotter = plotter;
            Visible = new DataRect(0, 0, 1, 1);
            Transform = new CoordinateTransform(this);
        }

        internal ChartPlotter Plotter { get; }

        public DataRect Visible { get; set; }

        public Rect Output => new Rect(0, 0, Plotter.MainCanvas.ActualWidth, Plotter.MainCanvas.ActualHeight);

        public CoordinateTransform Transform { get; }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    // Namespace imported by the transforms of BRANELOR.Cyrarex.Controls; nothing of it is used.
    internal static class NamespaceHolder
    {
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    // Namespace imported by the transforms of BRANELOR.Cyrarex.Controls; nothing of it is used.
    internal static class NamespaceHolder
    {
    }
}

namespace DynamicDataDisplay
{
    // Namespace imported by some commands of BRANELOR.Cyrarex.Controls; nothing of it is used.
    internal static class NamespaceHolder
    {
    }
}
