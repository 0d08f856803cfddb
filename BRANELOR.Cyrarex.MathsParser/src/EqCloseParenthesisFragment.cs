// <summary>Implements the MathParser.EqCloseParenthesisFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Used for parsing a parenthesised expression
    /// </summary>
    internal class EqCloseParenthesisFragment : EqFragment
    {
        /// <summary>
        /// Add the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal override bool Add(char c)
        {
            // Holds exactly one ')', so each closing parenthesis becomes its own fragment.
            if (CharCount == 0 && c == ')')
            {
                return base.Add(c);
            }

            return false;
        }
    }
}
