/*
 * Shifts a bound double by a fixed Difference: it adds Difference toward the target and subtracts
 * it on the way back, so the two directions undo each other. Null or any non-double input gives a
 * boxed integer 0.
 */
using System;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    [ValueConversion(typeof(double), typeof(double))]
    public class DoubleValueChangeConverter : IValueConverter
    {
        private double difference;

        public DoubleValueChangeConverter()
        {
        }

        public double Difference
        {
            get { return difference; }
            set { difference = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The exact type test rejects float, int and decimal as well as null, and all of these
            // yield 0.
            if ( value == null || value.GetType() != typeof(double))
                return 0;
            // With Difference=5, 10 becomes 15, and ConvertBack maps 15 back to 10.
            return (double)value + Difference;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value.GetType() != typeof(double))
                return 0;
            return (double)value - Difference;
        }
    }
}
