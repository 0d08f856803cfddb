namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// The colour palettes for force colouring of elements.
    /// </summary>
    public enum HeatmapPalettes
    {
        standard
    }
}
