// <summary>Implements the MathParser.EqResolvedFunction</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqResolvedFunction : EqElement
    {
        private EqFunction _function;
        private EqElement[] _arguments;

        /// <summary>
        /// Initializes a new instance of the <see cref="EqResolvedFunction"/> class.
        /// </summary>
        /// <param name="function">The function</param>
        /// <param name="arguments">The arguments</param>
        public EqResolvedFunction(EqFunction function, EqElement[] arguments)
        {
            this._function = function;
            this._arguments = arguments;

            // The node takes its position data from the function, so it replaces the function in
            // the same place in the tree.
            Level = _function.Level;
            ContainingFunction = _function.ContainingFunction;
            ArgumentNumber = _function.ArgumentNumber;
        }

        /// <summary>
        /// Determines the type of value that will be returned
        /// </summary>
        /// <returns></returns>
        public override ElementType GetElementType()
        {
            return ElementType.stringconst;
        }

        /// <summary>
        /// Evaluates the function and returns the result
        /// </summary>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">The error, if there was one, that occured when evaluating</param>
        /// <returns></returns>
        internal override EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            int numArguments = _arguments.GetLength(0);
            EqValue[] vals = new EqValue[numArguments];
            // All arguments are evaluated in order before the function runs. The first failure
            // stops the loop and its error is returned, so for if() both branches must evaluate
            // successfully.
            for (int i = 0; i < numArguments; i++)
            {
                vals[i] = _arguments[i].Evaluate(parameters, out error);
                if (vals[i] == null)
                {
                    return null;
                }
            }

            // With zero arguments the loop never assigns error, so this call must set it.
            return _function.Evaluate(vals, parameters, out error);
        }

        /// <summary>
        /// Used to show the flow of control through the program
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public override string GetDebugDumpString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var arg in _arguments)
            {
                sb.Append((arg.GetDebugDumpString()));
                sb.Append(" ");
            }

            string content = sb.ToString().TrimEnd();
            // Prints the prefix form, for example "(max 1 2)".
            return string.Format("({0} {1})", _function.Content, content);
        }
    }
}
