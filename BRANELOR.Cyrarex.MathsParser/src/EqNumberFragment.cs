// <summary>Implements the MathParser.EqNumberFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Summary description for EqNumberFragment.
    /// </summary>
    internal class EqNumberFragment : EqFragment
    {
        private bool _havePeriod;

        /// <summary>
        /// Initializes a new instance of the <see cref="EqNumberFragment"/> class.
        /// </summary>
        public EqNumberFragment()
        {
            _havePeriod = false;
        }

        /// <summary>
        /// Add the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal override bool Add(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return base.Add(c);
            }

            // A second '.' is rejected, so "1.2.3" splits into "1.2" and ".3".
            if (c == '.')
            {
                if (!_havePeriod && base.Add(c))
                {
                    _havePeriod = true;
                    return true;
                }
            }

            return false;
        }
    }
}
