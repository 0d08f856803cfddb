using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Axis Titles dialogue.
    /// </summary>
    public partial class AxisTitles : Window
    {
        /// <summary>
        /// X-axis Title property.
        /// </summary>
        public static readonly DependencyProperty XAxisTitleProperty = DependencyProperty.Register("XAxisTitle", typeof(string), typeof(AxisTitles));
        /// <summary>
        /// Y-axis Title property.
        /// </summary>
        public static readonly DependencyProperty YAxisTitleProperty = DependencyProperty.Register("YAxisTitle", typeof(string), typeof(AxisTitles));
        /// <summary>
        /// Z-axis Title property.
        /// </summary>
        public static readonly DependencyProperty ZAxisTitleProperty = DependencyProperty.Register("ZAxisTitle", typeof(string), typeof(AxisTitles));

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisTitles" /> class.
        /// </summary>
        /// <param name="xAxisTitle">The X-axis title.</param>
        /// <param name="yAxisTitle">The Y-axis title.</param>
        /// <param name="zAxisTitle">The Z-axis title.</param>
        public AxisTitles(string xAxisTitle, string yAxisTitle, string zAxisTitle)
        {
            // The initial titles are set before InitializeComponent so the bindings created by the
            // XAML read these values when the text boxes are built.
            XAxisTitle = xAxisTitle;
            YAxisTitle = yAxisTitle;
            ZAxisTitle = zAxisTitle;
            // The window is its own data context, so the XAML bindings resolve XAxisTitle,
            // YAxisTitle and ZAxisTitle on this instance.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the X-axis title.
        /// </summary>
        /// <value>
        /// The X-axis title.
        /// </value>
        public string XAxisTitle
        {
            get
            {
                return (string)GetValue(XAxisTitleProperty);
            }
            set
            {
                SetValue(XAxisTitleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the Y-axis title.
        /// </summary>
        /// <value>
        /// The Y-axis title.
        /// </value>
        public string YAxisTitle
        {
            get
            {
                return (string)GetValue(YAxisTitleProperty);
            }
            set
            {
                SetValue(YAxisTitleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the Z-axis title.
        /// </summary>
        /// <value>
        /// The Z-axis title.
        /// </value>
        public string ZAxisTitle
        {
            get
            {
                return (string)GetValue(ZAxisTitleProperty);
            }
            set
            {
                SetValue(ZAxisTitleProperty, value);
            }
        }

        /// <summary>
        /// Accepts a click on the ok button.
        /// </summary>
        /// <param name="sender">The <see cref="Button"/> whose click to accept.</param>
        /// <param name="e">Click event args.</param>
        void Accept_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it already; the caller
            // reads the edited titles from the properties after ShowDialog returns true.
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
        private void AxisTitles_KeyDown(object sender, KeyEventArgs e)
        {
            // Return accepts and Escape cancels from any focused child, since the key event
            // bubbles up to the window.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                // True only for Return, so Escape yields false and the caller keeps the old
                // titles.
                DialogResult = e.Key == Key.Return;
                Close();
            }
        }

        /// <summary>
        /// Handles when the <see cref="AxisTitles"/> window loads.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void DialogLoaded(object sender, RoutedEventArgs e)
        {
            // After the first layout the height is pinned to the measured content height, so the
            // user can resize only the width.
            MinHeight = MaxHeight = this.ActualHeight;
        }
    }
}
