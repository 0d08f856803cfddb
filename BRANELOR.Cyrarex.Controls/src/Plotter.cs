/*
 * Shows a Plot either as a 2D ChartPlotter chart or as a 3D LightningChartUltimate chart of lines
 * and interpolated surface meshes, and keeps the views, the plot's Graph settings and the toolbar
 * commands in step. Setting CurrentPlot subscribes to the plot's Changed event and builds the view
 * picked by Is3DAvailable and Graph.Show3D. Later Changed events tear both views down and rebuild
 * them, except those raised through PlotChanged, which the control uses after editing the plot
 * itself. Dependency properties such as ShowGridLines, GraphLegend, ShowCrosshair and
 * IsCurrentView3D write through to the Graph and refresh whichever view is initialized, and 3D
 * edits are batched inside BeginMutex. For surfaces, sets are sorted by Z, chained into groups
 * with overlapping X ranges, trimmed, interpolated onto shared X values and padded to equal length
 * before filling a mesh grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.View3D;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.CommandSystem;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace BRANELOR.Cyrarex.Controls
{

   #region Plotter Class

   /// <summary>
   /// Interaction logic for Plotter.xaml
   /// </summary>
   public partial class Plotter : UserControl
   {
      #region Private Fields

      /// <summary>
      /// Dashed vertical line on the 2D chart whose Value is bound two-way to DynamicCurrentTime.
      /// CreatePlotterView replaces it with a new instance each time, so code holding a
      /// TimeIndicator reference must read the property again after a rebuild.
      /// </summary>
      private VerticalLine _timeIndicator;
      /// <summary>
      /// Backs AnimationAttached. The time indicator is shown only while this is true and the first
      /// X axis has the type "Static Analysis"; CreatePlotterView resets it to false.
      /// </summary>
      private bool _timeIndicatorAnimationPlaying;
      private ChartPlotter _cartesianPlot;
      /// <summary>
      /// The ChartPlotter's own DataTransform, saved when the 2D view is built, so UpdatePlotView
      /// can put it back once both axes are linear again after a log transform was in use.
      /// </summary>
      private DataTransform _dataTransform;
      /// <summary>
      /// Gate for every 2D update through IsPlot2DAvailable. CreatePlotterView sets it before its
      /// update calls and DetachPlotterView clears it.
      /// </summary>
      private bool _isPlotterViewStyleInitialized;
      /// <summary>
      /// Mouse button pressed in the 3D view since OnViewPreviewMouseDown3D. While it has a value,
      /// mouse moves leave the crosshair alone, and only releasing this same button clears it.
      /// </summary>
      private MouseButton? _currentMouseInteractionButton;
      /// <summary>
      /// Cached answer of Get_isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X, where null
      /// means it has not been worked out yet. InitSurfacePlotterView resets it to null so each new
      /// 3D build checks the current plot again.
      /// </summary>
      private bool? _isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X;
      private LightningChartUltimate _lightningChart;
      private Rectangle3D _crosshairRectangleYAxis;
      private Rectangle3D _crosshairRectangleXAxis;
      private PointLineSeries3D _crosshairMarkerSeries;
      private Annotation3D _crosshairTooltip;
      /// <summary>
      /// Format template with {0:G6}, {1:G6} and {2:G6} placeholders for X, Y and Z, built from the
      /// axis titles and units in CreateSurfacePlotterCrosshair and filled in each time the
      /// crosshair moves.
      /// </summary>
      private string _crosshairMarkerText;
      /// <summary>
      /// Backs BeginMutex. It is created in the constructor, before any property callback can reach
      /// BeginMutex.
      /// </summary>
      private AccessMonitor _accessMonitor;
      /// <summary>
      /// 3D counterpart of _isPlotterViewStyleInitialized, read by IsSurfacePlot3DAvailable.
      /// InitSurfacePlotterView sets it and DetachSurfacePlotterView clears it.
      /// </summary>
      private bool _isSurfacePlotterViewStyleInitialized;
      /// <summary>
      /// True only while PlotChanged is raising the plot's Changed event, so CurrentPlotChanged
      /// ignores changes this control made itself instead of rebuilding both views.
      /// </summary>
      private bool _suppressCurrentPlotChanged;
      /// <summary>
      /// Number of default colours DetermineSeriesColour has handed out. It is reset to zero when a
      /// view is built and when the 2D view is detached, so series colours start again from the
      /// first default.
      /// </summary>
      private int _seriesCounter;
      /// <summary>
      /// Built-in commands, created once in the constructor and exposed through PlotterCommands.
      /// </summary>
      private readonly CommandList _plotterCommands = new CommandList();
      /// <summary>
      /// Commands added later through AddUserCommand and exposed through UserCommands.
      /// </summary>
      private readonly CommandList _userCommands = new CommandList();

      /// <summary>
      /// Tolerance for treating two converted X values as the same grid column in the surface code.
      /// For example, 1.0 and 1.0000000001 differ by 1e-10 and count as one X.
      /// </summary>
      private const double CONVERTED_POINTS_THRESH = 1e-9;

      #endregion

      #region Construction

      /// <summary>
      /// The command list is built and bound to this control before InitializeComponent runs.
      /// </summary>
      public Plotter()
      {
         _accessMonitor = new AccessMonitor(true);
         _suppressCurrentPlotChanged = false;

         // NoCommand entries sit between the groups. Each ToggleCommandModel gets the dependency
         // property it reflects and a lambda that flips it, and the 3D toggle also gets () =>
         // Is3DAvailable as an extra predicate.
         _plotterCommands.AddSubCommand(
            new ExportToCSVCommand(this),
            new ExportToExcelCommand(this),
            new CopyImageToClipboardCommand(this),
            new CopyDataToClipboardCommand(this),
            new NoCommand(),
            new EditSeriesCommand(this),
            new ControlLegendCommand(this),
            new EditChartTitleCommand(this),
            new EditChartAxesCommand(this),
            new SwapAxesCommand(this),
            new NoCommand(),
            new ToggleCommandModel("Gridlines", "Show/Hide major gridlines", "Show/Hide gridlines", null, this, ShowGridLinesProperty,
               () => ShowGridLines = !ShowGridLines),
            new ToggleMinorGridLinesCommand(this),
            new ToggleCommandModel("Crosshairs", "Show/Hide crosshairs on graph", "Show/Hide crosshairs", null, this, ShowCrosshairProperty, () => ShowCrosshair = !ShowCrosshair),
            new ToggleCommandModel("Tooltips", "Show/Hide tooltips on graph", "Show/Hide tooltips", null, this, ShowToolTipsProperty, () => ShowToolTips = !ShowToolTips),
            new ToggleSurfaceVisibilityCommand(this),
            new ToggleCommandModel("3D", "Show/Hide the 3D View", "CurrentViewType", null, this, IsCurrentView3DProperty, () => IsCurrentView3D = !IsCurrentView3D, () => Is3DAvailable),
            new NoCommand(),
            new ToggleOrthographicViewCommand(this),
            new NoCommand(),
            new SetCameraPositionCommand(this, PredefinedCamera.Front),
            new SetCameraPositionCommand(this, PredefinedCamera.Right),
            new SetCameraPositionCommand(this, PredefinedCamera.Top),
            new NoCommand(),
            new RotateCommand(this, AxisDimension3D.X, true),
            new RotateCommand(this, AxisDimension3D.X, false),
            new RotateCommand(this, AxisDimension3D.Y, true),
            new RotateCommand(this, AxisDimension3D.Y, false),
            new RotateCommand(this, AxisDimension3D.Z, true),
            new RotateCommand(this, AxisDimension3D.Z, false),
            new NoCommand(),
            new ZoomAllCommand(this)
            );

         // Turns the built-in commands into command bindings on this control. User commands are
         // bound one by one in AddUserCommand instead.
         CreateCommandBinding.SetCommands(this, _plotterCommands.SubCommands);

         InitializeComponent();
      }

      #endregion

      #region Public Properties, Statics Fields, & Events

      #region PlotterControl

      /// <summary>
      /// Null until the first 2D view is built. After that the same ChartPlotter is reused on every
      /// rebuild.
      /// </summary>
      public ChartPlotter PlotterControl
      {
         get { return _cartesianPlot; }
      }

      #endregion

      #region TimeIndicator

      /// <summary>
      /// Null before the first 2D build, and replaced by a new VerticalLine on each
      /// CreatePlotterView.
      /// </summary>
      public VerticalLine TimeIndicator
      {
         get { return _timeIndicator; }
      }

      #endregion

      #region PlotterCommands

      /// <summary>
      /// Read-only toolbar view of the built-in commands, taken from the CommandList's
      /// ToolBarSubCommands.
      /// </summary>
      public ReadOnlyObservableCollection<CommandModel> PlotterCommands
      {
         get { return _plotterCommands.ToolBarSubCommands; }
      }

      #endregion

      #region UserCommands

      public ReadOnlyObservableCollection<CommandModel> UserCommands
      {
         get { return _userCommands.ToolBarSubCommands; }
      }

      #endregion

      #region AnimationAttached

      /// <summary>
      /// Setting the value it already has does nothing. Otherwise the new value is stored and the
      /// indicator's visibility is worked out again.
      /// </summary>
      public bool AnimationAttached
      {
         get { return _timeIndicatorAnimationPlaying; }
         set
         {
            if (_timeIndicatorAnimationPlaying == value)
               return;

            _timeIndicatorAnimationPlaying = value;
            UpdatePlotterTimeIndicator();
         }
      }

      #endregion

      #region DynamicCurrentTime

      /// <summary>
      /// The callback does not move the line, because the two-way binding made in CreatePlotterView
      /// does that. On each time change it only re-evaluates whether the indicator should be
      /// visible.
      /// </summary>
      public static readonly DependencyProperty DynamicCurrentTimeProperty =
         DependencyProperty.Register("DynamicCurrentTime", typeof(float), typeof(Plotter), new FrameworkPropertyMetadata((e, x) =>
         {
            var plotter = e as Plotter;
            if (plotter != null)
            {
               plotter.UpdatePlotterTimeIndicator();
            }
         }));

      public float DynamicCurrentTime
      {
         get { return (float)GetValue(DynamicCurrentTimeProperty); }
         set { SetValue(DynamicCurrentTimeProperty, value); }
      }

      #endregion

      #region IsOrthographicView

      /// <summary>
      /// Applied to the live 3D camera inside BeginMutex when the chart exists. If it does not
      /// exist yet, InitSurfacePlotterView copies the value into the camera when it builds the
      /// chart.
      /// </summary>
      public static readonly DependencyProperty IsOrthographicViewProperty =
         DependencyProperty.Register("IsOrthographicView", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(false, (e, x) =>
         {
            var plotter = e as Plotter;
            if (plotter != null && plotter._lightningChart != null)
            {
               using (plotter.BeginMutex(false))
               {
                  plotter._lightningChart.View3D.Camera.OrthographicCamera = plotter.IsOrthographicView;
               }
            }
         }));

      public bool IsOrthographicView
      {
         get { return (bool)GetValue(IsOrthographicViewProperty); }
         set { SetValue(IsOrthographicViewProperty, value); }
      }

      #endregion

      #region ShowSurfaces

      /// <summary>
      /// Changes the visibility of meshes that already exist. While it is false,
      /// UpdateSurfacePlotterSurfaceSeriesView returns early and builds no new meshes.
      /// </summary>
      public static readonly DependencyProperty ShowSurfacesProperty =
         DependencyProperty.Register("ShowSurfaces", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(true, (e, x) =>
         {
            var plotter = e as Plotter;
            if (plotter != null && plotter._lightningChart != null)
            {
               using (plotter.BeginMutex(false))
               {
                  plotter._lightningChart.View3D.SurfaceMeshSeries3D.ForEach(surface => surface.Visible = plotter.ShowSurfaces);
               }
            }
         }));

      public bool ShowSurfaces
      {
         get { return (bool)GetValue(ShowSurfacesProperty); }
         set { SetValue(ShowSurfacesProperty, value); }
      }

      #endregion

      #region ControlToRender

      /// <summary>
      /// Holds the chart currently on screen, a screenshot image while a resize is in progress, or
      /// null after the views are detached. CopyScreenshotToClipboard captures whatever it holds.
      /// </summary>
      public static readonly DependencyProperty ControlToRenderProperty = DependencyProperty.Register("ControlToRender", typeof(FrameworkElement), typeof(Plotter));

      public FrameworkElement ControlToRender
      {
         get { return (FrameworkElement)GetValue(ControlToRenderProperty); }
         set { SetValue(ControlToRenderProperty, value); }
      }

      #endregion

      #region CurrentPlot

      /// <summary>
      /// The old plot is unsubscribed and both views are torn down before the new plot is
      /// subscribed. Without this, Changed events from the previous plot would go on rebuilding the
      /// views.
      /// </summary>
      public static readonly DependencyProperty CurrentPlotProperty = DependencyProperty.Register("CurrentPlot", typeof(Plot), typeof(Plotter), new FrameworkPropertyMetadata((e, x) =>
      {
         var plotter = e as Plotter;
         var oldPlot = x.OldValue as Plot;
         var newPlot = x.NewValue as Plot;

         if (plotter == null)
            return;

         #region Detach Old Plot Events

         if (oldPlot != null)
         {
            oldPlot.Changed -= plotter.CurrentPlotChanged;
            plotter.DetachViews();
         }

         #endregion

         #region Attach New Plot Events

         if (newPlot != null)
         {
            newPlot.Changed += plotter.CurrentPlotChanged;
            if (newPlot.Graph != null)
            {
               // When a surface can be drawn, the graph's legend is forced to Hidden before it is
               // copied into GraphLegend below.
               if (plotter.IsSurfacePlotPossible())
               {
                  plotter.CurrentPlot.Graph.Legend = GraphLegend.Hidden;
               }
               // Copying into these dependency properties runs their callbacks only when a value
               // differs from the current one. Those callbacks write the value back into the graph
               // and call PlotChanged.
               plotter.GraphLegend = newPlot.Graph.Legend;
               plotter.ShowGridLines = newPlot.Graph.ShowMajorGridLines;
               plotter.ShowMinorGridLines = newPlot.Graph.ShowMinorGridLines;

               //Set automatic point-marker styles
               if (newPlot.Graph.Set != null)
               {
                  // A set with a single point draws a line with no length, so it gets a circle
                  // marker to make the point visible.
                  foreach (var set in newPlot.Graph.Set.Where(set => set.PlotPoint.Length == 1))
                  {
                     set.MarkerType = MarkerTypes.Circle;
                  }
               }
            }

            // Runs after the properties above are set, so the view is built with this plot's
            // legend and grid settings.
            plotter.InitPlotterView();
         }
         #endregion
      }));

      public Plot CurrentPlot
      {
         get { return (Plot)GetValue(CurrentPlotProperty); }
         set { SetValue(CurrentPlotProperty, value); }
      }

      #endregion

      #region ShowGridLines

      /// <summary>
      /// Major grid lines drive the 2D tick grid and the 3D walls. With no plot the callback
      /// returns, so nothing is written into a graph.
      /// </summary>
      public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(false, (e, x) =>
      {
         var plotter = e as Plotter;
         var newValue = (bool)x.NewValue;

         if (plotter == null || plotter.CurrentPlot == null || plotter.CurrentPlot.Graph == null)
            return;

         plotter.CurrentPlot.Graph.ShowMajorGridLines = newValue;

         //Update both view styles for graph
         plotter.UpdatePlotterGridLines();
         plotter.UpdateSurfacePlotterLookAndFeel();

         plotter.PlotChanged();
      }));

      public bool ShowGridLines
      {
         get { return (bool)GetValue(ShowGridLinesProperty); }
         set { SetValue(ShowGridLinesProperty, value); }
      }

      #endregion

      #region ShowMinorGridLines

      /// <summary>
      /// Minor grid lines exist only in the 2D view, so unlike ShowGridLines there is no 3D refresh
      /// here.
      /// </summary>
      public static readonly DependencyProperty ShowMinorGridLinesProperty = DependencyProperty.Register("ShowMinorGridLines", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(false, (e, x) =>
      {
         var plotter = e as Plotter;
         var newValue = (bool)x.NewValue;

         if (plotter == null || plotter.CurrentPlot == null || plotter.CurrentPlot.Graph == null)
            return;

         plotter.CurrentPlot.Graph.ShowMinorGridLines = newValue;
         plotter.UpdatePlotterMinorGridLines();
         plotter.PlotChanged();
      }));

      public bool ShowMinorGridLines
      {
         get { return (bool)GetValue(ShowMinorGridLinesProperty); }
         set { SetValue(ShowMinorGridLinesProperty, value); }
      }

      #endregion

      #region ShowCrosshair

      /// <summary>
      /// ShowCrosshair and ShowToolTips call the same two update methods, because each method reads
      /// both flags.
      /// </summary>
      public static readonly DependencyProperty ShowCrosshairProperty = DependencyProperty.Register("ShowCrosshair", typeof(bool), typeof(Plotter), new UIPropertyMetadata(false, (e, x) =>
      {
         var plotter = e as Plotter;
         if (plotter == null)
            return;

         plotter.UpdatePlotterCrosshair();
         plotter.UpdateSurfacePlotterCrosshair();
      }));

      public bool ShowCrosshair
      {
         get { return (bool)GetValue(ShowCrosshairProperty); }
         set { SetValue(ShowCrosshairProperty, value); }
      }

      #endregion

      #region ShowToolTips

      public static readonly DependencyProperty ShowToolTipsProperty = DependencyProperty.Register("ShowToolTips", typeof(bool), typeof(Plotter), new UIPropertyMetadata(false, (e, x) =>
      {
         var plotter = e as Plotter;
         if (plotter == null)
            return;

         plotter.UpdatePlotterCrosshair();
         plotter.UpdateSurfacePlotterCrosshair();
      }));

      public bool ShowToolTips
      {
         get { return (bool)GetValue(ShowToolTipsProperty); }
         set { SetValue(ShowToolTipsProperty, value); }
      }

      #endregion

      #region DataSetName

      /// <summary>
      /// Attached to each LineGraph and MarkerPointsGraph in UpdatePlotterCurveStyle, holding that
      /// series' Set.Name.
      /// </summary>
      public static readonly DependencyProperty DataSetNameProperty = DependencyProperty.RegisterAttached("DataSetName", typeof(string), typeof(Plotter));

      public static string GetDataSetName(DependencyObject obj)
      {
         return (string)obj.GetValue(DataSetNameProperty);
      }

      public static void SetDataSetName(DependencyObject obj, string value)
      {
         obj.SetValue(DataSetNameProperty, value);
      }

      #endregion

      #region XScale

      /// <summary>
      /// A coerce callback turns 0 into 1, and so does a value that is not a double, so
      /// SetXScale(g, 0) reads back 1. The 2D view stores on each LineGraph the product of the
      /// set's and the axis's scale.
      /// </summary>
      public static readonly DependencyProperty XScaleProperty = DependencyProperty.RegisterAttached("XScale", typeof(double), typeof(Plotter), new PropertyMetadata(1d, null, (v, x) => x is double && (double)x != 0 ? x : 1d));

      public static double GetXScale(DependencyObject obj)
      {
         return (double)obj.GetValue(XScaleProperty);
      }

      public static void SetXScale(DependencyObject obj, double value)
      {
         obj.SetValue(XScaleProperty, value);
      }

      #endregion

      #region YScale

      /// <summary>
      /// Same coercion as XScale: a stored 0 reads back as 1.
      /// </summary>
      public static readonly DependencyProperty YScaleProperty = DependencyProperty.RegisterAttached("YScale", typeof(double), typeof(Plotter), new PropertyMetadata(1d, null, (v, x) => x is double && (double)x != 0 ? x : 1d));

      public static double GetYScale(DependencyObject obj)
      {
         return (double)obj.GetValue(YScaleProperty);
      }

      public static void SetYScale(DependencyObject obj, double value)
      {
         obj.SetValue(YScaleProperty, value);
      }

      #endregion

      #region GraphLegend

      /// <summary>
      /// Writes the chosen position into the graph, places the legend in both views, then raises
      /// PlotChanged so listeners see the edit without a rebuild.
      /// </summary>
      public static readonly DependencyProperty GraphLegendProperty = DependencyProperty.Register("GraphLegend", typeof(GraphLegend), typeof(Plotter), new FrameworkPropertyMetadata((e, x) =>
      {
         var plotter = e as Plotter;
         if (plotter != null)
         {
            plotter.CurrentPlot.Graph.Legend = plotter.GraphLegend;
            plotter.UpdateSurfacePlotterLegendBox();
            plotter.UpdatePlotterLegendVisibility();
            plotter.PlotChanged();
         }
      }));

      public GraphLegend GraphLegend
      {
         get { return (GraphLegend)GetValue(GraphLegendProperty); }
         set { SetValue(GraphLegendProperty, value); }
      }
      #endregion

      #region ShowUserCommands
      /// <summary>
      /// Read-only to callers. It becomes true at the end of InitPlotterView and false in
      /// DetachViews.
      /// </summary>
      private static readonly DependencyPropertyKey ShowUserCommandsPropertyKey =
         DependencyProperty.RegisterReadOnly("ShowUserCommands", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(false));

      public static readonly DependencyProperty ShowUserCommandsProperty = ShowUserCommandsPropertyKey.DependencyProperty;

      public bool ShowUserCommands
      {
         get { return (bool)GetValue(ShowUserCommandsProperty); }
      }

      private void SetShowUserCommands(bool value)
      {
         SetValue(ShowUserCommandsPropertyKey, value);
      }
      #endregion

      #region Is3DAvailable

      /// <summary>
      /// Recomputed by InitPlotterView from IsSurfacePlotPossible. It also decides whether the 3D
      /// toggle command can run.
      /// </summary>
      public static readonly DependencyProperty Is3DAvailableProperty =
         DependencyProperty.Register("Is3DAvailable", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(false));

      public bool Is3DAvailable
      {
         get { return (bool)GetValue(Is3DAvailableProperty); }
         set { SetValue(Is3DAvailableProperty, value); }
      }

      #endregion

      #region IsCurrentView3D

      /// <summary>
      /// On each change, builds the missing view if needed and points ControlToRender at it through
      /// UpdateCurrentViewType, then raises IsView3DChanged.
      /// </summary>
      public static readonly DependencyProperty IsCurrentView3DProperty =
         DependencyProperty.Register("IsCurrentView3D", typeof(bool), typeof(Plotter), new FrameworkPropertyMetadata(false, (e, x) =>
         {
            var plotter = e as Plotter;
            if (plotter != null)
            {
               plotter.UpdateCurrentViewType();
               if (plotter.IsView3DChanged != null)
                  plotter.IsView3DChanged(plotter, EventArgs.Empty);
            }
         }));

      public bool IsCurrentView3D
      {
         get { return (bool)GetValue(IsCurrentView3DProperty); }
         set { SetValue(IsCurrentView3DProperty, value); }
      }

      #endregion

      #region IsView3DChanged Event

      public event EventHandler IsView3DChanged;

      #endregion

      #endregion

      #region Public Methods

      #region AddUserCommand

      /// <summary>
      /// Each command goes into the user command list and also gets a command binding on this
      /// control.
      /// </summary>
      public void AddUserCommand(params CommandModel[] commands)
      {
         foreach (var command in commands)
         {
            _userCommands.AddSubCommand(command);
            CommandBindings.Add(command.GetCommandBinding(this));
         }

      }

      #endregion

      #region EditChartTitle

      /// <summary>
      /// A cancelled dialog changes nothing. On OK the title is stored in the plot's header, both
      /// views are refreshed, and PlotChanged raises the plot's Changed event without a rebuild.
      /// </summary>
      public void EditChartTitle()
      {
         var dialog = new ChartTitleDialog(CurrentPlot.HeaderInfo.Titles.GraphName) { Owner = Application.Current.MainWindow };
         if (dialog.ShowDialog() == true)
         {
            CurrentPlot.HeaderInfo.Titles.GraphName = dialog.ChartTitle;
            UpdateSurfacePlotterChartTitle();
            UpdatePlotterChartTitle();
            PlotChanged();
         }
      }

      #endregion

      #region Export to CSV

      #region ExportToCSV

      /// <summary>
      /// The file text comes from PlotConverter.ToText. A null result shows a generic error, and a
      /// write failure shows the file name with the exception message.
      /// </summary>
      public void ExportToCSV()
      {
         var saveFileDialog = new Microsoft.Win32.SaveFileDialog
         {
            Filter = "CSV Files (*.csv)|*.csv",
            DefaultExt = ".csv",
            FileName = CurrentPlot.HeaderInfo.Titles.GraphName,
            AddExtension = true,
            RestoreDirectory = true,
            Title = "Save Graph Data to CSV..."
         };

         // ShowDialog returns a nullable bool, so anything other than true, whether cancelled or
         // closed, ends the export.
         if (saveFileDialog.ShowDialog(Application.Current.MainWindow) != true)
            return;

         var csv = PlotConverter.ToText(CurrentPlot);
         if (csv != null)
         {
            try
            {
               File.WriteAllText(saveFileDialog.FileName, csv);
            }
            catch (Exception ex)
            {
               MessageBox.Show(Application.Current.MainWindow, "Unable to save to file '" + Path.GetFileName(saveFileDialog.FileName) + "'. Error:" + Environment.NewLine + ex.Message, "Save Graph Data to CSV", MessageBoxButton.OK, MessageBoxImage.Error);
            }
         }
         else
         {
            MessageBox.Show(Application.Current.MainWindow, "Unable to export to CSV. Unknown error occurred.", "Save Graph Data to CSV", MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }

      #endregion

      #endregion

      #region Export to Excel

      #region ExportToExcel

      /// <summary>
      /// Saves the XDocument from PlotConverter.ToXDocument, then offers to open the file in Excel
      /// when SystemInfo reports Excel is installed.
      /// </summary>
      public void ExportToExcel()
      {
         var saveFileDialog = new Microsoft.Win32.SaveFileDialog
         {
            Filter = "Excel XML Spreadsheets (*.xml)|*.xml",
            DefaultExt = ".xml",
            FileName = CurrentPlot.HeaderInfo.Titles.GraphName,
            AddExtension = true,
            RestoreDirectory = true,
            Title = "Save Graph Data to Excel..."
         };

         if (saveFileDialog.ShowDialog(Application.Current.MainWindow) != true)
            return;

         var doc = PlotConverter.ToXDocument(CurrentPlot);
         if (doc != null)
         {
            try
            {
               doc.Save(saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
               MessageBox.Show(Application.Current.MainWindow, "Unable to save to file '" + Path.GetFileName(saveFileDialog.FileName) + "'. Error:" + Environment.NewLine + ex.Message, "Save Graph Data to CSV", MessageBoxButton.OK, MessageBoxImage.Error);
               // Returns so that a file which failed to save is never offered for opening.
               return;
            }

            if (SystemInfo.IsExcelInstalled)
            {
               if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, "Would you like to open this data with Microsoft Excel?", "Save Graph Data to CSV", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
               {
                  try
                  {
                     // The path is wrapped in quotes so a path with spaces reaches Excel as one
                     // argument. Launch failures are ignored.
                     System.Diagnostics.Process.Start(SystemInfo.GetExcelInstallationPath(), string.Format("\"{0}\"", saveFileDialog.FileName));
                  }
                  catch { }
               }
            }
         }
         else
         {
            MessageBox.Show(Application.Current.MainWindow, "Unable to export to Excel. Unknown error occurred.", "Save Graph Data to CSV", MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }

      #endregion

      #endregion

      #region Copy Screenshot to Clipboard

      /// <summary>
      /// Needs ControlToRender to be at least one pixel in each direction; a hidden or collapsed
      /// chart has an ActualWidth of 0.
      /// </summary>
      public void CopyScreenshotToClipboard()
      {
         if (ControlToRender.ActualHeight < 1 || ControlToRender.ActualWidth < 1)
         {
            MessageBox.Show(Application.Current.MainWindow, "You must be viewing the chart in order to export its image.", "Copy Screenshot to Clipboard", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return;
         }
         try
         {
            // Exceptions from the clipboard copy are caught and dropped so the chart stays alive.
            ScreenShooter.CopyScreenshotToClipboard(ControlToRender);
         }
         catch (Exception)
         {
            //Keep chart from crashing if OLE error occurs
         }
      }
      #endregion

      #region Copy Chart Values to Clipboard (X,Y Pairs)
      /// <summary>
      /// Returns quietly when there is no plot or no set. With more than one set the user picks one
      /// in a dialog, and cancelling copies nothing.
      /// </summary>
      internal void CopySelectedSetToClipboard()
      {
         if (CurrentPlot == null || CurrentPlot.Graph == null || CurrentPlot.Graph.Set == null || CurrentPlot.Graph.Set.Count() < 1)
            return;

         if (CurrentPlot.Graph.Set.Count() > 1)
         {
            var dSetNames = new List<string>();
            foreach (var set in CurrentPlot.Graph.Set)
            {
               dSetNames.Add(set.Name);
            }
            var seriesDialog = new SelectSetDialog(dSetNames) { Owner = Application.Current.MainWindow };
            if (seriesDialog.ShowDialog() == true)
            {
               ExportSelectedSet(seriesDialog.SelectedSetIndex);
            }
         }
         else
         {
            ExportSelectedSet(0);
         }

      }

      /// <summary>
      /// Each point becomes one line formatted with G6, so 3.14159265 becomes 3.14159. The text and
      /// CSV forms go into one DataObject so the paste target can choose. Any failure, such as a
      /// bad index or a busy clipboard, shows a message box.
      /// </summary>
      private void ExportSelectedSet(int selectedIndex)
      {
         try
         {
            if (CurrentPlot.Graph.Set[selectedIndex].PlotPoint == null)
               return;
            var sValue = new System.Text.StringBuilder();
            var sValueCsv = new System.Text.StringBuilder();
            foreach (var ptPair in CurrentPlot.Graph.Set[selectedIndex].PlotPoint)
            {
               sValue.Append(String.Format("{0:G6}    {1:G6}{2}", ptPair.X, ptPair.Y, Environment.NewLine));
               sValueCsv.Append(String.Format("{0:G6},{1:G6}{2}", ptPair.X, ptPair.Y, Environment.NewLine));
            }
            var data = new DataObject();
            data.SetData(DataFormats.Text, sValue.ToString());
            data.SetData(DataFormats.CommaSeparatedValue, sValueCsv.ToString());
            Clipboard.SetDataObject(data);
         }
         catch
         {
            MessageBox.Show("Could not copy selected set to clipboard");
         }
      }

      #endregion


      #region Edit Chart Titles

      /// <summary>
      /// Only the first X and Y axes are edited. The Z title is read through null-conditional
      /// access, so a plot without a Z axis passes null to the dialog.
      /// </summary>
      public void EditAxesTitles()
      {
         var xTitle = CurrentPlot.Graph.Axes.XAxis[0].Title;
         var yTitle = CurrentPlot.Graph.Axes.YAxis[0].Title;
         var zTitle = CurrentPlot.Graph.Axes.ZAxis?.FirstOrDefaultItem()?.Title;

         var dialog = new AxisTitles(xTitle, yTitle, zTitle) { Owner = Application.Current.MainWindow };
         if (dialog.ShowDialog() == true)
         {
            CurrentPlot.Graph.Axes.XAxis[0].Title = dialog.XAxisTitle;
            CurrentPlot.Graph.Axes.YAxis[0].Title = dialog.YAxisTitle;

            // The Z title is written back only when there is exactly one Z axis, and a null dialog
            // value becomes an empty string.
            if (CurrentPlot.Graph.Axes.ZAxis?.Count() == 1)
            {
               CurrentPlot.Graph.Axes.ZAxis[0].Title = dialog.ZAxisTitle ?? String.Empty;
            }
            UpdateSurfacePlotterAxesTitles();
            UpdatePlotterAxesTitles();
            PlotChanged();
         }
      }

      #endregion

      #region Edit Data Series

      /// <summary>
      /// Colours are read before the dialog opens, so it can show default colours that were never
      /// stored on a set. On OK, removed sets are taken out of each view before the remaining sets
      /// are applied.
      /// </summary>
      public void EditDataSeries()
      {
         var previousColors = GetCurrentSeriesColors();

         var dialog = new EditSeriesDialog(CurrentPlot.Graph.Set, previousColors);
         dialog.Owner = Application.Current.MainWindow;

         if (dialog.ShowDialog() == true)
         {
            CurrentPlot.Graph.Set = dialog.UpdatedDataSets;

            UpdateSurfacePlotterRemovedSets(dialog.RemovedDataSets);
            UpdateSurfacePlotterNewSets();
            UpdatePlotterRemovedSets(dialog.RemovedDataSets);
            UpdatePlotterNewSets();

            PlotChanged();
         }
      }

      #endregion

      #region Swap Axes

      /// <summary>
      /// Does nothing without a plot. Otherwise the swap itself is delegated to Plot.SwapAxes.
      /// </summary>
      public void SwapAxes()
      {
         if (CurrentPlot != null)
            CurrentPlot.SwapAxes();
      }

      #endregion

      #region ZoomAll

      /// <summary>
      /// In 3D the camera goes back to the default position; in 2D the view is fitted to the data.
      /// </summary>
      public void ZoomAll()
      {
         if (IsCurrentView3D)
         {
            ResetSurfacePlotterCamera();
            return;
         }

         FitPlotterView();
      }

      #endregion

      #region StartingResize

      /// <summary>
      /// Must be followed by FinishedResize. It replaces the live chart in ControlToRender with a
      /// screenshot, and FinishedResize puts the live chart back.
      /// </summary>
      public void StartingResize()
      {
         if (IsCurrentView3D)
         {
            SetSurfacePlotterForResizing();
            return;
         }

         SetPlotterForResizing();
      }

      private void OnStartingResize(object sender, RoutedEventArgs e)
      {
         StartingResize();
      }

      #endregion

      #region FinishedResize

      public void FinishedResize()
      {
         if (IsCurrentView3D)
         {
            SetSurfacePlotterAfterResize();
            return;
         }
         SetPlotterAfterResize();
      }

      #endregion

      #region IsInitializedPlot

      /// <summary>
      /// Reports whether the view for the current mode, 3D or 2D, is initialized and has a plot
      /// with a graph.
      /// </summary>
      public bool IsInitializedPlot()
      {
         if (IsCurrentView3D)
            return IsSurfacePlot3DAvailable();

         return IsPlot2DAvailable();
      }

      #endregion

      #endregion

      #region Event Handlers

      #region OnFinishedResize

      private void OnFinishedResize(object sender, RoutedEventArgs e)
      {
         FinishedResize();
      }

      #endregion

      #region CurrentPlotChanged

      /// <summary>
      /// Rebuilds everything. DetachViews runs first because the create methods subscribe chart
      /// events and add chart children, and would stack them on a view still attached.
      /// </summary>
      private void CurrentPlotChanged(bool suppressPlotterUpdate)
      {
         if (_suppressCurrentPlotChanged || suppressPlotterUpdate)
            return;

         DetachViews();

         InitPlotterView();
      }

      #endregion

      #region OnLegendDoubleClick

      /// <summary>
      /// Shared by the 2D legend and the 3D legend box. Only a left-button double click opens the
      /// series editor, but the event is marked handled for every button.
      /// </summary>
      public void OnLegendDoubleClick(object sender, MouseEventArgs e)
      {
         if (e.LeftButton == MouseButtonState.Pressed)
         {
            EditDataSeries();
         }
         e.Handled = true;
      }

      #endregion

      #endregion

      #region Private Methods

      #region InitPlotterView

      /// <summary>
      /// Setting IsCurrentView3D runs its callback when the value changes, and that callback may
      /// already build a view through UpdateCurrentViewType. The explicit branch below still
      /// initializes the chosen view, and InitSurfacePlotterView detaches before building, so a
      /// second call replaces the content.
      /// </summary>
      private void InitPlotterView()
      {
         Is3DAvailable = IsSurfacePlotPossible();
         IsCurrentView3D = Is3DAvailable && CurrentPlot?.Graph?.Show3D == true;
         _seriesCounter = 0;

         if (IsCurrentView3D)
            InitSurfacePlotterView();
         else
            CreatePlotterView();

         SetShowUserCommands(true);
      }

      #endregion

      #region DetachViews

      /// <summary>
      /// Both views are detached and the user commands hidden. Each detach method returns at once
      /// when its view was never initialized.
      /// </summary>
      private void DetachViews()
      {
         DetachSurfacePlotterView();
         DetachPlotterView();
         SetShowUserCommands(false);
      }

      #endregion

      #region IsSurfacePlotPossible

      /// <summary>
      /// Needs a Z axis collection, at least two sets, and a SpecifiedZ on every set. For example,
      /// three sets where one has no SpecifiedZ return false, and so does a single set even with a
      /// Z value.
      /// </summary>
      private bool IsSurfacePlotPossible()
      {
         if (CurrentPlot?.Graph?.Axes?.ZAxis != null)
         {
            var graph = CurrentPlot.Graph;
            if (graph != null && graph.Set?.Length >= 2)
            {
               return !CurrentPlot.Graph.Set.Any(set => set.SpecifiedZ == null);
            }
         }
         return false;
      }

      #endregion

      #region PlotChanged

      /// <summary>
      /// The flag makes CurrentPlotChanged skip this event, so listeners outside the control are
      /// told of the edit while this control keeps its views.
      /// </summary>
      private void PlotChanged()
      {
         _suppressCurrentPlotChanged = true;
         CurrentPlot.RaiseChangedEvent(false);
         _suppressCurrentPlotChanged = false;
      }

      #endregion

      #region GetCurrentSeriesColors

      /// <summary>
      /// Gives one entry per set in set order. An explicit LineColour wins; otherwise the colour is
      /// read from the series of the current view, and an empty string is used when no matching
      /// series is found.
      /// </summary>
      private string[] GetCurrentSeriesColors()
      {
         var colors = new List<string>();
         foreach (var set in CurrentPlot.Graph.Set)
         {
            if (!string.IsNullOrWhiteSpace(set.LineColour))
               colors.Add(set.LineColour);
            else if (IsCurrentView3D)
               colors.Add(GetSurfaceCurrentSeriesColor(set));
            else
               colors.Add(GetPlotterCurrentSeriesColor(set));
         }
         return colors.ToArray();
      }

      #endregion

      #region OKToSetXYandZValuesOutsideOfBulkScreenDataEdit

      /// <summary>
      /// True only when the first X axis has the type "Static Analysis". This gates Alt-click
      /// positioning of the time indicator and its visibility.
      /// </summary>
      private bool OKToSetXYandZValuesOutsideOfBulkScreenDataEdit()
      {
         return CurrentPlot != null &&
            CurrentPlot.Graph != null &&
            CurrentPlot.Graph.Axes != null &&
            CurrentPlot.Graph.Axes.XAxis != null &&
            CurrentPlot.Graph.Axes.XAxis[0] != null &&
            CurrentPlot.Graph.Axes.XAxis[0].Type == "Static Analysis";
      }

      #endregion

      /// <summary>
      /// Alt-click inside the data area moves the time indicator to the clicked X. In any other
      /// case the event is left unhandled so the chart's own mouse handling goes on.
      /// </summary>
      public void OnPlotterMouseDown(object sender, MouseButtonEventArgs e)
      {
         if (!OKToSetXYandZValuesOutsideOfBulkScreenDataEdit() || !(Keyboard.IsKeyDown(Key.LeftAlt)))
         {
            e.Handled = false;
            return;
         }
         if (!IsPlot2DAvailable())
            return;

         if (_cartesianPlot.MainCanvas == null || TimeIndicator == null)
         {
            return;
         }
         var touch = e.GetPosition(_cartesianPlot.MainCanvas);
         var currentTransform = _cartesianPlot.Viewport.Transform;

         // Clicks outside the Viewport's Output rectangle, such as on the axes or the title, are
         // ignored.
         if (!_cartesianPlot.Viewport.Output.Contains(touch))
            return;
         var dataPoint = currentTransform.ScreenToData(touch);
         // The two-way binding pushes this X into DynamicCurrentTime.
         TimeIndicator.Value = dataPoint.X;
         e.Handled = true;
      }

      #region CreatePlotterView

      /// <summary>
      /// Builds the 2D view, reusing one ChartPlotter across rebuilds. It subscribes events and
      /// adds children each time, so it must be paired with DetachPlotterView before the next
      /// build.
      /// </summary>
      private void CreatePlotterView()
      {
         if (_cartesianPlot == null)
            _cartesianPlot = new ChartPlotter();

         // Set before the update calls below, because each of them returns early unless
         // IsPlot2DAvailable is true.
         _isPlotterViewStyleInitialized = true;

         //Remove the commands binding from the Plotter control, so that we don't have shortcut keys appear for a second if the view is refreshed.
         _cartesianPlot.CommandBindings.Clear();

         //attach events to Plotter control
         _cartesianPlot.LayoutUpdated += UpdateDynamicAxisExtents;

         //Disable standard gui for plotter
         _cartesianPlot.Children.Remove(_cartesianPlot.DefaultContextMenu);
         // Double-clicking the legend opens the series editor through OnLegendDoubleClick;
         // DetachPlotterView removes this handler.
         _cartesianPlot.Legend.MouseDoubleClick += OnLegendDoubleClick;

         // Saved here, before UpdatePlotView may swap in a log transform.
         _dataTransform = _cartesianPlot.DataTransform; //Backup for log/linear

         //attach time cursor
         if (_timeIndicator != null)
         {
            // The previous indicator loses its binding and is removed, so only one line stays
            // bound to DynamicCurrentTime.
            BindingOperations.ClearBinding(_timeIndicator, VerticalLine.ValueProperty);
            _cartesianPlot.Children.Remove(_timeIndicator);
         }
         _timeIndicator = new VerticalLine
         {
            Stroke = new SolidColorBrush(Colors.DarkGray),
            StrokeDashArray = new DoubleCollection { 10, 5, 5, 5 },
            Visibility = Visibility.Hidden,
         };
         _timeIndicatorAnimationPlaying = false;

         // Two-way: a new DynamicCurrentTime moves the line, and a line moved by Alt-click writes
         // its value back.
         var timeIndicatorBinding = new Binding("DynamicCurrentTime");
         timeIndicatorBinding.Source = this;
         timeIndicatorBinding.Mode = BindingMode.TwoWay;
         BindingOperations.SetBinding(_timeIndicator, VerticalLine.ValueProperty, timeIndicatorBinding);

         _cartesianPlot.Children.Add(_timeIndicator);
         _cartesianPlot.MouseDown += OnPlotterMouseDown;

         // Title, series, transform and range, indicator visibility, legend and ControlToRender
         // are refreshed in that order, then the view is fitted to the data.
         UpdatePlotterChartTitle();
         UpdatePlotterPlotPoints();
         UpdatePlotView();
         UpdatePlotterTimeIndicator();
         UpdatePlotterLegendVisibility();
         UpdateCurrentViewType();

         FitPlotterView();
      }
      #endregion

      #region DetachPlotterView

      /// <summary>
      /// Only acts when the 2D view is initialized. It removes the handlers added by
      /// CreatePlotterView and the title, series and header children, then clears the flag and
      /// ControlToRender.
      /// </summary>
      private void DetachPlotterView()
      {
         //Detach events from Plotter control
         if (IsPlot2DAvailable())
         {
            _cartesianPlot.MouseDown -= OnPlotterMouseDown;
            _cartesianPlot.LayoutUpdated -= UpdateDynamicAxisExtents;

            _cartesianPlot.Legend.MouseDoubleClick -= OnLegendDoubleClick;

            _cartesianPlot.Children.RemoveAllOfType(typeof(HorizontalTitleEditor));
            _cartesianPlot.Children.RemoveAllOfType(typeof(VerticalTitleEditor));
            _cartesianPlot.Children.RemoveAllOfType(typeof(LineGraph));
            _cartesianPlot.Children.RemoveAllOfType(typeof(MarkerPointsGraph));
            _cartesianPlot.Children.RemoveAllOfType(typeof(ChartTitleHeader));

            _seriesCounter = 0;

            UpdatePlotterTimeIndicator();

            _isPlotterViewStyleInitialized = false;
            ControlToRender = null;
         }
      }
      #endregion

      #region UpdatePlotView

      /// <summary>
      /// Picks the coordinate transform from the first axes. Both linear restores the saved
      /// transform, a linear Y alone uses LogLinearTransform, and a linear X alone uses
      /// LinearLogTransform. When neither is linear, no branch runs and the current transform
      /// stays.
      /// </summary>
      private void UpdatePlotView()
      {
         if (!IsPlot2DAvailable())
            return;
         UpdatePlotterAxesTitles();
         bool xlinear = CurrentPlot.Graph.Axes.XAxis[0].Format == AxisFormats.Linear;
         bool ylinear = CurrentPlot.Graph.Axes.YAxis[0].Format == AxisFormats.Linear;
         if (xlinear && ylinear)
         {
            _cartesianPlot.DataTransform = _dataTransform;
         }
         else if (ylinear)
         {
            _cartesianPlot.DataTransform = new LogLinearTransform();
         }
         else if (xlinear)
         {
            _cartesianPlot.DataTransform = new LinearLogTransform();
         }

         // A fixed range is used only when all four view limits are specified. The corners are
         // mapped through the chosen transform, so log axes place them correctly in viewport
         // space.
         if (CurrentPlot.Graph.Axes.XAxis[0].ViewMinSpecified && CurrentPlot.Graph.Axes.XAxis[0].ViewMaxSpecified && CurrentPlot.Graph.Axes.YAxis[0].ViewMinSpecified && CurrentPlot.Graph.Axes.YAxis[0].ViewMaxSpecified)
         {
            //View ranges are specified
            var minPoint = new Point(CurrentPlot.Graph.Axes.XAxis[0].ViewMin, CurrentPlot.Graph.Axes.YAxis[0].ViewMin);
            var maxPoint = new Point(CurrentPlot.Graph.Axes.XAxis[0].ViewMax, CurrentPlot.Graph.Axes.YAxis[0].ViewMax);

            _cartesianPlot.Viewport.Visible = new Rect(_cartesianPlot.DataTransform.DataToViewport(minPoint), _cartesianPlot.DataTransform.DataToViewport(maxPoint));
         }
         else
         {
            //View ranges need to be auto
            _cartesianPlot.Viewport.Visible = new Rect(0, 0, 1, 1);
            _cartesianPlot.FitToView();
         }
      }
      #endregion

      #region UpdatePlotterAxesTitles

      /// <summary>
      /// Removes the existing title editors before adding new ones, so repeated calls don't stack
      /// titles. A title with units reads "Title (Units)", for example "Time (s)".
      /// </summary>
      private void UpdatePlotterAxesTitles()
      {
         if (!IsPlot2DAvailable())
            return;

         _cartesianPlot.Children.RemoveAllOfType(typeof(HorizontalTitleEditor));
         _cartesianPlot.Children.RemoveAllOfType(typeof(VerticalTitleEditor));

         var firstRun = true;

         foreach (XAxis x in CurrentPlot.Graph.Axes.XAxis)
         {
            if (!firstRun)
            {
               _cartesianPlot.Children.Add(new HorizontalAxis());
            }
            else
            {
               firstRun = true;
            }

            string text = x.Title;
            if (!string.IsNullOrEmpty(x.Units))
            {
               text = text + " (" + x.Units + ")";
            }

            _cartesianPlot.Children.Add(new HorizontalTitleEditor(this) { Content = text });
         }

         firstRun = true;

         foreach (YAxis y in CurrentPlot.Graph.Axes.YAxis)
         {
            if (!firstRun)
            {
               _cartesianPlot.Children.Add(new VerticalAxis());
            }
            else
            {
               firstRun = true;

            }
            string text = y.Title;
            if (!string.IsNullOrEmpty(y.Units))
            {
               text = text + " (" + y.Units + ")";
            }

            _cartesianPlot.Children.Add(new VerticalTitleEditor(this) { Content = text });
         }
      }
      #endregion

      #region UpdatePlotterChartTitle

      /// <summary>
      /// Reuses the existing ChartTitleHeader when there is one and only changes its text;
      /// otherwise it adds a new header.
      /// </summary>
      private void UpdatePlotterChartTitle()
      {
         if (!IsPlot2DAvailable())
            return;

         var chartTitle = _cartesianPlot.Children.FirstOrDefault(e => e is ChartTitleHeader) as ChartTitleHeader;

         if (chartTitle == null)
            _cartesianPlot.Children.Add(new ChartTitleHeader(this) { Content = CurrentPlot.HeaderInfo.Titles.GraphName });
         else
            chartTitle.Content = CurrentPlot.HeaderInfo.Titles.GraphName;
      }
      #endregion

      #region DefaultColour

      /// <summary>
      /// Cycles through six base colours and lightens one step per full cycle. For example,
      /// _seriesCounter 7 gives base 7 % 6 = 1 and level 7 / 6 = 1, so the second colour passes
      /// once through ControlPaint.Light.
      /// </summary>
      public Color DefaultColour()
      {
         var baseIndex = _seriesCounter % 6;
         var tmpColour = DefaultExcelColours(baseIndex);

         var lighteningLevel = _seriesCounter / 6;

         for (int i = 0; i < lighteningLevel; ++i)
         {
            tmpColour = System.Windows.Forms.ControlPaint.Light(tmpColour);
         }

         return Color.FromArgb(tmpColour.A, tmpColour.R, tmpColour.G, tmpColour.B);
      }

      /// <summary>
      /// A null colour takes the next default and advances _seriesCounter. Otherwise the string is
      /// parsed by ColorTranslator.FromHtml, for example "#FF0000", and the counter is left alone.
      /// </summary>
      public Color DetermineSeriesColour(string seriesHexColour)
      {
         Color returnColor = default(Color);
         if (seriesHexColour == null)
         {
            returnColor = DefaultColour();
            _seriesCounter++;
         }
         else
         {
            var seriesColour = System.Drawing.ColorTranslator.FromHtml(seriesHexColour);
            returnColor = Color.FromArgb(seriesColour.A, seriesColour.R, seriesColour.G, seriesColour.B);
         }
         return returnColor;
      }

      /// <summary>
      /// Bases 0 to 5 map to the six colours below. Any other value gives white, but DefaultColour
      /// only passes values 0 to 5.
      /// </summary>
      public static System.Drawing.Color DefaultExcelColours(int nBase)
      {
         if (nBase == 0)
         { return System.Drawing.Color.FromArgb(255, 69, 114, 167); } //default  blue 4572A7
         else if (nBase == 1)
         { return System.Drawing.Color.FromArgb(255, 170, 70, 67); } //default red AA4643
         else if (nBase == 2)
         { return System.Drawing.Color.FromArgb(255, 137, 165, 78); } //default green 89A54E
         else if (nBase == 3)
         { return System.Drawing.Color.FromArgb(255, 113, 88, 143); } //default purple 71588F
         else if (nBase == 4)
         { return System.Drawing.Color.FromArgb(255, 65, 152, 175); } //default teal 4198AF
         else if (nBase == 5)
         { return System.Drawing.Color.FromArgb(255, 219, 132, 61); } //default orange DB843D
         else
         { return System.Drawing.Color.FromArgb(255, 255, 255, 255); }//default white FFFFFF
      }
      #endregion

      #region UpdatePlotterLegendVisibility

      /// <summary>
      /// The legend is made visible first, so every case except Hidden shows it. A case either
      /// returns or breaks, and both end the method because nothing follows the switch.
      /// </summary>
      private void UpdatePlotterLegendVisibility()
      {
         if (!IsPlot2DAvailable() || _cartesianPlot.Legend == null)
            return;

         _cartesianPlot.LegendVisible = true;
         switch (GraphLegend)
         {
            case GraphLegend.Hidden:
               _cartesianPlot.LegendVisible = false;
               return;

            case GraphLegend.TopLeft:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Top;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Left;
               return;

            case GraphLegend.TopCenter:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Top;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Center;
               return;

            case GraphLegend.TopRight:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Top;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Right;
               break;

            case GraphLegend.MidLeft:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Center;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Left;
               return;

            case GraphLegend.MidCenter:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Center;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Center;
               break;

            case GraphLegend.MidRight:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Center;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Right;
               break;

            case GraphLegend.BottomLeft:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Bottom;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Left;
               return;

            case GraphLegend.BottomCenter:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Bottom;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Center;
               break;

            case GraphLegend.BottomRight:
               _cartesianPlot.Legend.VerticalAlignment = VerticalAlignment.Bottom;
               _cartesianPlot.Legend.HorizontalAlignment = HorizontalAlignment.Right;
               break;
         }
      }
      #endregion

      #region Update Plotter View

      #region UpdatePlotterGridLines
      /// <summary>
      /// Major grid lines map to the AxisGrid's major ticks in both directions.
      /// </summary>
      private void UpdatePlotterGridLines()
      {
         if (!IsPlot2DAvailable())
            return;

         _cartesianPlot.AxisGrid.DrawVerticalTicks = CurrentPlot.Graph.ShowMajorGridLines;
         _cartesianPlot.AxisGrid.DrawHorizontalTicks = CurrentPlot.Graph.ShowMajorGridLines;
      }
      #endregion

      #region UpdatePlotterMinorGridLines
      /// <summary>
      /// Minor grid lines map to the AxisGrid's minor ticks in both directions.
      /// </summary>
      private void UpdatePlotterMinorGridLines()
      {
         if (!IsPlot2DAvailable())
            return;

         _cartesianPlot.AxisGrid.DrawVerticalMinorTicks = CurrentPlot.Graph.ShowMinorGridLines;
         _cartesianPlot.AxisGrid.DrawHorizontalMinorTicks = CurrentPlot.Graph.ShowMinorGridLines;
      }
      #endregion
      #region UpdatePlotterCrosshair
      /// <summary>
      /// The crosshair flag controls every CursorCoordinateGraph child and switches the mouse
      /// cursor to a cross. The tooltip flag separately controls every ToolTipDisplayGraph child.
      /// </summary>
      private void UpdatePlotterCrosshair()
      {
         if (!IsPlot2DAvailable())
            return;

         var crosshairVisibility = ShowCrosshair ? Visibility.Visible : Visibility.Hidden;
         foreach (var coordinateGraph in _cartesianPlot.Children.OfType<CursorCoordinateGraph>())
         {
            coordinateGraph.Visibility = crosshairVisibility;
         }

         if (crosshairVisibility == Visibility.Visible)
            _cartesianPlot.Cursor = Cursors.Cross;
         else
            _cartesianPlot.Cursor = null;

         var tooltipVisibility = ShowToolTips ? Visibility.Visible : Visibility.Hidden;
         foreach (var tooltipGraph in _cartesianPlot.Children.OfType<ToolTipDisplayGraph>())
         {
            tooltipGraph.Visibility = tooltipVisibility;
         }
      }
      #endregion

      #region UpdatePlotterTimeIndicator
      /// <summary>
      /// Shows the indicator only when the X axis type allows it and an animation is attached; in
      /// every other case it is hidden.
      /// </summary>
      private void UpdatePlotterTimeIndicator()
      {
         if (TimeIndicator == null)
         {
            return;
         }

         if (!OKToSetXYandZValuesOutsideOfBulkScreenDataEdit() || !_timeIndicatorAnimationPlaying)
         {
            TimeIndicator.Visibility = Visibility.Hidden;
         }
         else
         {
            TimeIndicator.Visibility = Visibility.Visible;
         }
      }
      #endregion

      #region IsPlot2DAvailable
      /// <summary>
      /// True only while the 2D view is built and a plot with a graph is set.
      /// </summary>
      private bool IsPlot2DAvailable()
      {
         return _isPlotterViewStyleInitialized && CurrentPlot != null && CurrentPlot.Graph != null;
      }
      #endregion

      #region FitPlotterView
      private void FitPlotterView()
      {
         if (!IsPlot2DAvailable())
            return;

         _cartesianPlot.FitToView();
      }
      #endregion

      #region SetPlotterForResizing
      /// <summary>
      /// Hides the legend and time indicator and swaps ControlToRender for a screenshot of the
      /// chart while a resize runs. SetPlotterAfterResize reverses it.
      /// </summary>
      private void SetPlotterForResizing()
      {
         if (!IsPlot2DAvailable())
            return;

         _cartesianPlot.LegendVisible = false;
         TimeIndicator.Visibility = Visibility.Hidden;

         ControlToRender = ScreenShooter.GetScreenShotAsImage(_cartesianPlot, true);
      }
      #endregion

      #region SetPlotterAfterResize
      /// <summary>
      /// Restores legend and indicator visibility from their settings and points ControlToRender
      /// back at the live chart.
      /// </summary>
      private void SetPlotterAfterResize()
      {
         if (!IsPlot2DAvailable())
            return;

         UpdatePlotterLegendVisibility();
         UpdatePlotterTimeIndicator();

         ControlToRender = _cartesianPlot;
      }
      #endregion

      #region UpdatePlotterCurveStyle
      /// <summary>
      /// Tags all four child graphs with the set's SetID so MatchesGuid can later find every child
      /// of a set. Markers are sized from the line thickness plus 5, so a thickness of 2 gives
      /// markers of size 7.
      /// </summary>
      private void UpdatePlotterCurveStyle(LineGraph lineGraph, MarkerPointsGraph pointGraph, CursorCoordinateGraph cursorGraph, ToolTipDisplayGraph tooltipGraph, Set set)
      {
         if (!IsPlot2DAvailable())
            return;

         lineGraph.Tag = set.SetID;
         pointGraph.Tag = set.SetID;
         cursorGraph.Tag = set.SetID;
         tooltipGraph.Tag = set.SetID;

         lineGraph.Stroke = new SolidColorBrush(DetermineSeriesColour(set.LineColour));
         lineGraph.StrokeThickness = set.LineThickness;

         lineGraph.SetValue(Legend.DescriptionProperty, set.Name);

         SetDataSetName(lineGraph, set.Name);
         SetDataSetName(pointGraph, set.Name);

         switch (set.MarkerType)
         {
            case MarkerTypes.None:
               pointGraph.Marker = null;
               break;
            case MarkerTypes.Circle:
               pointGraph.Marker = new CirclePointMarker { Size = lineGraph.StrokeThickness + 5, Fill = lineGraph.Stroke };
               break;
            case MarkerTypes.Triangle:
               pointGraph.Marker = new TrianglePointMarker { Size = lineGraph.StrokeThickness + 5, Fill = lineGraph.Stroke };
               break;
            default:
               pointGraph.Marker = null;
               break;

         }
      }
      #endregion

      #region UpdatePlotterRemovedSets
      /// <summary>
      /// Removes each chart child whose Tag holds the SetID of a removed set. ToList copies the
      /// matches first, so the collection is not changed while it is being enumerated.
      /// </summary>
      private void UpdatePlotterRemovedSets(Set[] removedSets)
      {
         if (!IsPlot2DAvailable())
            return;

         foreach (var axesControl in _cartesianPlot.Children.Where(e => removedSets.FirstOrDefault((s) => this.MatchesGuid(e as FrameworkElement, s.SetID)) != null).ToList())
         {
            _cartesianPlot.Children.Remove(axesControl);
         }
      }
      #endregion

      #endregion

      #region Update Plotter Notifications

      #region UpdateDynamicAxisExtents
      /// <summary>
      /// Runs on every LayoutUpdated of the chart. It turns the visible viewport corners back into
      /// data coordinates through the current transform and passes them to Plot.UpdateAxisExtents.
      /// </summary>
      private void UpdateDynamicAxisExtents(object sender, EventArgs e)
      {
         if (!IsPlot2DAvailable())
            return;

         var topLeft = _cartesianPlot.Viewport.Visible.XMinYMin;
         var bottomRight = _cartesianPlot.Viewport.Visible.XMaxYMax;

         CurrentPlot.UpdateAxisExtents(_cartesianPlot.DataTransform.ViewportToData(topLeft), _cartesianPlot.DataTransform.ViewportToData(bottomRight));
      }
      #endregion

      #endregion

      #region Update Plotter Custom Data

      #region UpdatePlotterPlotPoints
      /// <summary>
      /// Clears all series children and builds four children per set. Null sets and sets without
      /// points are skipped. Each axis is scaled by the set scale times the axis UnitScale, so
      /// XScale 2 with UnitScale 1000 plots X values multiplied by 2000.
      /// </summary>
      private void UpdatePlotterPlotPoints()
      {

         if (!IsPlot2DAvailable() || CurrentPlot.Graph.Set == null)
            return;

         _cartesianPlot.Children.RemoveAllOfType(typeof(LineGraph));
         _cartesianPlot.Children.RemoveAllOfType(typeof(MarkerPointsGraph));
         _cartesianPlot.Children.RemoveAllOfType(typeof(CursorCoordinateGraph));
         _cartesianPlot.Children.RemoveAllOfType(typeof(ToolTipDisplayGraph));

         foreach (Set series in CurrentPlot.Graph.Set)
         {
            if (series == null || series.PlotPoint == null || series.PlotPoint.Length < 1)
               continue;
            var xScale = series.XScale * CurrentPlot.Graph.Axes.XAxis[0].UnitScale;
            var yScale = series.YScale * CurrentPlot.Graph.Axes.YAxis[0].UnitScale;

            var dataSource = new EnumerableDataSource<PlotPoint>(series.PlotPoint);
            dataSource.SetXMapping((e => e.X * xScale));
            dataSource.SetYMapping(e => e.Y * yScale);

            var lineGraph = new LineGraph(dataSource);
            if (series.Hidden)
            {
               lineGraph.Visibility = Visibility.Hidden;
            }

            _cartesianPlot.Children.Add(lineGraph);
            SetXScale(lineGraph, xScale);
            SetYScale(lineGraph, yScale);

            // The marker graph shares the line's data source, so markers sit on the same scaled
            // points.
            var pointGraph = new MarkerPointsGraph(lineGraph.DataSource);
            _cartesianPlot.Children.Add(pointGraph);

            // Crosshair and tooltip graphs start hidden. UpdatePlotterCrosshair shows them
            // according to ShowCrosshair and ShowToolTips.
            var cursorGraph = new CursorCoordinateGraph { Visibility = Visibility.Hidden };
            _cartesianPlot.Children.Add(cursorGraph);

            var tooltipGraph = new ToolTipDisplayGraph(this) { Visibility = Visibility.Hidden };
            _cartesianPlot.Children.Add(tooltipGraph);

            UpdatePlotterCurveStyle(lineGraph, pointGraph, cursorGraph, tooltipGraph, series);
         }
      }
      #endregion

      #region UpdatePlotterNewSets
      /// <summary>
      /// New or edited sets in 2D are handled by rebuilding every series.
      /// </summary>
      private void UpdatePlotterNewSets()
      {
         UpdatePlotterPlotPoints();
      }
      #endregion

      #region MatchesGuid
      /// <summary>
      /// True only for an element whose Tag is a Guid equal to id; a null element or a non-Guid tag
      /// gives false.
      /// </summary>
      private bool MatchesGuid(FrameworkElement obj, Guid id)
      {
         return obj != null && obj.Tag is Guid && (Guid)obj.Tag == id;
      }
      #endregion

      #region GetPlotterCurrentSeriesColor
      /// <summary>
      /// Reads the stroke of the line tagged with the set's ID; SolidColorBrush.ToString gives the
      /// #AARRGGBB form. An empty string is returned when no line matches.
      /// </summary>
      private string GetPlotterCurrentSeriesColor(Set set)
      {
         string hexColor = String.Empty;
         var lineGraph = _cartesianPlot.Children.OfType<LineGraph>().FirstOrDefault((graph) => MatchesGuid(graph, set.SetID));
         if (lineGraph != null)
            hexColor = lineGraph.Stroke.ToString();
         return hexColor;
      }
      #endregion

      #endregion

      #endregion

      #region Surface Plotter

      #region View3D - Mutable Public Properties, Static Fields, Events, Methods

      #region PlotterControl3D
      /// <summary>
      /// Null until the first 3D view is built. After that the same chart is reused for each plot.
      /// </summary>
      public LightningChartUltimate PlotterControl3D
      {
         get { return _lightningChart; }
      }
      #endregion

      /// <summary>
      /// Computes the check once per 3D build and then returns the cached answer.
      /// </summary>
      private bool Is3dPlotAvailable()
      {
         if (!_isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X.HasValue)
         {
            _isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X = Get_isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X();
         }
         return _isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X.Value;
      }

      /// <summary>
      /// True when, in every set, X never decreases from one point to the next. For example, X
      /// values {1, 2, 2, 3} pass and {1, 3, 2} fail; it is also false while the 3D view is not
      /// initialized.
      /// </summary>
      private bool Get_isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X()
      {
         if (!IsSurfacePlot3DAvailable())
            return false;

         foreach (Set set in CurrentPlot.Graph.Set)
         {
            double previousX = set.PlotPoint[0].X;
            foreach (var plotPoint in set.PlotPoint.Skip(1))
            {
               if (plotPoint.X < previousX)
                  return false;
               previousX = plotPoint.X;
            }
         }
         return true;
      }

      /// <summary>
      /// True only while the 3D view is built and a plot with a graph is set.
      /// </summary>
      private bool IsSurfacePlot3DAvailable()
      {
         return _isSurfacePlotterViewStyleInitialized && CurrentPlot != null && CurrentPlot.Graph != null;
      }

      #region BeginMutex

      /// <summary>
      /// Brackets chart edits with BeginUpdate, and disposing the result runs EndUpdate and clears
      /// the override cursor. It returns null when there is no chart or the monitor reports busy;
      /// using accepts null, so the body still runs without its own update pair.
      /// </summary>
      private IDisposable BeginMutex(bool showWaitCursor)
      {
         if (_lightningChart == null || _accessMonitor.IsBusy)
            return null;

         if (showWaitCursor)
            Mouse.OverrideCursor = Cursors.Wait;

         _lightningChart.BeginUpdate();
         return _accessMonitor.StartAccess(() =>
         {
            _lightningChart.EndUpdate();
            Mouse.OverrideCursor = null;
         });
      }

      #endregion

      #region InitSurfacePlotterView

      /// <summary>
      /// Needs a plot with sets. The chart is created only once and reused; each call then clears
      /// and rebuilds its content inside one BeginMutex with a wait cursor.
      /// </summary>
      private void InitSurfacePlotterView()
      {
         if (CurrentPlot == null || CurrentPlot.Graph == null || CurrentPlot.Graph.Set == null)
            return;

         if (_lightningChart == null)
         {
            _lightningChart = new LightningChartUltimate("LIGHTNINGCHART-LICENSE-KEY-PLACEHOLDER");
            _lightningChart.View3D.Camera.MinimumViewDistance = 10;
            _lightningChart.ChartRenderOptions.DeviceType = RendererDeviceType.WPF;
            _lightningChart.ActiveView = ActiveView.View3D;
            _lightningChart.View3D.WallOnTop.Visible = false;

         }

         using (BeginMutex(true))
         {
            DetachSurfacePlotterView();

            // The monotonic X check is reset so it is worked out again for this plot, and the flag
            // is set before the updates because each of them checks IsSurfacePlot3DAvailable.
            _isLastDataPoint_X_greaterThanOrEqualTo_FirstDataPoint_X = null;
            _isSurfacePlotterViewStyleInitialized = true;

            _lightningChart.ChartBackground.Style = RectFillStyle.None;
            _lightningChart.ChartBackground.Color = Colors.Transparent;
            _lightningChart.View3D.Camera.OrthographicCamera = IsOrthographicView;

            UpdateSurfacePlotterChartTitle();
            // Axis ranges are set before the crosshair and the surfaces, because the crosshair is
            // centred on the ranges and the surface palette is built from the Y axis range.
            UpdateSurfacePlotterAxesScale();
            UpdateSurfacePlotterAxesTitles();
            UpdateSurfacePlotterAxesFormat();
            // Plot points come before CreateSurfacePlotterCrosshair because they clear
            // PointLineSeries3D. Done later, that clear would remove the crosshair marker series.
            UpdateSurfacePlotterPlotPoints();
            UpdateSurfacePlotterSurfaceSeriesView();
            InitSurfacePlotterLegendBox();
            CreateSurfacePlotterCrosshair();
            UpdateSurfacePlotterLookAndFeel();
            UpdateSurfacePlotterCrosshair();
            UpdateSurfacePlotterLegendBox();
         }
         // Called after the mutex is disposed, so ControlToRender switches once the chart has
         // ended its update.
         UpdateCurrentViewType();
      }
      #endregion

      #region Reset Camera

      /// <summary>
      /// Adds degrees to one camera rotation and keeps the result in range. 360 is added first
      /// because % on doubles keeps the sign of the dividend: rotation 10 turned by -30 gives 370 -
      /// 30 = 340, and 340 % 360 = 340 instead of -20.
      /// </summary>
      public void Rotate3DPlot(AxisDimension3D rotationAxis, double degrees)
      {
         switch (rotationAxis)
         {
            case AxisDimension3D.X:
               _lightningChart.View3D.Camera.RotationX += 360;
               _lightningChart.View3D.Camera.RotationX += degrees;
               _lightningChart.View3D.Camera.RotationX %= 360;
               break;
            case AxisDimension3D.Y:
               _lightningChart.View3D.Camera.RotationY += 360;
               _lightningChart.View3D.Camera.RotationY += degrees;
               _lightningChart.View3D.Camera.RotationY %= 360;
               break;
            case AxisDimension3D.Z:
               _lightningChart.View3D.Camera.RotationZ += 360;
               _lightningChart.View3D.Camera.RotationZ += degrees;
               _lightningChart.View3D.Camera.RotationZ %= 360;
               break;
            default:
               break;
         }
      }

      #endregion

      #region DetachSurfacePlotterView

      /// <summary>
      /// Only acts when the 3D view is initialized. It removes every handler the build subscribed
      /// and clears rectangles, point-line series, annotations and meshes, which also removes the
      /// crosshair objects.
      /// </summary>
      private void DetachSurfacePlotterView()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.MouseMove -= OnViewMouseMove3D;
            _lightningChart.PreviewMouseDown -= OnViewPreviewMouseDown3D;
            _lightningChart.PreviewMouseUp -= OnViewPreviewMouseUp3D;

            _lightningChart.Title.MouseDoubleClick -= OnViewTitle3DMouseDoubleClick;
            _lightningChart.View3D.LegendBox.MouseDoubleClick -= OnLegendDoubleClick;

            _lightningChart.View3D.XAxisPrimary3D.Title.MouseDoubleClick -= OnViewXAxisTitle3DMouseDoubleClick;
            _lightningChart.View3D.YAxisPrimary3D.Title.MouseDoubleClick -= OnViewXAxisTitle3DMouseDoubleClick;
            _lightningChart.View3D.ZAxisPrimary3D.Title.MouseDoubleClick -= OnViewXAxisTitle3DMouseDoubleClick;

            _lightningChart.View3D.Rectangles.Clear();
            _lightningChart.View3D.PointLineSeries3D.Clear();
            _lightningChart.View3D.Annotations.Clear();
            _lightningChart.View3D.SurfaceMeshSeries3D.Clear();
         }

         _isSurfacePlotterViewStyleInitialized = false;
         ControlToRender = null;
      }

      #endregion

      #region ResetSurfacePlotterCamera

      /// <summary>
      /// Moves the camera to the Default predefined position.
      /// </summary>
      private void ResetSurfacePlotterCamera()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.View3D.Camera.SetPredefinedCamera(PredefinedCamera.Default);
         }
      }

      #endregion

      #region SetSurfacePlotterForResizing

      /// <summary>
      /// Hides the legend box and swaps ControlToRender for a screenshot of the 3D chart while a
      /// resize runs.
      /// </summary>
      private void SetSurfacePlotterForResizing()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         _lightningChart.View3D.LegendBox.Visible = false;

         ControlToRender = ScreenShooter.GetScreenShotAsImage(_lightningChart, true);
      }

      #endregion

      #region SetSurfacePlotterAfterResize

      /// <summary>
      /// Restores the legend box from the graph's setting and points ControlToRender back at the
      /// live chart.
      /// </summary>
      private void SetSurfacePlotterAfterResize()
      {
         UpdateSurfacePlotterLegendBox();

         ControlToRender = _lightningChart;
      }

      #endregion

      #region UpdateCurrentViewType

      /// <summary>
      /// Writes the current mode into Graph.Show3D so it is saved with the plot. It builds the view
      /// for that mode only if that view is not yet initialized, then shows it through
      /// ControlToRender.
      /// </summary>
      private void UpdateCurrentViewType()
      {
         if (CurrentPlot == null || CurrentPlot.Graph == null)
            return;

         CurrentPlot.Graph.Show3D = IsCurrentView3D;

         if (IsCurrentView3D)
         {
            if (!IsSurfacePlot3DAvailable())
            {
               InitSurfacePlotterView();
            }
            ControlToRender = _lightningChart;
         }
         else
         {
            if (!IsPlot2DAvailable())
            {
               CreatePlotterView();
            }
            ControlToRender = _cartesianPlot;
         }
      }

      #endregion

      #region UpdateSurfacePlotterChartTitle
      /// <summary>
      /// The title can be double-clicked to edit it. Each call keeps a single subscription, which
      /// detaching removes.
      /// </summary>
      private void UpdateSurfacePlotterChartTitle()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.Title.MoveByMouse = false;
            _lightningChart.Title.Text = CurrentPlot.HeaderInfo.Titles.GraphName;
            _lightningChart.Title.MouseHighlight = MouseOverHighlight.None;
            _lightningChart.Title.Shadow.Style = TextShadowStyle.Off;
            _lightningChart.Title.Color = Colors.Black;
            _lightningChart.Title.Font.Bold = false;
            _lightningChart.Title.MouseDoubleClick -= OnViewTitle3DMouseDoubleClick;
            _lightningChart.Title.MouseDoubleClick += OnViewTitle3DMouseDoubleClick;
         }
      }
      #endregion

      #region UpdateSurfacePlotterAxesTitles
      /// <summary>
      /// The units are appended after the helper runs, because the helper does not touch the text.
      /// Each call keeps a single double-click subscription on each title.
      /// </summary>
      private void UpdateSurfacePlotterAxesTitles()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.View3D.XAxisPrimary3D.Title.Text = CurrentPlot.Graph.Axes.XAxis[0].Title;
            UpdateSurfacePlotterAxesTitlesHelper(_lightningChart.View3D.XAxisPrimary3D.Title);

            if (!string.IsNullOrEmpty(CurrentPlot.Graph.Axes.XAxis[0].Units))
            {
               _lightningChart.View3D.XAxisPrimary3D.Title.Text += " (" + CurrentPlot.Graph.Axes.XAxis[0].Units + ")";
            }

            _lightningChart.View3D.YAxisPrimary3D.Title.Text = CurrentPlot.Graph.Axes.YAxis[0].Title;
            UpdateSurfacePlotterAxesTitlesHelper(_lightningChart.View3D.YAxisPrimary3D.Title);

            if (!string.IsNullOrEmpty(CurrentPlot.Graph.Axes.YAxis[0].Units))
            {
               _lightningChart.View3D.YAxisPrimary3D.Title.Text += " (" + CurrentPlot.Graph.Axes.YAxis[0].Units + ")";
            }

            _lightningChart.View3D.ZAxisPrimary3D.Title.Text = CurrentPlot.Graph.Axes.ZAxis[0].Title;
            UpdateSurfacePlotterAxesTitlesHelper(_lightningChart.View3D.ZAxisPrimary3D.Title);

            if (!string.IsNullOrEmpty(CurrentPlot.Graph.Axes.ZAxis[0].Units))
            {
               _lightningChart.View3D.ZAxisPrimary3D.Title.Text += " (" + CurrentPlot.Graph.Axes.ZAxis[0].Units + ")";
            }
         }
      }

      private void UpdateSurfacePlotterAxesTitlesHelper(AxisTitle3D title)
      {
         title.MouseHighlight = MouseOverHighlight.None;
         title.MouseDoubleClick -= OnViewXAxisTitle3DMouseDoubleClick;
         title.MouseDoubleClick += OnViewXAxisTitle3DMouseDoubleClick;
         title.Alignment = AxisTitleAlignment3D.YAxis;
         title.DistanceToAxis = 12;
         title.Color = Colors.Black;
         title.Font = new WpfFont("Segoe UI", 16);
         title.Shadow.Style = TextShadowStyle.HighContrast;
         title.Shadow.DropOffset = new PointIntXY(3, 3);
         title.Shadow.ContrastColor = Colors.WhiteSmoke;
      }

      #endregion

      #region UpdateSurfacePlotterAxesFormat
      /// <summary>
      /// Maps each axis format onto the chart's scale type, with Logarithmic and Log both giving a
      /// log scale. Any other format throws NotSupportedException; the using block still disposes
      /// the mutex, so the chart ends its update.
      /// </summary>
      private void UpdateSurfacePlotterAxesFormat()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.View3D.XAxisPrimary3D.LabelsColor = Colors.Black;
            _lightningChart.View3D.XAxisPrimary3D.MouseInteraction = false;
            switch (CurrentPlot.Graph.Axes.XAxis[0].Format)
            {
               case AxisFormats.Linear:
                  _lightningChart.View3D.XAxisPrimary3D.ScaleType = ScaleType.Linear;
                  break;
               case AxisFormats.Logarithmic:
               case AxisFormats.Log:
                  _lightningChart.View3D.XAxisPrimary3D.ScaleType = ScaleType.Logarithmic;
                  break;
               default:
                  throw new NotSupportedException("The X axis format is not supported.");
            }

            _lightningChart.View3D.YAxisPrimary3D.LabelsColor = Colors.Black;
            _lightningChart.View3D.YAxisPrimary3D.MouseInteraction = false;
            switch (CurrentPlot.Graph.Axes.YAxis[0].Format)
            {
               case AxisFormats.Linear:
                  _lightningChart.View3D.YAxisPrimary3D.ScaleType = ScaleType.Linear;
                  break;
               case AxisFormats.Logarithmic:
               case AxisFormats.Log:
                  _lightningChart.View3D.YAxisPrimary3D.ScaleType = ScaleType.Logarithmic;
                  break;
               default:
                  throw new NotSupportedException("The Y axis format is not supported.");
            }

            _lightningChart.View3D.ZAxisPrimary3D.LabelsColor = Colors.Black;
            _lightningChart.View3D.ZAxisPrimary3D.MouseInteraction = false;
            switch (CurrentPlot.Graph.Axes.ZAxis[0].Format)
            {
               case AxisFormats.Linear:
                  _lightningChart.View3D.ZAxisPrimary3D.ScaleType = ScaleType.Linear;
                  break;
               case AxisFormats.Logarithmic:
               case AxisFormats.Log:
                  _lightningChart.View3D.ZAxisPrimary3D.ScaleType = ScaleType.Logarithmic;
                  break;
               default:
                  throw new NotSupportedException("The Z axis format is not supported.");
            }
         }
      }
      #endregion

      #region UpdateSurfacePlotterLookAndFeel
      /// <summary>
      /// The 3D view has no tick grid, so the major grid-line setting shows or hides the chart
      /// walls.
      /// </summary>
      private void UpdateSurfacePlotterLookAndFeel()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            foreach (WallBase wall in _lightningChart.View3D.GetWalls())
            {
               wall.Visible = CurrentPlot.Graph.ShowMajorGridLines;
            }
         }
      }
      #endregion

      #region CreateSurfacePlotterCrosshair
      /// <summary>
      /// Builds the crosshair objects once per 3D build: two translucent planes, a sphere marker
      /// and a callout annotation. All start hidden with mouse interaction off, so they never show
      /// up as the object under the mouse.
      /// </summary>
      private void CreateSurfacePlotterCrosshair()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            // Each plane starts at the centre of the current axis ranges;
            // UpdateSurfacePlotterCrosshairVisualHelper moves them later.
            double centerX = (_lightningChart.View3D.XAxisPrimary3D.Minimum + _lightningChart.View3D.XAxisPrimary3D.Maximum) / 2;
            double centerY = (_lightningChart.View3D.YAxisPrimary3D.Minimum + _lightningChart.View3D.YAxisPrimary3D.Maximum) / 2;
            double centerZ = (_lightningChart.View3D.ZAxisPrimary3D.Minimum + _lightningChart.View3D.ZAxisPrimary3D.Maximum) / 2;

            _crosshairRectangleYAxis = new Rectangle3D(_lightningChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
            _crosshairRectangleYAxis.Center.SetValues(centerX, centerY, centerZ);
            _crosshairRectangleYAxis.Size.Height = _lightningChart.View3D.Dimensions.Z;
            _crosshairRectangleYAxis.Size.Width = _lightningChart.View3D.Dimensions.Y;
            _crosshairRectangleYAxis.Fill.UseImage = false;
            // Alpha 150 out of 255 leaves the planes partly transparent, so the data behind them
            // stays visible.
            _crosshairRectangleYAxis.Fill.Color = Color.FromArgb(150, 50, 50, 50);
            _crosshairRectangleYAxis.Rotation.SetValues(0, 0, -90);
            _crosshairRectangleYAxis.MouseInteraction = false;
            _crosshairRectangleYAxis.Visible = false;
            _lightningChart.View3D.Rectangles.Add(_crosshairRectangleYAxis);

            _crosshairRectangleXAxis = new Rectangle3D(_lightningChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
            _crosshairRectangleXAxis.Center.SetValues(centerX, centerY, centerZ);
            _crosshairRectangleXAxis.Size.Height = _lightningChart.View3D.Dimensions.Y;
            _crosshairRectangleXAxis.Size.Width = _lightningChart.View3D.Dimensions.Z;
            _crosshairRectangleXAxis.Fill.UseImage = false;
            _crosshairRectangleXAxis.Fill.Color = Color.FromArgb(150, 50, 50, 50);
            _crosshairRectangleXAxis.Rotation.SetValues(-90, 0, 0);
            _crosshairRectangleXAxis.MouseInteraction = false;
            _crosshairRectangleXAxis.Visible = false;
            _lightningChart.View3D.Rectangles.Add(_crosshairRectangleXAxis);

            _crosshairMarkerSeries = new PointLineSeries3D(_lightningChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
            _crosshairMarkerSeries.Tag = "CrosshairMarker";
            _crosshairMarkerSeries.ShowInLegendBox = false;
            _crosshairMarkerSeries.PointStyle.Shape3D = PointShape3D.Sphere;
            _crosshairMarkerSeries.PointStyle.Size3D.SetValues(2, 2, 2);
            _crosshairMarkerSeries.Material.DiffuseColor = Color.FromArgb(255, 255, 204, 0);
            _crosshairMarkerSeries.MouseInteraction = false;
            _crosshairMarkerSeries.Visible = false;
            _lightningChart.View3D.PointLineSeries3D.Add(_crosshairMarkerSeries);

            _crosshairTooltip = new Annotation3D(_lightningChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
            _crosshairTooltip.Sizing = Annotation3DSizing.Automatic;
            _crosshairTooltip.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
            _crosshairTooltip.LocationRelativeOffset.X = 20;
            _crosshairTooltip.MouseInteraction = false;
            _crosshairTooltip.Visible = false;
            _crosshairTooltip.Style = AnnotationStyle.RoundedCallout;
            _crosshairTooltip.CornerRoundRadius = 2;
            _crosshairTooltip.Shadow.Visible = false;
            _crosshairTooltip.BorderLineStyle.Width = 1;
            _crosshairTooltip.BorderLineStyle.Color = Colors.DarkGray;
            _crosshairTooltip.ArrowLineStyle.Width = 1;
            _crosshairTooltip.ArrowLineStyle.Color = Colors.DarkGray;
            _crosshairTooltip.ArrowLineStyle.Pattern = LinePattern.Solid;
            _crosshairTooltip.ArrowStyleBegin = ArrowStyle.None;
            _crosshairTooltip.ArrowStyleEnd = ArrowStyle.None;
            _crosshairTooltip.Fill.Style = RectFillStyle.ColorOnly;
            _crosshairTooltip.Fill.GradientFill = GradientFill.Linear;
            _crosshairTooltip.Fill.GradientColor = Colors.WhiteSmoke;
            _crosshairTooltip.Fill.Color = Colors.WhiteSmoke;
            _lightningChart.View3D.Annotations.Add(_crosshairTooltip);

            var xAxis = CurrentPlot.Graph.Axes.XAxis[0];
            var yAxis = CurrentPlot.Graph.Axes.YAxis[0];
            var zAxis = CurrentPlot.Graph.Axes.ZAxis[0];
            // The placeholders are passed as format arguments, so they are inserted literally and
            // filled in later. For example, X title "Time" with units "s" gives the line "Time:
            // {0:G6} (s)".
            _crosshairMarkerText = string.Format("{0}: {1}{2}\n", xAxis.Title.Trim(), "{0:G6}", string.IsNullOrWhiteSpace(xAxis.Units) ? string.Empty : string.Format(" ({0})", xAxis.Units));
            _crosshairMarkerText += string.Format("{0}: {1}{2}\n", yAxis.Title.Trim(), "{1:G6}", string.IsNullOrWhiteSpace(yAxis.Units) ? string.Empty : string.Format(" ({0})", yAxis.Units));
            _crosshairMarkerText += string.Format("{0}: {1}{2}", zAxis.Title.Trim(), "{2:G6}", string.IsNullOrWhiteSpace(zAxis.Units) ? string.Empty : string.Format(" ({0})", zAxis.Units));
         }
      }
      #endregion

      #region UpdateSurfacePlotterCrosshair
      /// <summary>
      /// With crosshair or tooltips on, it centres the crosshair, subscribes the three mouse
      /// handlers and turns on hit testing for data series. With both off, it unsubscribes, turns
      /// hit testing off and hides the crosshair.
      /// </summary>
      private void UpdateSurfacePlotterCrosshair()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            if (ShowCrosshair || ShowToolTips)
            {
               //Set to middle of axes
               UpdateSurfacePlotterCrosshairVisualHelper((_lightningChart.View3D.XAxisPrimary3D.Minimum + _lightningChart.View3D.XAxisPrimary3D.Maximum) / 2, (_lightningChart.View3D.YAxisPrimary3D.Minimum + _lightningChart.View3D.YAxisPrimary3D.Maximum) / 2, (_lightningChart.View3D.ZAxisPrimary3D.Minimum + _lightningChart.View3D.ZAxisPrimary3D.Maximum) / 2);

               _lightningChart.MouseMove += OnViewMouseMove3D;
               _lightningChart.PreviewMouseDown += OnViewPreviewMouseDown3D;
               _lightningChart.PreviewMouseUp += OnViewPreviewMouseUp3D;

               UpdateSurfacePlotterMouseInteraction(true);

            }
            else
            {
               _lightningChart.MouseMove -= OnViewMouseMove3D;
               _lightningChart.PreviewMouseDown -= OnViewPreviewMouseDown3D;
               _lightningChart.PreviewMouseUp -= OnViewPreviewMouseUp3D;

               UpdateSurfacePlotterMouseInteraction(false);
               UpdateSurfacePlotterCrosshairVisual(false);
            }
         }
      }

      /// <summary>
      /// Turns mouse hit testing on or off for every mesh and every point-line series except the
      /// crosshair marker. The marker is skipped so it is never the object found under the mouse.
      /// </summary>
      private void UpdateSurfacePlotterMouseInteraction(bool mouseInteraction)
      {
         using (BeginMutex(false))
         {
            _lightningChart.View3D.SurfaceMeshSeries3D.ForEach((surface) => surface.MouseInteraction = mouseInteraction);
            _lightningChart.View3D.PointLineSeries3D.ForEach(series =>
            {
               if (series != _crosshairMarkerSeries)
                  series.MouseInteraction = mouseInteraction;
            });
         }
      }

      /// <summary>
      /// The marker follows visible alone. The planes also need ShowCrosshair, and the callout also
      /// needs ShowToolTips.
      /// </summary>
      private void UpdateSurfacePlotterCrosshairVisual(bool visible)
      {
         using (BeginMutex(false))
         {
            _crosshairRectangleYAxis.Visible = visible && ShowCrosshair;
            _crosshairRectangleXAxis.Visible = visible && ShowCrosshair;
            _crosshairMarkerSeries.Visible = visible;
            _crosshairTooltip.Visible = visible && ShowToolTips;
         }
      }

      /// <summary>
      /// The first plane moves along X and the second along Z, while the marker and the callout
      /// target go to the exact point.
      /// </summary>
      private void UpdateSurfacePlotterCrosshairVisualHelper(double x, double y, double z)
      {
         using (BeginMutex(false))
         {
            _crosshairRectangleYAxis.Center.X = x;
            _crosshairRectangleXAxis.Center.Z = z;
            _crosshairMarkerSeries.Points = new SeriesPoint3D[] { new SeriesPoint3D(x, y, z) };
            // The marker size is taken from the first series whose first point has exactly this Z,
            // as its line width plus one; without such a series it stays at 2.
            var series = _lightningChart.View3D.PointLineSeries3D.FirstOrDefault(lineSeries => lineSeries.Points[0].Z == z);
            float markerSize = 2; //default
            if (series != null)
               markerSize = series.LineStyle.Width + 1; // +1 just makes it look better

            _crosshairMarkerSeries.PointStyle.Size3D.SetValues(markerSize, markerSize, markerSize);
            _crosshairTooltip.TargetAxisValues.X = x;
            _crosshairTooltip.TargetAxisValues.Z = z;
            _crosshairTooltip.TargetAxisValues.Y = y;

            //Set Label Text
            _crosshairTooltip.Text = String.Format(_crosshairMarkerText, _crosshairTooltip.TargetAxisValues.X, _crosshairTooltip.TargetAxisValues.Y, _crosshairTooltip.TargetAxisValues.Z);
         }
      }

      #endregion

      #region InitSurfacePlotterLegendBox

      /// <summary>
      /// Sets the legend box style once per build and subscribes OnLegendDoubleClick, which
      /// DetachSurfacePlotterView unsubscribes.
      /// </summary>
      private void InitSurfacePlotterLegendBox()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.View3D.LegendBox.AutoSize = true;
            _lightningChart.View3D.LegendBox.ShowIcons = true;
            _lightningChart.View3D.LegendBox.ShowCheckboxes = false;
            _lightningChart.View3D.LegendBox.MouseHighlight = MouseOverHighlight.None;
            _lightningChart.View3D.LegendBox.MouseDoubleClick += OnLegendDoubleClick;
            _lightningChart.View3D.LegendBox.AllowMouseResize = false;
            _lightningChart.View3D.LegendBox.MoveByMouse = false;
            _lightningChart.View3D.LegendBox.Layout = LegendBoxLayout.Vertical;

            _lightningChart.View3D.LegendBox.BorderWidth = 1;
            _lightningChart.View3D.LegendBox.BorderColor = Colors.DarkGray;
            _lightningChart.View3D.LegendBox.Fill.Color = Colors.White;
            _lightningChart.View3D.LegendBox.Fill.GradientColor = Colors.White;
            _lightningChart.View3D.LegendBox.Fill.GradientFill = GradientFill.Linear;

            _lightningChart.View3D.LegendBox.SeriesTitleColor = Colors.Black;
            _lightningChart.View3D.LegendBox.SeriesTitleFont = new WpfFont("Segoe UI", 14);

            _lightningChart.View3D.LegendBox.HighlightSeriesOnTitle = false;
            _lightningChart.View3D.LegendBox.Shadow.Visible = false;
         }
      }

      #endregion

      #region UpdateSurfacePlotterLegendBox

      /// <summary>
      /// Positions the legend box from the graph's Legend setting. Corner and edge positions use a
      /// 6 pixel offset inward, with the sign depending on the side.
      /// </summary>
      private void UpdateSurfacePlotterLegendBox()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            _lightningChart.View3D.LegendBox.Visible = true;

            switch (CurrentPlot.Graph.Legend)
            {
               case GraphLegend.Hidden:
                  _lightningChart.View3D.LegendBox.Visible = false;
                  break;

               case GraphLegend.TopLeft:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.TopLeft;
                  _lightningChart.View3D.LegendBox.Offset.X = 6;
                  _lightningChart.View3D.LegendBox.Offset.Y = 6;
                  break;
               case GraphLegend.TopCenter:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.TopCenter;
                  _lightningChart.View3D.LegendBox.Offset.X = 0;
                  _lightningChart.View3D.LegendBox.Offset.Y = 6;
                  break;
               case GraphLegend.TopRight:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.TopRight;
                  _lightningChart.View3D.LegendBox.Offset.X = -6;
                  _lightningChart.View3D.LegendBox.Offset.Y = 6;
                  break;

               case GraphLegend.MidLeft:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.LeftCenter;
                  _lightningChart.View3D.LegendBox.Offset.X = 6;
                  _lightningChart.View3D.LegendBox.Offset.Y = 0;
                  break;
               case GraphLegend.MidCenter:
                  _lightningChart.View3D.LegendBox.Visible = false;
                  // Centring is handed to Util.ThreadingUtil.DelayRun, and the box stays hidden
                  // until that lambda runs. For example, a chart 800 wide with a box 200 wide and
                  // BorderWidth 1 gets an X offset of (800 - 200) / 2 - 1 = 299.
                  Util.ThreadingUtil.DelayRun(this, () =>
                  {
                     // The legend box is centred manually once its size is known.
                     _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.Manual;
                     _lightningChart.View3D.LegendBox.Visible = true;
                     _lightningChart.View3D.LegendBox.Offset.X = ((int)((_lightningChart.ActualWidth - _lightningChart.View3D.LegendBox.Width) / 2)) - _lightningChart.View3D.LegendBox.BorderWidth;
                     _lightningChart.View3D.LegendBox.Offset.Y = ((int)((_lightningChart.ActualHeight - _lightningChart.View3D.LegendBox.Height) / 2)) - _lightningChart.View3D.LegendBox.BorderWidth;
                  });
                  break;
               case GraphLegend.MidRight:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.RightCenter;
                  _lightningChart.View3D.LegendBox.Offset.X = -6;
                  _lightningChart.View3D.LegendBox.Offset.Y = 0;
                  break;

               case GraphLegend.BottomLeft:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.BottomLeft;
                  _lightningChart.View3D.LegendBox.Offset.X = 6;
                  _lightningChart.View3D.LegendBox.Offset.Y = -6;
                  break;
               case GraphLegend.BottomCenter:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.BottomCenter;
                  _lightningChart.View3D.LegendBox.Offset.X = 0;
                  _lightningChart.View3D.LegendBox.Offset.Y = -6;
                  break;
               case GraphLegend.BottomRight:
                  _lightningChart.View3D.LegendBox.Position = LegendBoxPosition.BottomRight;
                  _lightningChart.View3D.LegendBox.Offset.X = -6;
                  _lightningChart.View3D.LegendBox.Offset.Y = -6;
                  break;
            }
         }
      }

      #endregion

      #region UpdateSurfacePlotterPlotPoints
      /// <summary>
      /// Replaces every point-line series with one new series per set, styled by the
      /// UpdateSurfacePlotterNewSets overload.
      /// </summary>
      private void UpdateSurfacePlotterPlotPoints()
      {
         if (!IsSurfacePlot3DAvailable() && CurrentPlot.Graph.Set != null)
            return;

         using (BeginMutex(false))
         {
            _lightningChart.View3D.PointLineSeries3D.Clear();
            foreach (Set set in CurrentPlot.Graph.Set)
            {
               var seriesPoint3D = new PointLineSeries3D(_lightningChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);

               var xScale = set.XScale * CurrentPlot.Graph.Axes.XAxis[0].UnitScale;
               var yScale = set.YScale * CurrentPlot.Graph.Axes.YAxis[0].UnitScale;
               var zScale = set.ZScale * CurrentPlot.Graph.Axes.ZAxis[0].UnitScale;

               // All points of a set share the set's Z. X and Y are multiplied by the set scale
               // times the axis UnitScale, as in the 2D view.
               seriesPoint3D.Points = set.PlotPoint.Select(e => new SeriesPoint3D(e.X * xScale, e.Y * yScale, set.Z * zScale)).ToArray();

               UpdateSurfacePlotterNewSets(seriesPoint3D, set);

               _lightningChart.View3D.PointLineSeries3D.Add(seriesPoint3D);
            }
         }
      }
      #endregion

      #region UpdateSurfacePlotterAxesScale
      /// <summary>
      /// Sets each axis to the min and max of the scaled data plus 2.5% of the range on each side.
      /// For example, X values from 0 to 100 give an adjustment of 2.5 and an axis from -2.5 to
      /// 102.5; for Z, each set contributes its single Z.
      /// </summary>
      private void UpdateSurfacePlotterAxesScale()
      {
         if (!IsSurfacePlot3DAvailable())
            return;
         using (BeginMutex(false))
         {
            double axisBuffer = .025;
            double tmpMin = CurrentPlot.Graph.Set.Min(set =>
            {
               double scale = set.XScale * CurrentPlot.Graph.Axes.XAxis[0].UnitScale;
               return set.PlotPoint.Min(pp => pp.X * scale);
            });
            double tmpMax = CurrentPlot.Graph.Set.Max(set =>
            {
               double scale = set.XScale * CurrentPlot.Graph.Axes.XAxis[0].UnitScale;
               return set.PlotPoint.Max(pp => pp.X * scale);
            });
            double range = tmpMax - tmpMin;
            double adjust = axisBuffer * range;
            _lightningChart.View3D.XAxisPrimary3D.SetRange(tmpMin - adjust, tmpMax + adjust);

            tmpMin = CurrentPlot.Graph.Set.Min(set =>
            {
               double scale = set.YScale * CurrentPlot.Graph.Axes.YAxis[0].UnitScale;
               return set.PlotPoint.Min(pp => pp.Y * scale);
            });
            tmpMax = CurrentPlot.Graph.Set.Max(set =>
            {
               double scale = set.YScale * CurrentPlot.Graph.Axes.YAxis[0].UnitScale;
               return set.PlotPoint.Max(pp => pp.Y * scale);
            });
            range = tmpMax - tmpMin;
            adjust = axisBuffer * range;
            _lightningChart.View3D.YAxisPrimary3D.SetRange(tmpMin - adjust, tmpMax + adjust);

            tmpMin = CurrentPlot.Graph.Set.Min(set =>
            {
               double scale = set.ZScale * CurrentPlot.Graph.Axes.ZAxis[0].UnitScale;
               return set.Z * scale;
            });
            tmpMax = CurrentPlot.Graph.Set.Max(set =>
            {
               double scale = set.ZScale * CurrentPlot.Graph.Axes.ZAxis[0].UnitScale;
               return set.Z * scale;
            });
            range = tmpMax - tmpMin;
            adjust = axisBuffer * range;
            _lightningChart.View3D.ZAxisPrimary3D.SetRange(tmpMin - adjust, tmpMax + adjust);
         }
      }
      #endregion

      #region UpdateSurfacePlotterRemovedSets
      /// <summary>
      /// Removes each point-line series tagged with the SetID of a removed set.
      /// </summary>
      private void UpdateSurfacePlotterRemovedSets(Set[] removedSets)
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            foreach (Set set in removedSets)
            {
               _lightningChart.View3D.PointLineSeries3D.RemoveAll((lineSeries) => this.MatchesGuidForSurface(lineSeries, set.SetID));
            }
         }
      }

      #endregion

      #region UpdateSurfacePlotterNewSets
      /// <summary>
      /// Restyles existing series in place and does not create or remove any. It then recomputes
      /// axis ranges and surfaces, since colour, visibility or scale edits can change them.
      /// </summary>
      private void UpdateSurfacePlotterNewSets()
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         using (BeginMutex(false))
         {
            foreach (Set set in CurrentPlot.Graph.Set)
            {
               // For some reason the graph technically has two separate sets. At least one of them is not a "Static Analysis"
               // and is added to the surfaceplots. We should find a way to ID them correctly so the Cyrarex data should treat them
               // properly from the start, but for now we'll handle both possibilities here.
               var currentPlotSeries = _lightningChart.View3D.PointLineSeries3D.FirstOrDefault(lineSeries => MatchesGuidForSurface(lineSeries, set.SetID) || lineSeries.Title.Text == set.Name);
               if (currentPlotSeries != null)
                  UpdateSurfacePlotterNewSets(currentPlotSeries, set);
            }
            UpdateSurfacePlotterAxesScale();
            UpdateSurfacePlotterSurfaceSeriesView();
         }
      }

      /// <summary>
      /// Tags the series with the set's ID and applies name, colour, visibility and markers. The
      /// line width is LineThickness / 15, so a thickness of 3 gives 0.2; markers are five times
      /// the width, 1.0 in that case.
      /// </summary>
      private void UpdateSurfacePlotterNewSets(PointLineSeries3D currentPlotSeries, Set set)
      {
         if (!IsSurfacePlot3DAvailable())
            return;

         currentPlotSeries.Tag = set.SetID;
         currentPlotSeries.MouseHighlight = MouseOverHighlight.None;
         currentPlotSeries.MouseInteraction = false;
         currentPlotSeries.Title.Text = set.Name;
         var color = DetermineSeriesColour(set.LineColour);

         currentPlotSeries.LineVisible = !set.Hidden;
         currentPlotSeries.LineStyle.AntiAliasing = LineAntialias.Normal;
         currentPlotSeries.LineStyle.Color = color;
         currentPlotSeries.LineStyle.Width = set.LineThickness / 15f;

         currentPlotSeries.PointStyle.ShapeType = ShapeType.Shape3D;
         float size = currentPlotSeries.LineStyle.Width;

         switch (set.MarkerType)
         {

            case MarkerTypes.None:
               currentPlotSeries.PointsVisible = false;

               break;
            case MarkerTypes.Circle:
               currentPlotSeries.PointsVisible = true;
               currentPlotSeries.PointStyle.Shape3D = PointShape3D.Sphere;
               size = currentPlotSeries.LineStyle.Width * 5;
               break;
            case MarkerTypes.Triangle:
               currentPlotSeries.PointsVisible = true;
               currentPlotSeries.PointStyle.Shape3D = PointShape3D.VerticalTriangle;
               size = currentPlotSeries.LineStyle.Width * 5;

               break;
            default:
               currentPlotSeries.PointsVisible = false;
               break;
         }
         currentPlotSeries.PointStyle.Size3D.SetValues(size, size, size);
      }
      #endregion

      #region UpdateSurfacePlotterSurfaceSeriesView
      /// <summary>
      /// Needs the 3D view, sets whose X never decreases, and ShowSurfaces. It works on sets built
      /// by the Set(originalSet, true) constructor, multiplies only by the axis unit scales, not
      /// the per-set scales, then sorts, groups and meshes them.
      /// </summary>
      private void UpdateSurfacePlotterSurfaceSeriesView()
      {
         if (!IsSurfacePlot3DAvailable() || CurrentPlot.Graph.Set == null || !Is3dPlotAvailable() || !ShowSurfaces)
            return;
         using (BeginMutex(false))
         {
            _lightningChart.View3D.SurfaceMeshSeries3D.Clear();
            var convertedSets = new List<Set>();
            foreach (var originalSet in CurrentPlot.Graph.Set)
            {
               var tmpSet = new Set(originalSet, true);
               if (tmpSet.SpecifiedZ != null)
               {
                  tmpSet.SpecifiedZ.Value *= CurrentPlot.Graph.Axes.ZAxis[0].UnitScale;
               }
               foreach (PlotPoint tmpplotpoint in tmpSet.PlotPoint)
               {
                  tmpplotpoint.X = tmpplotpoint.X * CurrentPlot.Graph.Axes.XAxis[0].UnitScale;
                  tmpplotpoint.Y = tmpplotpoint.Y * CurrentPlot.Graph.Axes.YAxis[0].UnitScale;
               }
               convertedSets.Add(tmpSet);
            }
            //all sets in groups that cross at least 1 x-point are put in a group
            convertedSets.Sort((e, x) => e.Z.CompareTo(x.Z));
            // Sets are ordered by Z for Get3DGroups, which compares each set with the next one,
            // and points by X for the interpolation and padding steps.
            foreach (Set set in convertedSets)
            {
               Array.Sort(set.PlotPoint, (e, x) => e.X.CompareTo(x.X));
            }

            var groups = Get3DGroups(convertedSets);
            foreach (var group in groups)
            {
               Make3DGroup(group);
            }
         }
      }
      #endregion

      #region Make3DGroup
      /// <summary>
      /// Builds one mesh from a group: interpolate each set onto the group's unique X values, pad
      /// them to equal length, then copy the points into a grid that is SizeX points across and one
      /// row per set.
      /// </summary>
      private void Make3DGroup(List<Set> setsOrigZVal)
      {
         if (!IsSurfacePlot3DAvailable())
            return;
         //Get a sorted list of unique values
         var uniqueXVals = GetSortedUniqueListOfDoubles(setsOrigZVal);
         InterpolatePoints(setsOrigZVal, uniqueXVals);
         //create equalized sorted set of values
         var setsInSameZUnits = ConvertSetsToSameZUnits(setsOrigZVal, uniqueXVals);
         //make sets to actually graph
         var surface3d = new SurfaceMeshSeries3D(_lightningChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);


         // Four gradient steps at quarters of the Y axis range, because Steps.Count is read before
         // each Add. For a Y axis from 0 to 100 the steps sit at 25 (blue), 50 (lime), 75 (orange)
         // and 100 (dark red).
         var surface3dPalette = new ValueRangePalette(surface3d);

         // Configure the palette
         surface3dPalette.MinValue = _lightningChart.View3D.YAxisPrimary3D.Minimum;
         surface3dPalette.Steps.Clear();
         double incrementer = (_lightningChart.View3D.YAxisPrimary3D.Maximum - _lightningChart.View3D.YAxisPrimary3D.Minimum) / 4;
         surface3dPalette.Steps.Add(new PaletteStep(surface3dPalette, Colors.Blue, surface3dPalette.MinValue + (surface3dPalette.Steps.Count + 1) * incrementer));
         surface3dPalette.Steps.Add(new PaletteStep(surface3dPalette, Colors.Lime, surface3dPalette.MinValue + (surface3dPalette.Steps.Count + 1) * incrementer));
         surface3dPalette.Steps.Add(new PaletteStep(surface3dPalette, Colors.Orange, surface3dPalette.MinValue + (surface3dPalette.Steps.Count + 1) * incrementer));
         surface3dPalette.Steps.Add(new PaletteStep(surface3dPalette, Colors.DarkRed, surface3dPalette.MinValue + (surface3dPalette.Steps.Count + 1) * incrementer));
         surface3dPalette.Type = PaletteType.Gradient;

         surface3d.ContourPalette = surface3dPalette;
         surface3d.ContourLineType = ContourLineType.None;
         surface3d.Fill = SurfaceFillStyle.Palette;
         surface3d.ShowInLegendBox = false;//toggle this on for debugging

         // SizeX comes from the first padded set; ConvertSetsToSameZUnits gives every set the same
         // length, so the grid is complete.
         surface3d.SizeX = setsInSameZUnits[0].PlotPoint.Length;
         surface3d.SizeZ = setsInSameZUnits.Count;

         #region Graph the Sets
         for (int z = 0; z < setsInSameZUnits.Count; z++)
         {
            for (int x = 0; x < setsInSameZUnits[z].PlotPoint.Length; x++)
            {
               surface3d.Data[x, z].X = setsInSameZUnits[z].PlotPoint[x].X;
               surface3d.Data[x, z].Y = setsInSameZUnits[z].PlotPoint[x].Y;
               surface3d.Data[x, z].Z = setsInSameZUnits[z].Z;
            }
         }
         _lightningChart.View3D.SurfaceMeshSeries3D.Add(surface3d);
         #endregion
      }

      #region GetSortedUniqueListOfDoubles

      /// <summary>
      /// Collects every X of the group into one sorted list of distinct values. For example, sets
      /// with X {0, 1, 2} and {1, 2, 3} give {0, 1, 2, 3}.
      /// </summary>
      private List<double> GetSortedUniqueListOfDoubles(List<Set> listOfSets)
      {
         //HashSet duplications occur with floats that are closer than 1E-9 apart
         var uConvertedXValues = new HashSet<double>(new DoubleEqualityComparer(CONVERTED_POINTS_THRESH));
         foreach (Set set in listOfSets)
         {
            foreach (var plotPoint in set.PlotPoint)
            {
               uConvertedXValues.Add(plotPoint.X);
            }
         }

         var uniqueXVals = uConvertedXValues.ToList();
         uniqueXVals.Sort();
         return uniqueXVals;
      }
      #endregion

      #region InterpolatePoints
      /// <summary>
      /// Inserts a point at every unique X that falls inside a set's range and is missing from it.
      /// For example, points (0,0) and (2,4) with unique X {0, 1, 2} gain (1, y), where y is
      /// Interpolator.Interpolate(1, 0, 2, 0, 4).
      /// </summary>
      private void InterpolatePoints(List<Set> setsSameZ, List<double> sortedUniqueXVals)
      {
         foreach (Set set in setsSameZ)
         {
            int currentIndex = 0;
            var plotPointsOfSet = new List<PlotPoint>(set.PlotPoint);
            // A set with one point or none has no neighbours to interpolate between, so it is left
            // unchanged.
            if (plotPointsOfSet.Count <= 1)
               continue;

            var xMin = plotPointsOfSet[0].X;
            foreach (var uniqueX in sortedUniqueXVals)
            {
               if (uniqueX < xMin)
                  continue;
               // Once all of the set's points are passed, larger unique X values are beyond its
               // range and are not added.
               if (currentIndex >= plotPointsOfSet.Count) break;
               if (DoubleComparer.AlmostEquals(uniqueX, plotPointsOfSet[currentIndex].X, CONVERTED_POINTS_THRESH))
               {
                  currentIndex++;
               }
               else
               {
                  var pt = new PlotPoint();
                  pt.X = uniqueX;
                  pt.Y = Interpolator.Interpolate(uniqueX, plotPointsOfSet[currentIndex - 1].X, plotPointsOfSet[currentIndex].X, plotPointsOfSet[currentIndex - 1].Y, plotPointsOfSet[currentIndex].Y);
                  plotPointsOfSet.Insert(currentIndex, pt);
                  currentIndex++;
               }
            }
            set.PlotPoint = plotPointsOfSet.ToArray();
         }
      }
      #endregion

      #region Convert3DSets

      /// <summary>
      /// Rebuilds every set in a group so that all sets have the same number of points. The grid is
      /// laid out by xVals, which starts with the sorted unique X values of the group. firstIndx
      /// and lastIndx are the grid positions of the set's first and last X kept in its row: those
      /// of the first set, moved toward the next set's ends as far as the set reaches. Grid slots
      /// to the left of firstIndx are filled with copies of the first kept point, and slots to the
      /// right of lastIndx with copies of the last kept point. Example: xVals = {0, 1, 2, 3} and a set
      /// covering 1..2 gives firstIndx 1 and lastIndx 2. The set becomes {p(1), p(1), p(2), p(2)},
      /// which is four points, the same as xVals.Count. The surface mesh needs this because its
      /// SizeX comes from the first output set.
      /// </summary>
      private List<Set> ConvertSetsToSameZUnits(List<Set> origSets, List<double> xVals)
      {
         var outputSets = new List<Set>();
         int firstIndx = -1;
         int lastIndx = -1;
         // Finds the grid positions of the first set's first and last X; later sets move these
         // positions through the check at the end of the loop.
         for (int i = 0; i < xVals.Count; i++)
         {
            if (firstIndx < 0 && DoubleComparer.AlmostEquals(origSets[0].PlotPoint[0].X, xVals[i], CONVERTED_POINTS_THRESH))
            {
               firstIndx = i;
            }
            if (lastIndx < 0 && DoubleComparer.AlmostEquals(origSets[0].PlotPoint[origSets[0].PlotPoint.Length - 1].X, xVals[i], CONVERTED_POINTS_THRESH))
            {
               lastIndx = i;
            }
         }

         for (int setIndex = 0; setIndex < origSets.Count; setIndex++)
         {
            var setOrigZ = origSets[setIndex];
            var newSet = new Set();
            newSet.Z = setOrigZ.Z;
            var newplotpoints = new List<PlotPoint>();
            //Points need to end up on the x-point graph in the correct position.
            int orig_firstIndx = -1;
            int orig_lastIndx = -1;
            // Finds where in this set the grid X values at firstIndx and lastIndx occur, which
            // marks the slice of the set that goes into the row.
            for (int i = 0; i < setOrigZ.PlotPoint.Length; i++)
            {
               if (orig_firstIndx < 0 && DoubleComparer.AlmostEquals(setOrigZ.PlotPoint[i].X, xVals[firstIndx], CONVERTED_POINTS_THRESH))
               {
                  orig_firstIndx = i;
               }
               if (orig_lastIndx < 0 && DoubleComparer.AlmostEquals(setOrigZ.PlotPoint[i].X, xVals[lastIndx], CONVERTED_POINTS_THRESH))
               {
                  orig_lastIndx = i;
               }
            }

            //Add points to left
            for (int i = 0; i < firstIndx; i++)
            {
               newplotpoints.Add(new PlotPoint(setOrigZ.PlotPoint[orig_firstIndx].X, setOrigZ.PlotPoint[orig_firstIndx].Y));
            }

            //add the original values
            for (var i = orig_firstIndx; i <= orig_lastIndx; i++)
            {
               newplotpoints.Add(setOrigZ.PlotPoint[i]);
            }

            //Add points to right
            for (int i = lastIndx + 1; i < xVals.Count; i++)
            {
               newplotpoints.Add(new PlotPoint(setOrigZ.PlotPoint[orig_lastIndx].X, setOrigZ.PlotPoint[orig_lastIndx].Y));
            }

            newSet.PlotPoint = newplotpoints.ToArray();
            outputSets.Add(newSet);
            // This compares the padded set with the next input set. If the next set's first X or
            // last X differs, firstIndx or lastIndx moves by one grid slot. The set's row is then
            // dropped and setIndex-- makes the loop build it again, so each set gives one row.
            // endsMatch stays true only when both ends already match, and only then does the loop
            // advance without reprocessing.
            if (setIndex < origSets.Count - 1)
            {
               var nextSet = origSets[setIndex + 1];
               bool endsMatch = true;
               if (!DoubleComparer.AlmostEquals(newSet.PlotPoint[0].X, nextSet.PlotPoint[0].X, CONVERTED_POINTS_THRESH))
               {
                  if (newSet.PlotPoint[0].X < nextSet.PlotPoint[0].X)
                  {
                     firstIndx++;
                     endsMatch = false;
                  }
                  else if (orig_firstIndx > 0)
                  {
                     firstIndx--;
                     endsMatch = false;
                  }
               }
               if (!DoubleComparer.AlmostEquals(newSet.PlotPoint[newSet.PlotPoint.Length - 1].X, nextSet.PlotPoint[nextSet.PlotPoint.Length - 1].X, CONVERTED_POINTS_THRESH))
               {
                  if (newSet.PlotPoint[newSet.PlotPoint.Length - 1].X > nextSet.PlotPoint[nextSet.PlotPoint.Length - 1].X)
                  {
                     lastIndx--;
                     endsMatch = false;
                  }
                  else if (orig_lastIndx < setOrigZ.PlotPoint.Length - 1)
                  {
                     lastIndx++;
                     endsMatch = false;
                  }
               }
               if (!endsMatch)
               {
                  outputSets.RemoveAt(outputSets.Count - 1);
                  setIndex--;
               }
            }
         }

         return outputSets;
      }
      #endregion

      /// <summary>
      /// Reads the line colour of the 3D series tagged with the set's ID; WPF's Color.ToString
      /// gives the #AARRGGBB form. An empty string is returned when no series matches.
      /// </summary>
      private string GetSurfaceCurrentSeriesColor(Set set)
      {
         string hexColor = String.Empty;
         var pointLineSeries = _lightningChart.View3D.PointLineSeries3D.FirstOrDefault(lineSeries => MatchesGuidForSurface(lineSeries, set.SetID));
         if (pointLineSeries != null)
            hexColor = pointLineSeries.LineStyle.Color.ToString();
         return hexColor;
      }

      /// <summary>
      /// True only for a series whose Tag is a Guid equal to id.
      /// </summary>
      private bool MatchesGuidForSurface(PointLineSeries3D obj, Guid id)
      {
         return obj != null && obj.Tag is Guid && (Guid)obj.Tag == id;
      }

      /// <summary>
      /// Chains Z-sorted sets whose X ranges overlap into groups. For example, A 0..10, B 5..15 and
      /// C 20..30 give the group [A, B], and C, which overlaps nothing, is in no group and gets no
      /// mesh. Ranges that only touch, such as 0..5 and 5..10, meet none of the four conditions. A
      /// set with fewer than two points ends the current group.
      /// </summary>
      private List<List<Set>> Get3DGroups(List<Set> sortedSets)
      {

         var retVal = new List<List<Set>>();
         if (!IsSurfacePlot3DAvailable())
            return retVal;


         bool inGroup = false;
         for (int i = 0; i < sortedSets.Count - 1; i++)
         {
            if (sortedSets[i].PlotPoint.Length < 2)
            {
               inGroup = false;
               continue;
            }
            var xMin = sortedSets[i].PlotPoint[0].X;
            var xMax = sortedSets[i].PlotPoint[sortedSets[i].PlotPoint.Length - 1].X;
            var xMinNext = sortedSets[i + 1].PlotPoint[0].X;
            var xMaxNext = sortedSets[i + 1].PlotPoint[sortedSets[i + 1].PlotPoint.Length - 1].X;
            if ((xMin > xMinNext && xMin < xMaxNext) || (xMax > xMinNext && xMax < xMaxNext) || (xMin <= xMinNext && xMax >= xMaxNext) || (xMin >= xMinNext && xMax <= xMaxNext))
            {
               if (!inGroup)
               {
                  retVal.Add(new List<Set>());
                  inGroup = true;
                  retVal[retVal.Count - 1].Add(sortedSets[i]);
               }
               retVal[retVal.Count - 1].Add(sortedSets[i + 1]);

            }
            else
            {
               inGroup = false;
               continue;
            }
         }
         foreach (var group in retVal)
         {
            // Each group is trimmed to its overlapping X range before it is meshed.
            RestrictSizes(group);
         }
         return retVal;
      }

      /// <summary>
      /// Trims each set from both ends to the X range it shares with its neighbours. For example,
      /// with A 0..10 followed by B 5..15, A loses points below 5 and B loses points above 10. Sets
      /// are trimmed in order, so set i is compared with the previous set after that set has been
      /// trimmed.
      /// </summary>
      private void RestrictSizes(List<Set> group)
      {
         for (int i = 0; i < group.Count; i++)
         {
            bool inFront = i == 0;
            bool inBack = i == group.Count - 1;

            List<PlotPoint> pp = new List<PlotPoint>(group[i].PlotPoint);
            // The index stays at 0, so the loop keeps looking at the current head of the list and
            // drops it until a head point is within a neighbour's range or the list is empty.
            for (int j = 0; j < pp.Count; j = (j + 1) - 1)
            {
               if ((!inFront && pp[j].X >= group[i - 1].PlotPoint[0].X) || (!inBack && pp[j].X >= group[i + 1].PlotPoint[0].X))
               {
                  break;
               }
               else
               {
                  pp.RemoveAt(j);
               }
            }
            // Walks back from the end and drops tail points until one is no greater than a
            // neighbour's last X.
            for (int j = pp.Count - 1; j >= 0; j--)
            {
               if ((!inFront && pp[j].X <= group[i - 1].PlotPoint[group[i - 1].PlotPoint.Length - 1].X) || (!inBack && pp[j].X <= group[i + 1].PlotPoint[group[i + 1].PlotPoint.Length - 1].X))
               {
                  break;
               }
               else
               {
                  pp.RemoveAt(j);
               }
            }
            group[i].PlotPoint = pp.ToArray();
         }
      }

      #endregion

      #endregion

      #region Event Handlers

      #region OnViewMouseMove

      /// <summary>
      /// Skipped while a button is held, so a drag is not disturbed. Over a mesh the nearest grid
      /// point is found from the screen position; over a point-line series the point of the last
      /// hit test is used; anything else hides the crosshair.
      /// </summary>
      private void OnViewMouseMove3D(object sender, MouseEventArgs e)
      {
         if (_lightningChart == null || (!ShowCrosshair && !ShowToolTips) || _currentMouseInteractionButton.HasValue)
            return;

         var mouseOverItem = _lightningChart.GetActiveMouseOverObject();
         if (mouseOverItem == null)
            return;
         using (BeginMutex(false))
         {
            var surfaceMesh = mouseOverItem as SurfaceMeshSeries3D;
            if (surfaceMesh != null)
            {
               var screenPos = Mouse.GetPosition(_lightningChart);

               SurfacePoint closestPoint;
               int gridIndexX;
               int gridIndexZ;
               if (surfaceMesh.SolveNearestDataPointByCoord((int)screenPos.X, (int)screenPos.Y, out closestPoint, out gridIndexX, out gridIndexZ))
               {
                  UpdateSurfacePlotterCrosshairVisual(true);
                  UpdateSurfacePlotterCrosshairVisualHelper(closestPoint.X, closestPoint.Y, closestPoint.Z);
               }
               else
               {
                  UpdateSurfacePlotterCrosshairVisual(false);
               }
            }
            else
            {
               var pointLineSeries = mouseOverItem as PointLineSeries3D;
               if (pointLineSeries != null)
               {
                  // LastMouseHitTestIndex is the point of this series the chart's mouse-over test
                  // hit, so the crosshair snaps to a real data point.
                  var lastPointPoint = pointLineSeries.Points[pointLineSeries.LastMouseHitTestIndex];
                  UpdateSurfacePlotterCrosshairVisualHelper(lastPointPoint.X, lastPointPoint.Y, lastPointPoint.Z);
                  UpdateSurfacePlotterCrosshairVisual(true);
               }
               else
               {
                  UpdateSurfacePlotterCrosshairVisual(false);
               }
            }
         }
         e.Handled = true;
      }

      #endregion

      #region OnViewMouseDown

      /// <summary>
      /// Remembers the pressed button and hides the crosshair with hit testing off while the button
      /// is down. It ignores further presses until that button is released.
      /// </summary>
      private void OnViewPreviewMouseDown3D(object sender, MouseButtonEventArgs e)
      {
         if (_lightningChart == null || (!ShowCrosshair && !ShowToolTips) || _currentMouseInteractionButton.HasValue)
            return;

         _currentMouseInteractionButton = e.ChangedButton;
         using (BeginMutex(false))
         {
            UpdateSurfacePlotterMouseInteraction(false);
            UpdateSurfacePlotterCrosshairVisual(false);
         }
         e.Handled = true;
      }

      #endregion

      #region OnViewMouseUp

      /// <summary>
      /// Only releasing the button recorded on mouse down turns hit testing back on, shows the
      /// crosshair and clears the recorded button.
      /// </summary>
      private void OnViewPreviewMouseUp3D(object sender, MouseButtonEventArgs e)
      {
         if (_lightningChart == null)
         {
            return;
         }
         if ((!ShowCrosshair && !ShowToolTips) || !_currentMouseInteractionButton.HasValue || _currentMouseInteractionButton != e.ChangedButton)
            return;

         using (BeginMutex(false))
         {
            UpdateSurfacePlotterMouseInteraction(true);
            UpdateSurfacePlotterCrosshairVisual(true);
         }
         _currentMouseInteractionButton = null;
         e.Handled = true;
      }

      #endregion

      #region OnViewTitleMouseDoubleClick

      /// <summary>
      /// A left-button double click on the 3D title opens the same title dialog as the 2D view.
      /// </summary>
      private void OnViewTitle3DMouseDoubleClick(object sender, MouseEventArgs e)
      {
         if (e.LeftButton == MouseButtonState.Pressed)
         {
            EditChartTitle();
         }
         e.Handled = true;
      }

      #endregion

      #region OnViewAxisTitleMouseDoubleClick

      /// <summary>
      /// Shared by all three 3D axis titles. Each opens the one dialog that edits the X, Y and Z
      /// titles together.
      /// </summary>
      private void OnViewXAxisTitle3DMouseDoubleClick(object sender, MouseEventArgs e)
      {
         if (e.LeftButton == MouseButtonState.Pressed)
         {
            EditAxesTitles();
         }
         e.Handled = true;
      }

      #endregion

      #endregion

      #endregion

   }

   #endregion
}
