namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// One zoom step of the camera, or zoom to fit everything, as sent to the native OnZoom.
    /// </summary>
    public enum ZoomTypes
    {
        ZoomIn,
        ZoomOut,
        ZoomAll
    }
}
