/*
 * A binding converter that builds an Image from the converter parameter and ignores the bound
 * value entirely. An Image parameter is returned as it is, a Uri is used directly, and a string is
 * tried first as an absolute URI.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Convert a string Uri to a Image object,can used for WindowsTitle convert
    /// </summary>
    [ValueConversion(typeof(string), typeof(Image))]
    public class StringUriToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Image)
            {
                return parameter;
            }
            else if (parameter is Uri || parameter is string)
            {
                Uri uri = null;
                if (parameter is Uri)
                {
                    uri = parameter as Uri;
                }
                else
                {
                    string parameterString = parameter as string;
                    // When the string is not an absolute URI, leading path separators are trimmed
                    // and one "/" is prepended to form a relative URI. For example,
                    // "\Icons\app.png" becomes "/Icons\app.png".
                    if (!Uri.TryCreate(parameterString, UriKind.Absolute, out uri))
                    {
                        parameterString = "/" + parameterString.TrimStart(System.IO.Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                        uri = new Uri(parameterString, UriKind.Relative);
                    }
                }

                // Each call creates a new Image around a new BitmapImage, so results are never
                // shared between bindings.
                return new Image()
                {
                    Source = new BitmapImage(uri)
                };
            }
            // Any other parameter, including null, yields no image.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Recovers a string by running the Image's Source through the TypeConverter that
            // TypeDescriptor finds for that Source.
            return TypeDescriptor.GetConverter((value as Image).Source).ConvertTo((value as Image).Source, typeof(string)) as string;
        }
    }
}
