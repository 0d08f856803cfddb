namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Where an adorner sits relative to the edge of the adorned element.
    /// </summary>
    public enum AdornerPlacement
    {
        Inside,
        Outside,
        Center
    }
}
