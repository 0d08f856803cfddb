using System.Linq;

using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// Views all of the contents from the right side.
    /// </summary>
    public class RightSideViewCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public RightSideViewCommand(BRANELORDynDispImage control)
        {
            // Command name and icon path are set for display. The control must be non-null, since
            // the handlers below use it without a check.
            this.control = control;
            this.Name = "Right Side View";
            this.IconSource = "Pics/RightSideView.png";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The right side view can only be chosen while the control is in a session.
            e.CanExecute = this.control.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            control.Content.OnRightSideView();
        }
    }
}
