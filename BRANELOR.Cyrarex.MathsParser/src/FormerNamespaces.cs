// <summary>The former namespaces of the maths parser</summary>
// Data-model files (009 KeywordModelEn.cs, JonswapGammaWave.cs, TimeStepKeyword.cs,
// VesselDataInfo.cs) still import these namespaces, though they use no type
// from them; the types now live in BRANELOR.Cyrarex.MathsParser. A namespace is known to a
// referencing assembly only through a type in it, hence one documentation class in each.

namespace BRANELOR.MathsParser
{
    /// <summary>Documents the former namespace of the maths parser.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace BRANELOR.MathsParser.Evaluator
{
    /// <summary>Documents the former namespace of the maths parser's evaluator.</summary>
    internal static class NamespaceDoc
    {
    }
}
