// <summary>Implements the MathParser.BRANELORMathsParserConstants</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Names shared by the maths parser and the keyword files.
    /// </summary>
    public static class BRANELORMathsParserConstants
    {
        /// <summary>
        /// The definition type under which the keyword syntax defines user numeric parameters.
        /// </summary>
        public const string _USER_NUMERIC_DEFINE_TYPE = "UserNumeric";
    }
}
