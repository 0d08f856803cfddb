using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region PrevFrameCommand
    /// <summary>
    /// Moves the animation to the frame before the current time.
    /// </summary>
    public class PrevFrameCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public PrevFrameCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Previous Frame";
            this.IconSource = "PrevFrame";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control.DynamicResultsAvailable;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.OnPrevFrameCommand();
        }
    }
    #endregion
}
