using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Dictionary look-ups that do not throw.
    /// </summary>
    public static class DictionaryExtender
    {
        /// <summary>
        /// The value stored under key, or the default of its type when the key is absent.
        /// </summary>
        public static TValue ItemOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary != null && key != null && dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
