/*
 * A binding converter that returns true for a non-empty string. The result is inverted when the
 * converter parameter is "negative" in any letter case.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    [ValueConversion(typeof(String), typeof(Boolean))]
    public class StringLengthToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = parameter as string;
            bool negateCheck = !string.IsNullOrEmpty(param) && param.Equals("negative", StringComparison.OrdinalIgnoreCase);
            // XOR applies the inversion. An empty string with "negative" gives false ^ true =
            // true. A non-string value counts as empty.
            return !string.IsNullOrEmpty(value as string) ^ negateCheck;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
