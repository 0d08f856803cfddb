using System.Windows;
using BRANELOR.Cyrarex.DynDispImage;

namespace Cyrarex.WpfExample
{
    /// <summary>
    /// Short WPF example (Windows only): a window with one 3D view of a small display model and its
    /// view commands. The renderer is started once the main window has a handle and shut down at exit.
    /// </summary>
    public partial class App : Application
    {
        private void OnExit(object sender, ExitEventArgs e)
        {
            BRANELORDynDisp3DSystem.OnProgramExit();
        }
    }
}
