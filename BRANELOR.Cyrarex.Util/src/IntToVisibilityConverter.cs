/*
 * One-way WPF converter that shows an element only when the bound int is positive.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero, negative numbers, null and non-int values all give Collapsed.
            return value is int && (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
