using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Abstraction of a templated command used to copy all the cells in the ScatterDiagram DataGrid.
    /// </summary>
    public class CopyAllCommand : BRANELOR.Cyrarex.Util.CommandSystem.CommandModel
    {
        #region Fields
        /// <summary>
        /// The ScatterDiagram control.
        /// </summary>
        private ScatterDiagram mScatterDiagram;
        #endregion Fields
        #region Methods
        /// <summary>
        /// Instantiates a new instance of the CopyAllCommand class and initializes it for use with the ScatterDiagram control. 
        /// </summary>
        /// <param name="sd">The unique instance of the ScatterDiagram control.</param>
        public CopyAllCommand(ScatterDiagram sd)
        {
            mScatterDiagram = sd;
            Name = "Copy All";
            IconSource = "Resources/Copy_Chart.png";
        }
        /// <summary>
        /// Allows execution only when the ScatterDiagram has a data grid with content.
        /// </summary>
        /// <param name="sender">Object firing the event.</param>
        /// <param name="args">Event arguments.</param>
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {            
            // Requires a grid with content; the event is marked handled so no other handler
            // overrides the result.
            args.CanExecute = (mScatterDiagram?.dataGrid != null) && mScatterDiagram.HasContent;
            args.Handled = true;
        }
        /// <summary>
        /// Copies all the cells in the ScatterDiagram DataGrid.
        /// </summary>
        /// <param name="sender">Object firing the event.</param>
        /// <param name="args">Event arguments.</param>
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // The user's selection is saved first because selecting all cells to copy would
            // otherwise lose it.
            List<DataGridCellInfo> cellList = mScatterDiagram.dataGrid.SelectedCells.ToList();
            mScatterDiagram.dataGrid.SelectAllCells();
            if (ApplicationCommands.Copy.CanExecute(args.Parameter, mScatterDiagram.dataGrid))
            {
                // Copy is run against the grid itself so it copies the grid's cells.
                ApplicationCommands.Copy.Execute(args.Parameter, mScatterDiagram.dataGrid);
            }
            mScatterDiagram.dataGrid.SelectedCells.Clear();

            // The earlier selection is put back after the copy.
            cellList.ForEach(cell => mScatterDiagram.dataGrid.SelectedCells.Add(cell));
        }
        #endregion Methods
    }
}
