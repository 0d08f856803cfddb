/*
 * Tests the expression evaluator of EquationManager. EvaluateExpression returns a value plus a
 * validity flag and an error text, and the Eval and Error helpers wrap it to assert on that flag.
 * The cases cover precedence, string joining, logical results, unit conversion, parameter
 * dictionaries, and parameter blocks with unit factors and circular references. They also cover
 * reserved names, error messages, and the throwing overload that carries its error in the
 * exception's Data.
 */
using System;
using System.Collections.Generic;
using BRANELOR.Cyrarex.MathsParser;
using Xunit;

namespace Cyrarex.Tests
{
    // Dimensions.Instance loads lazily without a lock: classes that use it share one collection,
    // so they do not load it twice at once.
    [Collection("Dimensions")]
    public class MathsParserTests
    {
        /// <summary>
        /// The failure message holds the expression and its error text, so a failing case names its
        /// input.
        /// </summary>
        private static EqValue Eval(string expression, Dictionary<string, EqValue> parameters = null)
        {
            bool valid;
            string error;
            EqValue value = EquationManager.EvaluateExpression(expression, parameters, out valid, out error);
            Assert.True(valid, expression + ": " + error);
            return value;
        }

        /// <summary>
        /// On invalid input the returned value's StringValue is the expression text unchanged; the
        /// helper checks that, then returns the message.
        /// </summary>
        private static string Error(string expression, Dictionary<string, EqValue> parameters = null)
        {
            bool valid;
            string error;
            EqValue value = EquationManager.EvaluateExpression(expression, parameters, out valid, out error);
            Assert.False(valid, expression);
            Assert.Equal(expression, value.StringValue);
            return error;
        }

        // ---- numbers, operators, precedence ----

        [Theory]
        [InlineData("1+2*3", 7)]
        [InlineData("(1+2)*3", 9)]
        [InlineData("10-4-3", 3)]
        [InlineData("2*3^2", 18)]
        [InlineData("-2^2", -4)]
        [InlineData("1e3+1", 1001)]
        [InlineData("1.5e-3*2", 0.003)]
        [InlineData("max(1,min(5,3))+sqrt(16)", 7)]
        [InlineData("sin(pi/2)+degrees(atantwo(1,1))", 46)]
        public void EvaluateExpression_Numbers(string expression, double expected)
        {
            // Traces for the data: 10-4-3 is (10-4)-3 = 3, so minus groups left. -2^2 = -4, so the
            // power binds before unary minus. sin(pi/2) + degrees(atantwo(1,1)) is 1 + 45 = 46.
            EqValue value = Eval(expression);
            Assert.Equal(ElementType.numerical, value.Type);
            // The comparison rounds to 9 decimal places, so 1.5e-3*2 matches 0.003 despite
            // floating-point error.
            Assert.Equal(expected, value.DoubleValue, 9);
        }

        [Fact]
        public void EvaluateExpression_StringsAndLogicalResults()
        {
            // qq yields a double quote, so "say " + qq + "hi" + qq gives say "hi". Joining a
            // number to a string gives a string, as "x" + 2 gives x2.
            Assert.Equal("say \"hi\"", Eval("\"say \"+qq+\"hi\"+qq").StringValue);
            Assert.Equal("x2", Eval("\"x\"+2").StringValue);
            Assert.Equal("3.14", Eval("format(pi,\"F2\")").StringValue);
            // String equality ignores case. The two numbers on the last lines differ by 1e-10 yet
            // compare equal with a logical result.
            Assert.True(Eval("\"ABC\"=\"abc\"").BooleanValue);
            Assert.True(Eval("and(1<=1, not(2>3))").BooleanValue);
            Assert.Equal(ElementType.logical, Eval("1=1.0000000001").Type);
            Assert.True(Eval("1=1.0000000001").BooleanValue);
        }

        [Fact]
        public void EvaluateExpression_ConvertUsesTheUnitTable()
        {
            // 2 m gives 2000 mm and 25.4 mm gives 1 in; m to kg has no conversion and reports an
            // error.
            Assert.Equal(2000, Eval("convert(2,\"m\",\"mm\")").DoubleValue, 9);
            Assert.Equal(1, Eval("convert(25.4,\"mm\",\"in\")").DoubleValue, 9);
            Assert.Equal("No conversion could be established between m and kg.", Error("convert(1,\"m\",\"kg\")"));
        }

        [Fact]
        public void EvaluateExpression_NamedParameters_IgnoreCaseWhenTheDictionaryDoes()
        {
            // The case-insensitive comparer is what lets "oceandepth" find "OceanDepth". With g =
            // 9.81 below 10, the if picks 500, and "depth" matches no key.
            var parameters = new Dictionary<string, EqValue>(StringComparer.OrdinalIgnoreCase)
            {
                { "g", new EqValue { DoubleValue = 9.81 } },
                { "OceanDepth", new EqValue { DoubleValue = 100 } },
            };
            Assert.Equal(500, Eval("if(g<10,500,1640)", parameters).DoubleValue);
            Assert.Equal(105, Eval("oceandepth+5", parameters).DoubleValue);
            Assert.Equal("Parameter 'depth' is not defined.", Error("depth+5", parameters));
        }

        // ---- the parameter block ----

        [Fact]
        public void EvaluateParameters_ResolvesReferencesInAnyOrder_AndAppliesUnitFactors()
        {
            // Total is listed before Depth and Offset yet still resolves, so order in the block
            // does not matter.
            var result = EquationManager.EvaluateParameters(new Dictionary<string, Tuple<string, double>>
            {
                { "Total", Tuple.Create("Depth*2+Offset", 1.0) },
                { "Depth", Tuple.Create("100", 0.3048) },
                { "Offset", Tuple.Create("5", 1.0) },
                { "Label", Tuple.Create("\"L\"+Offset", 1.0) },
                { "A", Tuple.Create("B+1", 1.0) },
                { "B", Tuple.Create("A+1", 1.0) },
                { "Bad", Tuple.Create("1+", 1.0) },
            });

            // Depth is 100 * 0.3048 = 30.48, found here as "depth", so the result ignores case.
            // Total = 30.48 * 2 + 5 = 65.96, which uses the factored Depth.
            Assert.Equal(30.48, result["depth"].DoubleValue, 9);
            Assert.Equal(65.96, result["Total"].DoubleValue, 9);
            Assert.Equal("L5", result["Label"].StringValue);
            // A and B refer to each other and Bad does not parse. All three are left out, while
            // the valid entries are still returned.
            Assert.False(result.ContainsKey("A"));
            Assert.False(result.ContainsKey("B"));
            Assert.False(result.ContainsKey("Bad"));
        }

        // ---- reserved words ----

        [Fact]
        public void ReservedWords_AreTheBuiltInConstantsAndFunctions()
        {
            // Constant names match ignoring case, and qq counts as a constant. "Convert" matches a
            // function, but the constant "pi" does not.
            Assert.True(EquationManager.IsBuiltInConstant("PI"));
            Assert.True(EquationManager.IsBuiltInConstant("qq"));
            Assert.False(EquationManager.IsBuiltInConstant("OceanDepth"));
            Assert.True(EquationManager.IsSupportedFunction("Convert"));
            Assert.False(EquationManager.IsSupportedFunction("pi"));
        }

        // ---- errors ----

        [Fact]
        public void EvaluateExpression_Errors_AreReported()
        {
            Assert.Equal("'foo' is not a supported function.", Error("foo(1)"));
            Assert.Equal("The expression ends where a value is expected.", Error("1+"));
            Assert.Equal("A ')' is missing.", Error("(1+2"));
            Assert.Equal("Unexpected ')'.", Error("1+2)"));
            // '$' is the third character of "1 $ 2", so positions count from 1.
            Assert.Equal("Unexpected character '$' at position 3.", Error("1 $ 2"));
            Assert.Equal("A string has no closing quote.", Error("\"abc"));
            Assert.Equal("The expression is empty.", Error("  "));
            Assert.Equal("'MAX' function requires 2 arguments.", Error("max(1)"));
            Assert.Equal("Both arguments must be numeric. 2nd argument is a string.", Error("1-\"a\""));
            Assert.Equal("The value must be numerical.", Error("2e*3"));
        }

        [Fact]
        public void EvaluateExpression_ThrowingForm_CarriesTheErrorInData()
        {
            // Without out parameters, success returns the value and failure throws
            // ArgumentException. Its Data["Error"] holds the message, here with no closing full
            // stop.
            Assert.Equal(3, EquationManager.EvaluateExpression("1+2", null).DoubleValue);
            var ex = Assert.Throws<ArgumentException>(() => EquationManager.EvaluateExpression("x+1", null));
            Assert.Equal("Parameter 'x' is not defined", ex.Data["Error"]);
        }
    }
}
