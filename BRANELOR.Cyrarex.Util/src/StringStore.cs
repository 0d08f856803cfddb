/*
 * Declares an attached string property, Value, with an empty-string default. Its static getter and
 * setter let XAML store a piece of text on any DependencyObject.
 */
using System.Windows;

namespace BRANELOR.Cyrarex.Util
{
    public class StringStore : DependencyObject
    {
        /// <summary>
        /// Registered as attached with StringStore as owner, so XAML writes it as StringStore.Value
        /// on any element.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value",
            typeof(string),
            typeof(StringStore),
            new UIPropertyMetadata(string.Empty)
            );

        public static string GetValue(DependencyObject obj)
        {
            return (string)obj.GetValue(ValueProperty);
        }

        public static void SetValue(DependencyObject obj, string value)
        {
            obj.SetValue(ValueProperty, value);
        }
    }
}
