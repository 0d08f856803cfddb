/*
 * Exposes CSV export as a command tied to one Plotter. It is enabled only when that plotter is
 * non-null and IsInitializedPlot returns true, and executing it calls the plotter's ExportToCSV.
 */
namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows;
    using System.Windows.Input;
    using BRANELOR.Cyrarex.Util.CommandSystem;

    public class ExportToCSVCommand : CommandModel
    {
        private Plotter control;

        public ExportToCSVCommand(Plotter control)
        {
            this.control = control;
            this.Name = "ExportToCSVCommand";
            this.IconSource = "Export2CsvIcon";
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control != null && this.control.IsInitializedPlot();
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.control.ExportToCSV();
        }
    }
}
