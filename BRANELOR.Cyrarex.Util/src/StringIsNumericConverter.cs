/*
 * A binding converter that reports whether a bound string can be parsed as a number by
 * BRANELORDoubleParser.TryParse. A null or non-string value gives false, and the parsed number is
 * discarded.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    [ValueConversion(typeof(string), typeof(bool))]
    public class StringIsNumericConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // The null check is redundant with "is string", which is already false for null.
            if (null != value && value is string)
            {
                double num;
                result = BRANELORDoubleParser.TryParse((string)value, out num);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
