/*
 * Binding converter between float and text that uses NumberHandlerCulture.Culture rather than the
 * culture the binding passes in.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
  [ValueConversion(typeof(float), typeof(string))]
  public class FloatToStringConverter : IValueConverter
  {
    public FloatToStringConverter()
    {
    }

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The unboxing cast needs a boxed float: a boxed double throws InvalidCastException, and
      // null throws NullReferenceException.
      return string.Format(NumberHandlerCulture.Culture, HiddenStrings.Lookup(1661404802), (float)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var res = 0f;
      if (BRANELORFloatParser.TryParse(value as string, out res))
      {
        return res;
      }
      // Input that is not a string, or that fails to parse, yields null instead of a float.
      return null;
    }

    #endregion
  }
}
