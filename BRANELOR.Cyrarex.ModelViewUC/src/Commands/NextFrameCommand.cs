using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region NextFrameCommand
    /// <summary>
    /// Moves the animation to the frame after the current time.
    /// </summary>
    public class NextFrameCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public NextFrameCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Next Frame";
            this.IconSource = "NextFrame";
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
            this.control.OnNextFrameCommand();
        }
    }
    #endregion
}
