/*
 * One-way binding converter that shows only the last segment of a path string, such as a file name
 * with its extension.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
  [ValueConversion(typeof(string), typeof(string))]
  public class FullPathToNameConverter : IValueConverter
  {
    public FullPathToNameConverter()
    {
    }

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Non-string values become null, and Path.GetFileName returns null for null input.
      return Path.GetFileName(value as string);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
