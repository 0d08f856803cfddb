namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// How the bending stiffness of a flexible geometric set is given.
    /// </summary>
    internal enum BendingStiffnessOption
    {
        BendingStiffnessNone,
        BendingStiffnessLinear,
        BendingStiffnessNonLinear,
        BendingStiffnessHysteresis
    }
}
