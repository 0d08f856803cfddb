using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Interaction logic for TextArrayDataGrid.xaml
    /// </summary>
    public partial class TextArrayDataGrid : UserControl
    {
        public TextArrayDataGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the array data property.
        /// </summary>
        public static readonly DependencyProperty ArrayDataProperty = DependencyProperty.Register(
            "ArrayData",
            typeof( IEnumerable<IList<string>> ),
            typeof( TextArrayDataGrid ),
            new UIPropertyMetadata( null, OnChangedProperty ) );

        /// <summary>
        /// Set the IsReadOnly property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof( bool ),
            typeof( TextArrayDataGrid ),
            new UIPropertyMetadata( false, OnChangedProperty ) );

        /// <summary>
        /// Get or set the array data.
        /// </summary>
        public IEnumerable<IList<string>> ArrayData
        {
            get
            {
                return (IEnumerable<IList<string>>)GetValue( ArrayDataProperty );
            }
            set
            {
                SetValue( ArrayDataProperty, value );
            }
        }

        /// <summary>
        /// Get or set the flag determining if the datagrid is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue( IsReadOnlyProperty );
            }
            set
            {
                SetValue( IsReadOnlyProperty, value );
            }
        }

        /// <summary>
        /// When the array data or the IsReadOnly flag changes, update the datagrid.
        /// </summary>
        public static void OnChangedProperty( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            var control = o as TextArrayDataGrid;
            // Returns when the template has not built the grid yet, so a value set before
            // InitializeComponent causes no columns to be made.
            if( control == null || control.dataGrid == null || control.dataGrid.Columns == null )
                return;

            if( e.Property != IsReadOnlyProperty && e.Property != ArrayDataProperty )
                return;

            // When the array changes, clear the cells and regenerate the columns to match the new array.
            control.dataGrid.Columns.Clear();

            var data = control.ArrayData;
            // An empty sequence, or one whose first row is null, leaves the grid with no columns
            // and leaves the old ItemsSource in place.
            if( data == null || Enumerable.FirstOrDefault( data ) == null )
                return;

            // Add column for each element of the array.
            for( int i = 0, n = Enumerable.Count( Enumerable.First( data ) ); i < n; i++ )
            {
                var c = new DataGridTextColumn();
                c.Header = "Column" + i;
                // The indexer path "[i]" binds to IList<string>[i], so edits in a writable column
                // go back into the row list itself.
                c.Binding = new Binding( String.Format( "[{0}]", i ) );
                c.Width = DataGridLength.Auto;
                // IsReadOnly is copied into each column when it is made, so a change to the flag
                // rebuilds every column rather than toggling the ones already there.
                c.IsReadOnly = control.IsReadOnly;
                control.dataGrid.Columns.Add( c );
            }

            // Update the datagrid's items source.
            control.dataGrid.ItemsSource = data;
        }
    }
}
