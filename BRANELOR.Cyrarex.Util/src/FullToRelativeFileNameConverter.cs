/*
 * One-way binding converter that shows a file path relative to the folder of the file given as
 * ConverterParameter.
 */
using System;
using System.Globalization;
using BRANELOR.Cyrarex.Util.IO;
using System.IO;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
  [ValueConversion(typeof(string), typeof(string))]
  public class FullToRelativeFileNameConverter : IValueConverter
  {
    public FullToRelativeFileNameConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var rootFilePath = parameter as String;
      var filePath = value as String;

      // If either path fails the validity check, the original value is shown unchanged.
      if (!CommonOperations.IsValidPath(filePath, false) || !CommonOperations.IsValidPath(rootFilePath, false))
      {
        return value;
      }

      // The parameter names a file, so its directory is the base, not the file itself.
      return CommonOperations.GetRelativePath(filePath, Path.GetDirectoryName(rootFilePath), true);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
