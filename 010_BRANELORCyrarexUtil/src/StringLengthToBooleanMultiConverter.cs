using System;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    [ValueConversion(typeof(String[]), typeof(Boolean))]
    public class StringLengthToBooleanMultiConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each item is cast to String, so a non-string item such as
            // DependencyProperty.UnsetValue throws. A null item throws at Length. An empty array
            // gives true.
            foreach (String value in values)
            {
                if (0 == value.Length)
                    return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
