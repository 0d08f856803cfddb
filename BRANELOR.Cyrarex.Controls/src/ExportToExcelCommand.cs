/*
 * Exposes Excel export as a command tied to one Plotter. It is enabled only when that plotter is
 * non-null and IsInitializedPlot returns true, and executing it calls the plotter's ExportToExcel
 * to do the export.
 */
namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows;
    using System.Windows.Input;
    using BRANELOR.Cyrarex.Util.CommandSystem;

    public class ExportToExcelCommand : CommandModel
    {
        private Plotter control;

        public ExportToExcelCommand(Plotter control)
        {
            this.control = control;
            this.Name = "ExportToExcelCommand";
            this.IconSource = "Export2ExcelIcon";
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.control != null && this.control.IsInitializedPlot();
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.control.ExportToExcel();
        }
    }
}
