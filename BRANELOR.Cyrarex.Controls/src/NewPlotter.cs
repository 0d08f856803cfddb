/*
 * Base classes for plot commands that apply only to a 2D view or only to a 3D view. Each one
 * subscribes to the plotter's IsView3DChanged event in its constructor, sets IsVisible from
 * IsCurrentView3D whenever the view switches, and unsubscribes in OnDispose. CanExecute also
 * requires the plotter to be set and to hold an initialized plot.
 */
using System;
using System.Windows.Input;
using Arction.Wpf.Charting;
using System.Windows.Controls;
using System.Windows;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.Views.ViewXY;
using Arction.Wpf.Charting.Views.ViewScatter3D;

namespace BRANELOR.Cyrarex.Controls
{
    public abstract class BaseCommand2DPlot : BRANELOR.Cyrarex.Util.CommandSystem.CommandModel
    {
        /// <summary>
        /// A reference to the control that the command would be executing the code on. 
        /// </summary>
        private Plotter mPlotterControl;
        protected Plotter PlotterControl { get { return mPlotterControl; } }
        public BaseCommand2DPlot(Plotter plotter)
        {
            setPlotter(plotter);
            // The plotter passed in must not be null here, and IsVisible is not set at
            // construction, only when the view changes.
            PlotterControl.IsView3DChanged += new EventHandler(plotter_IsView3DChanged);
        }

        private void setPlotter(Plotter pPlotter)
        {
            mPlotterControl = pPlotter;
        }
        private void plotter_IsView3DChanged(object sender, EventArgs e)
        {
            // Visible only in 2D: false while the plotter shows a 3D view.
            IsVisible = !PlotterControl.IsCurrentView3D;
        }
        public override void OnDispose()
        {
            // Removing a fresh delegate still detaches the constructor's handler, because delegate
            // equality compares target and method.
            PlotterControl.IsView3DChanged -= new EventHandler(plotter_IsView3DChanged);
        }
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null check comes first and guards the two plotter calls after it.
            e.CanExecute = this.PlotterControl != null
                            && !PlotterControl.IsCurrentView3D
                            && PlotterControl.IsInitializedPlot();
        }
    }

    public abstract class BaseCommand3DPlot : BRANELOR.Cyrarex.Util.CommandSystem.CommandModel
    {
        private Plotter mPlotterControl;
        protected Plotter PlotterControl { get { return mPlotterControl; } }
        public BaseCommand3DPlot(Plotter plotter)
        {
            setPlotter(plotter);
            PlotterControl.IsView3DChanged += new EventHandler(plotter_IsView3DChanged);

        }
        private void setPlotter(Plotter pPlotter)
        {
            mPlotterControl = pPlotter;
        }
        private void plotter_IsView3DChanged(object sender, EventArgs e)
        {
            // Mirror of the 2D base: visible only while the 3D view is current.
            IsVisible = PlotterControl.IsCurrentView3D;
        }
        public override void OnDispose()
        {
            PlotterControl.IsView3DChanged -= new EventHandler(plotter_IsView3DChanged);
        }
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.PlotterControl != null
                            && PlotterControl.IsCurrentView3D
                            && PlotterControl.IsInitializedPlot();
        }

    }
}
