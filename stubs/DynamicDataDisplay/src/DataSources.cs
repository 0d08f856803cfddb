// Stand-in for Microsoft Research DynamicDataDisplay (D3): point data sources. Only the types and
// members BRANELOR.Cyrarex.Controls calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>A sequence of points for a graph.</summary>
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
    }

    /// <summary>Points made from any items by an X and a Y mapping.</summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> items;
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;

        public EnumerableDataSource(IEnumerable<T> items)
        {
            this.items = items ?? throw new ArgumentNullException(nameof(items));
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            yMapping = mapping;
        }

        public IEnumerable<Point> GetPoints()
        {
            if (xMapping == null || yMapping == null)
                return Enumerable.Empty<Point>();
            return items.Select(e => new Point(xMapping(e), yMapping(e)));
        }
    }
}
