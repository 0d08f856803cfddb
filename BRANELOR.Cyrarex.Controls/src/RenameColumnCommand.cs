/*
 * Command that renames the current column of a ScatterDiagram with a number. It parses the
 * column's caption as the starting value and shows a modal RenameDialog over the main window. If
 * the user accepts, it passes the new number to RenameColumnSource.
 */
using System.Windows;
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Controls
{
    public class RenameColumnCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public RenameColumnCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = "Rename Column";
            this.IconSource = "pack://application:,,,/Resources/Icons/Icon_generic_edit_16.png";
        }

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command needs a diagram that allows editing and has a current column; a column
            // index of -1 disables it.
            e.CanExecute = m_Diagram?.AllowEdit == true && m_Diagram.GetColumnIndex() != -1;
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            double newColumnCaption;
            // Data.Columns is offset by one from the column index, so index 0 reads the caption of
            // Data.Columns[1]. If that caption does not parse as a number, the command does
            // nothing.
            if (BRANELORDoubleParser.TryParse(m_Diagram.Data.Columns[m_Diagram.GetColumnIndex() + 1].Caption, out newColumnCaption))
            {
                RenameDialog dlg = new RenameDialog(newColumnCaption, RenameDialog.NamingTargets.ExistingColumn)
                {
                    Owner = Application.Current.MainWindow
                };

                if (true == dlg.ShowDialog())
                    m_Diagram.RenameColumnSource(m_Diagram.GetColumnIndex(), dlg.NewName);
            }
        }

        #endregion
    }
}
