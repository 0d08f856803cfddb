using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region FirstFrameCommand
    /// <summary>
    /// Moves the animation to the first frame.
    /// </summary>
    public class FirstFrameCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public FirstFrameCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "First Frame";
            this.IconSource = "FirstFrame";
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
            this.control.OnFirstFrameCommand();
        }
    }
    #endregion
}
