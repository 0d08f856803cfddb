using System.Collections.Generic;
using System.Windows;


namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Interaction logic for SelectSetDialog.xaml
    /// </summary>
    public partial class SelectSetDialog : Window
    {
        public SelectSetDialog(IEnumerable<string> setNames)
        {
            // Copies the names, so later changes to the caller's sequence don't reach the dialog.
            SetNames = new List<string>(setNames);
            // The first set starts selected.
            SelectedSetIndex = 0;

            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the names of the XY sets that we will display in this 
        /// selection dialog.
        /// </summary>
        public List<string> SetNames { get; set; }

        /// <summary>
        /// Gets or sets the index of the currently selected set.
        /// </summary>
        public int SelectedSetIndex { get; set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult throws unless the window was shown with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
