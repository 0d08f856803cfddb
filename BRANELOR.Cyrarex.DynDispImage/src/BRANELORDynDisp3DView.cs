/*
 * Wraps one native 3D view of a model, known by an integer view id, as a WPF DependencyObject so
 * the UI can bind display toggles, colouring and camera actions to it. Each dependency property's
 * change callback forwards the new value to the native view through DynDispInterop, and most of
 * them also write it to the user settings and save. Construction creates the native view, pushes
 * the stored settings to it and fetches its render surface pointer. Replacing that pointer during
 * resizes and device resets is announced through the ScenePointerChanging and ScenePointerChanged
 * events. UpdateScene sends element force data from the value source before rendering, but only
 * when flags cleared by database and colouring changes say it is stale, and DeleteView undoes the
 * constructor's subscriptions and deletes the native view.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using BRANELOR.Cyrarex.DynDispImage.Properties;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// As a DependencyObject it has thread affinity, so WPF throws if its dependency properties are
    /// read or set from a thread other than the one owning Dispatcher; that is why SetViewHandle
    /// and LoadSettings route their work through ThreadingUtil.Run on that dispatcher.
    /// </summary>
    public class BRANELORDynDisp3DView : DependencyObject
    {
        /// <summary>
        /// Model the native view is created from. When it is null, or its ModelId is -1, no native
        /// view is created, the view id stays -1 and ModelId returns -1. GetNodeLabels and
        /// GetElementLabels dereference it without a null check.
        /// </summary>
        private BRANELORDynDispModel m_model;

        /// <summary>
        /// Last width pushed by Width or SetSize. It starts at 0, and ChangeDefaultView replaces a
        /// non-positive size with 640 when it creates the native view.
        /// </summary>
        private int m_width;

        /// <summary>
        /// Last height pushed by Height or SetSize, with the same 0 start and 640 fallback as the
        /// width.
        /// </summary>
        private int m_height;

        /// <summary>
        /// Optional source of element force data. The constructor subscribes to its three database
        /// events and DeleteView unsubscribes from them. When it is null, both force-sending
        /// methods return without sending anything or setting their flags.
        /// </summary>
        private IElementValueSource m_modelForceValueStore;

        /// <summary>
        /// Backing delegate for ScenePointerChanging, raised only inside SetViewHandle on the
        /// dispatcher, before the surface pointer is replaced.
        /// </summary>
        private EventHandler m_scenePointerChanging;

        /// <summary>
        /// Backing delegate for ScenePointerChanged, raised only inside SetViewHandle, after the
        /// new surface pointer is stored.
        /// </summary>
        private EventHandler m_scenePointerChanged;

        /// <summary>
        /// Native render surface pointer. It is IntPtr.Zero when no view exists, briefly while
        /// InvalidateSize resizes the view, and between OnStartDeviceReset and OnEndDeviceReset.
        /// </summary>
        private IntPtr m_surfaceHandle;

        /// <summary>
        /// False until SendModelForceValues has sent the force descriptions, units and ranges.
        /// OnDatabaseChanging, OnDatabaseChanged and OnElementColouringChanged clear it, but a
        /// frame change does not.
        /// </summary>
        private bool m_modelForceValuesSent;

        /// <summary>
        /// False until SendModelForceRanges has sent the per-element force values. Every database
        /// event, including a frame change, clears it, and so does any colouring change.
        /// </summary>
        private bool m_modelForceRangesSent;

        /// <summary>
        /// Native view id that most DynDispInterop calls here receive. It is -1 when
        /// ChangeDefaultView could not create a view.
        /// </summary>
        private int m_handle;

        /// <summary>
        /// Keeps FindModelItem from opening a second dialog. Within this class only the constructor
        /// resets it, so it stays true after an opening until something calls
        /// SetFindDialogOpen(false).
        /// </summary>
        private bool m_findNodeElementDialogOpen;

        internal IntPtr GetViewHandle()
        {
            return m_surfaceHandle;
        }

        /// <summary>
        /// Replaces the surface pointer and notifies listeners, doing nothing when the value is
        /// unchanged. The equality test runs on the calling thread, while the swap and both events
        /// run through ThreadingUtil.Run on the view's dispatcher.
        /// </summary>
        private void SetViewHandle(IntPtr value)
        {
            if (m_surfaceHandle == value)
            {
                return;
            }
            // Order matters here: ScenePointerChanging handlers still see the old pointer through
            // GetViewHandle, and ScenePointerChanged handlers see the new one.
            ThreadingUtil.Run(this.Dispatcher, delegate
            {
                if (this.m_scenePointerChanging != null)
                {
                    this.m_scenePointerChanging(this, EventArgs.Empty);
                }
                this.m_surfaceHandle = value;
                if (this.m_scenePointerChanged != null)
                {
                    this.m_scenePointerChanged(this, EventArgs.Empty);
                }
            });
        }

        internal bool IsFindDialogOpen()
        {
            return m_findNodeElementDialogOpen;
        }

        internal void SetFindDialogOpen(bool value)
        {
            m_findNodeElementDialogOpen = value;
        }

        internal int GetModelViewId()
        {
            return m_handle;
        }

        private void SetModelViewId(int value)
        {
            m_handle = value;
        }

        // Polygons
        public static readonly DependencyProperty PolygonsShownProperty =
            DependencyProperty.Register("PolygonsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPolygonsChanged)));

        /// <summary>
        /// Like the other bool toggles whose metadata gives no default, this starts as false. WPF
        /// invokes the change callback only when the effective value actually changes, so assigning
        /// the current value sends nothing to the native view and saves nothing.
        /// </summary>
        public bool PolygonsShown
        {
            get { return (bool)GetValue(PolygonsShownProperty); }
            set { SetValue(PolygonsShownProperty, value); }
        }

        // Node Numbers
        public static readonly DependencyProperty NodeNumbersShownProperty =
            DependencyProperty.Register("NodeNumbersShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnNodeNumbersChanged)));

        public bool NodeNumbersShown
        {
            get { return (bool)GetValue(NodeNumbersShownProperty); }
            set { SetValue(NodeNumbersShownProperty, value); }
        }

        // Node Data
        public static readonly DependencyProperty NodeDataShownProperty =
            DependencyProperty.Register("NodeDataShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnNodeDataChanged)));

        public bool NodeDataShown
        {
            get { return (bool)GetValue(NodeDataShownProperty); }
            set { SetValue(NodeDataShownProperty, value); }
        }

        // Node Labels
        public static readonly DependencyProperty NodeLabelsShownProperty =
            DependencyProperty.Register("NodeLabelsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnNodeLabelsChanged)));

        public bool NodeLabelsShown
        {
            get { return (bool)GetValue(NodeLabelsShownProperty); }
            set { SetValue(NodeLabelsShownProperty, value); }
        }

        // Element Labels
        public static readonly DependencyProperty ElementLabelsShownProperty =
            DependencyProperty.Register("ElementLabelsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnElementLabelsChanged)));

        public bool ElementLabelsShown
        {
            get { return (bool)GetValue(ElementLabelsShownProperty); }
            set { SetValue(ElementLabelsShownProperty, value); }
        }

        // Element Numbers
        public static readonly DependencyProperty ElementNumbersShownProperty =
            DependencyProperty.Register("ElementNumbersShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnElementNumbersChanged)));

        public bool ElementNumbersShown
        {
            get { return (bool)GetValue(ElementNumbersShownProperty); }
            set { SetValue(ElementNumbersShownProperty, value); }
        }

        // Panel Numbers
        public static readonly DependencyProperty PanelNumbersShownProperty =
            DependencyProperty.Register("PanelNumbersShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPanelNumbersChanged)));

        public bool PanelNumbersShown
        {
            get { return (bool)GetValue(PanelNumbersShownProperty); }
            set { SetValue(PanelNumbersShownProperty, value); }
        }

        // Show Overlapped Labels
        public static readonly DependencyProperty ShowOverlappedLabelsProperty =
            DependencyProperty.Register("ShowOverlappedLabels",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnOverlappedLabelsChanged)));

        public bool ShowOverlappedLabels
        {
            get { return (bool)GetValue(ShowOverlappedLabelsProperty); }
            set { SetValue(ShowOverlappedLabelsProperty, value); }
        }

        // Panels
        public static readonly DependencyProperty PanelsShownProperty =
            DependencyProperty.Register("PanelsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPanelsChanged)));

        public bool PanelsShown
        {
            get { return (bool)GetValue(PanelsShownProperty); }
            set { SetValue(PanelsShownProperty, value); }
        }

        // Estimated Wave
        public static readonly DependencyProperty EstimatedWaveShownProperty =
            DependencyProperty.Register("EstimatedWaveShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnEstimatedWaveChanged)));

        public bool EstimatedWaveShown
        {
            get { return (bool)GetValue(EstimatedWaveShownProperty); }
            set { SetValue(EstimatedWaveShownProperty, value); }
        }

        // Textures
        public static readonly DependencyProperty TexturesShownProperty =
            DependencyProperty.Register("TexturesShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnTexturesChanged)));

        public bool TexturesShown
        {
            get { return (bool)GetValue(TexturesShownProperty); }
            set { SetValue(TexturesShownProperty, value); }
        }

        // Vessel Orientation
        public static readonly DependencyProperty VesselOrientationShownProperty =
            DependencyProperty.Register("VesselOrientationShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnVesselOrientationChanged)));

        public bool VesselOrientationShown
        {
            get { return (bool)GetValue(VesselOrientationShownProperty); }
            set { SetValue(VesselOrientationShownProperty, value); }
        }

        // Vessel Reference Point
        public static readonly DependencyProperty VesselReferencePointShownProperty =
            DependencyProperty.Register("VesselReferencePointShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnVesselReferencePointChanged)));

        public bool VesselReferencePointShown
        {
            get { return (bool)GetValue(VesselReferencePointShownProperty); }
            set { SetValue(VesselReferencePointShownProperty, value); }
        }

        // Wave Direction
        public static readonly DependencyProperty WaveDirectionShownProperty =
            DependencyProperty.Register("WaveDirectionShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnWaveDirectionChanged)));

        public bool WaveDirectionShown
        {
            get { return (bool)GetValue(WaveDirectionShownProperty); }
            set { SetValue(WaveDirectionShownProperty, value); }
        }

        // Point Masses
        public static readonly DependencyProperty PointMassesShownProperty =
            DependencyProperty.Register("PointMassesShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPointMassesChanged)));

        public bool PointMassesShown
        {
            get { return (bool)GetValue(PointMassesShownProperty); }
            set { SetValue(PointMassesShownProperty, value); }
        }

        // Point Loads
        public static readonly DependencyProperty PointLoadsShownProperty =
            DependencyProperty.Register("PointLoadsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPointLoadsChanged)));

        public bool PointLoadsShown
        {
            get { return (bool)GetValue(PointLoadsShownProperty); }
            set { SetValue(PointLoadsShownProperty, value); }
        }

        // Boundary conditions
        public static readonly DependencyProperty BoundaryConditionsShownProperty =
            DependencyProperty.Register("BoundaryConditionsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnBoundaryConditionChanged)));

        public bool BoundaryConditionsShown
        {
            get { return (bool)GetValue(BoundaryConditionsShownProperty); }
            set { SetValue(BoundaryConditionsShownProperty, value); }
        }

        // Seabed
        public static readonly DependencyProperty SeabedShownProperty =
            DependencyProperty.Register("SeabedShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnSeabedChanged)));

        public bool SeabedShown
        {
            get { return (bool)GetValue(SeabedShownProperty); }
            set { SetValue(SeabedShownProperty, value); }
        }

        // Wave surface
        public static readonly DependencyProperty WaveSurfaceShownProperty =
            DependencyProperty.Register("WaveSurfaceShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnWaveSurfaceChanged)));

        public bool WaveSurfaceShown
        {
            get { return (bool)GetValue(WaveSurfaceShownProperty); }
            set { SetValue(WaveSurfaceShownProperty, value); }
        }

        // Current
        public static readonly DependencyProperty CurrentShownProperty =
            DependencyProperty.Register("CurrentShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnCurrentChanged)));

        public bool CurrentShown
        {
            get { return (bool)GetValue(CurrentShownProperty); }
            set { SetValue(CurrentShownProperty, value); }
        }

        // Perspective
        public static readonly DependencyProperty PerspectiveShownProperty =
            DependencyProperty.Register("PerspectiveShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPerspectiveChanged)));

        /// <summary>
        /// Turning perspective on also turns MeasuringTapeShown off; see OnPerspectiveChanged.
        /// </summary>
        public bool PerspectiveShown
        {
            get { return (bool)GetValue(PerspectiveShownProperty); }
            set { SetValue(PerspectiveShownProperty, value); }
        }

        // Highlight
        public static readonly DependencyProperty HighlightShownProperty =
            DependencyProperty.Register("HighlightShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnHighlightChanged)));

        public bool HighlightShown
        {
            get { return (bool)GetValue(HighlightShownProperty); }
            set { SetValue(HighlightShownProperty, value); }
        }

        // Zoom control
        public static readonly DependencyProperty ZoomControlShownProperty =
            DependencyProperty.Register("ZoomControlShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnZoomControlChanged)));

        /// <summary>
        /// Its callback forwards the value to the native view through SafeSetZoomControl. The value
        /// is not written to Settings, and neither LoadSettings nor BindViewOptions sets it, so it
        /// keeps whatever was last assigned.
        /// </summary>
        public bool ZoomControlShown
        {
            get { return (bool)GetValue(ZoomControlShownProperty); }
            set { SetValue(ZoomControlShownProperty, value); }
        }

        // Measuring tape shown
        public static readonly DependencyProperty MeasuringTapeShownProperty =
            DependencyProperty.Register("MeasuringTapeShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(false, new PropertyChangedCallback(OnMeasurementToolsShownChanged)));

        /// <summary>
        /// Mutually exclusive with IsInspectingElements: turning either one on turns the other off.
        /// Neither value is sent to the native view or saved by the code here; both exist only on
        /// this object for binding.
        /// </summary>
        public bool MeasuringTapeShown
        {
            get { return (bool)GetValue(MeasuringTapeShownProperty); }
            set { SetValue(MeasuringTapeShownProperty, value); }
        }

        // Measurement mode shown
        public static readonly DependencyProperty IsInspectingElementsProperty =
            DependencyProperty.Register("IsInspectingElements",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(false, new PropertyChangedCallback(OnInspectionLockChanging)));

        /// <summary>
        /// Counterpart of MeasuringTapeShown; its callback clears the tape when this becomes true.
        /// </summary>
        public bool IsInspectingElements
        {
            get { return (bool)GetValue(IsInspectingElementsProperty); }
            set { SetValue(IsInspectingElementsProperty, value); }
        }

        // Element set visibility
        public static readonly DependencyProperty ElementSetsShownProperty =
            DependencyProperty.Register("ElementSetsShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnElementSetsChanged)));

        public bool ElementSetsShown
        {
            get { return (bool)GetValue(ElementSetsShownProperty); }
            set { SetValue(ElementSetsShownProperty, value); }
        }

        // Axes
        public static readonly DependencyProperty AxesProperty =
            DependencyProperty.Register("AxesShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(true, new PropertyChangedCallback(OnAxesChanged)));

        /// <summary>
        /// Registered under the name "AxesShown" even though the field is called AxesProperty.
        /// Bindings use the registered name. Defaults to true.
        /// </summary>
        public bool AxesShown
        {
            get { return (bool)GetValue(AxesProperty); }
            set { SetValue(AxesProperty, value); }
        }

        // Guide lines
        public static readonly DependencyProperty GuidesShownProperty =
            DependencyProperty.Register("GuidesShown",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(true, new PropertyChangedCallback(OnGuidesChanged)));

        /// <summary>
        /// Defaults to true, like AxesShown. Its change is sent as ViewOptions.ShowGuides and
        /// saved.
        /// </summary>
        public bool GuidesShown
        {
            get { return (bool)GetValue(GuidesShownProperty); }
            set { SetValue(GuidesShownProperty, value); }
        }

        // Rotation angle
        public static readonly DependencyProperty RotationAngleProperty =
            DependencyProperty.Register("RotationAngle",
                typeof(float),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnRotationAngleChanged)));

        /// <summary>
        /// Defaults to 0 because the metadata gives no default. Changes go through
        /// SafeSetRotationAngle rather than the view-option flag call, and are saved.
        /// </summary>
        public float RotationAngle
        {
            get { return (float)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        // Background
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background",
                typeof(BackgroundTypes),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(new PropertyChangedCallback(OnBackgroundChanged)));

        /// <summary>
        /// Defaults to the enum's zero value. It travels as an int in BRANELORDynDispProps, so
        /// BindViewOptions and LoadSettings cast between the two.
        /// </summary>
        public BackgroundTypes Background
        {
            get { return (BackgroundTypes)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        // Element width factor
        public static readonly DependencyProperty ElementWidthFactorProperty =
            DependencyProperty.Register("ElementWidthFactor",
                typeof(float),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(1.0f, new PropertyChangedCallback(OnElementWidthChanged), new CoerceValueCallback(OnElementWidthCoerced)));

        /// <summary>
        /// Defaults to 1.0. OnElementWidthCoerced forces the value to be positive before
        /// OnElementWidthChanged sees it.
        /// </summary>
        public float ElementWidthFactor
        {
            get { return (float)GetValue(ElementWidthFactorProperty); }
            set { SetValue(ElementWidthFactorProperty, value); }
        }

        // Element colouring options
        public static readonly DependencyProperty ElementColourChoiceProperty =
            DependencyProperty.Register("ElementColourChoice",
                typeof(ElementColourChoice),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(ElementColourChoice.standard, new PropertyChangedCallback(OnElementColouringChanged)));

        /// <summary>
        /// Defaults to standard. This property and the next four (AutoForceRanges, ForceRangeMin,
        /// ForceRangeMax, AbsoluteForceValues) share OnElementColouringChanged. A change to any one
        /// resends all five together and marks the force data as unsent. None of the five is
        /// written back to Settings by that callback.
        /// </summary>
        public ElementColourChoice ElementColourChoice
        {
            get { return (ElementColourChoice)GetValue(ElementColourChoiceProperty); }
            set { SetValue(ElementColourChoiceProperty, value); }
        }

        /// <summary>
        /// Defaults to true. It goes to the native view alongside the min/max pair, so the manual
        /// range values are still sent while it is on.
        /// </summary>
        public static readonly DependencyProperty AutoForceRangesProperty =
            DependencyProperty.Register("AutoForceRanges",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(true, new PropertyChangedCallback(OnElementColouringChanged)));

        public bool AutoForceRanges
        {
            get { return (bool)GetValue(AutoForceRangesProperty); }
            set { SetValue(AutoForceRangesProperty, value); }
        }

        /// <summary>
        /// Lower end of the manual force range, defaulting to 0. It is not checked against
        /// ForceRangeMax here.
        /// </summary>
        public static readonly DependencyProperty ForceRangeMinProperty =
            DependencyProperty.Register("ForceRangeMin",
                typeof(float),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(0f, new PropertyChangedCallback(OnElementColouringChanged)));

        public float ForceRangeMin
        {
            get { return (float)GetValue(ForceRangeMinProperty); }
            set { SetValue(ForceRangeMinProperty, value); }
        }

        /// <summary>
        /// Upper end of the manual force range, defaulting to 1.0.
        /// </summary>
        public static readonly DependencyProperty ForceRangeMaxProperty =
            DependencyProperty.Register("ForceRangeMax",
                typeof(float),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(1.0f, new PropertyChangedCallback(OnElementColouringChanged)));

        public float ForceRangeMax
        {
            get { return (float)GetValue(ForceRangeMaxProperty); }
            set { SetValue(ForceRangeMaxProperty, value); }
        }

        /// <summary>
        /// Defaults to standard. Its own callback sends only the palette: it neither clears the
        /// force-sent flags nor saves to Settings, although LoadSettings reads it from Settings.
        /// </summary>
        public static readonly DependencyProperty HeatmapPaletteProperty =
            DependencyProperty.Register("HeatmapPalette",
                typeof(HeatmapPalettes),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(HeatmapPalettes.standard, new PropertyChangedCallback(OnHeatmapChanged)));

        public HeatmapPalettes HeatmapPalette
        {
            get { return (HeatmapPalettes)GetValue(HeatmapPaletteProperty); }
            set { SetValue(HeatmapPaletteProperty, value); }
        }

        /// <summary>
        /// Defaults to false. Settings holds no value for it, so LoadSettings copies the current
        /// property value into the struct.
        /// </summary>
        public static readonly DependencyProperty AbsoluteForceValuesProperty =
            DependencyProperty.Register("AbsoluteForceValues",
                typeof(bool),
                typeof(BRANELORDynDisp3DView),
                new UIPropertyMetadata(false, new PropertyChangedCallback(OnElementColouringChanged)));

        public bool AbsoluteForceValues
        {
            get { return (bool)GetValue(AbsoluteForceValuesProperty); }
            set { SetValue(AbsoluteForceValuesProperty, value); }
        }

        /// <summary>
        /// Gets the native view_t's model id.
        /// </summary>
        public int ModelId
        {
            get
            {
                // Reads through to the model, so it reports -1 both without a model and for a
                // model whose own id is -1.
                return m_model == null ? -1 : m_model.ModelId;
            }
        }

        /// <summary>
        /// With no model and no value source, ChangeDefaultView sets the view id to -1 and the
        /// pointer to zero. No native view exists, but the device-reset events are still
        /// subscribed.
        /// </summary>
        public BRANELORDynDisp3DView() : this(null, null) { }

        /// <summary>
        /// The order of assignments matters: m_model must be set before ChangeDefaultView runs, and
        /// Width/Height are still 0 at that point, so the native view is first created at 640 by
        /// 640.
        /// </summary>
        public BRANELORDynDisp3DView(BRANELORDynDispModel model, IElementValueSource elemValueSource, ViewTypes defaultView = ViewTypes.View3D)
        {
            m_model = model;

            // The value source's events keep the force-sent flags in step with its data.
            // DeleteView removes these handlers.
            m_modelForceValueStore = elemValueSource;
            if (m_modelForceValueStore != null)
            {
                m_modelForceValueStore.DatabaseChanging += OnDatabaseChanging;
                m_modelForceValueStore.DatabaseChanged += OnDatabaseChanged;
                m_modelForceValueStore.DatabaseFrameChanged += OnDatabaseFrameChanged;
            }

            // Starting both flags false makes the first UpdateScene send all force data before
            // rendering.
            m_modelForceValuesSent = false;
            m_modelForceRangesSent = false;

            ChangeDefaultView(defaultView);

            // These are static events, so they keep this view reachable and receiving reset
            // notifications until DeleteView unsubscribes them.
            BRANELORDynDisp3DSystem.StartDeviceReset += OnStartDeviceReset;
            BRANELORDynDisp3DSystem.EndDeviceReset += OnEndDeviceReset;

            m_findNodeElementDialogOpen = false;
        }

        /// <summary>
        /// A new value resizes the native view at once through InvalidateSize. Setting Width and
        /// then Height therefore resizes twice; SetSize changes both in one step.
        /// </summary>
        public int Width
        {
            get
            {
                return m_width;
            }
            set
            {
                if (m_width == value)
                {
                    return;
                }
                m_width = value;
                InvalidateSize();
            }
        }

        /// <summary>
        /// Same behaviour as Width: only a changed value triggers InvalidateSize.
        /// </summary>
        public int Height
        {
            get
            {
                return m_height;
            }
            set
            {
                if (m_height == value)
                {
                    return;
                }
                m_height = value;
                InvalidateSize();
            }
        }

        public IElementValueSource ModelForceValueStore
        {
            get
            {
                return this.m_modelForceValueStore;
            }
        }

        /// <summary>
        /// Raised on the dispatcher before the surface pointer is replaced, while GetViewHandle
        /// still returns the old pointer.
        /// </summary>
        public event EventHandler ScenePointerChanging
        {
            add
            {
                this.m_scenePointerChanging += value;
            }
            remove
            {
                this.m_scenePointerChanging -= value;
            }
        }

        /// <summary>
        /// Raised on the dispatcher after the new surface pointer is stored. The new pointer can be
        /// IntPtr.Zero.
        /// </summary>
        public event EventHandler ScenePointerChanged
        {
            add
            {
                this.m_scenePointerChanged += value;
            }
            remove
            {
                this.m_scenePointerChanged -= value;
            }
        }

        /// <summary>
        /// Tears down in a fixed order. It first zeroes the pointer so listeners drop the surface,
        /// then removes the value-source and device-reset handlers, then deletes the native view by
        /// id and returns the result of that deletion.
        /// </summary>
        public bool DeleteView()
        {
            SetViewHandle(IntPtr.Zero);
            if (m_modelForceValueStore != null)
            {
                m_modelForceValueStore.DatabaseChanging -= OnDatabaseChanging;
                m_modelForceValueStore.DatabaseChanged -= OnDatabaseChanged;
                m_modelForceValueStore.DatabaseFrameChanged -= OnDatabaseFrameChanged;
            }

            BRANELORDynDisp3DSystem.StartDeviceReset -= OnStartDeviceReset;
            BRANELORDynDisp3DSystem.EndDeviceReset -= OnEndDeviceReset;
            return DynDispInterop.SafeDeleteView(GetModelViewId());
        }

        /// <summary>
        /// Every bool display-toggle callback has this shape: it ignores objects that are not
        /// views, sends the new value as one ViewOptions flag for this view id, stores it in
        /// Settings and saves. Because it fires on each effective change, BindViewOptions and
        /// LoadSettings trigger it as well.
        /// </summary>
        private static void OnPolygonsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as BRANELORDynDisp3DView;
            if (view == null)
            {
                return;
            }

            // The value is read back from the property rather than from e.NewValue; inside the
            // callback the two are the same.
            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowPolygons, view.PolygonsShown);
            Settings.Default.PolygonsShown = view.PolygonsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnNodeNumbersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as BRANELORDynDisp3DView;
            if (view == null)
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowNodeNumbers, view.NodeNumbersShown);
            Settings.Default.NodeNumbersShown = view.NodeNumbersShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnNodeDataChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as BRANELORDynDisp3DView;
            if (view == null)
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowNodeData, view.NodeDataShown);
            Settings.Default.NodeDataShown = view.NodeDataShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnNodeLabelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowNodeLabels, view.NodeLabelsShown);
            Settings.Default.NodeLabelShown = view.NodeLabelsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnElementLabelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowElementLabels, view.ElementLabelsShown);
            Settings.Default.ElementLabelShown = view.ElementLabelsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnElementNumbersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowElementNumbers, view.ElementNumbersShown);
            Settings.Default.ElementNumbersShown = view.ElementNumbersShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnPanelNumbersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowPanelNumbers, view.PanelNumbersShown);
            Settings.Default.PanelNumbersShown = view.PanelNumbersShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnOverlappedLabelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowOverlappedLabels, view.ShowOverlappedLabels);
            Settings.Default.ShowOverlappedLabels = view.ShowOverlappedLabels;
            SettingsSaver.SaveSettings();
        }

        private static void OnPanelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowPanels, view.PanelsShown);
            Settings.Default.PanelsShown = view.PanelsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnEstimatedWaveChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowEstimatedWave, view.EstimatedWaveShown);
            Settings.Default.EstimatedWaveShown = view.EstimatedWaveShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnTexturesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowTextures, view.TexturesShown);
            Settings.Default.TexturesShown = view.TexturesShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnVesselOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowVesselOrientation, view.VesselOrientationShown);
            Settings.Default.VesselOrientationShown = view.VesselOrientationShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnVesselReferencePointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowVesselReferencePoint, view.VesselReferencePointShown);
            Settings.Default.VesselReferencePointShown = view.VesselReferencePointShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnWaveDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowWaveDirection, view.WaveDirectionShown);
            Settings.Default.WaveDirectionShown = view.WaveDirectionShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnPointMassesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowPointMasses, view.PointMassesShown);
            Settings.Default.PointMassesShown = view.PointMassesShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnPointLoadsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowPointLoads, view.PointLoadsShown);
            Settings.Default.PointLoadsShown = view.PointLoadsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnBoundaryConditionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowBoundaryConditions, view.BoundaryConditionsShown);
            Settings.Default.BoundaryConditionsShown = view.BoundaryConditionsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnSeabedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowSeabed, view.SeabedShown);
            Settings.Default.SeabedShown = view.SeabedShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnWaveSurfaceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowWaveSurface, view.WaveSurfaceShown);
            Settings.Default.WaveSurfaceShown = view.WaveSurfaceShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnCurrentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowCurrent, view.CurrentShown);
            Settings.Default.CurrentShown = view.CurrentShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnPerspectiveChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if(!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowPerspective, view.PerspectiveShown);
            Settings.Default.PerspectiveShown = view.PerspectiveShown;
            SettingsSaver.SaveSettings();

            // After sending and saving the perspective flag, turning perspective on clears the
            // measuring tape, whose own callback then has nothing more to do because the tape is
            // now false.
            if(view.PerspectiveShown)
            {
                view.MeasuringTapeShown = false;
            }
        }

        private static void OnHighlightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowHighlight, view.HighlightShown);
            Settings.Default.HighlightShown = view.HighlightShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnZoomControlChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Only forwarded to the native view, not saved; see ZoomControlShown.
            DynDispInterop.SafeSetZoomControl(view.GetModelViewId(), view.ZoomControlShown);
        }
        /// <summary>
        /// Enforces one half of the rule that the tape and inspection mode cannot both be on.
        /// </summary>
        private static void OnMeasurementToolsShownChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Only the transition to true acts. Setting IsInspectingElements to false runs
            // OnInspectionLockChanging with false, which does nothing, so the two callbacks do not
            // loop.
            if (view.MeasuringTapeShown)
            {
                view.IsInspectingElements = false;
            }
        }

        /// <summary>
        /// The other half of the mutual exclusion with MeasuringTapeShown.
        /// </summary>
        private static void OnInspectionLockChanging(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Clearing the tape here re-enters OnMeasurementToolsShownChanged with false, which
            // returns without changing anything.
            if (view.IsInspectingElements)
            {
                view.MeasuringTapeShown = false;
            }
        }

        private static void OnRotationAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Uses the dedicated rotation call instead of a view-option flag, then saves the
            // angle.
            DynDispInterop.SafeSetRotationAngle(view.GetModelViewId(), view.RotationAngle);
            Settings.Default.RotationAngle = view.RotationAngle;
            SettingsSaver.SaveSettings();
        }

        private static void OnBackgroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Passes the enum value to the native view and saves it.
            DynDispInterop.SafeSetBackground(view.GetModelViewId(), view.Background);
            Settings.Default.Background = view.Background;
            SettingsSaver.SaveSettings();
        }

        private static void OnAxesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowAxes, view.AxesShown);
            Settings.Default.AxesShown = view.AxesShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnGuidesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowGuides, view.GuidesShown);
            Settings.Default.GuidesShown = view.GuidesShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnElementSetsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            DynDispInterop.SafeSetViewOption(view.GetModelViewId(), ViewOptions.ShowElementSets, view.ElementSetsShown);
            Settings.Default.ElementSetsShown = view.ElementSetsShown;
            SettingsSaver.SaveSettings();
        }

        private static void OnElementWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Receives the already coerced value, so the native view and Settings never get a
            // non-positive width factor from this path.
            DynDispInterop.SafeSetElementWidthFactor(view.GetModelViewId(), view.ElementWidthFactor);
            Settings.Default.ElementWidthFactor = view.ElementWidthFactor;
            SettingsSaver.SaveSettings();
        }

        /// <summary>
        /// Keeps only positive floats and replaces anything else with 1.0. For example, 0.5 stays
        /// 0.5, while 0, -2 and NaN all become 1.0, because NaN &gt; 0 is false.
        /// </summary>
        private static object OnElementWidthCoerced(DependencyObject o, Object value)
        {
            if ((value is float) && ((float)value > 0))
            {
                return value;
            }
            return 1.0f;
        }

        private static void OnElementColouringChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // All five colouring inputs are sent together, so changing any single one resends the
            // full current set.
            DynDispInterop.SafeSetElementColourChoice(view.GetModelViewId(),
                view.ElementColourChoice,
                view.AutoForceRanges,
                view.ForceRangeMin,
                view.ForceRangeMax,
                view.AbsoluteForceValues);
            // Clearing both flags makes the next UpdateScene resend the descriptions, units,
            // ranges and values for the new colour choice.
            view.m_modelForceValuesSent = false;
            view.m_modelForceRangesSent = false;
        }

        private static void OnHeatmapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is BRANELORDynDisp3DView view))
            {
                return;
            }

            // Sends only the palette; the force data stays marked as sent.
            DynDispInterop.SafeSetHeatmapPalette(view.GetModelViewId(), view.HeatmapPalette);
        }

        /// <summary>
        /// Pulls the native view's current options into the dependency properties. If the read
        /// fails, the properties are left as they were.
        /// </summary>
        public void SyncPropsToViewOptions()
        {
            var viewOptions = new BRANELORDynDispProps();
            if (!DynDispInterop.SafeGetViewOptions(GetModelViewId(), ref viewOptions))
            {
                return;
            }

            // Binding a changed value runs that property's callback, which pushes the same value
            // back to the native view and, for most options, saves it to Settings.
            BindViewOptions(viewOptions);
        }

        /// <summary>
        /// Copies a native options struct into the dependency properties one by one. Only values
        /// that differ fire callbacks. The int fields are cast to their enums without range checks.
        /// </summary>
        private void BindViewOptions(BRANELORDynDispProps viewOptions)
        {
            this.PolygonsShown = viewOptions.PolygonsShown;
            NodeNumbersShown = viewOptions.NodeNumbersShown;
            NodeDataShown = viewOptions.NodeDataShown;
            NodeLabelsShown = viewOptions.NodeLabelsShown;
            ElementNumbersShown = viewOptions.ElementNumbersShown;
            ElementLabelsShown = viewOptions.ElementLabelsShown;
            ElementSetsShown = viewOptions.ElementSetsShown;
            PanelsShown = viewOptions.PanelsShown;
            EstimatedWaveShown = viewOptions.EstimatedWaveShown;
            PanelNumbersShown = viewOptions.PanelNumbersShown;
            TexturesShown = viewOptions.TexturesShown;
            VesselOrientationShown = viewOptions.VesselOrientationShown;
            VesselReferencePointShown = viewOptions.VesselReferencePointShown;
            WaveDirectionShown = viewOptions.WaveDirectionShown;
            PointMassesShown = viewOptions.PointMassesShown;
            PointLoadsShown = viewOptions.PointLoadsShown;
            BoundaryConditionsShown = viewOptions.BoundaryConditionsShown;
            SeabedShown = viewOptions.SeabedShown;
            WaveSurfaceShown = viewOptions.WaveSurfaceShown;
            CurrentShown = viewOptions.CurrentShown;
            // When this turns perspective on, its callback also clears MeasuringTapeShown.
            PerspectiveShown = viewOptions.PerspectiveShown;
            HighlightShown = viewOptions.HighlightShown;
            AxesShown = viewOptions.AxesShown;
            GuidesShown = viewOptions.GuidesShown;
            RotationAngle = viewOptions.RotationAngle;
            Background = (BackgroundTypes)viewOptions.Background;
            // Goes through OnElementWidthCoerced, so a non-positive value from the struct is
            // stored as 1.0.
            ElementWidthFactor = viewOptions.ElementWidthFactor;
            ElementColourChoice = (ElementColourChoice)viewOptions.ElementColourChoice;
            AutoForceRanges = viewOptions.AutoForceRanges;
            ForceRangeMin = viewOptions.ForceRangeMin;
            ForceRangeMax = viewOptions.ForceRangeMax;
            HeatmapPalette = (HeatmapPalettes)viewOptions.HeatmapPalette;
            AbsoluteForceValues = viewOptions.AbsoluteForceValues;
            ShowOverlappedLabels = viewOptions.OverlappedLabelsShown;
            ElementSetsShown = viewOptions.ElementSetsShown;
        }

        /// <summary>
        /// Restores each option from Settings onto the dependency properties and collects the same
        /// values into an options struct. That struct is then sent to the native view in a single
        /// call.
        /// </summary>
        public void LoadSettings()
        {
            var viewOptions = new BRANELORDynDispProps();
            // viewOptions is a local captured by this delegate, so the assignments made inside it
            // land in the same variable that is later passed by ref to SafeSetViewOptions.
            ThreadingUtil.Run(this.Dispatcher, delegate
            {
                // Each property assignment below fires its change callback when the value differs,
                // so most of them also send their option individually and save Settings again.
                try
                {
                    viewOptions.PolygonsShown = this.PolygonsShown = Settings.Default.PolygonsShown;
                    viewOptions.NodeNumbersShown = this.NodeNumbersShown = Settings.Default.NodeNumbersShown;
                    viewOptions.NodeDataShown = this.NodeDataShown = Settings.Default.NodeDataShown;
                    viewOptions.NodeLabelsShown = this.NodeLabelsShown = Settings.Default.NodeLabelShown;
                    viewOptions.ElementNumbersShown = this.ElementNumbersShown = Settings.Default.ElementNumbersShown;
                    viewOptions.ElementLabelsShown = this.ElementLabelsShown = Settings.Default.ElementLabelShown;
                    viewOptions.ElementSetsShown = this.ElementSetsShown = Settings.Default.ElementSetsShown;
                    viewOptions.PanelsShown = this.PanelsShown = Settings.Default.PanelsShown;
                    viewOptions.EstimatedWaveShown = this.EstimatedWaveShown = Settings.Default.EstimatedWaveShown;
                    viewOptions.PanelNumbersShown = this.PanelNumbersShown = Settings.Default.PanelNumbersShown;
                    viewOptions.TexturesShown = this.TexturesShown = Settings.Default.TexturesShown;
                    viewOptions.VesselOrientationShown = this.VesselOrientationShown = Settings.Default.VesselOrientationShown;
                    viewOptions.VesselReferencePointShown = this.VesselReferencePointShown = Settings.Default.VesselReferencePointShown;
                    viewOptions.WaveDirectionShown = this.WaveDirectionShown = Settings.Default.WaveDirectionShown;
                    viewOptions.PointMassesShown = this.PointMassesShown = Settings.Default.PointMassesShown;
                    viewOptions.PointLoadsShown = this.PointLoadsShown = Settings.Default.PointLoadsShown;
                    viewOptions.BoundaryConditionsShown = this.BoundaryConditionsShown = Settings.Default.BoundaryConditionsShown;
                    viewOptions.SeabedShown = this.SeabedShown = Settings.Default.SeabedShown;
                    viewOptions.WaveSurfaceShown = this.WaveSurfaceShown = Settings.Default.WaveSurfaceShown;
                    viewOptions.CurrentShown = this.CurrentShown = Settings.Default.CurrentShown;
                    viewOptions.PerspectiveShown = this.PerspectiveShown = Settings.Default.PerspectiveShown;
                    viewOptions.HighlightShown = this.HighlightShown = Settings.Default.HighlightShown;
                    // AbsoluteForceValues has no setting; the struct takes the property's current
                    // value, which is its default when first created.
                    viewOptions.AxesShown = this.AxesShown = Settings.Default.AxesShown;
                    viewOptions.GuidesShown = this.GuidesShown = Settings.Default.GuidesShown;
                    viewOptions.RotationAngle = this.RotationAngle = Settings.Default.RotationAngle;
                    // Enum-typed options are set on the property first and then read back as int
                    // for the struct, because the struct stores them as ints.
                    this.Background = Settings.Default.Background;
                    viewOptions.Background = (int)this.Background;
                    viewOptions.ElementWidthFactor = this.ElementWidthFactor = Settings.Default.ElementWidthFactor;
                    this.ElementColourChoice = Settings.Default.ElementColourChoice;
                    viewOptions.ElementColourChoice = (int)this.ElementColourChoice;
                    viewOptions.AutoForceRanges = this.AutoForceRanges = Settings.Default.AutoForceRanges;
                    viewOptions.ForceRangeMin = this.ForceRangeMin = Settings.Default.ForceRangeMin;
                    viewOptions.ForceRangeMax = this.ForceRangeMax = Settings.Default.ForceRangeMax;
                    this.HeatmapPalette = Settings.Default.HeatmapPalette;
                    viewOptions.HeatmapPalette = (int)this.HeatmapPalette;
                    viewOptions.AbsoluteForceValues = this.AbsoluteForceValues;
                    viewOptions.OverlappedLabelsShown = this.ShowOverlappedLabels = Settings.Default.ShowOverlappedLabels;
                }
                catch
                {
                }
            });
            // Sends the whole struct in one call, using the view id set by ChangeDefaultView.
            DynDispInterop.SafeSetViewOptions(GetModelViewId(), ref viewOptions);
        }

        /// <summary>
        /// Creates the native view and its surface, or leaves the view empty when there is no
        /// usable model. The steps run in order: create the view, set its default orientation,
        /// apply that view change, push the saved settings, and finally fetch the surface.
        /// </summary>
        private void ChangeDefaultView(ViewTypes defaultView)
        {
            // Without a model, or with a model whose id is -1, the view id becomes -1 and the
            // pointer zero, and no native calls are made.
            if (m_model == null || m_model.ModelId == -1)
            {
                SetModelViewId(-1);
                SetViewHandle(IntPtr.Zero);
                return;
            }

            // A non-positive size falls back to 640. During construction both sizes are 0, so the
            // view is created at 640 by 640.
            int iWidth = Width > 0 ? Width : 640;
            int iHeight = Height > 0 ? Height : 640;
            // The model returns the new native view id; it can be -1, which is checked below.
            SetModelViewId(m_model.CreateNewModelView(iWidth, iHeight));
            ViewSetWindowSize(defaultView);

            // Applies the requested view type after it is set as the default.
            DynDispInterop.SafeOnViewChange(GetModelViewId(), defaultView);

            // Settings are pushed before the surface is fetched, so the first surface reflects the
            // saved options.
            LoadSettings();

            // A failed creation leaves the pointer at zero rather than asking the native view for
            // a surface.
            if (GetModelViewId() == -1)
            {
                SetViewHandle(IntPtr.Zero);
                return;
            }

            SetViewHandle(DynDispInterop.SafeGet3D3Surface(GetModelViewId()));
        }

        /// <summary>
        /// Returns a managed copy of the current view as a 32-bit ARGB bitmap, or null if there is
        /// no view or either native call fails. The caller owns the returned bitmap.
        /// </summary>
        public Bitmap GetSurfaceBitmap()
        {
            if (GetModelViewId() == -1)
            {
                return null;
            }

            int iBitmap = 0;
            int bpp = 0;
            int width = 0, height = 0;
            // The first call passes a size of 0 and a null buffer, and only fills in the required
            // byte count, the bits per pixel, the width and the height.
            if (!DynDispInterop.SafeGetScreenShotA8R8G8B8(GetModelViewId(), 0, IntPtr.Zero, ref iBitmap, ref bpp, ref width, ref height))
            {
                return null;
            }

            // Unmanaged buffer of exactly the reported size; every return path below frees it.
            var bmpHandle = Marshal.AllocHGlobal(iBitmap);

            // The second call fills the buffer and may update the size outputs again.
            if (!DynDispInterop.SafeGetScreenShotA8R8G8B8(GetModelViewId(), iBitmap, bmpHandle, ref iBitmap, ref bpp, ref width, ref height))
            {
                Marshal.FreeHGlobal(bmpHandle);
                return null;
            }

            // Wraps the unmanaged pixels without copying them. The stride is width times bits per
            // pixel divided by 8; for example, 800 pixels at 32 bpp gives 3200 bytes per row.
            var bmp = new Bitmap(width, height, width * bpp / 8, System.Drawing.Imaging.PixelFormat.Format32bppArgb, bmpHandle);
            // Because the wrapping bitmap reads the buffer in place, its pixels are drawn into an
            // independent bitmap of the same size, format and resolution before the buffer is
            // freed.
            var cloneBmp = new Bitmap(width, height, bmp.PixelFormat);
            cloneBmp.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            using (Graphics g = Graphics.FromImage(cloneBmp))
            {
                g.DrawImageUnscaled(bmp, 0, 0, width, height);
            }

            // The wrapping bitmap is disposed before the buffer it points into is released.
            bmp.Dispose();
            Marshal.FreeHGlobal(bmpHandle);

            return cloneBmp;
        }

        /// <summary>
        /// Opens the find dialog at the mouse position unless one has already been opened. The flag
        /// is set before the popup opens, and this class does not clear it again.
        /// </summary>
        public void FindModelItem()
        {
            if(IsFindDialogOpen())
            {
                return;
            }

            SetFindDialogOpen(true);
            var popup = new FindNodeElementDialog(this);
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            // Offsets the popup 8 pixels upward from its mouse placement.
            popup.VerticalOffset = -8;
            popup.IsOpen = true;
        }

        /// <summary>
        /// Changes the camera to a preset view type and then reads the resulting options back into
        /// the dependency properties.
        /// </summary>
        public void OnViewChange(ViewTypes viewType)
        {
            // view type
            DynDispInterop.SafeOnViewChange(GetModelViewId(), viewType);
            // The read-back fires callbacks for any options the native view changed, and those
            // callbacks save them to Settings.
            this.SyncPropsToViewOptions();
        }

        /// <summary>
        /// Applies one rotation step. Unlike OnViewChange, it does not sync the dependency
        /// properties afterwards.
        /// </summary>
        public void OnRotate(RotationTypes rotType)
        {
            // rotation
            DynDispInterop.SafeOnRotate(GetModelViewId(), rotType);
        }

        /// <summary>
        /// Updates the Scene with the mouse position at the origin
        /// </summary>
        public bool UpdateScene()
        {
            // Renders with the mouse position taken as (0, 0).
            return this.UpdateScene(new System.Windows.Point(0, 0));
        }

        /// <summary>
        /// Updates the Scene with the given mouse position
        /// </summary>
        public bool UpdateScene(System.Windows.Point mousePos)
        {
            // Sends any stale force data and then renders. It returns whether the scene was
            // updated, or false after a lost device, in which case a device reset is started.
            bool bDeviceLost = false, bSceneUpdated = false;

            // The two sends are independent: after a frame change only the per-element values are
            // resent, while a database or colouring change resends both.
            if (!m_modelForceValuesSent)
            {
                this.SendModelForceValues();
            }
            if (!m_modelForceRangesSent)
            {
                this.SendModelForceRanges();
            }

            // The mouse coordinates are truncated to ints, so 12.7 becomes 12 and -0.5 becomes 0.
            DynDispInterop.SafeRenderScene(GetModelViewId(), (int)mousePos.X, (int)mousePos.Y,
                ref bDeviceLost, ref bSceneUpdated);

            if (bDeviceLost)
            {
                // Starts the system-wide reset; this view and the others subscribed to the reset
                // events respond through OnStartDeviceReset and OnEndDeviceReset.
                BRANELORDynDisp3DSystem.ResetDevice();
                return false;
            }

            return bSceneUpdated;
        }

        /// <summary>
        /// Drops the surface pointer, with the changing and changed events raised, while the device
        /// is being reset.
        /// </summary>
        internal void OnStartDeviceReset(object sender, EventArgs e)
        {
            SetViewHandle(IntPtr.Zero);
        }

        internal void OnEndDeviceReset(object sender, EventArgs e)
        {
            // Fetches a fresh surface for the same view id once the reset has finished.
            SetViewHandle(DynDispInterop.SafeGet3D3Surface(GetModelViewId()));
        }

        /// <summary>
        /// The pan and zoom methods below each forward a single step for this view id. None of them
        /// syncs the dependency properties afterwards.
        /// </summary>
        public void OnPanDown()
        {
            DynDispInterop.SafeOnPan(GetModelViewId(), PanTypes.PanDown);
        }

        public void OnPanUp()
        {
            DynDispInterop.SafeOnPan(GetModelViewId(), PanTypes.PanUp);
        }

        public void OnPanLeft()
        {
            DynDispInterop.SafeOnPan(GetModelViewId(), PanTypes.PanLeft);
        }

        public void OnPanRight()
        {
            DynDispInterop.SafeOnPan(GetModelViewId(), PanTypes.PanRight);
        }

        public void OnZoomIn()
        {
            DynDispInterop.SafeOnZoom(GetModelViewId(), ZoomTypes.ZoomIn);
        }

        public void OnZoomOut()
        {
            DynDispInterop.SafeOnZoom(GetModelViewId(), ZoomTypes.ZoomOut);
        }

        public void OnZoomAll()
        {
            DynDispInterop.SafeOnZoom(GetModelViewId(), ZoomTypes.ZoomAll);
        }

        /// <summary>
        /// The preset-view shortcuts below go through OnViewChange, so each one also syncs the
        /// dependency properties.
        /// </summary>
        public void OnIsometricView()
        {
            OnViewChange(ViewTypes.View3D);
        }

        public void OnPlanView()
        {
            OnViewChange(ViewTypes.ViewPlan);
        }

        public void OnElevationView()
        {
            OnViewChange(ViewTypes.ViewElevation);
        }

        public void OnLeftSideView()
        {
            OnViewChange(ViewTypes.ViewLeftSide);
        }

        public void OnRightSideView()
        {
            OnViewChange(ViewTypes.ViewRightSide);
        }

        /// <summary>
        /// The rotation shortcuts below go through OnRotate, which does not sync properties.
        /// </summary>
        public void OnRotateXPos()
        {
            OnRotate(RotationTypes.RotateXPositive);
        }

        public void OnRotateXNeg()
        {
            OnRotate(RotationTypes.RotateXNegative);
        }

        public void OnRotateYPos()
        {
            OnRotate(RotationTypes.RotateYPositive);
        }

        public void OnRotateYNeg()
        {
            OnRotate(RotationTypes.RotateYNegative);
        }

        public void OnRotateZPos()
        {
            OnRotate(RotationTypes.RotateZPositive);
        }

        public void OnRotateZNeg()
        {
            OnRotate(RotationTypes.RotateZNegative);
        }

        internal void Redraw()
        {
            // Calls the native colour-cycling entry point for this view id; nothing else is done
            // here.
            DynDispInterop.SafeCycleColours(GetModelViewId());
        }


        /// <summary>
        /// Sets the window size of the plot.
        /// </summary>
        public void SetSize(int width, int height)
        {
            // Resizes only when at least one dimension differs, and then resizes once for both
            // dimensions.
            if ((m_width == width) && (m_height == height))
            {
                return;
            }
            m_width = width;
            m_height = height;
            InvalidateSize();
        }

        /// <summary>
        /// Sets the window size for the Cyrarex display.
        /// </summary>
        private void InvalidateSize()
        {
            // Listeners are told the surface is gone before the native view is resized, so they
            // drop the old pointer first.
            SetViewHandle(IntPtr.Zero);
            DynDispInterop.SafeOnSize(GetModelViewId(), m_width, m_height);
            // Fetches the surface for the new size, announced with the same pair of events.
            SetViewHandle(DynDispInterop.SafeGet3D3Surface(GetModelViewId()));
        }

        /// <summary>
        /// Passes a mouse event to the pie
        /// </summary>
        public bool OnMouseButton(MouseButtonActions action, int x, int y)
        {
            // Passes the action and the pixel position to the native view and returns its result.
            return DynDispInterop.SafeOnMouseButton(GetModelViewId(), action, x, y);
        }

        public bool ZoomTracker(int x1, int y1, int x2, int y2)
        {
            // Forwards the two corner points of a zoom rectangle in pixels.
            return DynDispInterop.SafeZoomTracker(GetModelViewId(), x1, y1, x2, y2);
        }

        /// <summary>
        /// Passes a mouse move event (when button is held down) to the pie
        /// </summary>
        public bool OnMouseMove(int x, int y)
        {
            return DynDispInterop.SafeOnMouseMove(GetModelViewId(), x, y);
        }

        /// <summary>
        /// Passes a mouse wheel event to the pie
        /// </summary>
        public bool OnMouseWheel(int delta)
        {
            return DynDispInterop.SafeOnMouseWheel(GetModelViewId(), delta);
        }

        public int GetElementAtPoint(int x1, int y1, int tolerance=10)
        {
            // The tolerance defaults to 10. The return value is whatever the native lookup reports
            // for that point.
            return DynDispInterop.SafeGetElementAtPoint(GetModelViewId(), x1, y1, tolerance);
        }

        /// <summary>
        /// Marks both kinds of force data as stale; they are resent on the next UpdateScene.
        /// </summary>
        public void OnDatabaseChanging(object sender, EventArgs e)
        {
            this.m_modelForceValuesSent = false;
            this.m_modelForceRangesSent = false;
        }

        /// <summary>
        /// Same effect as OnDatabaseChanging, so data replaced between the two events is also
        /// resent.
        /// </summary>
        public void OnDatabaseChanged(object sender, EventArgs e)
        {
            this.m_modelForceValuesSent = false;
            this.m_modelForceRangesSent = false;
        }

        public void OnDatabaseFrameChanged(object sender, EventArgs e)
        {
            // A frame change marks only the per-element values as stale, so SendModelForceValues
            // does not rerun.
            this.m_modelForceRangesSent = false;
        }

        /// <summary>
        /// Copies the current view image to the clipboard as a BitmapSource. A missing bitmap, a
        /// failed conversion or any exception all leave the clipboard unchanged.
        /// </summary>
        public void CopyToClipBoard()
        {
            try
            {
                System.Drawing.Bitmap bmCopyImage = GetSurfaceBitmap();

                if (bmCopyImage == null)
                {
                    return;
                }

                // Continues only when the conversion actually produced a BitmapSource.
                if (!(BitmapUtils.ToBitmapSource(bmCopyImage) is BitmapSource backBMS))
                {
                    return;
                }

                Clipboard.SetImage(backBMS);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the native view options into props only when the read succeeds; on failure props
        /// is left untouched and false is returned.
        /// </summary>
        public bool GetViewProperties(ref BRANELORDynDispProps props)
        {
            var viewOptions = new BRANELORDynDispProps();
            if (!DynDispInterop.SafeGetViewOptions(GetModelViewId(), ref viewOptions))
            {
                return false;
            }

            props = viewOptions;
            return true;
        }

        /// <summary>
        /// Pushes the options to the native view first and binds them to the dependency properties
        /// only if that push succeeds. Binding then fires callbacks that resend changed options and
        /// save them.
        /// </summary>
        public bool SetViewProperties(BRANELORDynDispProps props)
        {
            if (DynDispInterop.SafeSetViewOptions(GetModelViewId(), ref props))
            {
                BindViewOptions(props);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Camera details are copied out only on success, in the same way as GetViewProperties.
        /// </summary>
        public bool GetCameraDetails(ref BRANELORDynDispViewCameraDetails cameraDetails)
        {
            var viewCameraDetails = new BRANELORDynDispViewCameraDetails();
            if (!DynDispInterop.SafeGetViewCameraDetails(GetModelViewId(), ref viewCameraDetails))
            {
                return false;
            }

            cameraDetails = viewCameraDetails;
            return true;
        }

        /// <summary>
        /// Sends the camera details straight to the native view; no dependency properties are
        /// synced.
        /// </summary>
        public bool SetCameraDetails(BRANELORDynDispViewCameraDetails cameraDetails)
        {
            return DynDispInterop.SafeSetViewCameraDetails(GetModelViewId(), ref cameraDetails);
        }

        /// <summary>
        /// Takes a set index, whereas ChangeElementSetVisibility takes a set name.
        /// </summary>
        public bool GetElementSetVisibility(int Set)
        {
            return DynDispInterop.SafeIsSetVisible(GetModelViewId(), Set);
        }

        public bool ChangeElementSetVisibility(string SetName, bool Visible)
        {
            return DynDispInterop.SafeChangeElementSetVisibility(GetModelViewId(), SetName, Visible);
        }

        public bool ChangeAllElementSetVisibility(bool Visible)
        {
            return DynDispInterop.SafeChangeAllElementSetVisibility(GetModelViewId(), Visible);
        }

        /// <summary>
        /// Returns the names of the visible element sets, or null when no set is hidden. With zero
        /// sets the loop never runs, so the result is null too. For example, with three sets where
        /// set 1 is hidden, the result holds the names of sets 0 and 2.
        /// </summary>
        public System.Collections.Generic.List<string> GetSelectedSets()
        {
            var selectedSets = new List<string>();
            bool allVis = true;
            // The set count and the set names are looked up by model id, while visibility is
            // checked per view id.
            int SetCount = DynDispInterop.SafeGetNumSets(this.ModelId);
            for (int set = 0; set < SetCount; set++)
            {
                if (DynDispInterop.SafeIsSetVisible(GetModelViewId(), set))
                {
                    string SetName = DynDispInterop.SafeGetSetName(this.ModelId, set);
                    selectedSets.Add(SetName);
                }
                else
                {
                    allVis = false;
                }
            }
            // Null means that every set is visible, which SetSelectedSets understands, so the two
            // round-trip.
            return allVis ? null : selectedSets;
        }

        /// <summary>
        /// Restores visibility in the form GetSelectedSets produces: null shows all sets, while a
        /// list hides all of them and then shows each named set. An empty list therefore leaves
        /// every set hidden.
        /// </summary>
        public void SetSelectedSets(System.Collections.Generic.List<string> selectedSets)
        {
            if (selectedSets == null)
            {
                ChangeAllElementSetVisibility(true);
            }
            else
            {
                // Hiding everything first means sets not named in the list end up hidden.
                ChangeAllElementSetVisibility(false);
                foreach (string SetName in selectedSets)
                {
                    ChangeElementSetVisibility(SetName, true);
                }
            }
        }

        /// <summary>
        /// Passes only the view type to SafeSetDefaultView; no size is involved.
        /// </summary>
        private void ViewSetWindowSize(ViewTypes viewType)
        {
            DynDispInterop.SafeSetDefaultView(GetModelViewId(), viewType);
        }

        /// <summary>
        /// Sends the force descriptions, units and ranges for the current colour choice and marks
        /// m_modelForceValuesSent. UpdateScene calls it when that flag is false.
        /// </summary>
        private void SendModelForceValues()
        {
            if (m_modelForceValueStore == null)
            {
                return;
            }

            var elementForceDescription = m_modelForceValueStore.GetElementForceDescription(this.ElementColourChoice);
            var elementForceUnits = m_modelForceValueStore.GetElementForceUnits(this.ElementColourChoice);
            var elementForceRanges = m_modelForceValueStore.GetElementForceRanges(this.ElementColourChoice);
            // The count is half the first dimension of the ranges array; for example, a first
            // dimension of 10 gives 5. A null array gives 0.
            int elemForceRangeCount = elementForceRanges == null ? 0 : elementForceRanges.GetLength(0) / 2;

            DynDispInterop.SafeSetElementForceRanges(GetModelViewId(),
                elementForceDescription,
                elementForceUnits,
                elemForceRangeCount,
                elementForceRanges);
            // The flag is set without checking the native call's outcome, so a failed send is not
            // retried until something clears the flag.
            m_modelForceValuesSent = true;
        }

        /// <summary>
        /// Sends the per-element force values for the current colour choice and marks
        /// m_modelForceRangesSent. This is the send that reruns after each frame change.
        /// </summary>
        private void SendModelForceRanges()
        {
            if (m_modelForceValueStore == null)
            {
                return;
            }

            var elementForceValues = m_modelForceValueStore.GetElementForceValues(this.ElementColourChoice);
            // Counted the same way as the ranges: half the first dimension, so 200 gives 100, and
            // null gives 0.
            int elemForceValueCount = elementForceValues == null ? 0 : elementForceValues.GetLength(0) / 2;

            DynDispInterop.SafeSetElementForceValues(GetModelViewId(),
                elemForceValueCount,
                elementForceValues);

            this.m_modelForceRangesSent = true;
        }

        /// <summary>
        /// Calls the native node lookup at the given point and then syncs the properties with
        /// whatever options the native view changed.
        /// </summary>
        internal void SetPanOffset(int x, int y)
        {
            DynDispInterop.SafeFindNode(GetModelViewId(), x, y);
            SyncPropsToViewOptions();
        }

        /// <summary>
        /// Calls the native element lookup at the given point and then syncs the properties.
        /// </summary>
        internal void SetZoomCentre(int x, int y)
        {
            DynDispInterop.SafeFindElement(GetModelViewId(), x, y);
            SyncPropsToViewOptions();
        }

        /// <summary>
        /// Collects the model's node labels in index order. It requires a model.
        /// </summary>
        internal System.Collections.Generic.List<string> GetNodeLabels()
        {
            var nodeLabels = new List<string>();

            int nodeLabelCount = m_model.GetNumNodeLabels();
            for (int labelIndex = 0; labelIndex < nodeLabelCount; labelIndex++)
            {
                nodeLabels.Add(m_model.GetNodeLabel(labelIndex));
            }

            return nodeLabels;
        }

        /// <summary>
        /// Collects the model's element labels in index order. It requires a model.
        /// </summary>
        internal System.Collections.Generic.List<string> GetElementLabels()
        {
            var elementLabels = new List<string>();

            int elementLabelCount = m_model.GetNumElementLabels();
            for (int labelIndex = 0; labelIndex < elementLabelCount; labelIndex++)
            {
                elementLabels.Add(m_model.GetElementLabel(labelIndex));
            }

            return elementLabels;
        }
    }


}
