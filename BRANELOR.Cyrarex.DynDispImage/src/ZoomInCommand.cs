using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    #region ZoomInCommand
    /// <summary>
    /// Zooms into all the contents of the control by a fixed amount.
    /// </summary>
    public class ZoomInCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public ZoomInCommand(BRANELORDynDispImage control)
        {
            // Command name and icon path are set for display. The control must be non-null, since
            // the handlers below use it without a check.
            this.control = control;
            this.Name = "Zoom In";
            this.IconSource = "Pics/ZoomIn.png";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Zooming in is only available while the control is in a session.
            e.CanExecute = this.control.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.Content.OnZoomIn();
        }
    }
    #endregion
}
