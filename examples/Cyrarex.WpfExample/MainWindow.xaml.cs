using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BRANELOR.Cyrarex.Controls;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace Cyrarex.WpfExample
{
    /// <summary>
    /// One window (Windows only): the keyword file named on the command line, as 009's data models
    /// give it (KeywordFileDM, ModelVisualDM), shown in a ModelViewUC beside a single 3D view, a
    /// Plotter of the plot file named after it, whose time cursor follows the model view, and a
    /// ScatterDiagram over a ScatterTable, in a SplitterView; toolbars of the view's and the
    /// Plotter's commands, and the diagram's commands on its context menu.
    /// </summary>
    public partial class MainWindow : Window, ISavedCameraProvider
    {
        private readonly BRANELORDynDispImage image = new BRANELORDynDispImage(null, ViewTypes.View3D);
        private readonly Dictionary<string, BRANELORDynDispViewCameraDetails> savedCameras = new Dictionary<string, BRANELORDynDispViewCameraDetails>();

        public MainWindow()
        {
            InitializeComponent();
            // Buttons send the 3D view's commands to the image, where their bindings are.
            DataContext = image;
            CommandBar.ItemsSource = image.Commands.ToolBarCommands;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The renderer needs the main window's handle before the first display model is made.
            BRANELORDynDisp3DSystem.OnProgramStart();

            string[] args = Environment.GetCommandLineArgs();
            ModelVisualDM visual = args.Length > 1 ? new ModelVisualDM(new KeywordFileDM(args[1])) : null;

            // The data model is set before the control is shown: its panes take the force source
            // when their template is applied.
            ModelViewUC modelView = new ModelViewUC { DataModel = visual, SavedCameraProvider = this };
            if (visual != null)
            {
                image.SetBinding(BRANELORDynDispImage.ModelProperty, new Binding("VisualSystemModel") { Source = visual });
            }

            Plotter plotter = new Plotter();
            if (args.Length > 2)
            {
                plotter.CurrentPlot = Plot.Load(args[2]);
                // After the plot: building its view hides the time cursor.
                plotter.AnimationAttached = true;
            }
            // Two-way: the cursor, moved by Alt-click, sets the model view's time, and the cursor's own
            // two-way binding to DynamicCurrentTime does not replace this one.
            plotter.SetBinding(Plotter.DynamicCurrentTimeProperty, new Binding("DynamicCurrentTime") { Source = modelView, Mode = BindingMode.TwoWay });
            PlotterBar.DataContext = plotter;
            PlotterBar.ItemsSource = plotter.PlotterCommands;

            // As the diagram's host the example fills the table, which handles the diagram's row and
            // column commands; the commands for what was right-clicked bind to the diagram.
            ScatterTable table = new ScatterTable();
            ScatterDiagramHelper.PopulateDataTable(table, new double[,] { { 0, 10, 20, 30 }, { 0.5, 3, 8, 0 }, { 1.0, 5, 0, 2 } });
            ScatterDiagram scatter = new ScatterDiagram { Data = table, SourceUpdateHandler = table, AllowResize = true };
            CreateCommandBinding.SetCommands(scatter, scatter.Commands);
            scatter.ContextMenu = (ContextMenu)FindResource("ScatterMenu");
            scatter.ContextMenu.ItemsSource = scatter.Commands;

            UniformGrid secondary = new UniformGrid { Columns = 1 };
            secondary.Children.Add(image);
            secondary.Children.Add(plotter);
            secondary.Children.Add(scatter);

            Splitter.PrimarySection = modelView;
            Splitter.SecondarySection = secondary;
        }

        #region ISavedCameraProvider: camera positions kept for the session

        public string SaveCameraPosition(string name, BRANELORDynDispViewCameraDetails cameraDetails)
        {
            savedCameras[name] = cameraDetails;
            return name;
        }

        public IEnumerable<string> CameraPositionNames
        {
            get { return savedCameras.Keys; }
        }

        public BRANELORDynDispViewCameraDetails GetCameraPosition(string name)
        {
            return savedCameras[name];
        }

        public void DeleteCameraPosition(string name)
        {
            savedCameras.Remove(name);
        }

        #endregion
    }
}
