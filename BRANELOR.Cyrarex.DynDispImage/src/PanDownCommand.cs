using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    #region PanDownCommand
    /// <summary>
    /// Pans the contents of the control downwards.
    /// </summary>
    public class PanDownCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public PanDownCommand(BRANELORDynDispImage control)
        {
            // Command name and icon path are set for display. The control must be non-null, since
            // the handlers below use it without a check.
            this.control = control;
            this.Name = "Pan Down";
            this.IconSource = "Pics/Pan_Down.png";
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
            this.control.Content.OnPanDown();
        }
    }
    #endregion
}
