/*
 * Appends one of four suffixes from HiddenStrings.Lookup to a positive integer, chosen first by
 * its last two digits and then by its last digit.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRANELOR.Cyrarex.Util
{
    public class IntToString
    {
        /// <summary>
        /// Zero and negatives return no suffix. 11, 12 and 13 get the default suffix, as do 111 and
        /// 112; for example, 112 % 100 is 12.
        /// </summary>
        public static string IntToStringOrdinal(int num)
        {
            if (num <= 0) return num.ToString();

            // This check must come before the last-digit switch, or 11 would get the case-1
            // suffix.
            switch (num % 100)
            {
                case 11:
                case 12:
                case 13:
                    return num + HiddenStrings.Lookup(1661406935);
            }

            // For example, 21 % 10 is 1 and takes the case-1 suffix, while 104 % 10 is 4 and falls
            // to default.
            switch (num % 10)
            {
                case 1:
                    return num + HiddenStrings.Lookup(1661406942);
                case 2:
                    return num + HiddenStrings.Lookup(1661406953);
                case 3:
                    return num + HiddenStrings.Lookup(1661406960);
                default:
                    return num + HiddenStrings.Lookup(1661406935);
            }
        }

    }
}
