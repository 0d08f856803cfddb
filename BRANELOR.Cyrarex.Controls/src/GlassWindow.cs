namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// Represents a window that supports glass.
    /// </summary>
    public class GlassWindow : Window
    {
         /// <summary>
        /// Identifies the <see cref="GlassMargin"/> dependency property.
        /// </summary>
        public static DependencyProperty GlassMarginProperty = DependencyProperty.Register(
            "GlassMargin",
            typeof(Thickness),
            typeof(GlassWindow),
            new FrameworkPropertyMetadata(new Thickness(-1), OnGlassMarginChanged));

        /// <summary>
        /// WM_DWMCOMPOSITIONCHANGED message enables an application to do work when the
        /// DWM is enabled or disabled.
        /// </summary>
        private const int WmGlasscompositionchanged = 798;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlassWindow"/> class.
        /// </summary>
        public GlassWindow()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets what margins to use for the glass.
        /// </summary>
        /// <value>The glass margin.</value>
        public Thickness GlassMargin
        {
            get { return (Thickness)this.GetValue(GlassMarginProperty); }
            set { this.SetValue(GlassMarginProperty, value); }
        }

        /// <summary>
        /// Raised when <see cref="GlassMargin"/> changes.
        /// </summary>
        /// <param name="sender">The <see cref="DependencyObject"/> the property changed on.</param>
        /// <param name="e">Contains the old and new values for the changed property.</param>
        private static void OnGlassMarginChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var window = sender as GlassWindow;
            // This cast assumes the property is only ever set on a GlassWindow.
            if (window.IsVisible)
            {
                // There is no window handle to extend the glass into until the window is visible.
                WindowGlassHelper.ApplyGlassFrame(window, window.GlassMargin);
            }
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.Window.SourceInitialized" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // OnSourceInitialized is the first point at which the window handle exists.
            base.OnSourceInitialized(e);

            // The hook is added only when the frame was applied, so the composition change message
            // is watched only where glass is in use.
            if (WindowGlassHelper.ApplyGlassFrame(this, this.GlassMargin))
            {
                HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                hwndSource.AddHook(this.OnWndProc);
            }
        }

        /// <summary>
        /// Message handler for the WM_DWMCOMPOSITIONCHANGED message. This method extends the glass frame.
        /// </summary>
        /// <param name="hWnd">The window handle.</param>
        /// <param name="message">The WM_DWMCOMPOSITIONCHANGED constant.</param>
        /// <param name="wParam">Unused.</param>
        /// <param name="lParam">Unused.</param>
        /// <param name="handled">Set to <c>true</c> when the method completes.</param>
        /// <returns>The <see cref="IntPtr"/> zero.</returns>
        private IntPtr OnWndProc(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 798 is 0x31E, the WM_DWMCOMPOSITIONCHANGED message. When desktop composition is
            // toggled the frame extension is dropped, so it is applied again here.
            if (WmGlasscompositionchanged == message)
            {
                WindowGlassHelper.ApplyGlassFrame(this, this.GlassMargin);
                handled = true;
            }

            // The message is marked handled, so it is not passed on to the default window
            // procedure.
            return IntPtr.Zero;
        }
    }
}
