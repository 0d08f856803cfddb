/*
 * Exposes data-series editing as a command on one Plotter. It is enabled only when that plotter
 * exists and IsInitializedPlot returns true, and executing it calls the plotter's EditDataSeries
 * to do the work.
 */
namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows;
    using System.Windows.Input;
    using BRANELOR.Cyrarex.Util.CommandSystem;

    public class EditSeriesCommand : CommandModel
    {
        private Plotter control;

        public EditSeriesCommand(Plotter control)
        {
            this.control = control;
            this.Name = "EditSeriesCommand";
            this.IconSource = "CustomizePlotIcon";
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control != null && this.control.IsInitializedPlot();
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.control.EditDataSeries();
        }
    }
}
