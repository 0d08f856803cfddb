/*
 * Adds a named row to a ScatterDiagram through a routed command. The command is enabled only when
 * a diagram was supplied and it allows resizing. Running it asks for a name in a modal dialog
 * owned by the main window.
 */
using System.Windows;
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    public class AddRowCommand : CommandModel
    {
        ScatterDiagram mSD;

        public AddRowCommand(ScatterDiagram sd)
        {
            mSD = sd;
            Name = "Add New Row";
            IconSource = "/Microsoft.Research.DynamicDataDisplay.Controls;component/Themes/aero/Images/yAxis_new.png";
        }

        // Determine whether the command can be executed
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled when no diagram was given or resizing is switched off; marking the query
            // handled stops it from routing further.
            e.CanExecute = (mSD == null || mSD.AllowResize == false) ? false : true;
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RenameDialog dlg = new RenameDialog(0, RenameDialog.NamingTargets.NewRow);
            dlg.Owner = Application.Current.MainWindow;
            // Only an accepted dialog (true) adds the row; false or null adds nothing.
            if (dlg.ShowDialog() == true)
                mSD.AddRowSource(dlg.NewName);
        }
    }
}
