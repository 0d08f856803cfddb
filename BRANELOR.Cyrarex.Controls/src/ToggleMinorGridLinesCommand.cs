using System.Windows.Input;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Shows or hides the minor grid lines of the 2D plot (Plotter.ShowMinorGridLines).
    /// </summary>
    public class ToggleMinorGridLinesCommand : BaseCommand2DPlot
    {
        public ToggleMinorGridLinesCommand(Plotter plotter) : base(plotter)
        {
            this.Name = "Minor gridlines";
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.PlotterControl.ShowMinorGridLines = !this.PlotterControl.ShowMinorGridLines;
        }
    }
}
