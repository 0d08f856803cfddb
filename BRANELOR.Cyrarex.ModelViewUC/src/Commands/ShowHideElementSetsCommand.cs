using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region ShowHideElementSetsCommand
    /// <summary>
    /// Shows the element set visibility dialog for the active pane.
    /// </summary>
    public class ShowHideElementSetsCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public ShowHideElementSetsCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Show/Hide Element Sets";
            this.IconSource = "ElementSets";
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
            this.control.OnShowHideElementSetsCommand();
        }
    }
    #endregion
}
