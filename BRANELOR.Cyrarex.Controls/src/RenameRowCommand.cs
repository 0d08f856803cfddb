/*
 * Command that renames the current row of a ScatterDiagram by value. It parses the first cell of
 * that row as the starting number and shows a modal RenameDialog for an existing row over the main
 * window. If the user accepts, it passes the new value to RenameRowSource.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Labels;
using System.Windows;
using DynamicDataDisplay;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Controls
{
    public class RenameRowCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public RenameRowCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = "Rename Row";
            this.IconSource = "pack://application:,,,/Resources/Icons/Icon_generic_edit_16.png";
        }

        #endregion

        #region Methods

        

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command needs a diagram that allows editing and has a current row; a row index
            // of -1 disables it.
            e.CanExecute = m_Diagram?.AllowEdit == true && m_Diagram.GetRowIndex() != -1;
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            double newRowCaption;
            // Unlike a column, a row keeps its value in cell 0 of Data.Rows at the same index
            // rather than in a caption. If that cell does not parse as a number, the command does
            // nothing.
            if (BRANELORDoubleParser.TryParse(m_Diagram.Data.Rows[m_Diagram.GetRowIndex()][0].ToString(), out newRowCaption))
            {
                RenameDialog dlg = new RenameDialog(newRowCaption, RenameDialog.NamingTargets.ExistingRow)
                {
                    Owner = Application.Current.MainWindow
                };

                if (true == dlg.ShowDialog())
                    m_Diagram.RenameRowSource(m_Diagram.GetRowIndex(), dlg.NewName);
            }
            
        }

        #endregion
    }
}
