// <summary>Implements the MathParser.EqCommaFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Summary description for EqCommaFragment.
    /// </summary>
    internal class EqCommaFragment : EqFragment
    {
        /// <summary>
        /// Add the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal override bool Add(char c)
        {
            // Holds exactly one ',', which separates function arguments.
            if (CharCount == 0 && c == ',')
            {
                return base.Add(c);
            }

            return false;
        }
    }
}
