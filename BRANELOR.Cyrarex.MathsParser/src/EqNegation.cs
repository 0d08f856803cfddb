// <summary>Implements the MathParser.EqNegation</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal class EqNegation : EqElement
    {
        public EqNegation(string content, int level, EqFunction containingFunction, int functionArgNumber) :
            base(content, level, containingFunction, functionArgNumber)
        {
        }
    }
}
