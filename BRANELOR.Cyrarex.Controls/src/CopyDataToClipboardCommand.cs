/*
 * Command that copies the plotter's selected data set to the clipboard, enabled only once the
 * plotter holds an initialized plot.
 */
using System.Windows;
using System.Windows.Input;

namespace BRANELOR.Cyrarex.Controls
{
    public class CopyDataToClipboardCommand : BRANELOR.Cyrarex.Util.CommandSystem.CommandModel
    {
        private Plotter mControl;
        public CopyDataToClipboardCommand(Plotter control)
        {
            mControl = control;
            Name = "Copy data to clipboard";
            IconSource = "Resources/Copy_Data.png";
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
            mControl.CopySelectedSetToClipboard();
        }
    }
}
