// Stand-in for Microsoft Research DynamicDataDisplay (D3): the chart elements as plain WPF
// controls that keep their settings and data; they draw nothing themselves. Only the types and
// members BRANELOR.Cyrarex.Controls calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>Base of the stand-in's chart elements: remembers the plotter it was added to.</summary>
    public abstract class PlotterElement : ContentControl, IPlotterElement
    {
        protected ChartPlotter Plotter { get; private set; }

        public virtual void OnPlotterAttached(ChartPlotter plotter)
        {
            Plotter = plotter;
        }

        public virtual void OnPlotterDetaching(ChartPlotter plotter)
        {
            Plotter = null;
        }
    }

    /// <summary>The chart's title.</summary>
    public class Header : PlotterElement
    {
    }

    /// <summary>The title under the horizontal axis.</summary>
    public class HorizontalAxisTitle : PlotterElement
    {
    }

    /// <summary>The title beside the vertical axis.</summary>
    public class VerticalAxisTitle : PlotterElement
    {
    }

    /// <summary>The legend; each graph's entry text is the attached Description.</summary>
    public class Legend : Control
    {
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached(
            "Description", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(null));

        public static string GetDescription(DependencyObject obj)
        {
            return (string)obj.GetValue(DescriptionProperty);
        }

        public static void SetDescription(DependencyObject obj, string value)
        {
            obj.SetValue(DescriptionProperty, value);
        }
    }

    /// <summary>A series drawn as a line through the points of its data source.</summary>
    public class LineGraph : PlotterElement
    {
        public LineGraph(IPointDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public IPointDataSource DataSource { get; set; }

        public Brush Stroke { get; set; } = Brushes.Blue;

        public double StrokeThickness { get; set; } = 1;
    }

    /// <summary>A series drawn as markers at the points of its data source.</summary>
    public class MarkerPointsGraph : PlotterElement
    {
        public MarkerPointsGraph(IPointDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public IPointDataSource DataSource { get; set; }

        public PointMarker Marker { get; set; }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>The shape drawn at each point of a MarkerPointsGraph.</summary>
    public abstract class PointMarker
    {
        public double Size { get; set; }

        public Brush Fill { get; set; }
    }

    public class CirclePointMarker : PointMarker
    {
    }

    public class TrianglePointMarker : PointMarker
    {
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>A vertical line at the data X given by Value.</summary>
    public class VerticalLine : PlotterElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(VerticalLine), new FrameworkPropertyMetadata(0.0));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Brush Stroke { get; set; }

        public DoubleCollection StrokeDashArray { get; set; }
    }

    /// <summary>The horizontal axis.</summary>
    public class HorizontalAxis : PlotterElement
    {
    }

    /// <summary>The vertical axis.</summary>
    public class VerticalAxis : PlotterElement
    {
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
    /// <summary>Crosshair lines following the mouse.</summary>
    public class CursorCoordinateGraph : PlotterElement
    {
    }

    /// <summary>The plotter's own context menu.</summary>
    public class DefaultContextMenu : IPlotterElement
    {
        public void OnPlotterAttached(ChartPlotter plotter)
        {
        }

        public void OnPlotterDetaching(ChartPlotter plotter)
        {
        }
    }
}
