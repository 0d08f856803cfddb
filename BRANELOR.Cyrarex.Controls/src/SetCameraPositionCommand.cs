/*
 * A toolbar command that snaps the 3D plot's camera to one of three preset views. The constructor
 * picks the command's label and icon from the preset. Executing it applies the preset and then the
 * control's orthographic setting to the camera, inside one begin/end update block.
 */
using System;
using System.Windows.Input;
using Arction.Wpf.Charting;

namespace BRANELOR.Cyrarex.Controls
{
    public class SetCameraPositionCommand : BaseCommand3DPlot
    {
        PredefinedCamera _cameraPosition;

        public SetCameraPositionCommand(Plotter plotter, PredefinedCamera position) : base(plotter)
        {
            this._cameraPosition = position;
            // Only Top, Front and Right are supported. Any other preset throws here, so no command
            // exists for it.
            switch (position)
            {
                case PredefinedCamera.Top:
                    this.Name = "Top View";
                    this.IconSource = "Resources/plot3dForceView.png";
                    break;
                case PredefinedCamera.Front:
                    this.Name = "Front View";
                    this.IconSource = "Resources/plot3dFrontView.png";
                    break;
                case PredefinedCamera.Right:
                    this.Name = "Right View";
                    this.IconSource = "Resources/plot3dSideView.png";
                    break;
                default:
                    throw new ArgumentException(string.Format("Unexpected camera position: '{0}'", position));
            }
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The camera changes go inside BeginUpdate and EndUpdate so the chart redraws once,
            // not once per change.
            this.PlotterControl.PlotterControl3D.BeginUpdate();
            this.PlotterControl.PlotterControl3D.View3D.Camera.SetPredefinedCamera(this._cameraPosition);
            // This runs after the preset is applied, so the camera ends with the control's
            // IsOrthographicView value.
            this.PlotterControl.PlotterControl3D.View3D.Camera.OrthographicCamera = this.PlotterControl.IsOrthographicView;
            this.PlotterControl.PlotterControl3D.EndUpdate();
        }
    }
}
