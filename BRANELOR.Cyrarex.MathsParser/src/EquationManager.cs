// <summary>Implements the MathParser.EquationManager</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Evaluates expressions: the text is split into fragments, the fragments become elements
    /// (numbers, strings, parameters, functions, operators, negations), the elements are resolved
    /// by parenthesis level and operator precedence into a tree, and the tree is evaluated.
    /// </summary>
    public static class EquationManager
    {
        /// <summary>
        /// Evaluates an expression.
        /// </summary>
        /// <param name="expression">The expression, e.g. "OceanDepth+5".</param>
        /// <param name="parameters">The named parameters the expression may use (may be null).</param>
        /// <returns>The value of the expression.</returns>
        /// <exception cref="ArgumentException">The expression cannot be evaluated; Data["Error"] holds why.</exception>
        public static EqValue EvaluateExpression(string expression, Dictionary<string, EqValue> parameters)
        {
            bool valid;
            string error;
            EqValue value = EvaluateExpression(expression, parameters, out valid, out error);
            if (!valid)
            {
                ArgumentException ex = new ArgumentException(string.Format("Cannot evaluate '{0}'", expression));
                ex.Data["Error"] = error.TrimEnd('.');
                throw ex;
            }

            return value;
        }

        /// <summary>
        /// Evaluates an expression.
        /// </summary>
        /// <param name="expression">The expression, e.g. "if(g&lt;10,500,1640)".</param>
        /// <param name="parameters">The named parameters the expression may use (may be null).</param>
        /// <param name="valid">True when the expression was evaluated.</param>
        /// <param name="error">Why the expression could not be evaluated, otherwise empty.</param>
        /// <returns>The value; when not valid, a string value holding the expression text.</returns>
        public static EqValue EvaluateExpression(string expression, Dictionary<string, EqValue> parameters, out bool valid, out string error)
        {
            EqValue value = null;
            EqElement root = Parse(expression, out error);
            if (root != null)
            {
                value = root.Evaluate(parameters, out error);
            }

            valid = value != null;
            if (!valid)
            {
                return new EqValue() { StringValue = expression };
            }

            error = string.Empty;
            return value;
        }

        /// <summary>
        /// Evaluates a set of parameters whose values may refer to each other, in any order. A
        /// numeric result is multiplied by the unit factor given with its value. Parameters that
        /// cannot be evaluated (undefined references, cycles, errors) are left out.
        /// </summary>
        /// <param name="parameters">Name to (value text, unit factor).</param>
        /// <returns>Name to value; names are compared ignoring case.</returns>
        public static Dictionary<string, EqValue> EvaluateParameters(Dictionary<string, Tuple<string, double>> parameters)
        {
            Dictionary<string, EqValue> evaluated = new Dictionary<string, EqValue>(StringComparer.OrdinalIgnoreCase);
            if (parameters == null)
            {
                return evaluated;
            }

            Dictionary<string, EqElement> pending = new Dictionary<string, EqElement>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, Tuple<string, double>> parameter in parameters)
            {
                string error;
                EqElement root = Parse(parameter.Value.Item1, out error);
                if (root != null)
                {
                    pending[parameter.Key] = root;
                }
            }

            // Each pass evaluates what the values found so far allow, until a pass adds nothing.
            bool progress = true;
            while (progress && pending.Count > 0)
            {
                progress = false;
                foreach (string name in new List<string>(pending.Keys))
                {
                    string error;
                    EqValue value = pending[name].Evaluate(evaluated, out error);
                    if (value == null)
                    {
                        continue;
                    }

                    if (value.Type == ElementType.numerical)
                    {
                        value = new EqValue() { DoubleValue = value.DoubleValue * parameters[name].Item2 };
                    }

                    evaluated[name] = value;
                    pending.Remove(name);
                    progress = true;
                }
            }

            return evaluated;
        }

        /// <summary>
        /// Returns whether the name is a built-in constant (pi, qq, true, false, applicationPlatform).
        /// </summary>
        public static bool IsBuiltInConstant(string name)
        {
            return name != null && EqParameter.IsBuiltinConstant(name);
        }

        /// <summary>
        /// Returns whether the name is a built-in function.
        /// </summary>
        public static bool IsSupportedFunction(string name)
        {
            return name != null && EqFunction.IsSupportedFunction(name);
        }

        /// <summary>
        /// Splits the text into fragments and resolves them into an element tree.
        /// </summary>
        /// <returns>The root element, or null with the error set.</returns>
        internal static EqElement Parse(string expression, out string error)
        {
            List<EqFragment> fragments = Tokenise(expression ?? string.Empty, out error);
            if (fragments == null)
            {
                return null;
            }

            if (fragments.Count == 0)
            {
                error = "The expression is empty.";
                return null;
            }

            Resolver resolver = new Resolver(fragments);
            EqElement root = resolver.ParseExpression(EqOperator.GetPrecedence(OperatorType.equalTo), 0, null, -1);
            if (root != null && resolver.Position < fragments.Count)
            {
                root = null;
                resolver.Error = string.Format("Unexpected '{0}'.", fragments[resolver.Position].Text);
            }

            error = resolver.Error;
            return root;
        }

        /// <summary>
        /// Splits the text into fragments; white space outside quoted strings separates them.
        /// </summary>
        private static List<EqFragment> Tokenise(string expression, out string error)
        {
            error = string.Empty;
            List<EqFragment> fragments = new List<EqFragment>();
            EqFragment current = null;
            for (int i = 0; i < expression.Length; i++)
            {
                char c = expression[i];
                if (current != null && current.Add(c))
                {
                    continue;
                }

                if (current != null)
                {
                    fragments.Add(current);
                    current = null;
                }

                if (char.IsWhiteSpace(c))
                {
                    continue;
                }

                current = EqFragment.GenerateAppropriateFragment(c);
                if (current == null)
                {
                    error = string.Format("Unexpected character '{0}' at position {1}.", c, i + 1);
                    return null;
                }
            }

            if (current != null)
            {
                fragments.Add(current);
            }

            EqFragment last = fragments.Count > 0 ? fragments[fragments.Count - 1] : null;
            if (last is EqStringFragment && last.Text.StartsWith("\"") && (last.Text.Length < 2 || !last.Text.EndsWith("\"")))
            {
                error = "A string has no closing quote.";
                return null;
            }

            return fragments;
        }

        /// <summary>
        /// Builds the elements from the fragments and resolves them by level and precedence
        /// (0 = ^, 1 = * /, 2 = + -, 3 = comparisons; equal precedence resolves left to right).
        /// A minus at the start or after an operator or '(' or ',' is a negation, which applies
        /// to what follows up to the next operator of precedence 1 or more.
        /// </summary>
        private class Resolver
        {
            private readonly List<EqFragment> _fragments;

            public Resolver(List<EqFragment> fragments)
            {
                _fragments = fragments;
                Error = string.Empty;
            }

            public int Position { get; private set; }

            public string Error { get; set; }

            private EqFragment Peek
            {
                get { return Position < _fragments.Count ? _fragments[Position] : null; }
            }

            public EqElement ParseExpression(int maxPrecedence, int level, EqFunction function, int argNumber)
            {
                EqElement lhs = ParseOperand(level, function, argNumber);
                while (lhs != null)
                {
                    EqOperatorFragment opFragment = Peek as EqOperatorFragment;
                    if (opFragment == null || EqOperator.GetPrecedence(opFragment.Type) > maxPrecedence)
                    {
                        break;
                    }

                    Position++;
                    EqOperator op = new EqOperator(opFragment.Type, opFragment.Text, level, function, argNumber);
                    EqElement rhs = ParseExpression(op.Precedence - 1, level, function, argNumber);
                    if (rhs == null)
                    {
                        return null;
                    }

                    lhs = new EqResolvedOperator(op, lhs, rhs);
                }

                return lhs;
            }

            private EqElement ParseOperand(int level, EqFunction function, int argNumber)
            {
                EqFragment fragment = Peek;
                if (fragment == null)
                {
                    Error = "The expression ends where a value is expected.";
                    return null;
                }

                EqOperatorFragment opFragment = fragment as EqOperatorFragment;
                if (opFragment != null && opFragment.Type == OperatorType.minus)
                {
                    Position++;
                    EqNegation negation = new EqNegation(fragment.Text, level, function, argNumber);
                    EqElement argument = ParseExpression(EqOperator.GetPrecedence(OperatorType.power), level, function, argNumber);
                    return argument == null ? null : new EqResolvedNegation(negation, argument);
                }

                if (fragment is EqNumberFragment)
                {
                    int used;
                    EqNumber number = EqNumber.IdentifyNumericSeqence(_fragments, Position, out used, level, function, argNumber);
                    Position += used;
                    return number;
                }

                if (fragment is EqOpenParenthesisFragment)
                {
                    Position++;
                    EqElement inner = ParseExpression(EqOperator.GetPrecedence(OperatorType.equalTo), level + 1, function, argNumber);
                    if (inner == null)
                    {
                        return null;
                    }

                    if (!(Peek is EqCloseParenthesisFragment))
                    {
                        Error = "A ')' is missing.";
                        return null;
                    }

                    Position++;
                    return inner;
                }

                if (fragment is EqStringFragment)
                {
                    Position++;
                    if (fragment.Text.StartsWith("\""))
                    {
                        return new EqStringConstant(fragment.Text, level, function, argNumber);
                    }

                    if (Peek is EqOpenParenthesisFragment)
                    {
                        if (!EqFunction.IsSupportedFunction(fragment.Text))
                        {
                            Error = string.Format("'{0}' is not a supported function.", fragment.Text);
                            return null;
                        }

                        return ParseFunction(fragment.Text, level, function, argNumber);
                    }

                    return new EqParameter(fragment.Text, level, function, argNumber);
                }

                Error = string.Format("Unexpected '{0}'.", fragment.Text);
                return null;
            }

            private EqElement ParseFunction(string name, int level, EqFunction containingFunction, int argNumber)
            {
                EqFunction function = new EqFunction(name, level, containingFunction, argNumber);
                Position++; // '('
                List<EqElement> arguments = new List<EqElement>();
                if (Peek is EqCloseParenthesisFragment)
                {
                    Position++;
                    return new EqResolvedFunction(function, arguments.ToArray());
                }

                while (true)
                {
                    EqElement argument = ParseExpression(EqOperator.GetPrecedence(OperatorType.equalTo), level + 1, function, arguments.Count);
                    if (argument == null)
                    {
                        return null;
                    }

                    arguments.Add(argument);
                    if (Peek is EqCommaFragment)
                    {
                        Position++;
                        continue;
                    }

                    if (Peek is EqCloseParenthesisFragment)
                    {
                        Position++;
                        return new EqResolvedFunction(function, arguments.ToArray());
                    }

                    Error = string.Format("A ')' is missing after the arguments of '{0}'.", name);
                    return null;
                }
            }
        }
    }
}
