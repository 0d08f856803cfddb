using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region ShowAllPanesDrawSettingsDialogCommand
    /// <summary>
    /// Shows the draw settings dialog that applies to all four panes.
    /// </summary>
    public class ShowAllPanesDrawSettingsDialogCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public ShowAllPanesDrawSettingsDialogCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Draw Settings (All Panes)";
            this.IconSource = "EditSettings";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control.ActiveImageControl != null && this.control.ActiveImageControl.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.OnShowAllPanesDrawSettingsDialogCommand();
        }
    }
    #endregion
}
