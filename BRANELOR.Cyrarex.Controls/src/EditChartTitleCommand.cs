/*
 * Exposes chart-title editing as a command bound to one Plotter. It is enabled only when that
 * plotter is non-null and IsInitializedPlot returns true, and executing it forwards to the
 * plotter's EditChartTitle.
 */
namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows;
    using System.Windows.Input;
    using BRANELOR.Cyrarex.Util.CommandSystem;

    public class EditChartTitleCommand : CommandModel
    {
        private Plotter control;

        public EditChartTitleCommand(Plotter control)
        {
            this.control = control;
            this.Name = "EditChartTitleCommand";
            this.IconSource = "CustomizeTitleIcon";
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control != null && this.control.IsInitializedPlot();
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.control.EditChartTitle();
        }
    }
}
