/*
 * Exposes removal of the selected blocks of a ScatterDiagram as a command. WPF first asks
 * OnCanExecute whether it is enabled, which requires the diagram to have a block collection and at
 * least one block in its selection. OnExecuted then leaves all the work to the diagram's
 * RemoveBlocksInSelection.
 */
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
    public class RemoveBlockCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public RemoveBlockCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = "Remove Block";
            this.IconSource = "pack://application:,,,/Resources/Icons/Icon_generic_delete_16.png";
        }

        #endregion

        #region Methods

        

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocks is tested first, so HasBlockInSelection is only called when a block
            // collection exists.
            e.CanExecute = (m_Diagram.Blocks != null && m_Diagram.HasBlockInSelection());
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_Diagram.RemoveBlocksInSelection();
        }

        #endregion
    }
}
