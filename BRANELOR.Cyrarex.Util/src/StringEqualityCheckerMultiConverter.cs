/*
 * A WPF multi-binding converter that returns true only when every bound value is a string and all
 * of them are equal under case-insensitive ordinal comparison.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    public class StringEqualityCheckerMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<string> strings = values.OfType<string>();
            // A null or non-string item is dropped by OfType, which makes the counts differ and
            // gives false. An empty array yields zero distinct strings and also gives false. For
            // example, "Abc" and "ABC" give one distinct string, so the result is true.
            return values.Length == strings.Count()
                && strings.Distinct(StringComparer.OrdinalIgnoreCase).Count() == 1;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
