/*
 * Command that removes the current column of a ScatterDiagram. It is enabled while the diagram
 * exists and allows resizing, and when run it asks the diagram for its current column index and
 * passes that index to RemoveColumnSource.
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

namespace BRANELOR.Cyrarex.Controls
{
    public class RemoveColumnCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public RemoveColumnCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = "Remove Column";
            this.IconSource = "pack://application:,,,/Resources/Icons/Remove_column.png";
        }

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_Diagram != null && m_Diagram.AllowResize;
            e.Handled = true;
        }

        protected override void  OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
 	        // The index is read from GetColumnIndex when the command runs, so the column removed
 	        // is whichever one is current at that moment.
 	        m_Diagram.RemoveColumnSource(m_Diagram.GetColumnIndex());
        }

        #endregion
    }
}
