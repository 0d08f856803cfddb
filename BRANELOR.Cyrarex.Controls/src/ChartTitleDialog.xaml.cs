using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;


namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Interaction logic for ChartTitleDialog.xaml
    /// </summary>
    public partial class ChartTitleDialog : Window
    {
        /// <summary>
        /// Chart title property.
        /// </summary>
        public static readonly DependencyProperty ChartTitleProperty = DependencyProperty.Register("ChartTitle", typeof(string), typeof(ChartTitleDialog));

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartTitleDialog" /> class.
        /// </summary>
        /// <param name="chartTitle">The chart title.</param>
        public ChartTitleDialog(string chartTitle)
        {
            // The title is set before InitializeComponent so the XAML binding picks it up when the
            // text box is built.
            ChartTitle = chartTitle;
            // The window is its own data context, so the XAML binding resolves ChartTitle on this
            // instance.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the chart title.
        /// </summary>
        /// <value>
        /// The chart title.
        /// </value>
        public string ChartTitle
        {
            get
            {
                return (string)GetValue(ChartTitleProperty);
            }
            set
            {
                SetValue(ChartTitleProperty, value);
            }
        }

        /// <summary>
        /// Accepts a click on the ok button.
        /// </summary>
        /// <param name="sender">The <see cref="Button"/> whose click to accept.</param>
        /// <param name="e">Click event args.</param>
        void Accept_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads ChartTitle after ShowDialog returns true.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Accepts a press of the cancel button.
        /// </summary>
        /// <param name="sender">The <see cref="Button"/> for which a press was registered.</param>
        /// <param name="e">Click event args.</param>
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Accepts a key press.
        /// </summary>
        /// <param name="sender">The element to accept a key press for.</param>
        /// <param name="e">Key event args for which key was pressed.</param>
        void ChartTitleDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // Return accepts and Escape cancels from any focused child, because the key event
            // bubbles to the window.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                DialogResult = e.Key == Key.Return;
                Close();
            }
        }

        /// <summary>
        /// Handles when the <see cref="ChartTitleDialog"/> window loads.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void DialogLoaded(object sender, RoutedEventArgs e)
        {
            // The height is pinned to the first measured content height so only the width can be
            // resized.
            MinHeight = MaxHeight = this.ActualHeight;
        }
    }
}
