namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// The names of the values a sand layer holds in its <see cref="FragmentedDataSet"/>.
    /// </summary>
    internal static class SandSoilModelFragments
    {
        internal const string _StaticFriction = "StaticFriction";
        internal const string _Cohesion = "Cohesion";
        internal const string _StaticReactionModulus = "StaticReactionModulus";
        internal const string _ReactionModulus = "ReactionModulus";
        internal const string _StaticUnitWeight = "StaticUnitWeight";
        internal const string _UnitWeight = "UnitWeight";
    }
}
