using System;
using System.Collections.Generic;
using System.ComponentModel;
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

        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
