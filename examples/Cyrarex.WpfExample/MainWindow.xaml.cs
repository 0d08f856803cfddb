using System;
using System.Windows;
using BRANELOR.Cyrarex.DynDispImage;

namespace Cyrarex.WpfExample
{
    public partial class MainWindow : Window
    {
        private readonly BRANELORDynDispImage image;

        public MainWindow()
        {
            InitializeComponent();

            image = new BRANELORDynDispImage(null, ViewTypes.View3D);
            ViewHost.Child = image;
            // Buttons send their commands to the image, where the command bindings are.
            DataContext = image;
            CommandBar.ItemsSource = image.Commands.ToolBarCommands;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The renderer needs the main window's handle before the first model view is created.
            BRANELORDynDisp3DSystem.OnProgramStart();
            image.Model = CreateModel();
        }

        /// <summary>
        /// A vertical line of 11 nodes hanging from a vessel, in 100 m of water.
        /// </summary>
        private static BRANELORDynDispModel CreateModel()
        {
            const int nodes = 11;
            var model = new BRANELORDynDispModel(nodes - 1, nodes, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 0, 0, 0, 0, 0);
            var elements = new int[nodes - 1];
            model.DefineWaterDepth(100f);
            for (int n = 1; n <= nodes; n++)
                model.AddNode(n, 0f, 0f, -10f * (n - 1), 0);
            for (int e = 1; e < nodes; e++)
            {
                model.AddElement(e, e, e + 1, 0.5f, 1);
                elements[e - 1] = e;
            }
            model.AddNodeLabel("Hang-off", 1);
            model.AddElementLabel("Line", 1);
            model.AddElementSet("Line", elements.Length, elements);
            model.AddBoundaryNode(nodes);
            model.AddVessel("Vessel", 0f, 0f, 0f, 0f, 0f, 0f);
            model.DefineUnitSystem(0);
            model.FinalizeModelDefinition();
            return model;
        }
    }
}
