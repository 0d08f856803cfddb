using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BRANELOR.Cyrarex.Core
{
    public static class DataLineParser
    {
        /// <summary>
        /// Defined to identify the type of keyword data that can be entered after the "tag-name = ".
        /// </summary>
        public enum TagType
        {
            None = 0,
            SingleNumeric = 1,
            SingleNonNumeric = 2,
            MultipleNumeric = 3,
            MultipleNonNumeric = 4,
            TagOnly = 5
        }

        /// <summary>
        /// A cache of the expected lengths of strings that contain keyword data.
        /// </summary>
        static List<long> ExpectedSetLengths = new List<long>(10);

        /// <summary>
        /// A mapping of input strings to their corresponding array of values that have been split apart using the parser.
        /// </summary>
        static Dictionary<long, string[]> KeywordDataStringCache = new Dictionary<long, string[]>(10);
        /// <summary>
        /// A lock on the KeywordDataStringCache
        /// </summary>
        static object KeywordDataStringCacheLock = new object();

        /// <summary>
        /// Will use the Keyword and Value Data line parser to split the given input into valid tokens, leaving all white-space-separated values intact.
        /// Typical use is to pass a string containing the full data set of a keyword that has been parsed from a file in between the brackets.
        /// </summary>
        /// <param name="input">The full data set of a keyword, minus the brackets</param>
        /// <param name="treatAllAsNonNumeric">Do not apply special formatting to any tokens, so long as they are enclosed in "" or {}. For example, a comma will always denote a new entry, and will not be treated as "minus infinity" (such as the comma in (5,,,2)) except when enclosed in {} (such as in {100,3,6}).</param>
        public static string[] UseParserToSplitSimpleList(string input, bool treatAllAsNonNumeric = false)
        {
            var localTagInfo = new Dictionary<string, TagType>();
            return UseParserToSplitSimpleList(input, localTagInfo, treatAllAsNonNumeric);
        }

        /// <summary>
        /// Will use the Keyword and Value Data line parser to split the given input into valid tokens, leaving all white-space-separated values intact.
        /// Typical use is to pass a string containing the full data set of a keyword that has been parsed from a file in between the brackets.
        /// </summary>
        /// <param name="input">The full data set of a keyword, minus the brackets</param>
        /// <param name="treatAllAsNonNumeric">Do not apply special formatting to any tokens, so long as they are enclosed in "" or {}. For example, a comma will always denote a new entry, and will not be treated as "minus infinity" (such as the comma in (5,,,2)) except when enclosed in {} (such as in {100,3,6}).</param>
        public static string[] UseParserToSplitSimpleList(string input, Dictionary<string, TagType> localTagInfo, bool treatAllAsNonNumeric = false, bool isParameterLine = false)
        {
            if (String.IsNullOrWhiteSpace(input))
                return new string[] {string.Empty};
            // Leading white space is dropped before hashing, so "  a,b" and "a,b" share one cache
            // entry.
            input = input.TrimStart(); // trim any heading white space from the entry. This is not valid on a continuation line, since the input will always come from a keyword entry.

            // Multiple threads hitting this.  Lock on parser to ensure that only one thread is in the parser at any point in time.
            lock (KeywordDataStringCacheLock)
            {
                // calculate the hash code of the string and parse options, which will be used as the key into the Set Length Cache
                var hashHey = CacheKey(input, localTagInfo, treatAllAsNonNumeric, isParameterLine);

                // if this string hasn't been parsed before, run the parser
                if (!ExpectedSetLengths.Contains(hashHey))
                    InitializingExecution(input, localTagInfo, treatAllAsNonNumeric, isParameterLine);

                // return a copy of the parsed array
                return KeywordDataStringCache[hashHey].ToArray();
            }
        }

        /// <summary>
        /// Builds the cache key from the input text and the options that affect how it is split.
        /// </summary>
        private static long CacheKey(string input, Dictionary<string, TagType> localTagInfo, bool treatAllAsNonNumeric, bool isParameterLine)
        {
            int tagHash = 0;
            if (localTagInfo != null)
                foreach (var pair in localTagInfo)
                    tagHash ^= unchecked(pair.Key.GetHashCode() * 31 + (int)pair.Value);
            return unchecked(((long)input.GetHashCode() << 32) ^ ((long)(uint)tagHash << 2) ^ (treatAllAsNonNumeric ? 1L : 0L) ^ (isParameterLine ? 2L : 0L));
        }

        /// <summary>
        /// Break out the examination of the string from the split functionality
        /// </summary>
        private static void InitializingExecution(string input, Dictionary<string, TagType> localTagInfo, bool treatAllAsNonNumeric, bool isParameterLine)
        {

            StringBuilder parsedString = new StringBuilder();
            if (input.Length > 0)
            {
                int Counter = 0;
                bool quote = false;         // found quote yet?  if so, do not process values until unqoute is found. Ignore String.
                bool braces = false;        // found {? if so,  do not process value until } is found
                bool equal = false;         // found =? if so, use    differnt space rules... probalby not anymore
                bool bracket = false;       // found < ? if so, we must respect white spaces in restraints...
                bool email_slash = false;   // found / in a parameter file?... if so, ignore any quotes or commas

                // The first character is handled apart from the loop so the loop can always look
                // back one character through oldChar.
                char previous = input[Counter];
                // A leading comma becomes an entry end, giving an empty first token: ",5" splits
                // to "" and "5".
                if (previous == ',') parsedString.Append('\x6'); // 6 == end for each.
                else
                {
                    parsedString.Append(previous);

                    if (previous == '"' && !equal && !bracket) quote = true;
                    else if (previous == '{' && !quote && !bracket) braces = true;
                    else if (previous == '=' && !quote && !bracket) equal = (IsTagWithValue(input, Counter));
                    else if (previous == '<' && !quote && !braces && !equal) bracket = true;
                    else if (previous == '/' && isParameterLine && !quote && !braces && !equal && !bracket) email_slash = true;
                }

                TagType tagType = TagType.None;
                bool singleNumericTagInstance = false;

                // In the built string, char 6 ends an entry and char 7 marks a white-space break;
                // both are split on at the end.
                for (Counter = 1; Counter < input.Length; Counter++)
                {
                    char oldChar = previous;
                    char newChar = input[Counter];

                    if (newChar == '=' && !quote && !equal) equal = (IsTagWithValue(input, Counter));
                    else if (newChar == '"' && !equal && !bracket) quote = !quote;
                    else if (newChar == '{') braces = true;
                    else if (newChar == '}') braces = false;
                    else if (newChar == ']' && !quote) equal = false;
                    else if (newChar == '<' && !quote && !equal) bracket = true;
                    else if (newChar == '>' && !quote && !equal) bracket = false;
                    else if (newChar == '/' && isParameterLine && !quote && !equal && !braces && !bracket) email_slash = !email_slash;

                    // Inside quotes, a "= [" tag value or a parameter-line slash section, every
                    // character is kept as typed.
                    if (quote || equal || email_slash) parsedString.Append(newChar);
                    else if (braces || bracket)
                        if (newChar != ',') parsedString.Append(newChar);
                        else { parsedString.Append('\x6'); braces = false; } // don't discard comma from parsable string, but make it end sequence.
                    else if (char.IsWhiteSpace(newChar))
                    {
                        // Inside a tag's value, or when everything is non-numeric, spaces stay
                        // inside the token and do not split it.
                        if (treatAllAsNonNumeric || singleNumericTagInstance ||
								tagType == TagType.SingleNonNumeric ||
								tagType == TagType.MultipleNonNumeric)
                            parsedString.Append(newChar);
                        else if (!char.IsWhiteSpace(oldChar) && oldChar != '=' && oldChar != ',')
                            parsedString.Append((char)7);
                    }
                    else if (newChar == ',' && char.IsWhiteSpace(oldChar) && !quote && !equal && !bracket)
                    {
                        // End of TagTypes
                        if (tagType == TagType.SingleNumeric || tagType == TagType.SingleNonNumeric) tagType = TagType.None;
                        singleNumericTagInstance = false;

                        int ParsedSize = parsedString.Length;
                        // A " ," sequence already produced a char 7 for the space; drop it so "1
                        // ,2" yields "1","2" and not an empty token between them.
                        if (((int)parsedString[ParsedSize - 1]) == 7) parsedString.Remove(ParsedSize - 1, 1);
                        parsedString.Append('\x6'); // 6 == end for each.
                    }
                    else if (newChar == ',' && !quote && !equal && !bracket)
                    {
                        // End of TagTypes
                        if (tagType == TagType.SingleNumeric || tagType == TagType.SingleNonNumeric) tagType = TagType.None;
                        singleNumericTagInstance = false;
                        parsedString.Append('\x6'); // 6 == end for each.
                    }
                    else if (newChar == '=' && !quote && !equal && !bracket)
                    {
                        // When a new tag follows a non-numeric tag's value, the space before the
                        // new tag name is turned into an entry end so the name is not joined to
                        // the previous value.
                        if (tagType == TagType.SingleNonNumeric || tagType == TagType.MultipleNonNumeric) { MoveWhiteSpaceForward(ref parsedString, '\x6', localTagInfo); }
                        tagType = GetTagType(input, Counter, localTagInfo);
                        // Only right after the "=" of a numeric tag are spaces kept; any other
                        // character clears this at line 518.
                        if (tagType == TagType.SingleNumeric || tagType == TagType.MultipleNumeric) singleNumericTagInstance = true;
                        parsedString.Append(newChar);
                    }
                    else
                    {
                        singleNumericTagInstance = false;

                        parsedString.Append(newChar);
                    }

                    previous = newChar;
                }
            }

            // Remove extra whitespace chars (\x07) from end of lines (due to special space conditions that must treat equals as opening quote and need space identified).
            while (0 < parsedString.Length && '\x7' == parsedString[parsedString.Length - 1])
                parsedString.Remove(parsedString.Length - 1, 1);

            // Split around the end of Data Set chars (\x06) and chars used to Identify White Space (\x07).
            string[] values = (parsedString.ToString()).Split('\x7', '\x6');
            // This hash must be computed the same way as the lookup key in
            // UseParserToSplitSimpleList.
            long len = CacheKey(input, localTagInfo, treatAllAsNonNumeric, isParameterLine);
            // The newest entry goes to the front, so index 10 is always the oldest once the list
            // exceeds ten.
            ExpectedSetLengths.Insert(0, len);
            KeywordDataStringCache[len] = values;

            // Keeps at most ten cached parses; the oldest is dropped from both collections
            // together so they stay in step.
            if (ExpectedSetLengths.Count > 10)
            {
                Int64 removalHash = ExpectedSetLengths[10];
                ExpectedSetLengths.Remove(removalHash);
                KeywordDataStringCache.Remove(removalHash);
            }
        }
        
        /// <summary>
        /// Replaces the whitespace in front of the tag that is being entered with the given end-of-entry char.
        /// </summary>
        /// <param name="parsedString"></param>
        /// <param name="newChar"></param>
        private static void MoveWhiteSpaceForward(ref StringBuilder parsedString, char newChar, Dictionary<string, DataLineParser.TagType> localTagInfo)
        {
            int tempIndex = parsedString.Length - 1;

            // Every key in localTagInfo must contain '=', or Substring gets -1 and throws.
            var keys = localTagInfo.Keys.Select(_ => _.Substring(0, _.IndexOf('=')));

            // Walks back from the end, turning each white-space character into the end char until
            // the text after it trims to exactly one known tag name, or until an existing end char
            // is reached.
            while (tempIndex > 0)
            {
                if (Char.IsWhiteSpace(parsedString[tempIndex]))
                {
                    char temp = parsedString[tempIndex];
                    parsedString[tempIndex] = newChar;
                    // The end char is turned back to the original space only for the comparison;
                    // the builder keeps the change.
                    string tParse = parsedString.ToString().Substring(tempIndex).Replace(newChar, temp).TrimStart();

                    if (1 == keys.Count(_ => tParse == _))
                        break;
                }
                else if (parsedString[tempIndex] == newChar)
                    break;
                tempIndex--;
            }
        }
        
        private static bool IsTagWithValue(string input, int newCharPos, Dictionary<string, DataLineParser.TagType> localTagInfo)
        {
            // if the localTagInfo dict contains a key whose label and numeric flag is = to label / '=' char + '[', we have a valid Tag
            if (null == localTagInfo || 1 > localTagInfo.Count() || null == input)
                return false;

            foreach (string tag in localTagInfo.Keys)
            {
                // SingleNonNumeric tags are never reported here, even on an exact name match.
                if (localTagInfo[tag] != TagType.SingleNonNumeric)
                {
                    var tagLength = tag.Length;
                    if (tagLength <= (newCharPos + 1))
                    {
                        // offset is where a tag ending at newCharPos would begin; e.g. tag "ab="
                        // of length 3 ending at position 5 starts at 3.
                        int offset = newCharPos - tagLength + 1;
                        var teststring = input.Substring(offset, tagLength);

                        if (teststring == tag)
                        {
                            // A match counts only at the start of input or after white space or a
                            // comma, so the tag is not the tail of a longer word.
                            if (0 == offset || char.IsWhiteSpace(input[offset - 1]) || input[offset - 1] == ',')
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        private static TagType GetTagType(string input, int newCharPos, Dictionary<string, DataLineParser.TagType> localTagInfo)
        {
            // if the localTagInfo dict contains a key whose label and numeric flag is = to label / '=' char + '[', we have a valid Tag
            if (null == localTagInfo || 1 > localTagInfo.Count() || string.IsNullOrWhiteSpace(input))
                return TagType.None;
            
            // The first key that matches wins; dictionary key order is not guaranteed, so tags
            // whose names end the same way can match either way.
            foreach (string tag in localTagInfo.Keys)
            {
                var tagLength = tag.Length;
                if (tagLength <= (newCharPos + 1))
                {
                    int offset = newCharPos - tagLength + 1;
                    var teststring = input.Substring(offset, tagLength);

                    if (teststring == tag)
                    {
                        if (0 == offset || char.IsWhiteSpace(input[offset - 1])|| input[offset - 1] == ',')
                            return localTagInfo[tag];
                    }
                }
            }
            return TagType.None;
        }

        /// <summary>
        /// True only when "=" is followed, after optional white space, by '['; an "=" at the last
        /// position never counts.
        /// </summary>
        private static bool IsTagWithValue(string input, Int32 position)
        {
            if (input.Length > position + 1)
                if (input[position] == '=')
                    if (input.Substring(position + 1).Trim().FirstOrDefault() == '[')
                        return true;

            return false;
        }
    }
}
