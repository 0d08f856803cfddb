using System;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
	/// <summary>
	/// Converts a string value to a DateTime
	/// </summary>
	[ValueConversion(typeof(String), typeof(DateTime))]
	public class DateTimeValueConvertor : IValueConverter
	{
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, 
			System.Globalization.CultureInfo culture)
		{
			// Anything that is not a DateTime, including null, shows as an empty string.
			if (value == null || value.GetType() != typeof(DateTime))
				return String.Empty;

			// Uses the current thread culture's short date pattern, not the binding culture.
			return ((DateTime)value).ToShortDateString();
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			// Non-string input returns null.
			if (value == null || value.GetType() != typeof(String))
				return null;

			DateTime dateTime;
			// The result of TryParse is ignored: unparsable text becomes DateTime.MinValue, not
			// null.
			DateTime.TryParse((String)value, out dateTime);

			return dateTime;
		}
	}
}
