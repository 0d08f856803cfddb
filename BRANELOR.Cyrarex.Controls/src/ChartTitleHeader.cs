/*
 * Chart header that opens the plotter's chart title editor on a left-button double-click.
 */
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;

internal sealed class ChartTitleHeader : Header
{
    private BRANELOR.Cyrarex.Controls.Plotter mPlotter;

    public ChartTitleHeader(BRANELOR.Cyrarex.Controls.Plotter plotter)
    {
        mPlotter = plotter;
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && mPlotter != null)
            mPlotter.EditChartTitle();
        // Handled for every button and even with no plotter, so the double-click never bubbles
        // further.
        e.Handled = true;
    }
}
