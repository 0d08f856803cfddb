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
            // Each item is read as a String, so a non-string item such as
            // DependencyProperty.UnsetValue gives false. A null item gives false. An empty array
            // gives true.
            foreach (object item in values)
            {
                String value = item as String;
                if (value == null || 0 == value.Length)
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
