using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region DisplacementScalingCommand
    /// <summary>
    /// Shows the displacement scaling dialog.
    /// </summary>
    public class DisplacementScalingCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public DisplacementScalingCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Displacement Scaling";
            this.IconSource = "DisplacementScaling";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control.DisplacementScalingPossible;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.OnDisplacementScalingCommand();
        }
    }
    #endregion
}
