// <summary>Implements the MathParser.EqOperatorFragment</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Summary description for EqOperatorFragment.
    /// </summary>
    internal class EqOperatorFragment : EqFragment
    {
        private OperatorType _type;

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        internal OperatorType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a sign operator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a sign operator; otherwise, <c>false</c>.
        /// </value>
        internal bool IsSignOperator
        {
            // Only plus and minus can act as the sign of an exponent. EqNumber relies on this when
            // it joins "1e-3".
            get
            {
                return _type == OperatorType.plus || _type == OperatorType.minus;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a logical operator
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a logical operator; otherwise, <c>false</c>.
        /// </value>
        internal bool IsLogicalOperator
        {
            // This covers the comparison operators, which yield a logical result.
            get
            {
                return _type == OperatorType.greaterThan || _type == OperatorType.lessThan
                        || _type == OperatorType.equalOrGreaterThan 
                        || _type == OperatorType.equalOrLessThan || _type == OperatorType.equalTo;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqOperatorFragment"/> class.
        /// </summary>
        public EqOperatorFragment()
        {
            _type = OperatorType.none;
        }

        /// <summary>
        /// Add the specified char to the fragment
        /// </summary>
        /// <param name="c">The char value to add</param>
        /// <returns>true if the fragment was able to accept the char, otherwise false</returns>
        internal override bool Add(char c)
        {
            if (CharCount == 0)
            {
                // Operators
                switch (c)
                {
                    case '+':
                        _type = OperatorType.plus;
                        break;
                    case '-':
                        _type = OperatorType.minus;
                        break;
                    case '*':
                        _type = OperatorType.multiply;
                        break;
                    case '/':
                        _type = OperatorType.divide;
                        break;
                    case '^':
                        _type = OperatorType.power;
                        break;
                    case '>':
                        _type = OperatorType.greaterThan;
                        break;
                    case '<':
                        _type = OperatorType.lessThan;
                        break;
                    case '=':
                        _type = OperatorType.equalTo;
                        break;
                    default:
                        break;
                }

                // Add if anything matched
                if (_type != OperatorType.none)
                {
                    return base.Add(c);
                }
            }
            else if (CharCount == 1 && c == '=')
            {
               if (_type == OperatorType.greaterThan)
               {
                   _type = OperatorType.equalOrGreaterThan;
                   return base.Add(c);
               }

              if (_type == OperatorType.lessThan)
               {
                   _type = OperatorType.equalOrLessThan;
                   return base.Add(c);
               }
            }

            // A second character is rejected in every other case, so "+-" is two fragments.
            return false;
        }
    }
}
