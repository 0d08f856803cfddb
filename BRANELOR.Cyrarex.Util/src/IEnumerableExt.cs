using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Wraps a single value as a one-element sequence. A null value still gives one null element.
    /// </summary>
    public static class IEnumerableExt
    {
        public static IEnumerable<T> AsEnumerable<T>(this T Single)
        {
            yield return Single;
        }

        /// <summary>
        /// The first item of the sequence, or the default value when the sequence is empty.
        /// </summary>
        public static T FirstOrDefaultItem<T>(this IEnumerable<T> items)
        {
            return System.Linq.Enumerable.FirstOrDefault(items);
        }
    }
}
