using System.Linq;

using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    #region PlanViewCommand
    /// <summary>
    /// Views all contents from above in plan view.
    /// </summary>
    public class PlanViewCommand : CommandModel
    {
        /// <summary>
        /// The control this command works on.
        /// </summary>
        private BRANELORDynDispImage control;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control this command works on.</param>
        public PlanViewCommand(BRANELORDynDispImage control)
        {
            // Command name and icon path are set for display. The control must be non-null, since
            // the handlers below use it without a check.
            this.control = control;
            this.Name = "Plan View";
            this.IconSource = "Pics/PlanView.png";
        }

        /// <summary>
        /// Whether the command is enabled.
        /// </summary>
        protected override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The plan view can only be chosen while the control is in a session.
            e.CanExecute = this.control.IsInSession;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.control.Content.OnPlanView();
        }
    }
    #endregion
}
