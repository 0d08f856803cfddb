// <summary>Implements the MathParser.EqStringFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Summary description for EqStringFragment.
    /// </summary>
    internal class EqStringFragment : EqFragment
    {
        private bool _quotedStringStart;
        private bool _quotedStringEnd;

        /// <summary>
        /// Initializes a new instance of the <see cref="EqStringFragment"/> class.
        /// </summary>
        public EqStringFragment()
        {
            _quotedStringStart = false;
            _quotedStringEnd = false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is EXPONENT portion.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is EXPONENT portion; otherwise, <c>false</c>.
        /// </value>
        internal bool CouldBeExponentPortion
        {
            get
            {
                if (CharCount < 1)
                {
                    return false;
                }

                if (this.Text[0] != 'e' && this.Text[0] != 'E')
                {
                    return false;
                }

                for (int i = 1; i < CharCount; i++)
                {
                    if (this.Text[i] < '0' || this.Text[i] > '9')
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Add the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal override bool Add(char c)
        {
            // Rejected character if we have completed a quoted string
            if (_quotedStringEnd)
            {
                return false;
            }

            // Quote start
            if (c == '"' && CharCount == 0)
            {
                _quotedStringStart = true;
                return base.Add(c);
            }

            // The first quote after the opening one always closes the string. A quote therefore
            // cannot appear inside a quoted literal, which is why the built-in "qq" exists.
            if (c == '"' && _quotedStringStart)
            {
                _quotedStringEnd = true;
                return base.Add(c);
            }

            // Accept all non-terminating characters in quoted string
            if (_quotedStringStart)
            {
                return base.Add(c);
            }

            // Alpha
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
            {
                return base.Add(c);
            }

            // First char is special
            if (c >= '0' && c <= '9' || c == '_')
            {
                if (CharCount > 0)
                {
                    return base.Add(c);
                }
            }

            return false;
        }
    }
}
