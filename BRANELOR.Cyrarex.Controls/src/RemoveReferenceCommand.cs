/*
 * Command that clears the reference mark on the current cell of a ScatterDiagram. It is enabled
 * only when the diagram has blocks and the current cell is a reference, and running it calls
 * ResetCurrentReference.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    public class RemoveReferenceCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public RemoveReferenceCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = EncryptedStrings.DecodeString(-1755939448);
            this.IconSource = EncryptedStrings.DecodeString(-1755939727);
        }

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocks is checked before IsCurrentCellReference, so that call is skipped when the
            // diagram has no blocks.
            e.CanExecute = (m_Diagram.Blocks != null && m_Diagram.IsCurrentCellReference());
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_Diagram.ResetCurrentReference();
        }

        #endregion
    }
}
