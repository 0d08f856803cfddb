/*
 * Three WPF commands let a ScatterDiagram mark the current cell as a reference, save the selected
 * cells as a block, and paste from the clipboard. Each holds the diagram given to its constructor
 * and hands both the can-execute query and the execution to it, so whether a command is enabled
 * depends only on the diagram's state. The paste command wraps the standard
 * ApplicationCommands.Paste and sets only an icon, while the other two set a name and an icon of
 * their own.
 */
#region Namespace directives


using System.Windows.Input;

using BRANELOR.Cyrarex.Util.CommandSystem;

using System.Resources;


#endregion

namespace BRANELOR.Cyrarex.Controls
{
    #region "MarkAsReferenceCommand class"

    /// <summary>
    /// MarkAsReferenceCommand
    /// </summary>
    public class MarkAsReferenceCommand : CommandModel
    {
        private ScatterDiagram Diagram;

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkAsReferenceCommand"/> class.
        /// </summary>
        /// <param name="sd">The sd.</param>
        public MarkAsReferenceCommand(ScatterDiagram sd)
        {
            Diagram = sd;
            this.Name = Properties.Resources.referenceCommandNameKey;
            this.IconSource = Properties.Resources.Reference;
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when blocks exist, the current cell is a block, and that cell is not
            // already a reference; the Blocks null check runs first and short-circuits the two
            // cell queries.
            e.CanExecute = Diagram.Blocks != null && Diagram.IsCurrentCellBlock() && !Diagram.IsCurrentCellReference();
            // Marking the query handled stops it routing further, so this answer is the one the
            // command uses.
            e.Handled = true;
        }
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Diagram.MarkCurrentCellAsReference();
        }
    }
    #endregion "MarkAsReferenceCommand class"

    #region "MarkSelectionAsBlockCommand class"

    /// <summary>
    /// Saves mouse selection as a block.
    /// </summary>
    public class MarkSelectionAsBlockCommand : CommandModel
    {
        private ScatterDiagram Diagram;

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkSelectionAsBlockCommand"/> class.
        /// </summary>
        /// <param name="sd">The sd.</param>
        public MarkSelectionAsBlockCommand(ScatterDiagram sd)
        {
            Diagram = sd;
            this.Name = Properties.Resources.markSelectionAsBlockCommandNameKey;
            this.IconSource = Properties.Resources.MarkSelectionAsBlock;
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null dataGrid or SelectedCells makes the lifted comparison null > 0, which is
            // false, so the command is disabled rather than throwing.
            e.CanExecute = Diagram.Blocks != null && Diagram?.dataGrid?.SelectedCells?.Count > 0;
            e.Handled = true;
        }
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Diagram.MarkSelectionAsBlock();
        }
    }
    #endregion "MarkSelectionAsBlockCommand class"

    #region "PasteCommand class"

    /// <summary>
    /// PasteCommand
    /// </summary>
    public class PasteCommand : CommandWrapper
    {
        private ScatterDiagram Diagram;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasteCommand"/> class.
        /// </summary>
        /// <param name="sd">The sd.</param>
        public PasteCommand(ScatterDiagram sd) : base(ApplicationCommands.Paste)
        {
            Diagram = sd;
            this.IconSource = Properties.Resources.Paste;
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // The diagram, not the built-in paste handling, decides whether clipboard content can
            // be pasted.
            args.CanExecute = Diagram.CanPasteFromClipboard();
            args.Handled = true;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Diagram.PasteFromClipboard();
        }
    }

    #endregion "PasteCommand class"

}
