/*
 * Shows a double with one decimal place, formatted with NumberHandlerCulture.Culture rather than
 * the binding's culture. Text is parsed back with BRANELORDoubleParser, and null is returned when
 * parsing fails.
 */
using System;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToStringConverter : IValueConverter
    {
        public DoubleToStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double, or the unboxing cast throws. For example, 3.14159
            // becomes "3.1", using that culture's decimal separator.
            return String.Format(NumberHandlerCulture.Culture, "{0:f1}", (double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d = 0.0;
            if (BRANELORDoubleParser.TryParse(value as string,out d))
                return d;
            // A failed parse gives null rather than a number.
            return null;
        }
    }
}
