using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region ShowPaneSelectionDialogCommand
    /// <summary>
    /// Shows the pane selection dialog.
    /// </summary>
    public class ShowPaneSelectionDialogCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public ShowPaneSelectionDialogCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Panes";
            this.IconSource = "PaneSelection";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control.MultiPane != null;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.OnShowPaneSelectionDialogCommand();
        }
    }
    #endregion
}
