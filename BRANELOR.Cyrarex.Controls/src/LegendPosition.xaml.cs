using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Interaction logic for LegendPosition.xaml
    /// </summary>
    public partial class LegendPosition : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LegendPosition"/> class.
        /// </summary>
        private LegendPosition()
        {

            this.InitializeComponent();
        }


        public static readonly DependencyProperty GraphLegendProperty = DependencyProperty.Register("GraphLegend", typeof(GraphLegend), typeof(LegendPosition), new UIPropertyMetadata(GraphLegend.TopRight));
        /// <summary>
        /// Gets or Sets the current legend position.
        /// </summary>
        /// <value>
        /// The graph legend.
        /// </value>
        public GraphLegend GraphLegend
        {
            get { return (GraphLegend)GetValue(GraphLegendProperty); }
            set { SetValue(GraphLegendProperty, value); }
        }


        /// <summary>
        /// Displays a dialog box which allows user to select the new position for the new position
        /// </summary>
        /// <param name="currentGraphLegend">The current position.</param>
        /// <returns></returns>
        public static GraphLegend GetLegendPosition(GraphLegend currentGraphLegend)
        {

            // The constructor is private, so this method is the only way to show the popup.
            LegendPosition legendPos = new LegendPosition();

			Window owner = Application.Current.MainWindow;
			Point mousePosition = Mouse.GetPosition(owner);
			// Mouse.GetPosition is relative to the main window; converting to screen coordinates
			// is needed because Top and Left are screen positions.
			Point mousePositionOnScreen = owner.PointToScreen(mousePosition);
			legendPos.Owner = owner;
			// Offset by 16 so the popup opens just up and left of the pointer, leaving the cursor
			// inside it.
			legendPos.Top = mousePositionOnScreen.Y + -16;
			legendPos.Left = mousePositionOnScreen.X + -16;
			legendPos.GraphLegend = currentGraphLegend;
			// Blocks until one of the close paths runs: a button click, a click outside the
			// window, or Escape.
			legendPos.ShowDialog();
			// Returns whatever GraphLegend holds on close: the clicked button's position, or the
			// position passed in when the popup is dismissed.
			return legendPos.GraphLegend;
        }

        private void DecideLegendClicked(object sender, RoutedEventArgs e)
        {
            // Each button's Tag names the GraphLegend value it stands for.
            this.GraphLegend = (GraphLegend)Enum.Parse(typeof(GraphLegend), (string)((FrameworkElement)sender).Tag);
            this.Close();
        }


        void LegendPosition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LegendPosition win = sender as LegendPosition;
            if (win != null)
            {
                Point p = e.GetPosition(win);
                // Clicks only arrive from outside the window because of the subtree mouse capture
                // taken on activation; any point outside the window bounds dismisses the popup.
                if (p.X < 0 || p.X > win.ActualWidth || p.Y < 0 || p.Y > win.ActualHeight)
                {
                    this.Close();
                }
            }
        }

        void LegendPosition_Activated(object sender, EventArgs e)
        {
            // Subtree capture keeps child buttons clickable while still routing clicks outside the
            // window here.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        void LegendPosition_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }


    }
}
