/*
 * Concatenates the non-empty string values of a multi-binding into one string. When the converter
 * parameter is a string, it is inserted as a separator after each appended value except the last
 * position.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Parameter参数作为分隔符，若无此参数，则不分隔。
    /// </summary>
    public class StringMergingMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// One buffer per converter instance. It is cleared at the start of every Convert call, so
        /// each result begins empty.
        /// </summary>
        private StringBuilder _sb = new StringBuilder(1024);
        
        public object Convert(object[] values, Type targetType, object parameter,CultureInfo culture)
        {
            _sb.Clear();

            for (int i = 0; i < values.Length; ++i)
            {
                if (!string.IsNullOrEmpty(values[i] as string))
                {
                    _sb.Append(values[i]); 
                    // The test checks only that another position follows, not whether that item is
                    // non-empty. With "," as the separator, ("a", "b") gives "a,b", but ("a", "")
                    // gives "a,".
                    if (parameter != null && parameter is string && i + 1 < values.Length)
                    {
                        _sb.Append(parameter as string);//把Parameter作为分隔符
                    }
                }
            }

            return _sb.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
