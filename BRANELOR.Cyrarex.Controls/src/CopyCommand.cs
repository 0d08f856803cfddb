/*
 * Routes the standard Copy command to a ScatterDiagram's data grid, so copying acts on that grid
 * whatever element raised the command.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    public class CopyCommand : CommandWrapper 
    {
        private ScatterDiagram mScatterDiagram;
        public CopyCommand(ScatterDiagram sd)
            : base(ApplicationCommands.Copy)
        {
            mScatterDiagram = sd;
            IconSource = "Resources/Copy_Chart.png";
        }
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Asks the grid itself whether Copy can run, so the answer follows the grid's current
            // selection; marking the event handled stops it from routing further.
            args.CanExecute = ApplicationCommands.Copy.CanExecute(args.Parameter, mScatterDiagram.dataGrid);
            args.Handled = true;
        }
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            ApplicationCommands.Copy.Execute(args.Parameter,mScatterDiagram.dataGrid);
        }

    }
}
