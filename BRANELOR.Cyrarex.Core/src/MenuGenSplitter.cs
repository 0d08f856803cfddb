/*
 * Detects and splits colon-separated range patterns of two or three parts, with surrounding spaces
 * trimmed. IsGenPattern and Split use the same compiled regex, so any input that IsGenPattern
 * accepts gives Split a non-empty array.
 */
using System.Text.RegularExpressions;

namespace BRANELOR.Cyrarex.Core
{
    public static class MenuGenSplitter
    {
        private static string TrimWhiteSpace = "\\s*";
        /// <summary>
        /// "first:last" or "first:last:every": groups 1, 2 and 4, spaces around the colons left out.
        /// </summary>
        private static Regex _NormalMenuRegex = new Regex("^" + TrimWhiteSpace + "(.*?)\\s*:" + TrimWhiteSpace
                                                      + "(.*?)\\s*(:\\s*(.*?))?" + TrimWhiteSpace
                                                      + "$", RegexOptions.Compiled);

        public static bool IsGenPattern(string input)
        {
            return _NormalMenuRegex.IsMatch(input);
        }

        public static string[] Split(string input)
        {
            Match result = _NormalMenuRegex.Match(input);
            if (!result.Success)
            {
                // A string with no colon gives an empty array, never null.
                return new string[0];
            }

            // Group 4 succeeds whenever a second colon is present, even with nothing after it:
            // "a:b:" gives {"a","b",""}. Extra colons stay in the last part: "a:b:c:d" gives
            // {"a","b","c:d"}. For example, "1 : 10 : 2" gives {"1","10","2"}.
            if (result.Groups[4].Success)
            {
                return new string[3] {
                    result.Groups[1].Value,
                    result.Groups[2].Value,
                    result.Groups[4].Value
                };
            }

            // With only one colon, "1:10" gives {"1","10"}.
            return new string[2] {
                result.Groups[1].Value,
                result.Groups[2].Value
            };
        }
    }
}
