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
    }
}
