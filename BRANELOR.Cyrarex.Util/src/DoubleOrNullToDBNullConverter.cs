/*
 * Passes values to the target unchanged. On the way back it keeps doubles and floats, parses
 * strings to double, and turns everything else into DBNull.Value, including null and text that
 * does not parse.
 */
using System;
using System.Windows.Data;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Util
{
    public class DoubleOrNullToDBNullConverter : IValueConverter
    {
        public DoubleOrNullToDBNullConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double || value is float)
            {
                return value;
            }
            else
            {
                double v;
                // This overload parses with the current culture's number format, so "abc", "" or a
                // wrongly separated number fails and falls through to DBNull.
                if (value is string && double.TryParse(value as string, out v))
                {
                    return v;
                }
            }
            return DBNull.Value;
        }
    }
}
