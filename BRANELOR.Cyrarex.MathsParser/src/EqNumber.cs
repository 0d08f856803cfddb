// <summary>Implements the MathParser.EqNumber</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using BRANELOR.Cyrarex.Util;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqNumber : EqElement
    {
        private double _value;
        private bool _valueValid;

        /// <summary>
        /// Initializes a new instance of the <see cref="EqNumber"/> class.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="level"></param>
        /// <param name="containingFunction"></param>
        /// <param name="functionArgNumber"></param>
        public EqNumber(string content, int level, EqFunction containingFunction, int functionArgNumber)
            : base(content, level, containingFunction, functionArgNumber)
        {
            _valueValid = BRANELORDoubleParser.TryParse(content, out _value);
        }

        /// <summary>
        /// Determines the type of value that will be returned
        /// </summary>
        /// <returns></returns>
        public override ElementType GetElementType()
        {
            if (!_valueValid)
            {
                return ElementType.unresolved;
            }

            return ElementType.numerical;
        }

        /// <summary>
        /// Parse a sequence of EqFragments to see if there is a number here
        /// </summary>
        /// <param name="fragments">The list of fragments to parse</param>
        /// <param name="start">The index into the fragments to start parsing</param>
        /// <param name="fragmentsUsed">The number of fragments consumed by this function</param>
        /// <param name="level">The level of this EqElement</param>
        /// <param name="containingFunction">The function containing this EqElement</param>
        /// <param name="functionArgNumber">The argument number within the function</param>
        /// <returns><b>null</b> if no numeric value was found, otherwise the newly created element.</returns>
        public static EqNumber IdentifyNumericSeqence(IEnumerable<EqFragment> fragments, int start, out int fragmentsUsed, int level, EqFunction containingFunction, int functionArgNumber)
        {
            fragmentsUsed = 0;

            if (!(fragments.ElementAt(start) is EqNumberFragment))
            {
                return null;
            }

            EqFragment lastFragment = null;
            List<EqFragment> numberFragments = new List<EqFragment>();

            for (int i = fragments.Count(), j = start; j < i; ++j)
            {
                EqFragment fragment = fragments.ElementAt(j);

                // A plain number is accepted only as the first fragment. Two adjacent number
                // fragments are never joined.
                if (fragment is EqNumberFragment && lastFragment == null)
                {
                    numberFragments.Add(fragment);
                    lastFragment = fragment;
                    fragmentsUsed++;
                }
                else if (fragment is EqStringFragment && ((EqStringFragment)fragment).CouldBeExponentPortion && lastFragment != null && lastFragment is EqNumberFragment)
                {
                    numberFragments.Add(fragment);
                    lastFragment = fragment;
                    fragmentsUsed++;
                }
                else if (fragment is EqOperatorFragment && ((EqOperatorFragment)fragment).IsSignOperator && lastFragment != null && lastFragment is EqStringFragment && lastFragment.Text.Length == 1)
                {
                    // The sign of an exponent follows a bare "e" or "E" only: "1e-3", while "1e3+x" is a sum.
                    numberFragments.Add(fragment);
                    lastFragment = fragment;
                    fragmentsUsed++;
                }
                else if (fragment is EqNumberFragment && lastFragment != null && (lastFragment is EqStringFragment || lastFragment is EqOperatorFragment))
                {
                    // e.g. 1.2e3 OR 4 -4
                    numberFragments.Add(fragment);
                    lastFragment = fragment;
                    fragmentsUsed++;
                }
                else
                {
                    break;
                }
            }

            if (fragmentsUsed > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (EqFragment fragment in numberFragments)
                {
                    sb.Append(fragment.Text);
                }

                // Joining can produce text that is not a valid number, such as "1e". That text
                // still makes an EqNumber, which reports unresolved and fails at evaluation.
                return new EqNumber(sb.ToString(), level, containingFunction, functionArgNumber);
            }

            return null;
        }

        /// <summary>
        ///  Evaluates this element and all it's dependants, and returns the result
        /// </summary>
        /// <param name="parameters">Not Used, Since Number is an Absolute Value</param>
        /// <param name="error">If there was an Error, it would be made a analyzable output</param>
        /// <returns>A read only input equal to the element Evaluated</returns>
        internal override EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            error = string.Empty;
            if (_valueValid)
            {
                return new EqValue()
                {
                    DoubleValue = _value
                };
            }

            // The literal text did not parse as a double.
            error = "The value must be numerical.";
            return null;
        }

        /// <summary>
        /// Overrides to print the number attached to a EqNumber over the default implementation.
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public override string GetDebugDumpString()
        {
            return Content;
        }
    }
}
