// <summary>Implements the MathParser.EqFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Text;
    /// <summary>
    /// A typed fragment of equation text.
    /// </summary>
    internal abstract class EqFragment
    {
        private StringBuilder _content;
        private char _lastChar;
        private int _charCount;

        /// <summary>
        /// Gets the charCount.
        /// </summary>
        /// <value>The charCount.</value>
        protected int CharCount
        {
            get { return _charCount; }
        }

        /// <summary>
        /// Gets the lastChar.
        /// </summary>
        /// <value>The lastChar.</value>
        protected char LastChar
        {
            get { return _lastChar; }
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return _content.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqFragment"/> class.
        /// </summary>
        public EqFragment()
        {
            _content = new StringBuilder();
            _charCount = 0;
            _lastChar = '\0';
        }

        /// <summary>
        /// Adds the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal virtual bool Add(char c)
        {
            _content.Append(c);
            _lastChar = c;
            _charCount++;
            return true;
        }

        /// <summary>
        /// Factory to produce eqFragments of the appropriated type
        /// </summary>
        /// <param name="c">The char to add to the first fragment</param>
        /// <returns>The factory generated fragment or null if it could not be produced</returns>
        internal static EqFragment GenerateAppropriateFragment(char c)
        {
            EqNumberFragment numFrag = new EqNumberFragment();
            if (numFrag.Add(c))
            {
                return numFrag;
            }

            EqStringFragment strFrag = new EqStringFragment();
            if (strFrag.Add(c))
            {
                return strFrag;
            }

            EqOperatorFragment opFrag = new EqOperatorFragment();
            if (opFrag.Add(c))
            {
                return opFrag;
            }

            EqOpenParenthesisFragment opParenFrag = new EqOpenParenthesisFragment();
            if (opParenFrag.Add(c))
            {
                return opParenFrag;
            }

            EqCloseParenthesisFragment clParenFrag = new EqCloseParenthesisFragment();
            if (clParenFrag.Add(c))
            {
                return clParenFrag;
            }

            EqCommaFragment commaFrag = new EqCommaFragment();
            if (commaFrag.Add(c))
            {
                return commaFrag;
            }

            return null;
        }
    }
}
