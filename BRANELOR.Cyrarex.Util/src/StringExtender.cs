using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BRANELOR.Cyrarex.Util
{
    public static class StringExtender
    {
        /// <summary>
        /// Keys are UTF-16 code units. A char converts to int implicitly, so lookups pass the char
        /// directly.
        /// </summary>
        private static Dictionary<int, char> _convertCharDict;
        
        static StringExtender()
        {
            _convertCharDict = new Dictionary<int, char>();

            // A list of all the characters you'd like to convert here
            _convertCharDict[0] = '\0'; // 0x0000
            // The value '\0' means drop the character. All controls 0x00–0x1F are dropped except
            // tab, line feed and carriage return (9, 10, 13), which are not listed and are kept.
            _convertCharDict[1] = '\0'; // 0x0001
            _convertCharDict[2] = '\0'; // 0x0002
            _convertCharDict[3] = '\0'; // 0x0003
            _convertCharDict[4] = '\0'; // 0x0004
            _convertCharDict[5] = '\0'; // 0x0005
            _convertCharDict[6] = '\0'; // 0x0006
            _convertCharDict[7] = '\0'; // 0x0007
            _convertCharDict[8] = '\0'; // 0x0008
            _convertCharDict[11] = '\0'; // 0x000B
            _convertCharDict[12] = '\0'; // 0x000C
            _convertCharDict[14] = '\0'; // 0x000E
            _convertCharDict[15] = '\0'; // 0x000F
            _convertCharDict[16] = '\0'; // 0x0010
            _convertCharDict[17] = '\0'; // 0x0011
            _convertCharDict[18] = '\0'; // 0x0012
            _convertCharDict[19] = '\0'; // 0x0013
            _convertCharDict[20] = '\0'; // 0x0014
            _convertCharDict[21] = '\0'; // 0x0015
            _convertCharDict[22] = '\0'; // 0x0016
            _convertCharDict[23] = '\0'; // 0x0017
            _convertCharDict[24] = '\0'; // 0x0018
            _convertCharDict[25] = '\0'; // 0x0019
            _convertCharDict[26] = '\0'; // 0x001A
            _convertCharDict[27] = '\0'; // 0x001B
            _convertCharDict[28] = '\0'; // 0x001C
            _convertCharDict[29] = '\0'; // 0x001D
            _convertCharDict[30] = '\0'; // 0x001E
            _convertCharDict[31] = '\0'; // 0x001F
            _convertCharDict[127] = '\0'; // 0x007F
            // Entries from 0x00A0 through 0x200B map to ' ', and 0x2012 through 0x2015 map to '-'.
            _convertCharDict[160] = ' '; // 0x00A0
            _convertCharDict[8194] = ' '; // 0x2002
            _convertCharDict[8195] = ' '; // 0x2003
            _convertCharDict[8196] = ' '; // 0x2004
            _convertCharDict[8197] = ' '; // 0x2005
            _convertCharDict[8198] = ' '; // 0x2006
            _convertCharDict[8199] = ' '; // 0x2007
            _convertCharDict[8200] = ' '; // 0x2008
            _convertCharDict[8201] = ' '; // 0x2009
            _convertCharDict[8202] = ' '; // 0x200A
            _convertCharDict[8203] = ' '; // 0x200B
            _convertCharDict[8210] = '-'; // 0x2012
            _convertCharDict[8211] = '-'; // 0x2013
            _convertCharDict[8212] = '-'; // 0x2014
            _convertCharDict[8213] = '-'; // 0x2015
            // Typographic single quotes become an apostrophe and double quotes become '"'.
            _convertCharDict[8216] = '\''; // 0x2018
            _convertCharDict[8217] = '\''; // 0x2019
            _convertCharDict[8218] = '\''; // 0x201A
            _convertCharDict[8219] = '\''; // 0x201B
            _convertCharDict[8220] = '"'; // 0x201C
            _convertCharDict[8221] = '"'; // 0x201D
            _convertCharDict[8222] = '"'; // 0x201E
            _convertCharDict[8223] = '"'; // 0x201F
            _convertCharDict[49824] = ' '; // 0xC2A0

        }

        /// <summary>
        /// Check whether the string contains any chars defined in it.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="anyOf">Char arrays.</param>
        /// <returns>True for containing any defined chars.</returns>
        public static bool Contains(this string @string, params Char[] anyOf)
        {
            // A null string throws when IndexOfAny is called on it.
            return -1 != @string.IndexOfAny(anyOf);
        }

        /// <summary>
        /// Check whether the string contains another string with specified comparison type
        /// </summary>
        /// <param name="string"></param>
        /// <param name="value"></param>
        /// <param name="comparison"></param>
        /// <returns></returns>
        public static bool Contains(this string @string, string value, StringComparison comparison)
        {
            return -1 != @string.IndexOf(value, comparison);
        }

        /// <summary>
        /// Syntax sugar of Split.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="options">StringSplitOptions.</param>
        /// <param name="separator">Separator.</param>
        /// <returns>String array.</returns>
        public static string[] Split(
            this string @string, StringSplitOptions options, params char[] separator)
        {
            // The instance Split(char[], StringSplitOptions) binds here ahead of this extension,
            // so the call does not recurse.
            return @string.Split(separator, options);
        }

        /// <summary>
        /// Get the index of any char defined in anyOf.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="anyOf">Chars.</param>
        /// <returns>Index.</returns>
        public static int IndexOfAny(this string @string, params char[] anyOf)
        {
            // The instance IndexOfAny(char[]) takes precedence over the extension, so the call
            // does not recurse. The overloads below work the same way.
            return @string.IndexOfAny(anyOf);
        }

        /// <summary>
        /// Get the index of any char defined in anyOf.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="startIndex">Start position.</param>
        /// <param name="anyOf">Chars.</param>
        /// <returns>Index.</returns>
        public static int IndexOfAny(this string @string, int startIndex, params char[] anyOf)
        {
            return @string.IndexOfAny(anyOf, startIndex);
        }

        /// <summary>
        /// Get the index of any char defined in anyOf.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="startIndex">Start position.</param>
        /// <param name="count">Searching count.</param>
        /// <param name="anyOf">Chars.</param>
        /// <returns>Index.</returns>
        public static int IndexOfAny(this string @string, int startIndex, int count, params char[] anyOf)
        {
            return @string.IndexOfAny(anyOf, startIndex, count);
        }

        /// <summary>
        /// Try to replace some smart characters into Ascii-friendly charactors.
        /// </summary>
        /// <param name="string">String.</param>
        /// <returns>Replaced string.</returns>
        public static string ReplaceSmartCharacters(this string @string)
        {
            bool changesMade;
            return ReplaceSmartCharacters(@string, out changesMade);
        }

        /// <summary>
        /// Try to replace some smart characters into Ascii-friendly charactors.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="changesMade">Whether changes made.</param>
        /// <returns>Replaced string.</returns>
        public static string ReplaceSmartCharacters(this string @string, out bool changesMade)
        {
            changesMade = false;

            // string.IsNullOrWhiteSpace treats 0x00A0, 0x2002–0x200A, 0x0B, 0x0C and 0x1C–0x1F as
            // whitespace. A string made only of these is returned unchanged, with changesMade
            // false.
            if (string.IsNullOrWhiteSpace(@string))
            {
                return @string;
            }

            StringBuilder sb = new StringBuilder();

            foreach (char c in @string)
            {
                // changesMade becomes true for any mapped character, including one that is
                // dropped. For example, "‘Hi’" plus 0x07 gives "'Hi'" with changesMade true.
                if (_convertCharDict.ContainsKey(c))
                {
                    changesMade = true;

                    // '\0' means this char will be ignored.
                    if ('\0' != _convertCharDict[c])
                    {
                        sb.Append(_convertCharDict[c]);
                    }
                    continue;
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Check whether the string contains non-ASCII chars.
        /// </summary>
        /// <param name="string">String.</param>
        /// <returns>True for containing non-ASCII chars.</returns>
        public static bool ContainsNoneASCIICharacters(this string @string)
        {
            // A null string throws here. Any code unit above 127 counts, including 0x7F's
            // neighbours 0x80 and up.
            foreach (char c in @string)
            {
                // Chars > 127 should be treat as invalid
                // Discussion: http://stackoverflow.com/questions/1336724/detecting-13-unicode-whitespace-characters-in-string
                if (127 < c)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Find none-ASCII charactors in string.
        /// </summary>
        /// <param name="string">String.</param>
        /// <returns>All none-ASCII charactors.</returns>
        public static string FindNonASCIICharacters(this string @string)
        {
            StringBuilder sb = new StringBuilder();

            // The check runs per UTF-16 code unit, so a surrogate pair is listed as two entries.
            // For example, "aé–" gives "é, –".
            foreach (char c in @string.Where((a) => 127 < a))
            {
                if (0 < sb.Length)
                {
                    sb.Append(", ");
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Find none-ASCII charactors in string.
        /// </summary>
        /// <param name="string">String.</param>
        /// <param name="count">Count of none-ASCII charactors.</param>
        /// <returns>All none-ASCII charactors.</returns>
        public static string FindNonASCIICharacters(this string @string, out int count)
        {
            count = 0;
            StringBuilder sb = new StringBuilder();

            foreach (char c in @string.Where((a) => 127 < a))
            {
                // count is the number of code units above 127, not the number of entries in the
                // text.
                count++;

                if (0 < sb.Length)
                {
                    sb.Append(", ");
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 得到数量的复数。
        /// 
        /// 例：
        /// 1 man,
        /// 2 * men,
        /// 1 class,
        /// 2 → classes,
        /// 1 つ,
        /// 2 つ,
        /// </summary>
        /// <param name="value">数量。</param>
        /// <returns>复数标志。</returns>
        public static string GetPluralS(this int value)
        {
            // Only one (and minus one) takes the singular: 0, 2, 11, 21 and 101 give "s".
            if (value == 1 || value == -1)
            {
                return string.Empty;
            }

            return "s";
        }
    }
}
