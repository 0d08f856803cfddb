namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// The names of the values a sand layer holds in its <see cref="FragmentedDataSet"/>.
    /// </summary>
    public static class SandSoilModelFragments
    {
        public const string _StaticFriction = "StaticFriction";
        public const string _Cohesion = "Cohesion";
        public const string _StaticReactionModulus = "StaticReactionModulus";
        public const string _ReactionModulus = "ReactionModulus";
        public const string _StaticUnitWeight = "StaticUnitWeight";
        public const string _UnitWeight = "UnitWeight";
    }
}
