using System;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Helpers for enum types.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The values of an enum type, in declaration order, boxed.
        /// </summary>
        public static IEnumerable<object> GetEnumValues(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<object>().ToList();
        }
    }
}
