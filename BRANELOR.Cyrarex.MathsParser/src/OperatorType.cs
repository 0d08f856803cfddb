// <summary>Implements the MathParser.OperatorType</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// The binary operators of the expression language.
    /// </summary>
    internal enum OperatorType
    {
        none,
        plus,
        minus,
        multiply,
        divide,
        power,
        greaterThan,
        lessThan,
        equalTo,
        equalOrGreaterThan,
        equalOrLessThan
    }
}
