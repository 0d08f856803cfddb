// <summary>Implements the MathParser.EqOperator</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System;
    using System.Collections.Generic;
    using BRANELOR.Cyrarex.Util;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqOperator : EqElement
    {
        private OperatorType _operatorType;
        /// <summary>
        /// Power gets 0, multiply and divide 1, plus and minus 2, and comparisons 3; any other type
        /// gets -1.
        /// </summary>
        private int _precedence;

        /// <summary>
        /// Gets the operator type.
        /// </summary>
        /// <value>The operator type.</value>
        public OperatorType OperatorType
        {
            get
            {
                return _operatorType;
            }
        }

        /// <summary>
        /// Gets the precedence.
        /// </summary>
        /// <value>The precedence.</value>
        public int Precedence
        {
            get
            {
                return _precedence;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqOperator"/> class.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="content"></param>
        /// <param name="level"></param>
        /// <param name="containingFunction"></param>
        /// <param name="functionArgNumber"></param>
        public EqOperator(OperatorType type, string content, int level, EqFunction containingFunction, int functionArgNumber)
            : base(content, level, containingFunction, functionArgNumber)
        {
            _operatorType = type;
            // Computed once from the type, which never changes after construction.
            _precedence = GetPrecedence(_operatorType);
        }

        /// <summary>
        /// Determines the priority of a given operator type
        /// </summary>
        /// <param name="type">The type of operator1</param>
        /// <returns>-1 if the element isn't an operator</returns>
        public static int GetPrecedence(OperatorType type)
        {
            switch (type)
            {
                case OperatorType.power:
                    return 0;
                case OperatorType.divide:
                case OperatorType.multiply:
                    return 1;
                case OperatorType.plus:
                case OperatorType.minus:
                    return 2;
                case OperatorType.greaterThan:
                case OperatorType.lessThan:
                case OperatorType.equalTo:
                case OperatorType.equalOrGreaterThan:
                case OperatorType.equalOrLessThan:
                    return 3;

                // Both none and any type not listed here fall through to -1, which marks the
                // element as not a ranked operator.
                case OperatorType.none:
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Evaluates two values over a given operator
        /// </summary>
        /// <param name="lhsVal">The lefthand operator</param>
        /// <param name="rhsVal">The righthand operator</param>
        /// <param name="parameters">Parameter collection to use when evaluating</param>
        /// <param name="error">If there was an Error, it would be made a analyzable output</param>
        /// <returns>The result of the value</returns>
        internal EqValue Evaluate(EqValue lhsVal, EqValue rhsVal, Dictionary<string, EqValue> parameters, out string error)
        {
            error = string.Empty;

            // Gives null with an empty error; callers in this code stop before reaching here when
            // an operand failed.
            if (lhsVal == null || rhsVal == null)
            {
                return null;
            }

            bool isStringConcatenation = false;
            bool isStringComparison = false;

            // When both sides are numerical this whole check is skipped and the switch below runs
            // directly.
            if (lhsVal.Type != ElementType.numerical || rhsVal.Type != ElementType.numerical)
            {
                // Allow string concatenation with plus
                isStringConcatenation = (OperatorType == OperatorType.plus)
                                        && (lhsVal.Type == ElementType.stringconst || rhsVal.Type == ElementType.stringconst);

                // Allow string comparison with equalTo
                isStringComparison = (OperatorType == OperatorType.equalTo)
                                        && (lhsVal.Type == ElementType.stringconst || rhsVal.Type == ElementType.stringconst);

                // Every other mix is rejected, for example true + 1 or a string with minus.
                if (!isStringConcatenation && !isStringComparison)
                {
                    error = "Both arguments must be numeric.";
                    // Detail is added only when exactly one side is numerical, naming the other; 1
                    // * true gives "Both arguments must be numeric. 2nd argument is a " followed
                    // by the logical type's description.
                    if (lhsVal.Type == ElementType.numerical
                        || rhsVal.Type == ElementType.numerical)
                    {
                        error += string.Format(
                            " {0} argument is a {1}.",
                            lhsVal.Type != ElementType.numerical ? "1st" : "2nd",
                            (lhsVal.Type != ElementType.numerical ? lhsVal.Type : rhsVal.Type).GetEnumDescription());
                    }

                    return null;
                }
            }

            // From here on, either both values are numerical or this is a string plus or string
            // equalTo.
            switch (this.OperatorType)
            {
                case OperatorType.plus:
                    if (isStringConcatenation)
                    {
                        // Joins the two StringValues with nothing in between, so "ab" + "cd" gives
                        // "abcd".
                        return new EqValue() 
                        { 
                            StringValue = string.Format("{0}{1}", lhsVal.StringValue, rhsVal.StringValue) 
                        };
                    }
                    else
                    {
                        return new EqValue() { DoubleValue = lhsVal.DoubleValue + rhsVal.DoubleValue };
                    }

                case OperatorType.minus:
                    return new EqValue() { DoubleValue = lhsVal.DoubleValue - rhsVal.DoubleValue };

                case OperatorType.multiply:
                    return new EqValue() { DoubleValue = lhsVal.DoubleValue * rhsVal.DoubleValue };

                case OperatorType.divide:
                    // Double division does not throw: 1/0 gives infinity and 0/0 gives NaN.
                    return new EqValue() { DoubleValue = lhsVal.DoubleValue / rhsVal.DoubleValue };

                case OperatorType.power:
                     // Math.Pow raises the left side to the right, so 2^3 gives 8.
                     return new EqValue() { DoubleValue = Math.Pow(lhsVal.DoubleValue, rhsVal.DoubleValue) };

                case OperatorType.lessThan:
                     return new EqValue() { BooleanValue = lhsVal.DoubleValue < rhsVal.DoubleValue };

                case OperatorType.greaterThan:
                     return new EqValue() { BooleanValue = lhsVal.DoubleValue > rhsVal.DoubleValue };

                case OperatorType.equalOrLessThan:
                     return new EqValue() { BooleanValue = lhsVal.DoubleValue <= rhsVal.DoubleValue };

                case OperatorType.equalOrGreaterThan:
                     return new EqValue() { BooleanValue = lhsVal.DoubleValue >= rhsVal.DoubleValue };

                case OperatorType.equalTo:
                    if (isStringComparison)
                    {
                        // String equality ignores case, so "ABC" = "abc" is true; a numeric side
                        // is compared through its StringValue.
                        return new EqValue() { BooleanValue = lhsVal.StringValue.Equals(rhsVal.StringValue, StringComparison.OrdinalIgnoreCase) };
                    }
                    else
                    {
                        // Numeric equality goes through DoubleComparer.AlmostEquals instead of ==,
                        // so values that differ only by rounding can compare equal.
                        return new EqValue() { BooleanValue = DoubleComparer.AlmostEquals(lhsVal.DoubleValue, rhsVal.DoubleValue) };
                    }

                default:
                    break;
            }

            // Reached when the type has no case above, such as none, giving null with an empty
            // error.
            return null;
        }
    }
}
