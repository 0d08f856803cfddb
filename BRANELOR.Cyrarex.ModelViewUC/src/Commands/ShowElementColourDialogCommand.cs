using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region ShowElementColourDialogCommand
    /// <summary>
    /// Shows the element colour dialog for the active pane.
    /// </summary>
    public class ShowElementColourDialogCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public ShowElementColourDialogCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Element Colours";
            this.IconSource = "ElementColours";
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
            this.control.OnShowElementColourDialogCommand();
        }
    }
    #endregion
}
