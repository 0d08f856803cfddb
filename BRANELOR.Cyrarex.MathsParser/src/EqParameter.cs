// <summary>Implements the MathParser.EqParameter</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqParameter : EqElement
    {
        private string _paramName;
        private EqValue _builtInValue;

        public bool IsBuiltIn
        {
            get
            {
                return this._builtInValue != null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqParameter"/> class.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="level"></param>
        /// <param name="containingFunction"></param>
        /// <param name="functionArgNumber"></param>
        public EqParameter(string content, int level, EqFunction containingFunction, int functionArgNumber)
            : base(content, level, containingFunction, functionArgNumber)
        {
            _paramName = content;
            _builtInValue = GetBuiltInValue(_paramName);
        }

        /// <summary>
        /// Provides collection of type EqValue which are already present in the library for usage
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        private static EqValue GetBuiltInValue(string paramName)
        {
            if (paramName.Equals("pi", StringComparison.OrdinalIgnoreCase))
            {
                return new EqValue() { DoubleValue = System.Math.PI };
            }
            else if (paramName.Equals("qq", StringComparison.OrdinalIgnoreCase))
            {
                return new EqValue() { StringValue = "\"" };
            }
            else if (paramName.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return new EqValue() { BooleanValue = true };
            }
            else if (paramName.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                return new EqValue() { BooleanValue = false };
            }
            else if (paramName.Equals("applicationPlatform", StringComparison.OrdinalIgnoreCase))
            {
                // The result reports the bitness of the running process, not of the operating
                // system.
                return new EqValue() { StringValue = Environment.Is64BitProcess ? "64bit" : "32bit" };
            }

            return null;
        }

        /// <summary>
        /// Does a lookup on built in constants
        /// </summary>
        /// <param name="val">The string that is to be checked to see if it's a built in constant</param>
        /// <returns>true if it is a constant</returns>
        internal static bool IsBuiltinConstant(string val)
        {
            return GetBuiltInValue(val) != null;
        }

        /// <summary>
        /// Evaluates the parameter and returns the result
        /// </summary>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">The error, if there was one, that occured when evaluating</param>
        /// <returns></returns>
        internal override EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            error = string.Empty;
            if (_builtInValue != null)
            {
                return _builtInValue;
            }

            // A null collection is allowed and only causes this error. Name matching follows the
            // comparer of the collection passed in.
            if (parameters == null || !parameters.ContainsKey(_paramName))
            {
                error = string.Format("Parameter '{0}' is not defined.", _paramName);
                return null;
            }

            return parameters[_paramName];
        }

        /// <summary>
        /// Used to show the flow of control through the program
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public override string GetDebugDumpString()
        {
            return string.Format("(Para {0})", Content);
        }
    }
}
