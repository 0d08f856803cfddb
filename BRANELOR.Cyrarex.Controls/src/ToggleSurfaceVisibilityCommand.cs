using System.Windows.Input;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Shows or hides the surfaces of the 3D plot (Plotter.ShowSurfaces).
    /// </summary>
    public class ToggleSurfaceVisibilityCommand : BaseCommand3DPlot
    {
        public ToggleSurfaceVisibilityCommand(Plotter plotter) : base(plotter)
        {
            this.Name = "Surfaces";
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.PlotterControl.ShowSurfaces = !this.PlotterControl.ShowSurfaces;
        }
    }
}
