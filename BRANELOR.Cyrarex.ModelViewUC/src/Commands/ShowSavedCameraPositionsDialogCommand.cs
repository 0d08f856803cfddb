using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    #region ShowSavedCameraPositionsDialogCommand
    /// <summary>
    /// Shows the saved camera positions dialog.
    /// </summary>
    public class ShowSavedCameraPositionsDialogCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private ModelViewUC control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public ShowSavedCameraPositionsDialogCommand(ModelViewUC control)
        {
            this.control = control;
            this.Name = "Camera Positions";
            this.IconSource = "CameraPositions";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control.SavedCameraProvider != null;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.OnShowSavedCameraPositionsDialog();
        }
    }
    #endregion
}
