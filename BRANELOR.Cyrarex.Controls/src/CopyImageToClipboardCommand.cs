/*
 * Command that copies an image of the plot to the clipboard, enabled only once the plotter holds
 * an initialized plot.
 */
using System.Windows.Input;

namespace BRANELOR.Cyrarex.Controls
{
    public class CopyImageToClipboardCommand : BRANELOR.Cyrarex.Util.CommandSystem.CommandModel
    {
        private Plotter mControl;
        public CopyImageToClipboardCommand(Plotter control)
        {
            mControl = control;
            Name = "Copy Image to Clipboard";
            IconSource = "Resources/Copy_Chart_Image.png";
        }
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null check runs first, so IsInitializedPlot is called only when a plotter was
            // supplied.
            e.CanExecute = (mControl != null) && mControl.IsInitializedPlot();
        }
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The copy itself is left to the plotter.
            mControl.CopyScreenshotToClipboard();
        }
    }
}
