// <summary>Implements the MathParser.EqStringConstant</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqStringConstant : EqElement
    {
        private string _stringValue;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EqStringConstant"/> class.
        /// </summary>
        /// <param name="content">The string</param>
        /// <param name="level"></param>
        /// <param name="containingFunction"></param>
        /// <param name="functionArgNumber"></param>
        public EqStringConstant(string content, int level, EqFunction containingFunction, int functionArgNumber)
            : base(content, level, containingFunction, functionArgNumber)
        {
            // Strip any quote marks from the string that may have been input by the used
            _stringValue = content.Trim(new char[] { '"' });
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
        /// Evaluates the constant and returns the result
        /// </summary>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">The error, if there was one, that occured when evaluating</param>
        /// <returns></returns>
        internal override EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            error = string.Empty;
            return new EqValue() { StringValue = _stringValue };
        }

        /// <summary>
        /// Used to show the flow of control through the program
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public override string GetDebugDumpString()
        {
            return this.Content;
        }
    }
}
