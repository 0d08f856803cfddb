/*
 * Dialog that turns a first value, a last value and an increment for rows and for columns into the
 * arrays of grid values used for resampling. Each of the six inputs is a dependency property whose
 * change callback reruns CalculateArrays, so Rows, Columns and IsValid follow the current inputs.
 * DataContext is the window itself, so the XAML binds straight to these properties. Callers read
 * Rows and Columns after ShowDialog returns true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Interaction logic for ResizeDialog.xaml
    /// </summary>
    public partial class ResizeDialog : Window
    {
        #region Fields

        /// <summary>
        /// Results of CalculateArrays; each is null when its inputs do not describe a positive,
        /// non-descending range with a positive step.
        /// </summary>
        private double[] rows;
        private double[] columns;

        #endregion

        #region Dependency properties

        /// <summary>
        /// All six inputs default to 1 and share Input_Changed, so editing any one of them
        /// recomputes both arrays.
        /// </summary>
        public static readonly DependencyProperty FirstRowProperty =
            DependencyProperty.Register("FirstRow", typeof(double), typeof(ResizeDialog), new FrameworkPropertyMetadata(1d, Input_Changed));

        public static readonly DependencyProperty LastRowProperty =
            DependencyProperty.Register("LastRow", typeof(double), typeof(ResizeDialog), new FrameworkPropertyMetadata(1d, Input_Changed));

        public static readonly DependencyProperty RowIncrementProperty =
            DependencyProperty.Register("RowIncrement", typeof(double), typeof(ResizeDialog), new FrameworkPropertyMetadata(1d, Input_Changed));

        public static readonly DependencyProperty FirstColumnProperty =
            DependencyProperty.Register("FirstColumn", typeof(double), typeof(ResizeDialog), new FrameworkPropertyMetadata(1d, Input_Changed));

        public static readonly DependencyProperty LastColumnProperty =
            DependencyProperty.Register("LastColumn", typeof(double), typeof(ResizeDialog), new FrameworkPropertyMetadata(1d, Input_Changed));

        public static readonly DependencyProperty ColumnIncrementProperty =
            DependencyProperty.Register("ColumnIncrement", typeof(double), typeof(ResizeDialog), new FrameworkPropertyMetadata(1d, Input_Changed));

        /// <summary>
        /// True only when both arrays could be built; Enter is ignored while it is false.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(ResizeDialog), new FrameworkPropertyMetadata(false));

        #endregion

        #region Constructors

        public ResizeDialog()
        {
            InitializeComponent();
            DataContext = this;
            // Needed because default values never fire the change callbacks. With the defaults of
            // 1, 1 and 1 on each axis, both arrays become [1] and IsValid becomes true.
            CalculateArrays();
        }

        public ResizeDialog(double firstRow, double lastRow, double rowIncrement,
            double firstCol, double lastCol, double colIncrement) : this()
        {
            FirstRow = firstRow;
            LastRow = lastRow;
            RowIncrement = rowIncrement;
            FirstColumn = firstCol;
            LastColumn = lastCol;
            ColumnIncrement = colIncrement;
            // Each assignment above recalculates only if it changed a value; this call recomputes
            // once more after all six values are in place.
            CalculateArrays();
        }

        #endregion

        #region Properties

        public double[] Rows
        {
            get
            {
                return rows;
            }
        }

        private void SetRows(double[] value)
        {
            rows = value;
        }

        public double[] Columns
        {
            get
            {
                return columns;
            }
        }

        private void SetColumns(double[] value)
        {
            columns = value;
        }

        public double FirstRow
        {
            get { return (double)GetValue(FirstRowProperty); }
            set { SetValue(FirstRowProperty, value); }
        }

        public double LastRow
        {
            get { return (double)GetValue(LastRowProperty); }
            set { SetValue(LastRowProperty, value); }
        }

        public double RowIncrement
        {
            get { return (double)GetValue(RowIncrementProperty); }
            set { SetValue(RowIncrementProperty, value); }
        }

        public double FirstColumn
        {
            get { return (double)GetValue(FirstColumnProperty); }
            set { SetValue(FirstColumnProperty, value); }
        }

        public double LastColumn
        {
            get { return (double)GetValue(LastColumnProperty); }
            set { SetValue(LastColumnProperty, value); }
        }

        public double ColumnIncrement
        {
            get { return (double)GetValue(ColumnIncrementProperty); }
            set { SetValue(ColumnIncrementProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        #endregion

        #region Event handlers

        void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Enter accepts only while IsValid is true, Escape cancels, and any other key returns
        /// early so the dialog stays open.
        /// </summary>
        void textBox_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                if (!IsValid)
                {
                    return;
                }
                DialogResult = true;
            }
            else if (Key.Escape == e.Key)
            {
                DialogResult = false;
            }
            else
            {
                return;
            }
            Close();
        }

        /// <summary>
        /// Static callback for all six inputs; it recomputes the arrays on the instance whose value
        /// changed.
        /// </summary>
        private static void Input_Changed(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            ResizeDialog rd = d as ResizeDialog;
            if(rd != null)
                rd.CalculateArrays();
        }

        #endregion

        #region Methods

        private void CalculateArrays()
        {
            // Cleared first, so an axis with invalid inputs ends up null instead of keeping an
            // earlier array.
            SetColumns(null);
            SetRows(null);

            // One set is reused for both axes and cleared in between; any repeated value produced
            // by the loop is dropped.
            HashSet<double> collection = new HashSet<double>();
            
            // Requires a positive start, an end not below it and a positive step; a step of zero
            // or less would never advance the loop.
            if (FirstColumn > 0 && LastColumn >= FirstColumn && ColumnIncrement > 0)
            {
                collection.Add(FirstColumn);
                // Stepping in decimal avoids binary rounding: with first 0.1, step 0.1 and last
                // 0.3 the result is [0.1, 0.2, 0.3]. In double, the second step reaches
                // 0.30000000000000004, which is above 0.3, so the last value would be lost.
                decimal columnValue = (decimal)FirstColumn;
                // A value is added only while the next step stays at or below the last value, so
                // an end that is off the step grid is never reached: 1 to 10 by 4 gives [1, 5, 9].
                while(columnValue + (decimal)ColumnIncrement <= (decimal)LastColumn)
                {
                    columnValue += (decimal)ColumnIncrement;
                    collection.Add((double)columnValue);
                }
                SetColumns(collection.ToArray());
            }

            collection.Clear();

            if (FirstRow > 0 && LastRow >= FirstRow && RowIncrement > 0)
            {
                collection.Add(FirstRow);
                decimal rowValue = (decimal)FirstRow;
                while (rowValue + (decimal)RowIncrement <= (decimal)LastRow)
                {
                    rowValue += (decimal)RowIncrement;
                    collection.Add((double)rowValue);
                }
                SetRows(collection.ToArray());
            }

            // Both axes must be valid; one bad range blocks acceptance of the whole dialog.
            IsValid = (Rows != null && Columns != null);
        }

        #endregion
    }
}
