using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// Rotates all the content of this control about the Cyrarex Y axis by a set number of degrees positively.
    /// </summary>
    public class RotateYPosCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public RotateYPosCommand(BRANELORDynDispImage control)
        {
            // Command name and icon path are set for display. Only the enable check below
            // tolerates a null control.
            this.control = control;
            this.Name = "Rotate Y Pos";
            this.IconSource = "Pics/RotateY_Pos.png";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // A null control disables the command instead of throwing, so OnExecuted is reached
            // only with a control present.
            e.CanExecute = this.control != null && this.control.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            control.Content.OnRotateYPos();
        }
    }
}
