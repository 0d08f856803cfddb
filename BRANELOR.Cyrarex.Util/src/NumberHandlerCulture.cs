using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The culture numbers are written and read with, the same on every machine (see
    /// BRANELORDoubleParser): '.' is the decimal separator.
    /// </summary>
    public static class NumberHandlerCulture
    {
        public static CultureInfo Culture
        {
            get { return CultureInfo.InvariantCulture; }
        }
    }
}
