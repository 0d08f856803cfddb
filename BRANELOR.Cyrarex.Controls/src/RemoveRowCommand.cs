/*
 * Command that removes the current row of a ScatterDiagram. It is enabled while the diagram exists
 * and allows resizing, and when run it takes the current row index from GetRowIndex and passes it
 * to RemoveRowSource.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    public class RemoveRowCommand : CommandModel
    {
        #region Fields

        private ScatterDiagram m_Diagram;

        #endregion

        #region Contructors

        public RemoveRowCommand(ScatterDiagram sd)
        {
            m_Diagram = sd;
            this.Name = EncryptedStrings.DecodeString(-1755939813);
            this.IconSource = EncryptedStrings.DecodeString(-1755939830);
        }

        #endregion

        #region CommandModel members

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null diagram disables the command rather than throwing, which is the same rule the
            // column-removal and resize commands use.
            e.CanExecute = m_Diagram != null && m_Diagram.AllowResize;
            e.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_Diagram.RemoveRowSource(m_Diagram.GetRowIndex());
        }

        #endregion
    }
}
