/*
 * Holds one value together with its row and column, all stored as doubles. The values are set only
 * in the constructor and are read-only afterwards, and the Name properties return numbers, not
 * strings.
 */
namespace BRANELOR.Cyrarex.Controls
{
    public class ElementDescriptor
    {
        private readonly double rowName;
        private readonly double columnName;
        private readonly double value;

        public ElementDescriptor(double rowName, double columnName, double value)
        {
            this.rowName = rowName;
            this.columnName = columnName;
            this.value = value;
        }

        public double RowName
        {
            get { return this.rowName; }
        }

        public double ColumnName
        {
            get { return this.columnName; }
        }

        public double Value
        {
            get { return this.value; }
        }
    }
}
