// <summary>Implements the MathParser.EqResolvedNegation</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqResolvedNegation : EqElement
    {
        private EqNegation _operation;
        private EqElement _argument;

        /// <summary>
        /// Initializes a new instance of the <see cref="EqResolvedNegation"/> class.
        /// </summary>
        /// <param name="operation">The operation</param>
        /// <param name="argument">The argument</param>
        public EqResolvedNegation(EqNegation operation, EqElement argument)
        {
            this._operation = operation;
            this._argument = argument;

            // The node copies its position data from the minus sign it replaces.
            Level = operation.Level;
            ContainingFunction = operation.ContainingFunction;
            ArgumentNumber = operation.ArgumentNumber;
        }

        /// <summary>
        /// Evaluates the equation and returns the result
        /// </summary>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">The error, if there was one, that occured when evaluating</param>
        /// <returns></returns>
        internal override EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            EqValue val = _argument.Evaluate(parameters, out error);

            if (val == null)
            {
                return null;
            }

            // Only numbers can be negated. A string or logical operand fails here.
            if (val.Type != ElementType.numerical)
            {
                error = "The value must be numerical.";
                return null;
            }

            return new EqValue()
            {
                DoubleValue = val.DoubleValue * -1.0
            };
        }

        /// <summary>
        /// Used to show the flow of control through the program
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public override string GetDebugDumpString()
        {
            return string.Format("({0} {1})", _operation.Content, _argument.GetDebugDumpString());
        }
    }
}
