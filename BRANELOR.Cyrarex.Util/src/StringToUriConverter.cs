using System;
using System.Globalization;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// String to Uri converter
    /// </summary>
    [ValueConversion(typeof(string), typeof(Uri))]
    public class StringToUriConverter : IValueConverter
    {
        /// <summary>
        /// Convert string to Uri object
        /// </summary>
        /// <param name="value">string path</param>
        /// <param name="targetType">target type is Uri</param>
        /// <param name="parameter">Uri kind</param>
        /// <param name="culture">useless</param>
        /// <returns>Uri object</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The parameter is a prefix; a null parameter or value formats as empty text. For
                // example, "/Images/" plus "a.png" gives the relative Uri "/Images/a.png".
                return new Uri(string.Format("{0}{1}", parameter, value), UriKind.RelativeOrAbsolute);
            }
            catch{ }

            // If the Uri constructor throws, the original value is returned, so the target may
            // receive a string instead of a Uri.
            return value;
        }

        /// <summary>
        /// Do not implement currently
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
