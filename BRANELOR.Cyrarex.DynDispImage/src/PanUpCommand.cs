using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    #region PanUpCommand
    /// <summary>
    /// Pans the contents up.
    /// </summary>
    public class PanUpCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public PanUpCommand(BRANELORDynDispImage control)
        {
            // Command name and icon path are set for display. The control must be non-null, since
            // the handlers below use it without a check.
            this.control = control;
            this.Name = "Pan Up";
            this.IconSource = "Pics/Pan_Up.png";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Panning is only available while the control is in a session.
            e.CanExecute = this.control.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.Content.OnPanUp();
        }
    }
    #endregion
}
