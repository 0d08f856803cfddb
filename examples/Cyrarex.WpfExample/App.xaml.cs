using System.Windows;
using BRANELOR.Cyrarex.DynDispImage;

namespace Cyrarex.WpfExample
{
    /// <summary>
    /// Short WPF example (Windows only): the window of MainWindow, over the keyword file and the plot
    /// file named on the command line. The renderer is started once the main window has a handle and
    /// shut down at exit.
    /// </summary>
    public partial class App : Application
    {
        private void OnExit(object sender, ExitEventArgs e)
        {
            BRANELORDynDisp3DSystem.OnProgramExit();
        }
    }
}
