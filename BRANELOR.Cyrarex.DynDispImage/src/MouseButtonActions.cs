namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// Mouse button presses and releases passed to the native OnMouseButton.
    /// </summary>
    public enum MouseButtonActions
    {
        LeftButtonDown,
        LeftButtonUp,
        RightButtonDown,
        RightButtonUp,
        MiddleButtonDown,
        MiddleButtonUp
    }
}
