// <summary>Implements the MathParser.EqOpenParenthesisFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Summary description for EqOpenParenthesisFragment.
    /// </summary>
    internal class EqOpenParenthesisFragment : EqFragment
    {
        /// <summary>
        /// Add the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal override bool Add(char c)
        {
            // Holds exactly one '(' and rejects everything else, so "((" becomes two fragments.
            if (CharCount == 0 && c == '(')
            {
                return base.Add(c);
            }

            return false;
        }
    }
}
