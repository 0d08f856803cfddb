/*
 * Turns a grid of doubles into float table columns and rows. The top row supplies the column
 * headers, the left column supplies the row keys, and the rest are cell values.
 */
using System;
using System.Data;

namespace BRANELOR.Cyrarex.Controls
{
    public static class ScatterDiagramHelper
    {
        public static void PopulateDataTable(DataTable dt, double[,] data, string columnHeaderFormatString = null)
        {
            if (data == null) { return; }

            // m and n count the data rows and columns, leaving out the header row and key column.
            // For example, a 3x4 array gives m=2 and n=3: one key column, three value columns and
            // two rows.
            int m = data.GetLength(0) - 1;
            int n = data.GetLength(1) - 1;
            // Arrays smaller than 2x2 hold no cell values, so the table is left as it was.
            if (m < 1 || n < 1) { return; }

            CreateFloatCol(dt, string.Empty);

            // Each header value becomes a column name after formatting, so two headers that format
            // the same make Columns.Add throw.
            for (int i = 1; i <= n; i++)
                CreateFloatCol(dt, data[0, i], columnHeaderFormatString);

            for (int j = 1; j <= m; j++)
            {
                DataRow dr = dt.NewRow();
                for (int i = 0; i <= n; i++)
                {
                    // Zero value cells are left unset, so they stay DBNull rather than 0. The row
                    // key (column 0) is always set.
                    if (i == 0 || data[j, i] != 0d) { dr[i] = data[j, i]; }
                }
                dt.Rows.Add(dr);
            }
        }

        public static void CreateFloatCol(DataTable dt, double name, string columnHeaderFormatString)
        {
            // A null format string gives the default ToString formatting of the number.
            CreateFloatCol(dt, name.ToString(columnHeaderFormatString));
        }

        public static void CreateFloatCol(DataTable dt, string name)
        {
            // The column accepts nulls so that cells left unset can stay DBNull.
            DataColumn tc = new DataColumn();
            tc.DataType = System.Type.GetType("System.Single");
            tc.ColumnName = name;
            tc.Caption = tc.ColumnName;
            tc.AutoIncrement = false;
            tc.ReadOnly = false;
            tc.Unique = false;
            tc.AllowDBNull = true;
            dt.Columns.Add(tc);
        }
    }
}
