/*
 * A collection of solid brushes that raises change notifications, so bound views see edits; it can
 * start empty or be filled in the order given.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace BRANELOR.Cyrarex.Controls
{
    public class ScatterDiagramColorsCollection : ObservableCollection<SolidColorBrush>
    {
        public ScatterDiagramColorsCollection()
        {
        }

        public ScatterDiagramColorsCollection(params SolidColorBrush[] brushes)
        {
            foreach (var brush in brushes)
            {
                this.Add(brush);
            }
        }

        public ScatterDiagramColorsCollection(params Color[] colors)
        {
            foreach (var color in colors)
            {
                // Each Color gets its own new brush, in the same order as the arguments.
                this.Add(new SolidColorBrush(color));
            }
        }
    }
}
