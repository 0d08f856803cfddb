/*
 * Command that resamples a ScatterDiagram onto a new grid of row and column values. It works out
 * the current first value, last value and step for each axis from the data and offers them in a
 * ResizeDialog. Because resampling clears the data, it asks for confirmation, then passes the
 * dialog's row and column arrays to ResizeSource.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Labels;
using System.Windows;
using System.Windows.Media.TextFormatting;
using DynamicDataDisplay;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Controls
{
    public class ResizeCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public ResizeCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = "Resize";
            this.IconSource = "pack://application:,,,/Resources/Icons/Set_resample_rate_16.png";
        }

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_Diagram != null && m_Diagram.AllowResize;
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            double firstCol = 1, lastCol = 1, colDelta = 1;

            // Column 0 holds the row values (read below as Rows[i][0]), so the value captions
            // start at index 1; a count above 1 guarantees at least one of them exists.
            if (m_Diagram.Data.Columns.Count > 1)
            {
                if (BRANELORDoubleParser.TryParse(m_Diagram.Data.Columns[1].Caption, out firstCol) == true &&
                    BRANELORDoubleParser.TryParse(m_Diagram.Data.Columns[m_Diagram.Data.Columns.Count - 1].Caption, out lastCol) == true && 
                    lastCol > firstCol)
                {
                    // The step is spread over Count - 2 gaps: captions 10 to 50 in columns 1 to 5
                    // (Count 6) give (50 - 10) / 4 = 10. When Count is 2, first and last are the
                    // same caption, so the lastCol > firstCol test prevents a division by zero.
                    colDelta = ((lastCol - firstCol) / (m_Diagram.Data.Columns.Count - 2));
                }
            }

            double firstRow = 1, lastRow = 1, rowDelta = 1;

            if (m_Diagram.Data.Rows.Count > 0 && m_Diagram.Data.Columns.Count > 0 &&
                BRANELORDoubleParser.TryParse(m_Diagram.Data.Rows[0][0].ToString(), out firstRow) == true &&
                BRANELORDoubleParser.TryParse(m_Diagram.Data.Rows[m_Diagram.Data.Rows.Count - 1][0].ToString(), out lastRow) == true &&
                lastRow > firstRow)
            {
                // Rows use Count - 1 gaps: values 0, 5 and 10 give (10 - 0) / 2 = 5.
                rowDelta = ((lastRow - firstRow) / (m_Diagram.Data.Rows.Count - 1));
            }

            ResizeDialog dlg = new ResizeDialog(firstRow, lastRow, rowDelta, firstCol, lastCol, colDelta)
                { Owner = Application.Current.MainWindow };

            if (dlg.ShowDialog() == true)
            {
                // Confirmation comes after the dialog, so Cancel at either step leaves the data
                // untouched.
                MessageBoxResult mbr = MessageBox.Show(Application.Current.MainWindow, "Warning! Resample will clear current data! Continue?", "Resample", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                if (MessageBoxResult.OK == mbr)
                {
                    m_Diagram.ResizeSource(dlg.Rows, dlg.Columns);
                }
            }
        }

        #endregion
    }
}
