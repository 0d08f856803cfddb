namespace BRANELOR.Cyrarex.Controls
{
    // System usings
    using System;

    // WPF usings
    using System.Windows.Input;

    // BRANELOR usings
    using BRANELOR.Cyrarex.Controls;
    using BRANELOR.Cyrarex.Util.CommandSystem;


    /// <summary>
    /// A class for managing the swap axes command and it bindings for an associated plot.
    /// </summary>
    public class SwapAxesCommand : CommandModel
    {
         #region Private fields

        // ---------------------------------------------------------------------
        //
        //  Private fields
        //
        // ---------------------------------------------------------------------

        /// <summary>
        /// The associated plot with this command.
        /// </summary>
        private Plotter plotter;
        #endregion Private fields

        #region Public Methods

        // ---------------------------------------------------------------------
        //
        //  Public Methods
        //
        // ---------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the SwapAxesCommand associated with a plot.
        /// </summary>
        /// <param name="control">The plot associated with the command.</param>
        public SwapAxesCommand(Plotter control) : base()
        {
            // The plotter is held for the life of the command. A null plotter keeps the command
            // disabled, because OnCanExecute checks it.
            this.plotter = control;
            this.Name = "Swap Axes";
            this.IconSource = "BRANELOR.Cyrarex.Controls;component/Icons/Flip-Horizontal-24.png";
        }

        /// <summary>
        /// The method that determines whether the command can be executed.
        /// </summary>
        /// <param name="sender">The command being executed.</param>
        /// <param name="e">The execution data, including whether the command can be executed.</param>
        protected override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs  e)
        {
            // Disabled until a plotter exists and reports an initialised plot, so swapping never
            // runs on an empty chart.
            e.CanExecute = (this.plotter != null && this.plotter.IsInitializedPlot());
        }

        /// <summary>
        /// The method that performs the command.
        /// </summary>
        /// <param name="sender">The command being executed.</param>
        /// <param name="e">The execution data, including whether the command has been executed.</param>
        protected override void OnExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // Relies on OnCanExecute having rejected a null or uninitialised plotter. The swap
            // itself is done by the plotter.
            this.plotter.SwapAxes();
        }
        
        #endregion Public Methods
    }
}
