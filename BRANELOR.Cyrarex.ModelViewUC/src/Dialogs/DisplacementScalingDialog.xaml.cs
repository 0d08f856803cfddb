namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Sets how the data model scales the displacements of each frame: the option, the factor, and
    /// the reference time used by <c>DisplacementScalingOption.RelativeToTime</c>.
    /// </summary>
    public partial class DisplacementScalingDialog : Popup
    {
        private readonly ModelViewUC _modelView;

        public ModelViewUC ModelView
        {
            get { return _modelView; }
        }

        private DisplacementScalingDialog(ModelViewUC modelView)
        {
            _modelView = modelView;
            InitializeComponent();
        }

        public static void ShowDisplacementScalingDialog(ModelViewUC modelView)
        {
            DisplacementScalingDialog dlg = new DisplacementScalingDialog(modelView);
            dlg.Placement = PlacementMode.Mouse;
            dlg.VerticalOffset = -8d;
            dlg.IsOpen = true;
        }
    }
}
