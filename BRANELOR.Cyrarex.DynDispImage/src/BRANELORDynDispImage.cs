/*
 * Shows a native 3D view of a display model inside WPF by making the view's Direct3D surface the
 * back buffer of a D3DImage that serves as this Image's Source. Setting Model deletes the previous
 * view and builds a new one, then sizes it and attaches its surface. The surface is attached again
 * after the native scene pointer changes or when the front buffer returns. While the control is
 * loaded, a CompositionTarget.Rendering handler asks the view to update on every frame and marks
 * the whole image dirty when it drew. Mouse input is converted to device pixels and goes to
 * element picking, to the measuring tape adorner or to the view's navigation handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// The image control that shows one view of a display model: a WPF Image over a D3DImage whose
    /// back buffer is the native renderer's surface for the view. It creates the view
    /// (<see cref="Content"/>) whenever <see cref="Model"/> changes, renders it once per WPF frame,
    /// keeps its size in step, and passes the mouse to it for navigation, element picking and the
    /// measuring tape.
    /// </summary>
    public class BRANELORDynDispImage : Image
    {
        #region Data
        private readonly IElementValueSource m_elementValueSource;
        private readonly ViewTypes m_defaultView;
        private BRANELORDynDisp3DView m_content;
        private D3DImage m_d3dImage;
        /// <summary>
        /// Kept so that a view created later gets the current setting.
        /// </summary>
        private bool m_activeBorder;
        /// <summary>
        /// Records whether OnRendering is hooked to CompositionTarget.Rendering, so that repeated
        /// Loaded or Unloaded events add and remove it just once.
        /// </summary>
        private bool m_rendering;
        /// <summary>
        /// The latest pointer position in device pixels. It goes to UpdateScene on every frame and
        /// to the view's mouse handlers.
        /// </summary>
        private Point m_mousePosition;
        /// <summary>
        /// The device-pixel position of the last press, used as the fixed corner of the zoom
        /// tracker.
        /// </summary>
        private Point m_mouseDownPosition;
        /// <summary>
        /// Non-null only while a tape drag is under way. While it is set, moves go to the tape and
        /// the release is not passed to the view.
        /// </summary>
        private MeasuringTapeAdorner m_tapeAdorner;
        /// <summary>
        /// The last picked element number, -1 before any pick. It is reported as the previous value
        /// in ElementSelected.
        /// </summary>
        private int m_selectedElement = -1;
        private readonly CommandCollection m_commands = new CommandCollection();
        #endregion

        #region Constructors
        /// <param name="elementValueSource">The force values for element colouring; may be null.</param>
        /// <param name="defaultView">The view each new model is first shown in.</param>
        public BRANELORDynDispImage(IElementValueSource elementValueSource, ViewTypes defaultView)
        {
            m_elementValueSource = elementValueSource;
            m_defaultView = defaultView;
            Focusable = true;
            // Runs while there is no view yet, so the first image starts with an empty back
            // buffer.
            RecreateD3DImage();
            CreateCommands();
            // Rendering is hooked only while the control is in the visual tree; see OnLoaded and
            // OnUnloaded.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #endregion

        #region Commands
        /// <summary>
        /// The view commands (pan, zoom, rotate, standard views, colours, draw settings, find and
        /// copy), bound to this control so that they act on its view.
        /// </summary>
        public CommandCollection Commands
        {
            get { return m_commands; }
        }

        private void CreateCommands()
        {
            m_commands.AddCommand(
                new PanUpCommand(this), new PanDownCommand(this), new PanLeftCommand(this), new PanRightCommand(this),
                new ZoomInCommand(this), new ZoomOutCommand(this), new ZoomAllCommand(this),
                new RotateXPosCommand(this), new RotateXNegCommand(this), new RotateYPosCommand(this),
                new RotateYNegCommand(this), new RotateZPosCommand(this), new RotateZNegCommand(this),
                new PlanViewCommand(this), new ElevationViewCommand(this), new LeftSideViewCommand(this),
                new RightSideViewCommand(this), new IsometricViewCommand(this),
                new CycleColoursCommand(this), new DrawOptonsCommand(this), new FindModelItemCommand(this),
                new CopyDyndispImage(this));
            CreateCommandBinding.SetCommands(this, m_commands.Commands);
        }
        #endregion

        #region Model
        /// <summary>
        /// The change callback runs for every new value, including null, which only removes the
        /// current view.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(BRANELORDynDispModel), typeof(BRANELORDynDispImage),
                new FrameworkPropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// The display model shown; a new model gets a new view, since a view takes its model only
        /// when it is created.
        /// </summary>
        public BRANELORDynDispModel Model
        {
            get { return (BRANELORDynDispModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BRANELORDynDispImage image)
            {
                // A value that is not a display model arrives as null, so the old view is removed
                // and no new one is made.
                image.CreateContent(e.NewValue as BRANELORDynDispModel);
            }
        }

        private void CreateContent(BRANELORDynDispModel model)
        {
            // The old view is unhooked and deleted first, and the back buffer is cleared so that
            // the D3DImage no longer refers to the deleted view's surface.
            if (m_content != null)
            {
                m_content.ScenePointerChanging -= OnScenePointerChanging;
                m_content.ScenePointerChanged -= OnScenePointerChanged;
                m_content.DeleteView();
                m_content = null;
                SetBackBuffer(IntPtr.Zero);
            }

            // A null or invalid model leaves Content null, so IsInSession is false and rendering
            // and most mouse handling do nothing.
            if (model != null && model.IsValidModel)
            {
                m_content = new BRANELORDynDisp3DView(model, m_elementValueSource, m_defaultView);
                m_content.ScenePointerChanging += OnScenePointerChanging;
                m_content.ScenePointerChanged += OnScenePointerChanged;
                // The new view gets the current control size and the stored ActiveBorder value
                // before its surface is given to the D3DImage.
                SetContentSize();
                DynDispInterop.SafeSetActiveBorder(m_content.GetModelViewId(), m_activeBorder);
                SetBackBuffer(m_content.GetViewHandle());
            }
        }
        #endregion

        #region Properties and events
        /// <summary>
        /// The view of the model shown, or null while there is no valid model.
        /// </summary>
        public BRANELORDynDisp3DView Content
        {
            get { return m_content; }
        }

        /// <summary>
        /// True while a native view exists for the model.
        /// </summary>
        public bool IsInSession
        {
            // A model view id of -1 counts as no session even when Content is set.
            get { return m_content != null && m_content.GetModelViewId() != -1; }
        }

        /// <summary>
        /// Whether the view draws the border that marks it as the active pane.
        /// </summary>
        public bool ActiveBorder
        {
            get { return m_activeBorder; }
            set
            {
                // Stored even when there is no view, so that CreateContent can apply it later.
                m_activeBorder = value;
                if (m_content != null)
                {
                    DynDispInterop.SafeSetActiveBorder(m_content.GetModelViewId(), value);
                }
            }
        }

        /// <summary>
        /// Raised when a mouse button is pressed on the image.
        /// </summary>
        public event EventHandler MouseButtonClicked;

        /// <summary>
        /// Raised with the element number picked while the view is inspecting elements.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<int>> ElementSelected;

        /// <summary>
        /// Called when the front buffer becomes available again (for example after the screen was
        /// locked), so that the host can recreate its images.
        /// </summary>
        public Action InformFrontBufferAvailable { get; set; }

        /// <summary>
        /// An image can be exported while the view has a surface on screen.
        /// </summary>
        public bool CanExportViewImage()
        {
            // IsInSession is checked first, so m_content is not null when its handle is read.
            return IsInSession && m_content.GetViewHandle() != IntPtr.Zero;
        }

        public void ShowDrawSettingsDialog()
        {
            DrawSettingsDialog.ShowDrawSettingsDialog(this);
        }
        #endregion

        #region D3DImage
        /// <summary>
        /// Replaces the D3DImage shown by a new one on the current surface.
        /// </summary>
        public void RecreateD3DImage()
        {
            // Unhooks the old image so that its availability events no longer reach this control.
            if (m_d3dImage != null)
            {
                m_d3dImage.IsFrontBufferAvailableChanged -= OnIsFrontBufferAvailableChanged;
            }
            m_d3dImage = new D3DImage();
            m_d3dImage.IsFrontBufferAvailableChanged += OnIsFrontBufferAvailableChanged;
            Source = m_d3dImage;
            // Attaches the current view's surface, or none, to the new image.
            SetBackBuffer(m_content == null ? IntPtr.Zero : m_content.GetViewHandle());
        }

        private void SetBackBuffer(IntPtr surface)
        {
            // While the front buffer is unavailable the surface is not set; it is restored when
            // OnIsFrontBufferAvailableChanged sees the buffer return.
            if (m_d3dImage == null || !m_d3dImage.IsFrontBufferAvailable)
            {
                return;
            }
            // WPF requires D3DImage.SetBackBuffer to be called between Lock and Unlock.
            m_d3dImage.Lock();
            m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface);
            m_d3dImage.Unlock();
        }

        private void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the return of the front buffer is handled. Losing it needs no action here,
            // because SetBackBuffer and OnRendering both check availability.
            if (m_d3dImage.IsFrontBufferAvailable)
            {
                // When the host supplies a callback, the host handles recreation instead of this
                // image recreating itself.
                if (InformFrontBufferAvailable != null)
                {
                    InformFrontBufferAvailable();
                }
                else
                {
                    RecreateD3DImage();
                }
            }
        }

        /// <summary>
        /// The native scene is about to change its surface, so the D3DImage is detached here and
        /// given the new handle in OnScenePointerChanged.
        /// </summary>
        private void OnScenePointerChanging(object sender, EventArgs e)
        {
            SetBackBuffer(IntPtr.Zero);
        }

        private void OnScenePointerChanged(object sender, EventArgs e)
        {
            SetBackBuffer(m_content == null ? IntPtr.Zero : m_content.GetViewHandle());
        }
        #endregion

        #region Rendering and size
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!m_rendering)
            {
                CompositionTarget.Rendering += OnRendering;
                m_rendering = true;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (m_rendering)
            {
                CompositionTarget.Rendering -= OnRendering;
                m_rendering = false;
            }
        }

        private void OnRendering(object sender, EventArgs e)
        {
            // Skips the frame when there is no session, no image or no front buffer.
            if (!IsInSession || m_d3dImage == null || !m_d3dImage.IsFrontBufferAvailable)
            {
                return;
            }

            IntPtr surface = m_content.GetViewHandle();
            if (surface == IntPtr.Zero)
            {
                return;
            }

            m_d3dImage.Lock();
            // UpdateScene receives the current pointer and reports whether it drew. Only then, and
            // only for a non-zero pixel size, is the whole image marked dirty: an 800 by 600
            // surface adds Int32Rect(0, 0, 800, 600).
            if (m_content.UpdateScene(m_mousePosition) && m_d3dImage.PixelWidth > 0 && m_d3dImage.PixelHeight > 0)
            {
                m_d3dImage.AddDirtyRect(new Int32Rect(0, 0, m_d3dImage.PixelWidth, m_d3dImage.PixelHeight));
            }
            m_d3dImage.Unlock();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The image fills whatever room it is given rather than sizing to its surface.
            double w = double.IsInfinity(constraint.Width) ? 0 : constraint.Width;
            // WPF does not accept an infinite size from MeasureOverride, so an unbounded dimension
            // measures as 0.
            double h = double.IsInfinity(constraint.Height) ? 0 : constraint.Height;
            return new Size(w, h);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Takes the whole arranged size, whatever the surface's pixel size is.
            return arrangeSize;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The native view follows every change in the control's size.
            SetContentSize();
        }

        private void SetContentSize()
        {
            // Does nothing without a view, or before layout has given both dimensions at least one
            // unit.
            if (m_content == null || ActualWidth < 1 || ActualHeight < 1)
            {
                return;
            }
            // The native size is in device pixels: at 150% display scaling, a 400 by 300 control
            // calls SetSize(600, 450).
            Point size = ToDevicePixels(new Point(ActualWidth, ActualHeight));
            m_content.SetSize((int)size.X, (int)size.Y);
        }

        private Point ToDevicePixels(Point p)
        {
            PresentationSource source = PresentationSource.FromVisual(this);
            // Before the control has a presentation source there is no device transform, so the
            // point is returned unchanged.
            if (source != null && source.CompositionTarget != null)
            {
                return source.CompositionTarget.TransformToDevice.Transform(p);
            }
            return p;
        }
        #endregion

        #region Mouse
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes keyboard focus, which Focusable = true in the constructor allows.
            Focus();
            m_mouseDownPosition = m_mousePosition = ToDevicePixels(e.GetPosition(this));
            // Raised on every press, even when there is no view.
            MouseButtonClicked?.Invoke(this, EventArgs.Empty);
            if (!IsInSession)
            {
                return;
            }

            // A left click while inspecting elements only picks: it reports the previous and new
            // element numbers, with no navigation and no capture.
            if (e.ChangedButton == MouseButton.Left && m_content.IsInspectingElements)
            {
                int previous = m_selectedElement;
                m_selectedElement = m_content.GetElementAtPoint((int)m_mousePosition.X, (int)m_mousePosition.Y);
                ElementSelected?.Invoke(this, new ValueChangedEventArgs<int>(previous, m_selectedElement));
                return;
            }

            // In tape mode, a left press starts the tape at the press point in layout units, where
            // the adorner draws. It captures the mouse so that moves and the release reach this
            // control.
            if (e.ChangedButton == MouseButton.Left && m_content.MeasuringTapeShown)
            {
                ShowTape(e.GetPosition(this));
                CaptureMouse();
                return;
            }

            // Other presses become view actions. Buttons with no mapping, such as the extra side
            // buttons, are ignored and do not capture.
            MouseButtonActions? action = ToAction(e.ChangedButton, true);
            if (action.HasValue)
            {
                m_content.OnMouseButton(action.Value, (int)m_mousePosition.X, (int)m_mousePosition.Y);
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            m_mousePosition = ToDevicePixels(e.GetPosition(this));
            // The position is always updated for UpdateScene, but moves act only during a capture,
            // that is, after a press started navigation or the tape.
            if (!IsInSession || !IsMouseCaptured)
            {
                return;
            }

            if (m_tapeAdorner != null)
            {
                UpdateTape(e.GetPosition(this));
                return;
            }

            // A middle-button drag with the zoom control shown draws a zoom box from the press
            // point to the current point instead of a plain move.
            if (e.MiddleButton == MouseButtonState.Pressed && m_content.ZoomControlShown)
            {
                m_content.ZoomTracker((int)m_mouseDownPosition.X, (int)m_mouseDownPosition.Y, (int)m_mousePosition.X, (int)m_mousePosition.Y);
                return;
            }

            m_content.OnMouseMove((int)m_mousePosition.X, (int)m_mousePosition.Y);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            m_mousePosition = ToDevicePixels(e.GetPosition(this));
            // The release reaches the view only when no tape was shown; the tape is removed and
            // the capture released in every case.
            if (IsInSession && m_tapeAdorner == null)
            {
                MouseButtonActions? action = ToAction(e.ChangedButton, false);
                if (action.HasValue)
                {
                    m_content.OnMouseButton(action.Value, (int)m_mousePosition.X, (int)m_mousePosition.Y);
                }
            }
            HideTape();
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsInSession)
            {
                // The raw Delta is passed on, positive when the wheel turns away from the user.
                m_content.OnMouseWheel(e.Delta);
            }
        }

        /// <summary>
        /// Maps a button and a press or release to the view's action, or to null for buttons other
        /// than left, right and middle.
        /// </summary>
        private static MouseButtonActions? ToAction(MouseButton button, bool down)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return down ? MouseButtonActions.LeftButtonDown : MouseButtonActions.LeftButtonUp;
                case MouseButton.Right:
                    return down ? MouseButtonActions.RightButtonDown : MouseButtonActions.RightButtonUp;
                case MouseButton.Middle:
                    return down ? MouseButtonActions.MiddleButtonDown : MouseButtonActions.MiddleButtonUp;
            }
            return null;
        }
        #endregion

        #region Measuring tape
        private void ShowTape(Point start)
        {
            // Without an adorner layer no tape is created, so m_tapeAdorner stays null and later
            // moves are treated as navigation.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            m_tapeAdorner = new MeasuringTapeAdorner(this);
            MeasuringTapeControl tape = m_tapeAdorner.GetMeasuringTape();
            tape.DarkBackground = IsDarkBackground(m_content.Background);
            // The tape shows the model's distance unit suffix, or no suffix when there is no
            // model.
            tape.Units = Model == null ? string.Empty : Model.GetDistanceDimensionSuffix();
            // Starts as a zero-length tape at the press point.
            tape.ScreenPoint1 = start;
            tape.ScreenPoint2 = start;
            tape.WorldDistance = 0.0;
            layer.Add(m_tapeAdorner);
        }

        private void UpdateTape(Point end)
        {
            MeasuringTapeControl tape = m_tapeAdorner.GetMeasuringTape();
            tape.ScreenPoint2 = end;
            // The tape keeps its ends in layout units for drawing, while the native distance query
            // takes device pixels, so both ends are converted here.
            Point p1 = ToDevicePixels(tape.ScreenPoint1);
            Point p2 = ToDevicePixels(end);
            tape.WorldDistance = DynDispInterop.SafeDistanceBetweenTwoScreenPoints(m_content.GetModelViewId(),
                (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
        }

        /// <summary>
        /// Does nothing when no tape is shown, which matters because OnMouseUp calls it on every
        /// release.
        /// </summary>
        private void HideTape()
        {
            if (m_tapeAdorner == null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                layer.Remove(m_tapeAdorner);
            }
            m_tapeAdorner = null;
        }

        private static bool IsDarkBackground(BackgroundTypes background)
        {
            // Every background other than White, LightBlue and Grey counts as dark, so a
            // background type added later is treated as dark.
            return background != BackgroundTypes.White && background != BackgroundTypes.LightBlue && background != BackgroundTypes.Grey;
        }
        #endregion
    }
}
