/*
 * Horizontal axis title that opens the plotter's axis title editor on a left-button double-click.
 */
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;

internal sealed class HorizontalTitleEditor : HorizontalAxisTitle
{
    private BRANELOR.Cyrarex.Controls.Plotter mPlotter;

    public HorizontalTitleEditor(BRANELOR.Cyrarex.Controls.Plotter plotter)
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
