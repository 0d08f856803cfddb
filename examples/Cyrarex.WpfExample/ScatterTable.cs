using System.Data;
using BRANELOR.Cyrarex.Controls;

namespace Cyrarex.WpfExample
{
    /// <summary>
    /// The table the ScatterDiagram shows (column 0: the row values; the other columns, named by
    /// their values: the cells), and the host's handler of the diagram's resize, add, remove and
    /// rename commands, each of which changes this table. The diagram gives a column as the index
    /// of the grid, which leaves out column 0, and a row as the index of the table.
    /// </summary>
    public class ScatterTable : DataTable, IScatterDiagramSourceUpdateHandler
    {
        /// <summary>
        /// The new rows and columns, every cell empty.
        /// </summary>
        public void Resize(double[] rows, double[] columns)
        {
            Rows.Clear();
            Columns.Clear();
            double[,] data = new double[rows.Length + 1, columns.Length + 1];
            for (int i = 0; i < rows.Length; i++)
                data[i + 1, 0] = rows[i];
            for (int j = 0; j < columns.Length; j++)
                data[0, j + 1] = columns[j];
            ScatterDiagramHelper.PopulateDataTable(this, data);
        }

        public void AddColumn(double name)
        {
            ScatterDiagramHelper.CreateFloatCol(this, name, null);
        }

        public void RemoveColumn(int columnIndex)
        {
            Columns.RemoveAt(columnIndex + 1);
        }

        public void RenameColumn(int columnIndex, double name)
        {
            DataColumn column = Columns[columnIndex + 1];
            column.ColumnName = name.ToString();
            column.Caption = column.ColumnName;
        }

        public void AddRow(double name)
        {
            DataRow row = NewRow();
            row[0] = name;
            Rows.Add(row);
        }

        public void RemoveRow(int rowIndex)
        {
            Rows.RemoveAt(rowIndex);
        }

        public void RenameRow(int rowIndex, double name)
        {
            Rows[rowIndex][0] = name;
        }
    }
}
