// <summary>Implements the MathParser.EqFunction</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BRANELOR.Cyrarex.Units;
    using BRANELOR.Cyrarex.Util;

    /// <summary>
    /// Contains meta data about built in functions
    /// </summary>
    internal class FunctionInfo
    {
        public string Name;
        public ElementType[] Params;

        public FunctionInfo(string FnName, ElementType[] FnParams)
        {
            Name = FnName;
            Params = FnParams;
        }
    }

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqFunction : EqElement
    {
        /// <summary>
        /// Multiplying by this converts degrees to radians and the next constant does the reverse,
        /// so radians(180) gives π and degrees(π) gives 180.
        /// </summary>
        private const double _degreesToRadians = Math.PI / 180.0;
        private const double _radiansToDegrees = 180.0 / Math.PI;

        /// <summary>
        /// Built once by the static constructor and shared by every instance; keys compare ignoring
        /// case, so "SIN" and "sin" find the same entry.
        /// </summary>
        private static Dictionary<string, FunctionInfo> _fnInfo;

        /// <summary>
        /// Null when the content names no supported function, and NumRequredArgs then reports 0.
        /// </summary>
        private FunctionInfo _functionInfo;

        /// <summary>
        /// Gets the number required args.
        /// </summary>
        /// <value>The number required args.</value>
        public int NumRequredArgs
        {
            get
            {
                if (_functionInfo != null)
                {
                    // Params holds one entry per required argument, so its length is the
                    // function's arity: two for max, three for convert.
                    return _functionInfo.Params.Count();
                }

                return 0;
            }
        }

        static EqFunction()
        {
            // Signature arrays are shared between entries; each lists the required argument types
            // in order.
            ElementType[] numeric = { ElementType.numerical };
            ElementType[] twonumeric = { ElementType.numerical, ElementType.numerical };
            ElementType[] logical = { ElementType.logical };
            ElementType[] twological = { ElementType.logical, ElementType.logical };
            // The condition of if must be logical, but its two branches are anyeval, which the
            // type check in Evaluate lets through, so the branches may be of any type.
            ElementType[] logicit = { ElementType.logical, ElementType.anyeval, ElementType.anyeval };
            // The stringconst slots of format and convert are also skipped by the type check, so
            // any argument type is accepted there.
            ElementType[] format = { ElementType.numerical, ElementType.stringconst };
            ElementType[] convert = { ElementType.numerical, ElementType.stringconst, ElementType.stringconst };

            FunctionInfo[] fnInfoArray =
            {
                new FunctionInfo("sin", numeric),
                new FunctionInfo("cos", numeric),
                new FunctionInfo("tan", numeric),
                new FunctionInfo("asin", numeric),
                new FunctionInfo("acos", numeric),
                new FunctionInfo("atan", numeric),
                new FunctionInfo("sinh", numeric),
                new FunctionInfo("cosh", numeric),
                new FunctionInfo("tanh", numeric),
                new FunctionInfo("asinh", numeric),
                new FunctionInfo("acosh", numeric),
                new FunctionInfo("atanh", numeric),
                new FunctionInfo("max", twonumeric),
                new FunctionInfo("min", twonumeric),
                new FunctionInfo("radians", numeric),
                new FunctionInfo("degrees", numeric),
                new FunctionInfo("sqrt", numeric),
                new FunctionInfo("abs", numeric),
                new FunctionInfo("ln", numeric),
                new FunctionInfo("log", numeric),
                new FunctionInfo("exp", numeric),
                new FunctionInfo("char", numeric),
                new FunctionInfo("atantwo", twonumeric),
                new FunctionInfo("mod", twonumeric),
                new FunctionInfo("int", numeric),
                new FunctionInfo("floor", numeric),
                new FunctionInfo("ceil", numeric),
                new FunctionInfo("and", twological),
                new FunctionInfo("or", twological),
                new FunctionInfo("not", logical),
                new FunctionInfo("if", logicit),
                new FunctionInfo("format", format),
                new FunctionInfo("convert", convert)
            };

            // ToDictionary throws on a duplicate key, and with this comparer names that differ
            // only in case count as duplicates, so each new entry must be unique ignoring case or
            // the type fails to initialise on first use.
            _fnInfo = fnInfoArray.ToDictionary(fn => fn.Name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqFunction"/> class.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="level"></param>
        /// <param name="containingFunction"></param>
        /// <param name="functionArgNumber"></param>
        public EqFunction(string content, int level, EqFunction containingFunction, int functionArgNumber)
            : base(content, level, containingFunction, functionArgNumber)
        {
            this._functionInfo = GetFunctionInfo(content);
        }

        /// <summary>
        /// Gets the function info for a function
        /// </summary>
        /// <param name="fnName"></param>
        /// <returns></returns>
        private static FunctionInfo GetFunctionInfo(string fnName)
        {
            // Checking first avoids the KeyNotFoundException the indexer would throw for an
            // unknown name.
            if (!IsSupportedFunction(fnName))
            {
                return null;
            }

            // The entry found keeps the table's lower-case Name even when the caller wrote "SQRT",
            // which lets the case-sensitive switch in Evaluate match.
            return _fnInfo[fnName];
        }

        /// <summary>
        /// Returns whether the specified string represents a function that is supported
        /// </summary>
        /// <param name="fnName">The name of the function to check</param>
        /// <returns></returns>
        public static bool IsSupportedFunction(string fnName)
        {
            return _fnInfo.ContainsKey(fnName);
        }

        /// <summary>
        /// Evaluates the function and returns the result
        /// </summary>
        /// <param name="arguments">The arguments</param>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">The error, if there was one, that occured when evaluating</param>
        /// <returns></returns>
        internal EqValue Evaluate(EqValue[] arguments, Dictionary<string, EqValue> parameters, out string error)
        {
            error = string.Empty;

            // Arity must match exactly; for example max(1) has 1 argument against 2 required and
            // yields "'MAX' function requires 2 arguments."
            int reqArgs = NumRequredArgs;
            if (arguments.GetLength(0) != reqArgs)
            {
                error = string.Format("'{0}' function requires {1} arguments.", _functionInfo.Name.ToUpper(), reqArgs);
                return null;
            }

            // Test types
            for (int i = 0; i < reqArgs; i++)
            {
                ElementType reqType = _functionInfo.Params[i];
                // Slots typed anyeval or stringconst accept anything; other slots need the
                // argument's Type to be exactly that type, so sin("abc") fails here with an
                // ordinal position and the type's description.
                if (reqType != ElementType.anyeval && reqType != ElementType.stringconst && reqType != arguments[i].Type)
                {
                    error = string.Format(
                        "{0} argument of '{1}' must be a {2}.",
                        IntToString.IntToStringOrdinal(i + 1),
                        _functionInfo.Name.ToUpper(),
                        reqType.GetEnumDescription());
                    return null;
                }
            }

            // The canonical name from the table is used, not the element's Content, so the switch
            // sees lower case whatever the user typed.
            string fnName = _functionInfo.Name;
            {
                switch (fnName)
                {
                    case "sin":
                        // Math.Sin and its relatives work in radians, so sin(radians(90)) is 1.
                        return new EqValue() { DoubleValue = System.Math.Sin(arguments[0].DoubleValue) };
                    case "cos":
                        return new EqValue() { DoubleValue = System.Math.Cos(arguments[0].DoubleValue) };
                    case "tan":
                        return new EqValue() { DoubleValue = System.Math.Tan(arguments[0].DoubleValue) };
                    case "asin":
                        return new EqValue() { DoubleValue = System.Math.Asin(arguments[0].DoubleValue) };
                    case "acos":
                        return new EqValue() { DoubleValue = System.Math.Acos(arguments[0].DoubleValue) };
                    case "atan":
                        return new EqValue() { DoubleValue = System.Math.Atan(arguments[0].DoubleValue) };
                    case "sinh":
                        return new EqValue() { DoubleValue = System.Math.Sinh(arguments[0].DoubleValue) };
                    case "cosh":
                        return new EqValue() { DoubleValue = System.Math.Cosh(arguments[0].DoubleValue) };
                    case "tanh":
                        return new EqValue() { DoubleValue = System.Math.Tanh(arguments[0].DoubleValue) };
                    case "asinh":
                        // asinh is computed as ln(x + √(x²+1)); x = 0 gives ln(1) = 0.
                        return new EqValue() { DoubleValue = System.Math.Log(arguments[0].DoubleValue + System.Math.Sqrt((arguments[0].DoubleValue * arguments[0].DoubleValue) + 1.0)) };
                    case "acosh":
                        // acosh uses ln(x + √(x²−1)), which is real only for x ≥ 1; x = 1 gives 0,
                        // and below 1 the square root of a negative gives NaN.
                        return new EqValue() { DoubleValue = System.Math.Log(arguments[0].DoubleValue + System.Math.Sqrt((arguments[0].DoubleValue * arguments[0].DoubleValue) - 1.0)) };
                    case "atanh":
                        // atanh is ½·ln((1+x)/(1−x)); x = 0 gives 0, and x = 1 divides by zero,
                        // giving infinity.
                        return new EqValue() { DoubleValue = System.Math.Log((1.0 + arguments[0].DoubleValue) / (1.0 - arguments[0].DoubleValue)) / 2.0 };
                    case "max":
                        // Any comparison with NaN is false, so max(NaN, 2) gives 2 while max(2,
                        // NaN) gives NaN; min behaves the same way.
                        return new EqValue() { DoubleValue = arguments[0].DoubleValue > arguments[1].DoubleValue ? arguments[0].DoubleValue : arguments[1].DoubleValue };
                    case "min":
                        return new EqValue() { DoubleValue = arguments[0].DoubleValue < arguments[1].DoubleValue ? arguments[0].DoubleValue : arguments[1].DoubleValue };
                    case "radians":
                        return new EqValue() { DoubleValue = arguments[0].DoubleValue * _degreesToRadians };
                    case "degrees":
                        return new EqValue() { DoubleValue = arguments[0].DoubleValue * _radiansToDegrees };
                    case "sqrt":
                        return new EqValue() { DoubleValue = System.Math.Sqrt(arguments[0].DoubleValue) };
                    case "abs":
                        return new EqValue() { DoubleValue = System.Math.Abs(arguments[0].DoubleValue) };
                    case "ln":
                        return new EqValue() { DoubleValue = System.Math.Log(arguments[0].DoubleValue) };
                    case "log":
                        // log is base 10 and ln is the natural logarithm.
                        return new EqValue() { DoubleValue = System.Math.Log10(arguments[0].DoubleValue) };
                    case "exp":
                        return new EqValue() { DoubleValue = System.Math.Exp(arguments[0].DoubleValue) };
                    case "char":
                        // Returns a string rather than a number: the value is truncated to an
                        // unsigned 16-bit code and turned into a one-character string, so
                        // char(65.9) gives "A".
                        return new EqValue() { StringValue = ((char)((ushort)arguments[0].DoubleValue)).ToString() };
                    case "atantwo":
                        // The first argument is the y coordinate, as in Math.Atan2, so atantwo(1,
                        // 1) gives π/4.
                        return new EqValue() { DoubleValue = System.Math.Atan2(arguments[0].DoubleValue, arguments[1].DoubleValue) };
                    case "mod":
                        // The double remainder keeps the sign of the dividend: mod(-7, 3) gives
                        // -1, and mod(x, 0) gives NaN.
                        return new EqValue() { DoubleValue = arguments[0].DoubleValue % arguments[1].DoubleValue };
                    case "int":
                        // int rounds rather than truncating, and Math.Round sends midpoints to the
                        // even neighbour: int(2.5) gives 2, int(3.5) gives 4 and int(2.7) gives 3.
                        return new EqValue() { DoubleValue = System.Math.Round(arguments[0].DoubleValue) };
                    case "floor":
                        return new EqValue() { DoubleValue = System.Math.Floor(arguments[0].DoubleValue) };
                    case "ceil":
                        return new EqValue() { DoubleValue = System.Math.Ceiling(arguments[0].DoubleValue) };
                    case "and":
                        // Both operands have already been evaluated before this call, so the &&
                        // and || only combine values and skip no evaluation.
                        return new EqValue() { BooleanValue = arguments[0].BooleanValue && arguments[1].BooleanValue };
                    case "or":
                        return new EqValue() { BooleanValue = arguments[0].BooleanValue || arguments[1].BooleanValue };
                    case "not":
                        return new EqValue() { BooleanValue = !arguments[0].BooleanValue };
                    case "if":
                        // Returns the chosen argument's own EqValue. Both branches were evaluated
                        // beforehand, so a failure in the branch not taken still fails the call.
                        if (!arguments[0].BooleanValue)
                        {
                            return arguments[2];
                        }
                        else
                        {
                            return arguments[1];
                        }

                    case "format":
                        // The first argument's StringValue is the fallback if the numeric
                        // formatting below throws, for example on a format string it rejects.
                        string s = arguments[0].StringValue;
                        try
                        {
                            // The second argument is a .NET numeric format string applied in the
                            // parser's culture; with a dot as decimal separator, format(3.14159,
                            // "0.00") gives "3.14".
                            s = arguments[0].DoubleValue.ToString(arguments[1].StringValue, NumberHandlerCulture.Culture);
                        }
                        catch
                        {
                            // Do nothing
                        }

                        return new EqValue() { StringValue = s };
                    case "convert":
                        double factor = 1.0;
                        // The second and third arguments name units for the dimension lookup; when
                        // it succeeds, the number is scaled by the returned factor, so a factor of
                        // 1000 turns convert(2, …) into 2000.
                        if (!Dimensions.Instance.GetConversionFactor(arguments[1].StringValue, arguments[2].StringValue, out factor))
                        {
                            error = "No conversion could be established between " + arguments[1].StringValue + " and " + arguments[2].StringValue + ".";
                            return null;
                        }

                        return new EqValue() { DoubleValue = arguments[0].DoubleValue * factor };
                    default:
                        break;
                }
            }

            // Reached for a table entry that has no case above, which returns null with an empty
            // error; each name added to the table needs a matching case.
            return null;
        }
    }
}
