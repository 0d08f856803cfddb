/*
 * Vertical axis title that opens the plotter's axis title editor on a left-button double-click.
 */
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;

internal sealed class VerticalTitleEditor : VerticalAxisTitle
{
    private BRANELOR.Cyrarex.Controls.Plotter mPlotter;

    public VerticalTitleEditor(BRANELOR.Cyrarex.Controls.Plotter plotter)
    {
        mPlotter = plotter;
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && mPlotter != null)
            mPlotter.EditAxesTitles();
        // Handled for every button and even with no plotter, so the double-click never bubbles
        // further.
        e.Handled = true;
    }
}
