/*
 * Command that turns a 3D plot by a fixed step around one axis. The constructor records the axis
 * and direction, builds the name from them and picks an icon for each axis and direction.
 * OnExecuted passes the axis and a signed delta of 10 or -10 to Rotate3DPlot on the PlotterControl
 * provided by BaseCommand3DPlot.
 */
using System;
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Labels;
using System.Windows;
using DynamicDataDisplay;

namespace BRANELOR.Cyrarex.Controls
{
    public class RotateCommand : BaseCommand3DPlot
    {
        #region Fields

        /// <summary>
        /// Passed unchanged to Rotate3DPlot each time the command runs.
        /// </summary>
        private AxisDimension3D m_RotationAxis;
        /// <summary>
        /// True makes the step -10 and false makes it +10; it also selects the name prefix and the
        /// icon.
        /// </summary>
        private bool m_NegativeRotation;

        #endregion

        #region Contructors

        public RotateCommand(Plotter plotter, AxisDimension3D rotationAxis, bool negativeRotation) : base(plotter)
        {
            m_RotationAxis = rotationAxis;
            m_NegativeRotation = negativeRotation;

            if (m_NegativeRotation == true)
            {
                // String.Format writes out the enum name, so AxisDimension3D.X gives "Negative
                // rotation X".
                this.Name = String.Format("Negative rotation {0}", rotationAxis);
            }
            else
            {
                this.Name = String.Format("Positive rotation {0}", rotationAxis);
            }

            // Icons by axis: X uses the undo and redo icons, Y uses the Rotate_Z pair and Z uses
            // the Rotate_Y pair, with direction choosing within each pair.
            switch (m_RotationAxis)
            {
                case AxisDimension3D.X:
                    if (m_NegativeRotation == true)
                    {
                        this.IconSource = "pack://application:,,,/Resources/Icons/Icon_generic_undo_16.png";
                    }
                    else
                    {
                        this.IconSource = "pack://application:,,,/Resources/Icons/Icon_generic_redo_16.png";
                    }
                    break;
                case AxisDimension3D.Y:
                    if (m_NegativeRotation == true)
                    {
                        this.IconSource = "pack://application:,,,/Resources/Icons/Rotate_Z_neg_16.png";
                    }
                    else
                    {
                        this.IconSource = "pack://application:,,,/Resources/Icons/Rotate_Z_pos_16.png";
                    }
                    break;
                case AxisDimension3D.Z:
                    if (m_NegativeRotation == true)
                    {
                        this.IconSource = "pack://application:,,,/Resources/Icons/Rotate_Y_neg_16.png";
                    }
                    else
                    {
                        this.IconSource = "pack://application:,,,/Resources/Icons/Rotate_Y_pos_16.png";
                    }
                    break;
                // Any other axis value leaves IconSource unassigned here.
                default:
                    break;
            }
        }

        #endregion

        #region CommandModel members

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The sign comes from m_NegativeRotation: true gives 10 * -1 = -10, and false gives
            // 10.
            Double angleDelta = 10 * (m_NegativeRotation ? -1 : 1);
            PlotterControl.Rotate3DPlot(m_RotationAxis, angleDelta);
        }

        #endregion
    }
}
