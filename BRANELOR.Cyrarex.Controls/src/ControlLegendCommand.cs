using System;
using System.Windows.Input;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Abstraction of a templated command used to rotationally align the plotter control's legend.
    /// </summary>
    public class ControlLegendCommand : BRANELOR.Cyrarex.Util.CommandSystem.CommandModel
    {
        #region Fields
        /// <summary>
        /// The Plotter control.
        /// </summary>
        private Plotter mControl;
        #endregion Fields
        #region Methods
        /// <summary>
        /// Instantiates a new instance of the ControlLegendCommand class and initializes it for use with the Plotter control. 
        /// </summary>
        /// <param name="control">The unique instance of the Plotter control.</param>
        public ControlLegendCommand(Plotter control)
        {
            mControl = control;
            Name = "Switch legends";
            IconSource = "Resources/Switch_legend.png";
        }
        /// <summary>
        /// Allows execution only when the plotter control holds an initialized plot.
        /// </summary>
        /// <param name="sender">Object firing the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Executable only with a plotter holding an initialized plot.
            e.CanExecute = (mControl != null) && mControl.IsInitializedPlot();
        }
        /// <summary>
        /// Rotationally aligns the legend in the plotter control.
        /// </summary>
        /// <param name="sender">Object firing the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Each run moves the legend to the next position given by
            // LegendPosition.GetLegendPosition, so repeated runs cycle through the positions.
            mControl.GraphLegend = LegendPosition.GetLegendPosition(mControl.GraphLegend);
        }
        #endregion Methods
    }
}
