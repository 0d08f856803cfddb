namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// How elements are coloured: by their own colour, or by a force quantity at end A or B.
    /// </summary>
    public enum ElementColourChoice
    {
        /// <summary>Elements keep their own colour; no force colouring.</summary>
        standard,

        /// <summary>The name the force value sources use for <see cref="standard"/>.</summary>
        NoColour = standard,

        ForceAxialA,
        ForceAxialB,
        ForceShearZA,
        ForceShearZB,
        ForceShearYA,
        ForceShearYB,
        ForceEffAxTensionA,
        ForceEffAxTensionB,
        ForceTorsionA,
        ForceTorsionB,
        ForceBendingYA,
        ForceBendingYB,
        ForceBendingZA,
        ForceBendingZB,
        ForceBendingResultanceA,
        ForceBendingResultanceB,
        ForceAxialBendingYA,
        ForceAxialBendingYB,
        ForceAxialBendingZA,
        ForceAxialBendingZB,
        ForceAxialBendingResultanceA,
        ForceAxialBendingResultanceB
    }
}
