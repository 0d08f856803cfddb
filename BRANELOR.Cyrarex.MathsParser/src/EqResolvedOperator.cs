// <summary>Implements the MathParser.EqResolvedOperator</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqResolvedOperator : EqElement
    {
        private EqOperator _operation;
        private EqElement _lhs;
        private EqElement _rhs;

        /// <summary>
        /// Initializes a new instance of the <see cref="EqResolvedOperator"/> class.
        /// </summary>
        /// <param name="operation">The operation</param>
        /// <param name="lhs">The lhs</param>
        /// <param name="rhs">The rhs</param>
        public EqResolvedOperator(EqOperator operation, EqElement lhs, EqElement rhs)
        {
            this._operation = operation;
            this._lhs = lhs;
            this._rhs = rhs;

            Level = operation.Level;
            ContainingFunction = operation.ContainingFunction;
            ArgumentNumber = operation.ArgumentNumber;
        }

        /// <summary>
        /// Determines the type of value that will be returned
        /// </summary>
        /// <returns></returns>
        public override ElementType GetElementType()
        {
            // Operations on strings are a bit special
            ElementType lhsType = _lhs.GetElementType();
            ElementType rhsType = _rhs.GetElementType();

            // Do string concatenation
            if (_operation.OperatorType == OperatorType.plus
                && lhsType == ElementType.stringconst
                && rhsType == ElementType.stringconst)
            {
                return ElementType.stringconst;
            }

            // Do string comparison
            if (_operation.OperatorType == OperatorType.equalTo
                && lhsType == rhsType)
            {
                return ElementType.logical;
            }

            // Otherwise need to be numerical
            if (lhsType != ElementType.numerical || rhsType != ElementType.numerical)
            {
                return ElementType.unresolved;
            }

            switch (_operation.OperatorType)
            {
                case OperatorType.plus:
                case OperatorType.minus:
                case OperatorType.multiply:
                case OperatorType.divide:
                case OperatorType.power:
                    return ElementType.numerical;
                case OperatorType.greaterThan:
                case OperatorType.lessThan:
                case OperatorType.equalOrGreaterThan:
                case OperatorType.equalOrLessThan:
                    return ElementType.logical;

                default:
                    break;
            }

            return ElementType.unresolved;
        }

        /// <summary>
        /// Evaluates the source of this element and returns the result from the source.
        /// </summary>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">If there was an Error, it would be made a analyzable output</param>
        /// <returns>A read only input for the element wrap around the source</returns>
        internal override EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            // The left side is evaluated first. The first failure returns at once and keeps its
            // own error, so the right side is not evaluated after a left failure.
            EqValue lhsVal = _lhs.Evaluate(parameters, out error);
            if (lhsVal == null)
            {
                return null;
            }

            EqValue rhsVal = _rhs.Evaluate(parameters, out error);
            if (rhsVal == null)
            {
                return null;
            }

            return _operation.Evaluate(lhsVal, rhsVal, parameters, out error);
        }

        /// <summary>
        /// Generates a report on the contents of this element and the transition from the source to this element.
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public override string GetDebugDumpString()
        {
            // Prints the prefix form, for example "(+ 1 (* 2 3))".
            return string.Format("({0} {1} {2})", _operation.Content, _lhs.GetDebugDumpString(), _rhs.GetDebugDumpString());
        }
    }
}
