using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Lets one item be passed where a sequence of items is taken.
    /// </summary>
    internal static class SingleItemEnumerable
    {
        internal static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
