/*
 * Lets the user edit a list of data sets in a dialog. Each incoming Set is wrapped in a
 * PlotDataSet paired with the colour at the same index, and the window is its own DataContext so
 * the markup binds to DataSets. The row button handlers find their PlotDataSet through the clicked
 * element's DataContext and change its colour or visibility, or move it to the removed set. After
 * the dialog closes, the caller reads UpdatedDataSets and RemovedDataSets to apply the changes.
 */
namespace BRANELOR.Cyrarex.Controls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using BRANELOR.Cyrarex.Util;
    using Application = System.Windows.Application;
    using Button = System.Windows.Controls.Button;
    using Rectangle = System.Windows.Shapes.Rectangle;
    using TextBox = System.Windows.Controls.TextBox;
    using KeyEventArgs = System.Windows.Input.KeyEventArgs;

    /// <summary>
    /// Interaction logic for EditSeriesDialog.xaml
    /// </summary>
    public partial class EditSeriesDialog
    {
        private readonly HashSet<PlotDataSet> removedSets;
        private readonly ObservableCollection<PlotDataSet> sets;
        public EditSeriesDialog(IEnumerable<Set> dataSets, IEnumerable<string> setColours)
        {
            this.InitializeComponent();
            this.removedSets = new HashSet<PlotDataSet>();
            // ElementAtOrDefault returns null for an index past the end of setColours, so three
            // sets with two colours leave the third set with a null colour.
            this.sets = new ObservableCollection<PlotDataSet>(dataSets.Select((dataSet, index) => new PlotDataSet(dataSet, setColours.ElementAtOrDefault(index))));
            this.DataContext = this;
        }

        public ObservableCollection<PlotDataSet> DataSets
        {
            get { return this.sets; }
        }

        public Set[] UpdatedDataSets
        {
            get
            {
                // Reading this calls UpdateSet on every wrapper still listed before returning its
                // Set, so each read pushes the dialog's edits into the Sets. Removed wrappers are
                // not included.
                return this.DataSets.Select(e =>
                {
                    e.UpdateSet();
                    return e.DataSet;
                }).ToArray();
            }
        }

        public Set[] RemovedDataSets
        {
            get { return this.removedSets.Select(e => e.DataSet).ToArray(); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                // Return closes the dialog with DialogResult true and Escape with false. Other
                // keys leave the dialog open.
                this.DialogResult = e.Key == Key.Return;
                this.Close();
            }
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void LineColourButtonClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext identifies the set to change. If it is not a
            // PlotDataSet, the click does nothing.
            var set = (sender as FrameworkElement)?.DataContext as PlotDataSet;
            if (set != null)
            {
                var colorDlg = new ColorDialog();

                var owner = new Wpf32Window(Application.Current.MainWindow);
                if (colorDlg.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                {
                    // Named colours such as Red give Name as the word, not hex, so their hex is
                    // built from the ARGB value. All become "#" followed by the ARGB hex, e.g.
                    // "#ff336699".
                    set.LineColour = colorDlg.Color.IsNamedColor
                        ? "#" + colorDlg.Color.ToArgb().ToString("x8")
                        : "#" + colorDlg.Color.Name;
                }
            }
        }

        private void ToggleVisibility(object sender, RoutedEventArgs e)
        {
            var set = (sender as FrameworkElement)?.DataContext as PlotDataSet;
            if (set != null)
            {
                set.HideSet = !set.HideSet;
            }
        }

        private void RemoveSetClick(object sender, RoutedEventArgs e)
        {
            var set = (sender as FrameworkElement)?.DataContext as PlotDataSet;
            if (set != null)
            {
                // The HashSet records a wrapper only once, even if it is removed twice, while the
                // wrapper also leaves the visible list.
                this.removedSets.Add(set);
                this.DataSets.Remove(set);
            }
        }
    }
}
