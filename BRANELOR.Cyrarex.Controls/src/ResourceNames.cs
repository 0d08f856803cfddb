namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// The names the IndicatorImage dependency properties are registered under; each equals the
    /// name of its CLR property, so XAML and bindings find them.
    /// </summary>
    internal static class ResourceNames
    {
        public const string IndicatorOnSource = "OnSource";
        public const string IndicatorOffSource = "OffSource";
        public const string IndicatorOnToolTip = "OnToolTip";
        public const string IndicatorOffToolTip = "OffToolTip";
        public const string IndicatorValue = "Value";
    }
}
