namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// One pan step of the camera, as sent to the native OnPan.
    /// </summary>
    public enum PanTypes
    {
        PanUp,
        PanDown,
        PanLeft,
        PanRight
    }
}
