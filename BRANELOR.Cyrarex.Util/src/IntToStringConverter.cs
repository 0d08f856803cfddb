/*
 * Two-way WPF converter between an int and its text: it formats with a looked-up pattern and
 * parses back with int.TryParse.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    [ValueConversion(typeof(int), typeof(string))]
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int; null or any other type makes the cast throw.
            return string.Format(HiddenStrings.Lookup(1661406971), (int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int parsed = 0;
            if (int.TryParse(value as string, out parsed))
            {
                return parsed;
            }
            // Unparsable text or a non-string value gives null instead of an exception.
            return null;
        }
    }
}
