using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    #region ZoomOutCommand
    /// <summary>
    /// Zooms out of all the contents of the control by a fixed amount.
    /// </summary>
    public class ZoomOutCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;
        /// <summary>
        /// The control must be non-null, since the handlers use it without a check.
        /// </summary>
        public ZoomOutCommand(BRANELORDynDispImage control)
        {
            this.control = control;
            this.Name = "Zoom Out";
            this.IconSource = "Pics/ZoomOut.png";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Zooming out is only available while the control is in a session.
            e.CanExecute = this.control.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.Content.OnZoomOut();
        }
    }
    #endregion
}
