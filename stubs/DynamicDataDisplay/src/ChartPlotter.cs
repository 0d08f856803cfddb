// Stand-in for Microsoft Research DynamicDataDisplay (D3): a plain plotter that holds its chart
// elements in a canvas and maps screen, viewport and data coordinates. It draws no axes or lines;
// only the types and members BRANELOR.Cyrarex.Controls calls.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>An element shown by a ChartPlotter; told when it is added and removed.</summary>
    public interface IPlotterElement
    {
        void OnPlotterAttached(ChartPlotter plotter);
        void OnPlotterDetaching(ChartPlotter plotter);
    }

    /// <summary>The elements of a plotter.</summary>
    public class PlotterChildrenCollection : ObservableCollection<IPlotterElement>
    {
        private readonly ChartPlotter plotter;

        internal PlotterChildrenCollection(ChartPlotter plotter)
        {
            this.plotter = plotter;
        }

        /// <summary>Removes every element of the given type (or derived from it).</summary>
        public void RemoveAllOfType(Type type)
        {
            foreach (var element in this.Where(e => e != null && type.IsInstanceOfType(e)).ToList())
                Remove(element);
        }

        protected override void InsertItem(int index, IPlotterElement item)
        {
            base.InsertItem(index, item);
            var ui = item as UIElement;
            if (ui != null && !plotter.MainCanvas.Children.Contains(ui))
                plotter.MainCanvas.Children.Add(ui);
            item?.OnPlotterAttached(plotter);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            item?.OnPlotterDetaching(plotter);
            plotter.MainCanvas.Children.Remove(item as UIElement);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this.ToList())
                Remove(item);
        }
    }

    /// <summary>Grid lines of the plotter (switches only).</summary>
    public class AxisGrid
    {
        public bool DrawVerticalTicks { get; set; } = true;
        public bool DrawHorizontalTicks { get; set; } = true;
        public bool DrawVerticalMinorTicks { get; set; }
        public bool DrawHorizontalMinorTicks { get; set; }
    }

    /// <summary>A 2D chart: a canvas with its elements, a legend and a viewport.</summary>
    public class ChartPlotter : ContentControl
    {
        private DataTransform dataTransform = new IdentityTransform();

        public ChartPlotter()
        {
            MainCanvas = new Canvas();
            Legend = new Legend();
            AxisGrid = new AxisGrid();
            Viewport = new Viewport2D(this);
            var grid = new Grid();
            grid.Children.Add(MainCanvas);
            grid.Children.Add(Legend);
            Content = grid;
            Children = new PlotterChildrenCollection(this);
            DefaultContextMenu = new DefaultContextMenu();
            Children.Add(DefaultContextMenu);
        }

        public PlotterChildrenCollection Children { get; }

        public Canvas MainCanvas { get; }

        public Legend Legend { get; }

        public bool LegendVisible
        {
            get { return Legend.Visibility == Visibility.Visible; }
            set { Legend.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public AxisGrid AxisGrid { get; }

        public DefaultContextMenu DefaultContextMenu { get; }

        public Viewport2D Viewport { get; }

        /// <summary>Maps data to viewport coordinates; identity unless set.</summary>
        public DataTransform DataTransform
        {
            get { return dataTransform; }
            set { dataTransform = value ?? new IdentityTransform(); }
        }

        /// <summary>Makes the visible rectangle hold every point of the line graphs.</summary>
        public void FitToView()
        {
            var points = Children.OfType<LineGraph>()
                .Where(g => g.DataSource != null)
                .SelectMany(g => g.DataSource.GetPoints())
                .Select(p => DataTransform.DataToViewport(p))
                .Where(p => !double.IsNaN(p.X) && !double.IsNaN(p.Y) && !double.IsInfinity(p.X) && !double.IsInfinity(p.Y))
                .ToList();
            if (points.Count == 0)
                return;
            Viewport.Visible = DataRect.FromPoints(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
        }
    }
}
